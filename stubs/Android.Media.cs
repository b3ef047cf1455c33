// Stand-in for Android.Media of Xamarin.Android: a recorder that keeps Android's call order and writes its output
// file, and a player that plays through the stand-in phone until its media ends.
using System;
using System.IO;
using System.Threading.Tasks;
using Java.Lang;
using StandIn;

namespace Android.Media
{
    public enum AudioSource
    {
        Mic = 1,
    }

    public enum OutputFormat
    {
        Mpeg4 = 2,
    }

    public enum AudioEncoder
    {
        Aac = 3,
    }

    /// <summary>Records from the phone's microphone into its output file.</summary>
    public class MediaRecorder : Java.Lang.Object
    {
        private enum State { Initial, Configured, Prepared, Recording, Released }

        private State _state;
        private string _outputFile;

        /// <summary>
        /// These setters accept any order, unlike Android, which requires the audio source before
        /// the output format, and the format before the encoder and the output file.
        /// </summary>
        public void SetAudioSource(AudioSource source) => Configure();

        public void SetAudioEncodingBitRate(int bitRate) => Configure();

        public void SetAudioSamplingRate(int samplingRate) => Configure();

        public void SetOutputFormat(OutputFormat format) => Configure();

        public void SetAudioEncoder(AudioEncoder encoder) => Configure();

        public void SetOutputFile(string path)
        {
            Configure();
            _outputFile = path;
        }

        public void Prepare()
        {
            if (_state != State.Configured || _outputFile == null)
                throw new IllegalStateException("prepare called in state " + _state);
            _state = State.Prepared;
        }

        public void Start()
        {
            if (_state != State.Prepared)
                throw new IllegalStateException("start called in state " + _state);
            File.WriteAllBytes(_outputFile, System.Array.Empty<byte>());
            _state = State.Recording;
            Phone.Current.RecordingFile = _outputFile;
        }

        public void Stop()
        {
            if (_state != State.Recording)
                throw new IllegalStateException("stop called in state " + _state);
            _state = State.Initial;
            Phone.Current.RecordingFile = null;
        }

        public void Reset() => _state = State.Initial;

        public void Release() => _state = State.Released;

        private void Configure()
        {
            if (_state != State.Initial && _state != State.Configured)
                throw new IllegalStateException("setter called in state " + _state);
            _state = State.Configured;
        }
    }

    /// <summary>Plays a file through the phone: Prepare raises Prepared, Start plays, and the end of the media raises
    /// Completion. The phone holds the player until it is released.</summary>
    public class MediaPlayer : Java.Lang.Object
    {
        private string _path;
        private bool _released;

        public MediaPlayer()
        {
            Phone.Current.MediaPlayersHeld++;
        }

        public event EventHandler Prepared;

        public event EventHandler Completion;

        /// <summary>
        /// Keeps only the file's path and ignores offset and length, so the whole file plays,
        /// unlike Android, which reads just that range of the descriptor.
        /// </summary>
        public Task SetDataSourceAsync(Java.IO.FileDescriptor fd, long offset, long length)
        {
            _path = fd.Path;
            return Task.CompletedTask;
        }

        public void Prepare()
        {
            if (_path == null)
                throw new IllegalStateException("prepare called without a data source");
            Prepared?.Invoke(this, EventArgs.Empty);
        }

        public void Start()
        {
            Phone.Current.Playing = _path;
            Phone.Current.PlayersPlaying.Add(this);
        }

        public void Release()
        {
            if (_released)
                return;
            _released = true;
            Phone.Current.MediaPlayersHeld--;
        }

        internal void Complete()
        {
            Phone.Current.PlayersPlaying.Remove(this);
            Phone.Current.Playing = null;
            Completion?.Invoke(this, EventArgs.Empty);
        }
    }
}
