using System;

namespace Windows.Win32.Foundation;

/// <summary>Represents a handle to an object.</summary>
internal readonly unsafe struct HANDLE : IEquatable<HANDLE>
{
    /// <summary>
    /// This holds the raw handle only; copies share the value, and nothing closes the handle when
    /// the struct goes away.
    /// </summary>
    internal readonly void* Value;

    /// <summary>Initializes a new instance of the <see cref="HANDLE" /> struct.</summary>
    /// <param name="value">A pointer to a value of type <see cref="void" />.</param>
    internal HANDLE(void* value)
    {
        Value = value;
    }

    /// <summary>Initializes a new instance of the <see cref="HANDLE" /> struct.</summary>
    /// <param name="value">A pointer to a value of type <see cref="void" />.</param>
    internal HANDLE(IntPtr value)
        : this((void*)value)
    {
    }

    /// <summary>Gets a <see cref="HANDLE" /> representing a null pointer.</summary>
    internal static HANDLE Null => new HANDLE();

    /// <summary>Gets a value indicating whether the pointer is null.</summary>
    internal bool IsNull => (nuint)Value == 0;

    /// <summary>
    /// Gets the underlying pointer from a given <see cref="HANDLE" />.
    /// </summary>
    /// <param name="value">The <see cref="HANDLE" /> to retrieve the underlying pointer from.</param>
    /// <returns>The underlying pointer from <paramref name="value" />.</returns>
    public static implicit operator void* (HANDLE value) => value.Value;

    /// <summary>
    /// Converts the underlying pointer of a given value to a <see cref="HANDLE" />.
    /// </summary>
    /// <param name="value">The value to convert to a <see cref="HANDLE" />.</param>
    /// <returns>A <see cref="HANDLE" /> which wraps <paramref name="value" />.</returns>
    public static explicit operator HANDLE(void* value) => new HANDLE(value);

    /// <summary>
    /// Determines whether two <see cref="HANDLE" /> instances are equal.
    /// </summary>
    /// <param name="left">The first example to compare.</param>
    /// <param name="right">The second example to compare.</param>
    /// <returns><see langword="true" /> if <paramref name="left" /> equals <paramref name="right" />; otherwise, <see langword="false" />.</returns>
    public static bool operator ==(HANDLE left, HANDLE right) => left.Value == right.Value;

    /// <summary>
    /// Determines whether two <see cref="HANDLE" /> instances are not equal.
    /// </summary>
    /// <param name="left">The first example to compare.</param>
    /// <param name="right">The second example to compare.</param>
    /// <returns><see langword="true" /> if <paramref name="left" /> does not equal <paramref name="right" />; otherwise, <see langword="false" />.</returns>
    public static bool operator !=(HANDLE left, HANDLE right) => !(left == right);

    /// <summary>Determines whether the specified <see cref="object" /> is equal to the current <see cref="HANDLE" />.</summary>
    /// <param name="other">The <see cref="HANDLE" /> to compare.</param>
    /// <returns><see langword="true" /> if the current <see cref="HANDLE" /> is equal to <paramref name="other" />; otherwise, <see langword="false" />.</returns>
    public bool Equals(HANDLE other) => Value == other.Value;

    /// <summary>Determines whether the specified <see cref="object" /> is equal to the current <see cref="HANDLE" />.</summary>
    /// <param name="obj">The <see cref="object" /> to compare.</param>
    /// <returns><see langword="true" /> if the current <see cref="HANDLE" /> is equal to <paramref name="obj" />; otherwise, <see langword="false" />.</returns>
    public override bool Equals(object obj) => obj is HANDLE other && Equals(other);

    /// <summary>Serves as a hash function for the current <see cref="HANDLE" />.</summary>
    /// <returns>A hash code for the current <see cref="object" />.</returns>
    public override int GetHashCode() => (int)Value;

    /// <summary>Returns the <see cref="string" /> representation of the value of this instance.</summary>
    /// <returns>A <see cref="string" /> representation of the value of this instance as a hexadecimal number.</returns>
    public override string ToString() => $"0x{(nuint)Value:x}";

    /// <summary>
    /// Implicitly converts the value of a <see cref="HANDLE" /> to a <see cref="nint" />.
    /// </summary>
    /// <param name="value">The value to convert to a <see cref="nint" />.</param>
    /// <returns>A <see cref="nint" /> that represents the value of the <paramref name="value" /> parameter.</returns>
    public static implicit operator nint(HANDLE value) => new IntPtr(value.Value);

    /// <summary>
    /// Converts the value of a <see cref="nint" /> to a <see cref="HANDLE" />.
    /// </summary>
    /// <param name="value">The value to convert to a <see cref="HANDLE" />.</param>
    /// <returns>A <see cref="HANDLE" /> that represents the value of the <paramref name="value" /> parameter.</returns>
    public static explicit operator HANDLE(nint value) => new HANDLE(value.ToPointer());

    /// <summary>
    /// Converts the value of a <see cref="nuint" /> to a <see cref="HANDLE" />.
    /// </summary>
    /// <param name="value">The value to convert to a <see cref="HANDLE" />.</param>
    /// <returns>A <see cref="HANDLE" /> that represents the value of the <paramref name="value" /> parameter.</returns>
    public static explicit operator HANDLE(nuint value) => new HANDLE(value.ToPointer());
}
