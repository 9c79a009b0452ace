using System;
using System.Diagnostics;

namespace Windows.Win32.Foundation;

/// <summary>
/// Represents a character.
/// </summary>
[DebuggerDisplay("{Value}")]
internal readonly struct CHAR : IEquatable<CHAR>
{
    /// <summary>
    /// This is a signed 8-bit value, so bytes above 0x7F are stored as negative numbers.
    /// </summary>
    internal readonly sbyte Value;

    /// <summary>Initializes a new instance of the <see cref="CHAR" /> struct.</summary>
    /// <param name="value">The character.</param>
    internal CHAR(sbyte value)
    {
        Value = value;
    }

    /// <summary>
    /// Gets the sbyte representation of a given <see cref="CHAR" />.
    /// </summary>
    /// <param name="value">The <see cref="CHAR" /> to retrieve the sbyte representation from.</param>
    /// <returns>The sbyte representation of <paramref name="value" />.</returns>
    public static implicit operator sbyte(CHAR value) => value.Value;

    /// <summary>
    /// Converts the sbyte representation of a given value to a <see cref="CHAR" />.
    /// </summary>
    /// <param name="value">The value to convert to a <see cref="CHAR" />.</param>
    /// <returns>A <see cref="CHAR" /> which represents <paramref name="value" />.</returns>
    public static explicit operator CHAR(sbyte value) => new CHAR(value);

    /// <summary>
    /// Determines whether two <see cref="CHAR" /> instances are equal.
    /// </summary>
    /// <param name="left">The first example to compare.</param>
    /// <param name="right">The second example to compare.</param>
    /// <returns><see langword="true" /> if <paramref name="left" /> equals <paramref name="right" />; otherwise, <see langword="false" />.</returns>
    public static bool operator ==(CHAR left, CHAR right) => left.Value == right.Value;

    /// <summary>
    /// Determines whether two <see cref="CHAR" /> instances are not equal.
    /// </summary>
    /// <param name="left">The first example to compare.</param>
    /// <param name="right">The second example to compare.</param>
    /// <returns><see langword="true" /> if <paramref name="left" /> does not equal <paramref name="right" />; otherwise, <see langword="false" />.</returns>
    public static bool operator !=(CHAR left, CHAR right) => !(left == right);

    /// <summary>Determines whether the specified <see cref="object" /> is equal to the current <see cref="CHAR" />.</summary>
    /// <param name="other">The <see cref="CHAR" /> to compare.</param>
    /// <returns><see langword="true" /> if the current <see cref="CHAR" /> is equal to <paramref name="other" />; otherwise, <see langword="false" />.</returns>
    public bool Equals(CHAR other) => Value == other.Value;

    /// <summary>Determines whether the specified <see cref="object" /> is equal to the current <see cref="CHAR" />.</summary>
    /// <param name="obj">The <see cref="object" /> to compare.</param>
    /// <returns><see langword="true" /> if the current <see cref="CHAR" /> is equal to <paramref name="obj" />; otherwise, <see langword="false" />.</returns>
    public override bool Equals(object obj) => obj is CHAR other && Equals(other);

    /// <summary>Serves as a hash function for the current <see cref="CHAR" />.</summary>
    /// <returns>A hash code for the current <see cref="object" />.</returns>
    public override int GetHashCode() => Value.GetHashCode();

    /// <summary>Returns the <see cref="string" /> representation of the value of this instance.</summary>
    /// <returns>A <see cref="string" /> representation of the value of this instance as a hexadecimal number.</returns>
    public override string ToString() => $"0x{Value:x}";
}
