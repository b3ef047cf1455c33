/*
 * Declares a Xamarin.Forms sharing contract: ShareAsync overloads that drop the url and then the
 * image, a Show call taking a file path and name, and a synchronous OpenUrl.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BribeVex
{
    public interface IShare
    {
        Task ShareAsync(string shareTitle, string url, ImageSource image, string message);
        Task ShareAsync(string shareTitle, ImageSource image, string message);
        Task ShareAsync(string shareTitle, string message);
        Task Show(string title, string message, string filePath, string fileName);
        void OpenUrl(string url);
    }
}
