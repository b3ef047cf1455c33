using System.Threading.Tasks;

namespace BribeVex
{
    /// <summary>
    /// Platform contract for playing an audio file packaged with the app.
    /// </summary>
    public interface IAudioService
    {
        Task PlayAudioFile(string fileName);
    }
}
