/*
 * Modal prompt for one line of text. The full constructor fills the prompt, header, button labels
 * and title, caps the input length and sizes the text box from the initial text and that cap. Yes
 * and No close the window with DialogResult true or false, and the caller reads the entry back
 * through TextBoxValue.
 */
using CogUiFramework.CogUiBase.CogWindow;
using System.Windows;

namespace WelraBex.Modules.SharedView
{
    public partial class TextInputDialog : CogBaseWindow
    {
        #region Properties
        public string TextBoxValue
        {
            get => tbValue.Text;
            set => tbValue.Text = value;
        }

        public string HeaderMessage
        {
            get => tblkMessage.Text;
            set => tblkMessage.Text = value;
        }

        public string InputPrompt
        {
            get => tblkPrompt.Text;
            set => tblkPrompt.Text = value;
        }

        public string YesButtonText
        {
            get => btnYes.Label;
            set => btnYes.Label = value;
        }

        public string NoButtonText
        {
            get => btnNo.Label;
            set => btnNo.Label = value;
        }
        #endregion
        #region Constructor

        /// <summary>
        /// InitializeComponent must run first because every property setter below writes straight
        /// into a named control; pTextBoxValue must be non-null since its Length is read.
        /// </summary>
        public TextInputDialog(string pTitle,
                               string pInputPrompt,
                               string pTextBoxValue,
                               int pMaxInputLength,
                               string pHeaderMessage,
                               string pYesButtonText,
                               string pNoButtonText)
            : base(null)
        {
            InitializeComponent();
            InputPrompt = pInputPrompt;
            TextBoxValue = pTextBoxValue;
            HeaderMessage = pHeaderMessage;
            YesButtonText = pYesButtonText;
            NoButtonText = pNoButtonText;
            Title = pTitle;
            tbValue.MaxLength = pMaxInputLength;
            // Allows 16 units per character plus one spare: an initial value of 3 characters gives
            // MinWidth 64, and a limit of 20 gives MaxWidth 336.
            tbValue.MinWidth = (pTextBoxValue.Length + 1) * 16;
            tbValue.MaxWidth = (pMaxInputLength + 1) * 16;
        }

        public TextInputDialog()
        {
            InitializeComponent();
        }
        #endregion

        #region Event Handling
        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
        #endregion
    }
}
