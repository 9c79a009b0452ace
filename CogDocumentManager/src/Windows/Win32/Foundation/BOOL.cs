// Completes the generated Win32 interop (CsWin32 output; the generator is not served here).
using System;

namespace Windows.Win32.Foundation;

/// <summary>The 32-bit Win32 BOOL: zero is false, any other value true.</summary>
internal readonly struct BOOL : IEquatable<BOOL>
{
    internal readonly int Value;

    internal BOOL(int value) => Value = value;

    internal BOOL(bool value) => Value = value ? 1 : 0;

    public static implicit operator bool(BOOL value) => value.Value != 0;

    public static implicit operator BOOL(bool value) => new BOOL(value);

    public static explicit operator BOOL(int value) => new BOOL(value);

    public static bool operator ==(BOOL left, BOOL right) => left.Value == right.Value;

    public static bool operator !=(BOOL left, BOOL right) => !(left == right);

    public bool Equals(BOOL other) => Value == other.Value;

    public override bool Equals(object obj) => obj is BOOL other && Equals(other);

    public override int GetHashCode() => Value;
}
