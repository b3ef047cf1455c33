using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BribeVex.UserData
{
    /// <summary>
    /// Platform contract for saving files and images to the device's storage.
    /// </summary>
    public interface ISaveFile
    {
        /// <summary>
        /// Writes the stream under the given name and returns the saved file's path.
        /// </summary>
        string Save(MemoryStream stream, string fileNameToSave);
        Task SaveImageToGallery(ImageSource image);
    }
}
