using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace CogUiFramework.CogUiBase.WpfMessageBox
{
    /// <summary>Handy utilities called by the library.</summary>
    internal static class IconUtilities
    {
        /// <summary>Converts the <c>System.Drawing.Icon</c> type into an <c>ImageSource</c> object that can then be used in modern user interfaces.</summary>
        /// <param name="icon">The <c>System.Drawing.Icon</c> object to convert</param>
        public static ImageSource ToImageSource(this System.Drawing.Icon icon)
        {
            // GetHbitmap allocates a GDI bitmap that the garbage collector does not free. It has
            // to be released with DeleteObject.
            var hBitmap = icon.ToBitmap().GetHbitmap();
            ImageSource wpfBitmap = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            // A failed release throws with the Win32 error recorded through SetLastError.
            if (!DeleteObject(hBitmap))
                throw new Win32Exception();
            return wpfBitmap;
        }

        /// <summary>Deletes an object.</summary>
        /// <param name="hObject">Handle to the object.</param>
        /// <returns>True if successful</returns>
        [return: MarshalAs(UnmanagedType.Bool)]
        [DllImport("gdi32.dll", SetLastError = true)]
        private static extern bool DeleteObject(IntPtr hObject);
    }
}
