namespace WelraBex.Modules.HumanResources;

/// <summary>
/// TrimAndPadLeft under the parameter names the file layouts here call it with
/// (lenght:, padCharacter:); the work is Galteza.Data's StringExtensions.TrimAndPadLeft.
/// </summary>
public static class TrimAndPadNames
{
    public static string TrimAndPadLeft(this string? input, int lenght, char padCharacter = ' ') =>
        Galteza.Data.Extensions.StringExtensions.TrimAndPadLeft(input, lenght, padCharacter);
}
