namespace WelraBex.Common;

/// <summary>
/// Fixed texts shown by the main program.
/// </summary>
public static class SystemText
{
    /// <summary>
    /// Caption of the main program's message boxes.
    /// </summary>
    public const string CaptionAppName = "WelraBex";
}
