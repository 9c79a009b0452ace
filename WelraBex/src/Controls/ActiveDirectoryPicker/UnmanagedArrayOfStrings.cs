/*
 * Builds a native array of pointers to UTF-16 strings in COM task memory, for passing a string
 * list to unmanaged code through ArrayPtr. Each string gets its own allocation, and its pointer is
 * written into the block. Dispose frees the block and every string and zeroes each pointer, so a
 * repeated Dispose frees nothing twice. A null list allocates nothing and leaves ArrayPtr zero.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace WelraBex.Controls.ActiveDirectoryPicker
{
    public sealed class UnmanagedArrayOfStrings : IDisposable
    {
        private readonly int _length;

        private readonly IntPtr[] _unmanagedStrings;

        public IntPtr ArrayPtr { get; private set; }

        public UnmanagedArrayOfStrings(List<string> strings)
        {
            if (strings == null)
            {
                return;
            }
            this._length = strings.Count;
            this._unmanagedStrings = new IntPtr[this._length];
            // Byte size of the pointer block; for example, 3 strings in a 64-bit process give 24
            // bytes.
            int num = this._length * IntPtr.Size;
            this.ArrayPtr = Marshal.AllocCoTaskMem(num);
            for (int i = this._length - 1; i >= 0; i--)
            {
                this._unmanagedStrings[i] = Marshal.StringToCoTaskMemUni(strings[i]);
                Marshal.WriteIntPtr(this.ArrayPtr, i * IntPtr.Size, this._unmanagedStrings[i]);
            }
        }

        public void Dispose()
        {
            if (this.ArrayPtr != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(this.ArrayPtr);
                this.ArrayPtr = IntPtr.Zero;
            }
            for (int i = 0; i < this._length; i++)
            {
                if (this._unmanagedStrings != null && this._unmanagedStrings[i] != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(this._unmanagedStrings[i]);
                    this._unmanagedStrings[i] = IntPtr.Zero;
                }
            }
        }
    }
}
