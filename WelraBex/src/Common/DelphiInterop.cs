using System.Runtime.InteropServices;

namespace WelraBex.Common;

/// <summary>
/// Declarations of the native menu/forms module (the maker's own native binary, shipped beside
/// WelraBex.exe and not part of this source) and of the two user32 calls used around it. The
/// native side takes stdcall and ANSI strings; dates go over as OLE dates (TDateTime).
/// </summary>
public static class DelphiInterop
{
    /// <summary>
    /// File name of the native module.
    /// </summary>
    public const string NativeModule = "GALTEZA.dll";

    /// <summary>
    /// Hands the module its three callbacks (help, form request, settings), the user, the screen
    /// DPI, the 15-byte licence bitmask and the user id. Runs on the module's own STA thread.
    /// </summary>
    [DllImport(NativeModule, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
    public static extern void GALTEZAInitialize(nint helpCallback, nint formCallback, nint memoryCallback,
        [MarshalAs(UnmanagedType.LPStr)] string userName, int dpiX,
        [MarshalAs(UnmanagedType.LPArray, SizeConst = 15)] byte[] licCode, int userId);

    /// <summary>
    /// Shows a native form modally on the module's thread. The parameters are those the module
    /// passed to the form callback, plus the user's change and delete rights (1 = allowed).
    /// </summary>
    [DllImport(NativeModule, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
    public static extern void GALTEZAFormModal(int formId, int action,
        [MarshalAs(UnmanagedType.LPStr)] string s1, [MarshalAs(UnmanagedType.LPStr)] string s2,
        DateTime d1, DateTime d2, int i1, int i2, long c1, long c2, byte bChange, byte bDelete);

    /// <summary>
    /// Closes the module's forms and releases it.
    /// </summary>
    [DllImport(NativeModule, CallingConvention = CallingConvention.StdCall)]
    public static extern void CloseGALTEZADll();

    [DllImport("user32.dll")]
    public static extern nint GetActiveWindow();

    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool SetForegroundWindow(nint hWnd);
}
