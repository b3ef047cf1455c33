using System;

namespace BribeVex
{
    /// <summary>
    /// A popup with a title, one text field and two buttons; the platform shows it through
    /// IEntryPopupLoader.
    /// </summary>
    public class EntryPopup
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public string PositiveButtonText { get; set; }
        public string NegativeButtonText { get; set; }

        /// <summary>
        /// Raised when either button closes the popup.
        /// </summary>
        public event EventHandler<EntryPopupClosedArgs> PopupClosed;

        public void OnPopupClosed(EntryPopupClosedArgs e)
        {
            PopupClosed?.Invoke(this, e);
        }
    }

    /// <summary>
    /// The text of the button that closed the popup, and the field's text at that moment.
    /// </summary>
    public class EntryPopupClosedArgs : EventArgs
    {
        public string Button { get; set; }
        public string Text { get; set; }
    }
}
