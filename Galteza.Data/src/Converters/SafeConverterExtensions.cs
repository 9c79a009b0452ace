namespace Galteza.Data.Converters;

/// <summary>
/// SafeConverters.SafeConvertStringToInt in the extension form the posting view models call it
/// with (SelectedJournalNumber.SafeConvertStringToInt()).
/// </summary>
public static class SafeConverterExtensions
{
    public static int SafeConvertStringToInt(this string input) => SafeConverters.SafeConvertStringToInt(input);
}
