using Xamarin.Forms;

namespace BribeVex
{
    /// <summary>
    /// Label whose Text is HTML; the platform renderer shows it formatted.
    /// </summary>
    public class RichContentLabel : Label
    {
    }
}
