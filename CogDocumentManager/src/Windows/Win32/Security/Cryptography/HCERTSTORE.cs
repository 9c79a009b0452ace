using System;
using System.Diagnostics;

namespace Windows.Win32.Security.Cryptography;

/// <summary>Represents the handle to <c>HCERTSTORE</c>.</summary>
[DebuggerDisplay("{Value}")]
internal readonly unsafe struct HCERTSTORE : IEquatable<HCERTSTORE>
{
    /// <summary>
    /// This holds the raw store handle; the struct never closes it, so the owner has to close the
    /// store.
    /// </summary>
    internal readonly void* Value;

    /// <summary>Initializes a new instance of the <see cref="HCERTSTORE" /> struct.</summary>
    /// <param name="value">A pointer to a value of type <see cref="void" />.</param>
    internal HCERTSTORE(void* value)
    {
        Value = value;
    }

    /// <summary>Initializes a new instance of the <see cref="HCERTSTORE" /> struct.</summary>
    /// <param name="value">A pointer to a value of type <see cref="void" />.</param>
    internal HCERTSTORE(IntPtr value)
        : this((void*)value)
    {
    }

    /// <summary>Gets a <see cref="HCERTSTORE" /> representing a null pointer.</summary>
    internal static HCERTSTORE Null => new HCERTSTORE();

    /// <summary>Gets a value indicating whether the pointer is null.</summary>
    internal bool IsNull => (nuint)Value == 0;

    /// <summary>
    /// Gets the underlying pointer from a given <see cref="HCERTSTORE" />.
    /// </summary>
    /// <param name="value">The <see cref="HCERTSTORE" /> to retrieve the underlying pointer from.</param>
    /// <returns>The underlying pointer from <paramref name="value" />.</returns>
    public static implicit operator void* (HCERTSTORE value) => value.Value;

    /// <summary>
    /// Converts the underlying pointer of a given value to a <see cref="HCERTSTORE" />.
    /// </summary>
    /// <param name="value">The value to convert to a <see cref="HCERTSTORE" />.</param>
    /// <returns>A <see cref="HCERTSTORE" /> which wraps <paramref name="value" />.</returns>
    public static explicit operator HCERTSTORE(void* value) => new HCERTSTORE(value);

    /// <summary>
    /// Determines whether two <see cref="HCERTSTORE" /> instances are equal.
    /// </summary>
    /// <param name="left">The first example to compare.</param>
    /// <param name="right">The second example to compare.</param>
    /// <returns><see langword="true" /> if <paramref name="left" /> equals <paramref name="right" />; otherwise, <see langword="false" />.</returns>
    public static bool operator ==(HCERTSTORE left, HCERTSTORE right) => left.Value == right.Value;

    /// <summary>
    /// Determines whether two <see cref="HCERTSTORE" /> instances are not equal.
    /// </summary>
    /// <param name="left">The first example to compare.</param>
    /// <param name="right">The second example to compare.</param>
    /// <returns><see langword="true" /> if <paramref name="left" /> does not equal <paramref name="right" />; otherwise, <see langword="false" />.</returns>
    public static bool operator !=(HCERTSTORE left, HCERTSTORE right) => !(left == right);

    /// <summary>Determines whether the specified <see cref="object" /> is equal to the current <see cref="HCERTSTORE" />.</summary>
    /// <param name="other">The <see cref="HCERTSTORE" /> to compare.</param>
    /// <returns><see langword="true" /> if the current <see cref="object" /> is equal to <paramref name="other" />; otherwise, <see langword="false" />.</returns>
    public bool Equals(HCERTSTORE other) => Value == other.Value;

    /// <summary>Determines whether the specified <see cref="object" /> is equal to the current <see cref="HCERTSTORE" />.</summary>
    /// <param name="obj">The <see cref="object" /> to compare.</param>
    /// <returns><see langword="true" /> if the current <see cref="object" /> is equal to <paramref name="obj" />; otherwise, <see langword="false" />.</returns>
    public override bool Equals(object obj) => obj is HCERTSTORE other && Equals(other);

    /// <summary>Serves as a hash function for the current <see cref="HCERTSTORE" />.</summary>
    /// <returns>A hash code for the current <see cref="HCERTSTORE" />.</returns>
    public override int GetHashCode() => (int)Value;

    /// <summary>Returns the <see cref="string" /> representation of the value of this instance.</summary>
    /// <returns>A <see cref="string" /> representation of the value of this instance as a hexadecimal number.</returns>
    public override string ToString() => $"0x{(nuint)Value:x}";

    /// <summary>
    /// Implicitly converts the value of a <see cref="HCERTSTORE" /> to a <see cref="nint" />.
    /// </summary>
    /// <param name="value">The value to convert to a <see cref="nint" />.</param>
    /// <returns>A <see cref="nint" /> that represents the value of the <paramref name="value" /> parameter.</returns>
    public static implicit operator nint(HCERTSTORE value) => new IntPtr(value.Value);

    /// <summary>
    /// Converts the value of a <see cref="nint" /> to a <see cref="HCERTSTORE" />.
    /// </summary>
    /// <param name="value">The value to convert to a <see cref="HCERTSTORE" />.</param>
    /// <returns>A <see cref="HCERTSTORE" /> that represents the value of the <paramref name="value" /> parameter.</returns>
    public static explicit operator HCERTSTORE(nint value) => new HCERTSTORE(value.ToPointer());

    /// <summary>
    /// Converts the value of a <see cref="nuint" /> to a <see cref="HCERTSTORE" />.
    /// </summary>
    /// <param name="value">The value to convert to a <see cref="HCERTSTORE" />.</param>
    /// <returns>A <see cref="HCERTSTORE" /> that represents the value of the <paramref name="value" /> parameter.</returns>
    public static explicit operator HCERTSTORE(nuint value) => new HCERTSTORE(value.ToPointer());
}
