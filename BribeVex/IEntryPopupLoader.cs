namespace BribeVex
{
    /// <summary>
    /// Platform contract for showing an EntryPopup as a native dialog.
    /// </summary>
    public interface IEntryPopupLoader
    {
        void ShowPopup(EntryPopup popup);
    }
}
