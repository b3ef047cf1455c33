namespace BribeVex.Helpers
{
    /// <summary>
    /// Platform contract for showing, hiding and colouring the status bar.
    /// </summary>
    public interface IStatusBar
    {
        void HideStatusBar();
        void ShowStatusBar();
        void ChangeStatusBarTextColor(bool toWhite);
        void ChangeStatusBarBackgroundColor(bool useThemeColor);
    }
}
