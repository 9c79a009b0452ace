using System;

namespace Windows.Win32.Foundation;

/// <summary>Represents a handle to a window.</summary>
internal readonly unsafe struct HWND : IEquatable<HWND>
{
    /// <summary>
    /// This holds the raw window handle; equality compares only the pointer value.
    /// </summary>
    internal readonly void* Value;

    /// <summary>Initializes a new instance of the <see cref="HWND" /> struct.</summary>
    /// <param name="value">A pointer to a value of type <see cref="void" />.</param>
    internal HWND(void* value)
    {
        Value = value;
    }

    /// <summary>Initializes a new instance of the <see cref="HWND" /> struct.</summary>
    /// <param name="value">A pointer to a value of type <see cref="void" />.</param>
    internal HWND(IntPtr value)
        : this((void*)value)
    {
    }

    /// <summary>Gets a <see cref="HWND" /> representing a null pointer.</summary>
    internal static HWND Null => new HWND();

    /// <summary>Gets a value indicating whether the pointer is null.</summary>
    internal bool IsNull => (nuint)Value == 0;

    /// <summary>
    /// Gets the underlying pointer from a given <see cref="HWND" />.
    /// </summary>
    /// <param name="value">The <see cref="HWND" /> to retrieve the underlying pointer from.</param>
    /// <returns>The underlying pointer from <paramref name="value" />.</returns>
    public static implicit operator void* (HWND value) => value.Value;

    /// <summary>
    /// Converts the underlying pointer of a given value to a <see cref="HWND" />.
    /// </summary>
    /// <param name="value">The value to convert to a <see cref="HWND" />.</param>
    /// <returns>A <see cref="HWND" /> which wraps <paramref name="value" />.</returns>
    public static explicit operator HWND(void* value) => new HWND(value);

    /// <summary>
    /// Determines whether two <see cref="HWND" /> instances are equal.
    /// </summary>
    /// <param name="left">The first example to compare.</param>
    /// <param name="right">The second example to compare.</param>
    /// <returns><see langword="true" /> if <paramref name="left" /> equals <paramref name="right" />; otherwise, <see langword="false" />.</returns>
    public static bool operator ==(HWND left, HWND right) => left.Value == right.Value;

    /// <summary>
    /// Determines whether two <see cref="HWND" /> instances are not equal.
    /// </summary>
    /// <param name="left">The first example to compare.</param>
    /// <param name="right">The second example to compare.</param>
    /// <returns><see langword="true" /> if <paramref name="left" /> does not equal <paramref name="right" />; otherwise, <see langword="false" />.</returns>
    public static bool operator !=(HWND left, HWND right) => !(left == right);

    /// <summary>Determines whether the specified <see cref="object" /> is equal to the current <see cref="HWND" />.</summary>
    /// <param name="other">The <see cref="HWND" /> to compare.</param>
    /// <returns><see langword="true" /> if the current <see cref="object" /> is equal to <paramref name="other" />; otherwise, <see langword="false" />.</returns>
    public bool Equals(HWND other) => Value == other.Value;

    /// <summary>Determines whether the specified <see cref="object" /> is equal to the current <see cref="HWND" />.</summary>
    /// <param name="obj">The <see cref="object" /> to compare.</param>
    /// <returns><see langword="true" /> if the current <see cref="object" /> is equal to <paramref name="obj" />; otherwise, <see langword="false" />.</returns>
    public override bool Equals(object obj) => obj is HWND other && Equals(other);

    /// <summary>Serves as a hash function for the current <see cref="HWND" />.</summary>
    /// <returns>A hash code for the current <see cref="object" />.</returns>
    public override int GetHashCode() => (int)Value;

    /// <summary>Returns the <see cref="string" /> representation of the value of this instance.</summary>
    /// <returns>A <see cref="string" /> representation of the value of this instance as a hexadecimal number.</returns>
    public override string ToString() => $"0x{(nuint)Value:x}";

    /// <summary>
    /// Implicitly converts the value of a <see cref="HWND" /> to a <see cref="nint" />.
    /// </summary>
    /// <param name="value">The value to convert to a <see cref="nint" />.</param>
    /// <returns>A <see cref="nint" /> that represents the value of the <paramref name="value" /> parameter.</returns>
    public static implicit operator nint(HWND value) => new IntPtr(value.Value);

    /// <summary>
    /// Converts the value of a <see cref="nint" /> to a <see cref="HWND" />.
    /// </summary>
    /// <param name="value">The value to convert to a <see cref="HWND" />.</param>
    /// <returns>A <see cref="HWND" /> that represents the value of the <paramref name="value" /> parameter.</returns>
    public static explicit operator HWND(nint value) => new HWND(value.ToPointer());

    /// <summary>
    /// Converts the value of a <see cref="nuint" /> to a <see cref="HWND" />.
    /// </summary>
    /// <param name="value">The value to convert to a <see cref="HWND" />.</param>
    /// <returns>A <see cref="HWND" /> that represents the value of the <paramref name="value" /> parameter.</returns>
    public static explicit operator HWND(nuint value) => new HWND(value.ToPointer());

    /// <summary>
    /// Converts the value of a <see cref="HWND" /> to a <see cref="HANDLE" />.
    /// </summary>
    /// <param name="value">The value to convert to a <see cref="HANDLE" />.</param>
    /// <returns>A <see cref="HANDLE" /> that represents the value of the <paramref name="value" /> parameter.</returns>
    public static implicit operator HANDLE(HWND value) => new HANDLE(value.Value);
}
