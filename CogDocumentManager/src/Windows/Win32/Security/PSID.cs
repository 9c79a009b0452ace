using System;
using System.Diagnostics;

namespace Windows.Win32.Security;

/// <summary>Represents a pointer to a security identifier (SID).</summary>
[DebuggerDisplay("{Value}")]
internal readonly unsafe struct PSID : IEquatable<PSID>
{
    /// <summary>
    /// This holds the raw address only; nothing here frees the SID or checks that it is valid.
    /// </summary>
    internal readonly void* Value;

    /// <summary>Initializes a new instance of the <see cref="PSID" /> struct.</summary>
    /// <param name="value">A pointer to a value of type <see cref="void" />.</param>
    internal PSID(void* value)
    {
        Value = value;
    }

    /// <summary>Initializes a new instance of the <see cref="PSID" /> struct.</summary>
    /// <param name="value">A pointer to a value of type <see cref="void" />.</param>
    internal PSID(IntPtr value)
        : this((void*)value)
    {
    }

    /// <summary>Gets a <see cref="PSID" /> representing a null pointer.</summary>
    internal static PSID Null => new PSID();

    /// <summary>Gets a value indicating whether the pointer is null.</summary>
    internal bool IsNull => (nuint)Value == 0;

    /// <summary>
    /// Gets the underlying pointer from a given <see cref="PSID" />.
    /// </summary>
    /// <param name="value">The <see cref="PSID" /> to retrieve the underlying pointer from.</param>
    /// <returns>The underlying pointer from <paramref name="value" />.</returns>
    public static implicit operator void* (PSID value) => value.Value;

    /// <summary>
    /// Converts the underlying pointer of a given value to a <see cref="PSID" />.
    /// </summary>
    /// <param name="value">The value to convert to a <see cref="PSID" />.</param>
    /// <returns>A <see cref="PSID" /> which wraps <paramref name="value" />.</returns>
    public static explicit operator PSID(void* value) => new PSID(value);

    /// <summary>
    /// Determines whether two <see cref="PSID" /> instances are equal.
    /// </summary>
    /// <param name="left">The first example to compare.</param>
    /// <param name="right">The second example to compare.</param>
    /// <returns><see langword="true" /> if <paramref name="left" /> equals <paramref name="right" />; otherwise, <see langword="false" />.</returns>
    public static bool operator ==(PSID left, PSID right) => left.Value == right.Value;

    /// <summary>
    /// Determines whether two <see cref="PSID" /> instances are not equal.
    /// </summary>
    /// <param name="left">The first example to compare.</param>
    /// <param name="right">The second example to compare.</param>
    /// <returns><see langword="true" /> if <paramref name="left" /> does not equal <paramref name="right" />; otherwise, <see langword="false" />.</returns>
    public static bool operator !=(PSID left, PSID right) => !(left == right);

    /// <summary>Determines whether the specified <see cref="object" /> is equal to the current <see cref="PSID" />.</summary>
    /// <param name="other">The <see cref="PSID" /> to compare.</param>
    /// <returns><see langword="true" /> if the current <see cref="object" /> is equal to <paramref name="other" />; otherwise, <see langword="false" />.</returns>
    public bool Equals(PSID other) => Value == other.Value;

    /// <summary>Determines whether the specified <see cref="object" /> is equal to the current <see cref="PSID" />.</summary>
    /// <param name="obj">The <see cref="object" /> to compare.</param>
    /// <returns><see langword="true" /> if the current <see cref="object" /> is equal to <paramref name="obj" />; otherwise, <see langword="false" />.</returns>
    public override bool Equals(object obj) => obj is PSID other && Equals(other);

    /// <summary>Serves as a hash function for the current <see cref="PSID" />.</summary>
    /// <returns>A hash code for the current <see cref="PSID" />.</returns>
    public override int GetHashCode() => (int)Value;

    /// <summary>Returns the <see cref="string" /> representation of the value of this instance.</summary>
    /// <returns>A <see cref="string" /> representation of the value of this instance as a hexadecimal number.</returns>
    public override string ToString() => $"0x{(nuint)Value:x}";

    /// <summary>
    /// Implicitly converts the value of a <see cref="PSID" /> to a <see cref="nint" />.
    /// </summary>
    /// <param name="value">The value to convert to a <see cref="nint" />.</param>
    /// <returns>A <see cref="nint" /> that represents the value of the <paramref name="value" /> parameter.</returns>
    public static implicit operator nint(PSID value) => new IntPtr(value.Value);

    /// <summary>
    /// Converts the value of a <see cref="nint" /> to a <see cref="PSID" />.
    /// </summary>
    /// <param name="value">The value to convert to a <see cref="PSID" />.</param>
    /// <returns>A <see cref="PSID" /> that represents the value of the <paramref name="value" /> parameter.</returns>
    public static explicit operator PSID(nint value) => new PSID(value.ToPointer());

    /// <summary>
    /// Converts the value of a <see cref="nuint" /> to a <see cref="PSID" />.
    /// </summary>
    /// <param name="value">The value to convert to a <see cref="PSID" />.</param>
    /// <returns>A <see cref="PSID" /> that represents the value of the <paramref name="value" /> parameter.</returns>
    public static explicit operator PSID(nuint value) => new PSID(value.ToPointer());
}
