// Completes the generated Win32 interop (CsWin32 output; the generator is not served here).
using System;
using System.Runtime.InteropServices;

namespace Windows.Win32.Foundation;

/// <summary>A COM result code: negative values are failures.</summary>
internal readonly struct HRESULT : IEquatable<HRESULT>
{
    internal readonly int Value;

    internal HRESULT(int value) => Value = value;

    public static implicit operator int(HRESULT value) => value.Value;

    public static explicit operator HRESULT(int value) => new HRESULT(value);

    public static bool operator ==(HRESULT left, HRESULT right) => left.Value == right.Value;

    public static bool operator !=(HRESULT left, HRESULT right) => !(left == right);

    public bool Equals(HRESULT other) => Value == other.Value;

    public override bool Equals(object obj) => obj is HRESULT other && Equals(other);

    public override int GetHashCode() => Value;

    internal bool Succeeded => Value >= 0;

    internal bool Failed => Value < 0;

    public override string ToString() => string.Format("0x{0:X8}", Value);
}
