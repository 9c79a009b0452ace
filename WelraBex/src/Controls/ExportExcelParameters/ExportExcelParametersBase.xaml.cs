/*
 * Serves as the shared base for the export parameter controls, giving each a title, required and
 * free-entry flags, an editability flag and helpers for ComboBox keyboard handling. The key
 * helpers only decide whether a key counts as handled and return that bool; acting on it is left
 * to the caller. MoveSelectionToHome scrolls an editable ComboBox's text box back to its start.
 */
using WelraBex.Modules.Tools;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WelraBex.Controls.ExportExcelParameters
{
    public class ExportExcelParametersBase : UserControl
    {
        /// <summary>
        /// A plain CLR property, not a dependency property, so it cannot be a binding target and
        /// raises no change notification when replaced.
        /// </summary>
        public ExcelXmlParamter ExcelParameter { get; set; }

        public string ParameterTitle
        {
            get => (string)GetValue(ParameterTitleProperty);
            set => SetValue(ParameterTitleProperty, value);
        }

        public static readonly DependencyProperty ParameterTitleProperty =
            DependencyProperty.Register(
                "ParameterTitle",
                typeof(string),
                typeof(ExportExcelParametersBase),
                new PropertyMetadata(string.Empty)
                );

        public bool IsRequired
        {
            get => (bool)GetValue(IsRequiredProperty);
            set => SetValue(IsRequiredProperty, value);
        }

        public static readonly DependencyProperty IsRequiredProperty =
            DependencyProperty.Register(
                "IsRequired",
                typeof(bool),
                typeof(ExportExcelParametersBase),
                new PropertyMetadata(false)
                );

        public bool IsFreeEntry
        {
            get => (bool)GetValue(IsFreeEntryProperty);
            set => SetValue(IsFreeEntryProperty, value);
        }

        public static readonly DependencyProperty IsFreeEntryProperty =
            DependencyProperty.Register(
                "IsFreeEntry",
                typeof(bool),
                typeof(ExportExcelParametersBase),
                new PropertyMetadata(false)
                );

        /// <summary>
        /// Read by both key helpers: when true, Back is reported as handled.
        /// </summary>
        public bool CbIsEditable
        {
            get => (bool)GetValue(CbIsEditableProperty);
            set => SetValue(CbIsEditableProperty, value);
        }

        public static readonly DependencyProperty CbIsEditableProperty =
            DependencyProperty.Register(
                "CbIsEditable",
                typeof(bool),
                typeof(ExportExcelParametersBase),
                new PropertyMetadata(false)
                );

        /// <summary>
        /// Expects a ComboBox or null; null returns at once, and any other type throws
        /// InvalidCastException at the cast.
        /// </summary>
        public static void MoveSelectionToHome(object sender)
        {
            if (sender == null) return;
            var cb = (ComboBox)sender;
            // PART_EditableTextBox is the standard part name in the ComboBox template; when the
            // template has no such element, FindName returns null and the scroll is skipped.
            var textbox = (TextBox)cb.Template.FindName("PART_EditableTextBox", cb);
            textbox?.ScrollToHome();
        }

        /// <summary>
        /// Returns true for Down in every case and for Back only when CbIsEditable is true; every
        /// other key returns false. Example: Back with CbIsEditable false gives false, and Down
        /// gives true.
        /// </summary>
        public bool ComboBox_PreviewKeyDownProcessBase(Key key)
        {
            var handled = false;
            switch (key)
            {
                case Key.Back:
                    if (CbIsEditable)
                        handled = true;
                    break;

                case Key.Down:
                    handled = true;
                    break;
            }
            return handled;
        }

        /// <summary>
        /// Makes the same decisions as ComboBox_PreviewKeyDownProcessBase for Back and Down; no
        /// digit filtering happens here.
        /// </summary>
        public bool ComboBox_PreviewKeyDownForNumbersProcessBase(Key key)
        {
            var handled = false;
            switch (key)
            {
                case Key.Back:
                    if (CbIsEditable)
                        handled = true;
                    break;

                case Key.Down:
                    handled = true;
                    break;
            }
            return handled;
        }
    }
}
