/*
 * Declares the Kernel32 calls that lock and unlock a global memory handle and the ole32 call that
 * frees an STGMEDIUM; SetLastError keeps the Win32 error for Marshal.GetLastWin32Error.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System;
using System.Security.Principal;
using System.Runtime.CompilerServices;

namespace WelraBex.Interop
{
    [SuppressUnmanagedCodeSecurity]
    class PInvoke
    {
        [DllImport("Kernel32.dll", SetLastError = true)]
        public static extern IntPtr GlobalLock(IntPtr hMem);

        [DllImport("Kernel32.dll", SetLastError = true)]
        public static extern bool GlobalUnlock(IntPtr hMem);

        [DllImport("ole32.dll")]
        internal static extern void ReleaseStgMedium([In] ref STGMEDIUM pmedium);
    }
}
