using System;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;

namespace Windows.Win32;

/// <inheritdoc cref="PInvoke.WNetCloseEnum(HANDLE)" />
internal class WNetCloseEnumSafeHandle : SafeHandle
{
    /// <summary>
    /// -1 is used as the handle value that means "none".
    /// </summary>
    private static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

    /// <summary>
    /// The handle starts as -1, so a new wrapper reports IsInvalid until a real handle is set.
    /// </summary>
    internal WNetCloseEnumSafeHandle() : base(INVALID_HANDLE_VALUE, true)
    {
    }

    /// <summary>
    /// The base constructor gets -1 as its invalid value, and then SetHandle stores the handle
    /// passed in. When ownsHandle is false, disposing the wrapper does not close that handle.
    /// </summary>
    internal WNetCloseEnumSafeHandle(IntPtr preexistingHandle, bool ownsHandle = true) : base(INVALID_HANDLE_VALUE, ownsHandle)
    {
        SetHandle(preexistingHandle);
    }

    /// <inheritdoc />
    public override bool IsInvalid => handle.ToInt64() == -1 || handle.ToInt64() == 0;

    /// <summary>Performs the work necessary to close the handle acquired by the <c>WNetEnumResource</c> method.</summary>
    /// <returns>If the <see cref="PInvoke.WNetCloseEnum" /> function succeeds, the return value is WN_SUCCESS.</returns>
    protected override bool ReleaseHandle() => PInvoke.WNetCloseEnum((HANDLE)handle) == WIN32_ERROR.NO_ERROR;
}
