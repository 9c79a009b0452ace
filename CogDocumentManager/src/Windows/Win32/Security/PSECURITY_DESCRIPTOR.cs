using System;
using System.Diagnostics;

namespace Windows.Win32.Security;

/// <summary>Represents a pointer to a security descriptor (see <c>SECURITY_DESCRIPTOR</c>).</summary>
[DebuggerDisplay("{Value}")]
internal readonly unsafe struct PSECURITY_DESCRIPTOR : IEquatable<PSECURITY_DESCRIPTOR>
{
    /// <summary>
    /// This holds the raw address only; the struct neither owns nor frees the descriptor it points
    /// to.
    /// </summary>
    internal readonly void* Value;

    /// <summary>Initializes a new instance of the <see cref="PSECURITY_DESCRIPTOR" /> struct.</summary>
    /// <param name="value">A pointer to a value of type <see cref="void" />.</param>
    internal PSECURITY_DESCRIPTOR(void* value)
    {
        Value = value;
    }

    /// <summary>Initializes a new instance of the <see cref="PSECURITY_DESCRIPTOR" /> struct.</summary>
    /// <param name="value">A pointer to a value of type <see cref="void" />.</param>
    internal PSECURITY_DESCRIPTOR(IntPtr value)
        : this((void*)value)
    {
    }

    /// <summary>Gets a <see cref="PSECURITY_DESCRIPTOR" /> representing a null pointer.</summary>
    internal static PSECURITY_DESCRIPTOR Null => new PSECURITY_DESCRIPTOR();

    /// <summary>Gets a value indicating whether the pointer is null.</summary>
    internal bool IsNull => (nuint)Value == 0;

    /// <summary>
    /// Gets the underlying pointer from a given <see cref="PSECURITY_DESCRIPTOR" />.
    /// </summary>
    /// <param name="value">The <see cref="PSECURITY_DESCRIPTOR" /> to retrieve the underlying pointer from.</param>
    /// <returns>The underlying pointer from <paramref name="value" />.</returns>
    public static implicit operator void* (PSECURITY_DESCRIPTOR value) => value.Value;

    /// <summary>
    /// Converts the underlying pointer of a given value to a <see cref="PSECURITY_DESCRIPTOR" />.
    /// </summary>
    /// <param name="value">The value to convert to a <see cref="PSECURITY_DESCRIPTOR" />.</param>
    /// <returns>A <see cref="PSECURITY_DESCRIPTOR" /> which wraps <paramref name="value" />.</returns>
    public static explicit operator PSECURITY_DESCRIPTOR(void* value) => new PSECURITY_DESCRIPTOR(value);

    /// <summary>
    /// Determines whether two <see cref="PSECURITY_DESCRIPTOR" /> instances are equal.
    /// </summary>
    /// <param name="left">The first example to compare.</param>
    /// <param name="right">The second example to compare.</param>
    /// <returns><see langword="true" /> if <paramref name="left" /> equals <paramref name="right" />; otherwise, <see langword="false" />.</returns>
    public static bool operator ==(PSECURITY_DESCRIPTOR left, PSECURITY_DESCRIPTOR right) => left.Value == right.Value;

    /// <summary>
    /// Determines whether two <see cref="PSECURITY_DESCRIPTOR" /> instances are not equal.
    /// </summary>
    /// <param name="left">The first example to compare.</param>
    /// <param name="right">The second example to compare.</param>
    /// <returns><see langword="true" /> if <paramref name="left" /> does not equal <paramref name="right" />; otherwise, <see langword="false" />.</returns>
    public static bool operator !=(PSECURITY_DESCRIPTOR left, PSECURITY_DESCRIPTOR right) => !(left == right);

    /// <summary>Determines whether the specified <see cref="object" /> is equal to the current <see cref="PSECURITY_DESCRIPTOR" />.</summary>
    /// <param name="other">The <see cref="PSECURITY_DESCRIPTOR" /> to compare.</param>
    /// <returns><see langword="true" /> if the current <see cref="object" /> is equal to <paramref name="other" />; otherwise, <see langword="false" />.</returns>
    public bool Equals(PSECURITY_DESCRIPTOR other) => Value == other.Value;

    /// <summary>Determines whether the specified <see cref="object" /> is equal to the current <see cref="PSECURITY_DESCRIPTOR" />.</summary>
    /// <param name="obj">The <see cref="object" /> to compare.</param>
    /// <returns><see langword="true" /> if the current <see cref="object" /> is equal to <paramref name="obj" />; otherwise, <see langword="false" />.</returns>
    public override bool Equals(object obj) => obj is PSECURITY_DESCRIPTOR other && Equals(other);

    /// <summary>Serves as a hash function for the current <see cref="PSECURITY_DESCRIPTOR" />.</summary>
    /// <returns>A hash code for the current <see cref="PSECURITY_DESCRIPTOR" />.</returns>
    public override int GetHashCode() => (int)Value;

    /// <summary>Returns the <see cref="string" /> representation of the value of this instance.</summary>
    /// <returns>A <see cref="string" /> representation of the value of this instance as a hexadecimal number.</returns>
    public override string ToString() => $"0x{(nuint)Value:x}";

    /// <summary>
    /// Implicitly converts the value of a <see cref="PSECURITY_DESCRIPTOR" /> to a <see cref="nint" />.
    /// </summary>
    /// <param name="value">The value to convert to a <see cref="nint" />.</param>
    /// <returns>A <see cref="nint" /> that represents the value of the <paramref name="value" /> parameter.</returns>
    public static implicit operator nint(PSECURITY_DESCRIPTOR value) => new IntPtr(value.Value);

    /// <summary>
    /// Converts the value of a <see cref="nint" /> to a <see cref="PSECURITY_DESCRIPTOR" />.
    /// </summary>
    /// <param name="value">The value to convert to a <see cref="PSECURITY_DESCRIPTOR" />.</param>
    /// <returns>A <see cref="PSECURITY_DESCRIPTOR" /> that represents the value of the <paramref name="value" /> parameter.</returns>
    public static explicit operator PSECURITY_DESCRIPTOR(nint value) => new PSECURITY_DESCRIPTOR(value.ToPointer());

    /// <summary>
    /// Converts the value of a <see cref="nuint" /> to a <see cref="PSECURITY_DESCRIPTOR" />.
    /// </summary>
    /// <param name="value">The value to convert to a <see cref="PSECURITY_DESCRIPTOR" />.</param>
    /// <returns>A <see cref="PSECURITY_DESCRIPTOR" /> that represents the value of the <paramref name="value" /> parameter.</returns>
    public static explicit operator PSECURITY_DESCRIPTOR(nuint value) => new PSECURITY_DESCRIPTOR(value.ToPointer());
}
