using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CogUiFramework.CogUiBase;

/// <summary>
/// What a Cog text box or text column accepts. Text takes anything; AlphaNumericExtended takes
/// letters, digits, spaces and the punctuation of names and addresses (. , - ' &amp; # / ( ) @).
/// </summary>
public enum CogTextMode
{
    Text,
    AlphaNumericExtended
}

/// <summary>Holds typed and pasted text of a TextBox to its CogTextMode.</summary>
internal static class CogTextModeFilter
{
    private const string ExtendedPunctuation = ".,-'&#/()@";

    public static bool Accepts(CogTextMode mode, string text)
    {
        if (mode == CogTextMode.Text || string.IsNullOrEmpty(text)) return true;
        foreach (var c in text)
        {
            if (!char.IsLetterOrDigit(c) && c != ' ' && !ExtendedPunctuation.Contains(c))
                return false;
        }
        return true;
    }

    /// <summary>Filters the box by the mode the getter returns when text arrives.</summary>
    public static void Attach(TextBox box, Func<CogTextMode> mode)
    {
        box.PreviewTextInput += (_, e) =>
        {
            if (!Accepts(mode(), e.Text)) e.Handled = true;
        };
        DataObject.AddPastingHandler(box, (_, e) =>
        {
            if (e.DataObject.GetData(DataFormats.UnicodeText) is string pasted && !Accepts(mode(), pasted))
                e.CancelCommand();
        });
    }
}
