namespace BribeVex
{
    /// <summary>
    /// Platform contract for recording microphone audio to a file.
    /// </summary>
    public interface IAudioRecord
    {
        void Init();
        /// <summary>
        /// Returns the path recorded into, or null when no recording was started.
        /// </summary>
        string StartRecording(string fileName);
        string StopRecording();
    }
}
