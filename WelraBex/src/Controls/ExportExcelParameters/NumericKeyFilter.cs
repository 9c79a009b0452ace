using System.Windows.Input;

namespace WelraBex.Controls.ExportExcelParameters
{
    /// <summary>
    /// The keys a parameter box takes when its value must be a number: digits and the minus sign
    /// for an integer, also the decimal point for a number or an amount; editing and moving keys
    /// always. A text parameter takes every key.
    /// </summary>
    internal static class NumericKeyFilter
    {
        public static bool Blocks(Key key, bool isInteger, bool isNumber, bool isCurrency)
        {
            if (!isInteger && !isNumber && !isCurrency)
                return false;

            if (key is >= Key.D0 and <= Key.D9 && Keyboard.Modifiers == ModifierKeys.None
                || key is >= Key.NumPad0 and <= Key.NumPad9
                || key is Key.OemMinus or Key.Subtract
                || key is Key.Back or Key.Delete or Key.Tab or Key.Left or Key.Right or Key.Home or Key.End or Key.Enter or Key.Escape)
                return false;

            if (!isInteger && key is Key.OemPeriod or Key.Decimal)
                return false;

            return true;
        }
    }

    public partial class StringSingle
    {
        private void textBoxValue_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (NumericKeyFilter.Blocks(e.Key, IsInteger, IsNumber, IsCurrency))
                e.Handled = true;
        }
    }

    public partial class StringRange
    {
        private void textBoxStart_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (NumericKeyFilter.Blocks(e.Key, IsInteger, IsNumber, IsCurrency))
                e.Handled = true;
        }
    }
}
