/*
 * Base for dialog view models that carry a title, a message and a typed result; every constructor
 * chains to the two-argument one, with any text not given set to an empty string.
 */
using DravelorReportViewer.Interfaces;

namespace DravelorReportViewer.Helpers
{
    public abstract class DialogViewModelBase<T> : BindableItem
    {
        #region Properties
        /// <summary>
        /// Title and Message raise no change notification, unlike FontSize.
        /// </summary>
        public string Title { get; set; }
        public string Message { get; set; }
        public T DialogResult { get; set; }

        private double _fontSize;
        public double FontSize { get => _fontSize; set => SetProperty(ref _fontSize, value); }
        #endregion

        #region Constructors
        public DialogViewModelBase() : this(string.Empty, string.Empty) { }

        public DialogViewModelBase(string title) : this(title, string.Empty) { }

        public DialogViewModelBase(string title, string message)
        {
            Title = title;
            Message = message;
        }
        #endregion

        #region Methods and Functions
        /// <summary>
        /// Stores the result before the window's DialogResult is set; with a null dialog only the
        /// result is stored.
        /// </summary>
        public void CloseDialogWithResult(IDialogWindow dialog, T result)
        {
            DialogResult = result;
            if (dialog != null)
                dialog.DialogResult = true;
        }
        #endregion
    }
}
