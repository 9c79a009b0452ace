// Completes the generated Win32 interop (CsWin32 output; the generator is not served here).
namespace Windows.Win32.Foundation;

/// <summary>Win32 error codes returned by the network functions (winerror.h values).</summary>
internal enum WIN32_ERROR : uint
{
    NO_ERROR = 0,
    ERROR_SUCCESS = 0,
    ERROR_ACCESS_DENIED = 5,
    ERROR_INVALID_PASSWORD = 86,
    ERROR_BUSY = 170,
    ERROR_BAD_NET_NAME = 67,
    ERROR_BAD_USERNAME = 2202,
    ERROR_CANCELLED = 1223,
    ERROR_NO_NETWORK = 1222,
    ERROR_MORE_DATA = 234,
    ERROR_NO_MORE_ITEMS = 259,
}
