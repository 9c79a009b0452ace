using System;

namespace Windows.Win32.Foundation;

/// <summary>Represents a value of this type.</summary>
internal readonly struct NTSTATUS : IEquatable<NTSTATUS>
{
    /// <summary>
    /// This keeps the code as a signed int, so failure codes with the top bit set are negative
    /// here.
    /// </summary>
    internal readonly int Value;

    /// <summary>Initializes a new instance of the <see cref="NTSTATUS" /> struct.</summary>
    /// <param name="value">Status code value.</param>
    internal NTSTATUS(int value)
    {
        Value = value;
    }

    /// <summary>
    /// Gets the int representation of a given <see cref="NTSTATUS" />.
    /// </summary>
    /// <param name="value">The <see cref="NTSTATUS" /> to retrieve the int representation from.</param>
    /// <returns>The int representation of <paramref name="value" />.</returns>
    public static implicit operator int(NTSTATUS value) => value.Value;

    /// <summary>
    /// Converts the int representation of a given value to a <see cref="NTSTATUS" />.
    /// </summary>
    /// <param name="value">The value to convert to a <see cref="NTSTATUS" />.</param>
    /// <returns>A <see cref="NTSTATUS" /> which represents <paramref name="value" />.</returns>
    public static explicit operator NTSTATUS(int value) => new NTSTATUS(value);

    /// <summary>
    /// Determines whether two <see cref="NTSTATUS" /> instances are equal.
    /// </summary>
    /// <param name="left">The first example to compare.</param>
    /// <param name="right">The second example to compare.</param>
    /// <returns><see langword="true" /> if <paramref name="left" /> equals <paramref name="right" />; otherwise, <see langword="false" />.</returns>
    public static bool operator ==(NTSTATUS left, NTSTATUS right) => left.Value == right.Value;

    /// <summary>
    /// Determines whether two <see cref="NTSTATUS" /> instances are not equal.
    /// </summary>
    /// <param name="left">The first example to compare.</param>
    /// <param name="right">The second example to compare.</param>
    /// <returns><see langword="true" /> if <paramref name="left" /> does not equal <paramref name="right" />; otherwise, <see langword="false" />.</returns>
    public static bool operator !=(NTSTATUS left, NTSTATUS right) => !(left == right);

    /// <summary>Determines whether the specified <see cref="object" /> is equal to the current <see cref="NTSTATUS" />.</summary>
    /// <param name="other">The <see cref="NTSTATUS" /> to compare.</param>
    /// <returns><see langword="true" /> if the current <see cref="NTSTATUS" /> is equal to <paramref name="other" />; otherwise, <see langword="false" />.</returns>
    public bool Equals(NTSTATUS other) => Value == other.Value;

    /// <summary>Determines whether the specified <see cref="object" /> is equal to the current <see cref="NTSTATUS" />.</summary>
    /// <param name="obj">The <see cref="object" /> to compare.</param>
    /// <returns><see langword="true" /> if the current <see cref="NTSTATUS" /> is equal to <paramref name="obj" />; otherwise, <see langword="false" />.</returns>
    public override bool Equals(object obj) => obj is NTSTATUS other && Equals(other);

    /// <summary>Serves as a hash function for the current <see cref="NTSTATUS" />.</summary>
    /// <returns>A hash code for the current <see cref="NTSTATUS" />.</returns>
    public override int GetHashCode() => Value.GetHashCode();

    /// <summary>Returns the <see cref="string" /> representation of the value of this instance.</summary>
    /// <returns>A <see cref="string" /> representation of the value of this instance as a hexadecimal number.</returns>
    public override string ToString() => $"0x{Value:x}";

    /// <summary>
    /// Implicitly converts the value of a <see cref="NTSTATUS" /> to a <see cref="uint" />.
    /// </summary>
    /// <param name="value">The value to convert to an <see cref="uint" />.</param>
    /// <returns>A <see cref="uint" /> that represents the value of the <paramref name="value" /> parameter.</returns>
    public static implicit operator uint(NTSTATUS value) => (uint)value.Value;

    /// <summary>
    /// Converts the value of an <see cref="uint" /> to a <see cref="NTSTATUS" />.
    /// </summary>
    /// <param name="value">The value to convert to a <see cref="NTSTATUS" />.</param>
    /// <returns>A <see cref="NTSTATUS" /> that represents the value of the <paramref name="value" /> parameter.</returns>
    public static explicit operator NTSTATUS(uint value) => new NTSTATUS((int)value);

    /// <summary>
    /// The top two bits hold the severity. For example, 0xC0000005 &amp; 0xC0000000 gives
    /// 0xC0000000, and shifting that right by 30 gives 3, which is Error.
    /// </summary>
    internal Severity SeverityCode => (Severity)((Value & 0xC0000000u) >> 30);

    /// <summary>Represents a value of this type.</summary>
    internal enum Severity
    {
        /// <summary>
        /// These numbers match the two-bit severity field, so their values must not change.
        /// </summary>
        Success = 0,

        Informational = 1,

        Warning = 2,

        Error = 3,
    }
}
