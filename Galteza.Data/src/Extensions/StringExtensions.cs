/*
 * Text helpers for printable address blocks, bounds-tolerant substrings, dropping a decimal point,
 * ZIP+4 formatting and fixed-width fields.
 */
namespace Galteza.Data.Extensions;

public static class StringExtensions
{
    /// <summary>
    /// Empty address lines are dropped and lines are joined with Environment.NewLine. The city,
    /// state and ZIP line is always added, even when all three are empty, which leaves only spaces.
    /// </summary>
    public static string BuildAddressForDisplay(this string? address1, string? address2, string? city, string? state,
	string? zipCode)
    {
	if (string.IsNullOrEmpty(address1)) {
	    return string.IsNullOrEmpty(address2)
		? $"{city} {state} {zipCode?.FormatZipCodePlus4()}"
		: address2 + Environment.NewLine + $"{city} {state} {zipCode?.FormatZipCodePlus4()}";
	}

	return address1 + Environment.NewLine + (string.IsNullOrEmpty(address2)
	    ? $"{city} {state} {zipCode?.FormatZipCodePlus4()}"
	    : address2 + Environment.NewLine + $"{city} {state} {zipCode?.FormatZipCodePlus4()}");
    }
	
    /// <summary>
    /// Returns an empty array unless city, state, ZIP and at least one address line are all
    /// present.
    /// </summary>
    public static string[] BuildAddressLines(string? address1, string? address2, string? city, string? state,
	string? zipCode)
    {
	var lines = new List<string>();
	if (string.IsNullOrEmpty(city) || string.IsNullOrEmpty(state) ||
	    string.IsNullOrEmpty(zipCode) || (string.IsNullOrEmpty(address1) && string.IsNullOrEmpty(address2))) {
	    return lines.ToArray();
	}

	if (!string.IsNullOrEmpty(address1)) {
	    lines.Add(address1);
	}

	if (!string.IsNullOrEmpty(address2)) {
	    lines.Add(address2);
	}

	lines.Add($"{city} {state} {zipCode.FormatZipCodePlus4()}");
	return lines.ToArray();
    }
	
    /// <summary>
    /// A null input or a start index past the end returns empty, and an overlong length is clipped,
    /// so "abc" with start 1 and length 5 gives "bc".
    /// </summary>
    public static string SafeSubstring(this string? input, int startIndex, int length) =>
	input?.Length >= startIndex + length
	    ? input.Substring(startIndex, length)
	    : (input?.Length > startIndex ? input.Substring(startIndex) : string.Empty);
	
    /// <summary>
    /// Trims the input and removes only the first '.', so " 12.50 " becomes "1250". Null or empty
    /// input is returned as it is.
    /// </summary>
    public static string RemoveDecimal(this string? input)
    {
	if (string.IsNullOrEmpty(input)) {
	    return input!;
	}

	var str = input.Trim();
	var find = str.IndexOf('.');
	if (find >= 0) {
	    str = str.Remove(find, 1);
	}

	return str;
    }
	
    /// <summary>
    /// Dashes and spaces are removed only when the input is longer than five characters, and then a
    /// dash goes after the fifth character. So "123456789" and "12345 6789" both give "12345-6789",
    /// while "1234" is unchanged.
    /// </summary>
    public static string FormatZipCodePlus4(this string? input)
    {
	if (string.IsNullOrEmpty(input)) {
	    return string.Empty;
	}

	var zipCode = input;
	if (input.Length > 5) {
	    zipCode = input.Replace("-", string.Empty);
	    zipCode = zipCode.Replace(" ", string.Empty);
	}

	if (zipCode.Length > 5) {
	    zipCode = $"{zipCode[..5]}-{zipCode[5..]}";
	}

	return zipCode;
    }
    
    /// <summary>
    /// The input is padded on the left and then the first length characters are kept, so "abcdef"
    /// with length 3 gives "abc".
    /// </summary>
    public static string TrimAndPadLeft(this string? input, int length, char paddingChar = ' ') =>
	  (input ?? string.Empty).PadLeft(length, paddingChar)[..length];

    /// <summary>EFW2 alphanumeric fields: left-justified and blank-filled, cut to length.</summary>
    public static string TrimAndPadRight(this string? input, int length, char paddingChar = ' ') =>
	  (input ?? string.Empty).PadRight(length, paddingChar)[..length];
	  
    /// <summary>
    /// Whitespace-only input gives an empty string; any other text is returned unchanged, without
    /// trimming.
    /// </summary>
    public static string NotNull(this string? input) => string.IsNullOrWhiteSpace(input) ? string.Empty : input;
}
