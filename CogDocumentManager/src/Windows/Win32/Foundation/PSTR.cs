using System;
using System.Diagnostics;

namespace Windows.Win32.Foundation;

/// <summary>Represents a null-terminated string of 8-bit ANSI characters.</summary>
/// <remarks>
/// Strings are used for most names and text in the Windows API. <see cref="PCSTR" /> designates a string to be passed to a function,
/// but that you won't alter (the ANSI version of <see cref="PCWSTR" />). <see cref="PSTR" /> designates a string that you can alter.
/// </remarks>
[DebuggerDisplay("{Value}")]
internal readonly unsafe struct PSTR : IEquatable<PSTR>
{
    /// <summary>
    /// This is the mutable form of PCSTR: a pointer to bytes that end with a zero byte, and the
    /// struct does not own them.
    /// </summary>
    internal readonly byte* Value;

    /// <summary>Initializes a new instance of the <see cref="PSTR" /> struct.</summary>
    /// <param name="value">A pointer to a value of type <see cref="byte" />.</param>
    internal PSTR(byte* value)
    {
        Value = value;
    }

    /// <summary>Initializes a new instance of the <see cref="PSTR" /> struct.</summary>
    /// <param name="value">A pointer to a value of type <see cref="byte" />.</param>
    internal PSTR(IntPtr value)
        : this((byte*)value)
    {
    }

    /// <summary>
    /// Gets the underlying pointer from a given <see cref="PSTR" />.
    /// </summary>
    /// <param name="value">The <see cref="PSTR" /> to retrieve the underlying pointer from.</param>
    /// <returns>The underlying pointer from <paramref name="value" />.</returns>
    public static implicit operator byte*(PSTR value) => value.Value;

    /// <summary>
    /// Converts the underlying pointer of a given value to a <see cref="PSTR" />.
    /// </summary>
    /// <param name="value">The value to convert to a <see cref="PSTR" />.</param>
    /// <returns>A <see cref="PSTR" /> which wraps <paramref name="value" />.</returns>
    public static implicit operator PSTR(byte* value) => new PSTR(value);

    /// <summary>
    /// Determines whether two <see cref="PSTR" /> instances are equal.
    /// </summary>
    /// <param name="left">The first example to compare.</param>
    /// <param name="right">The second example to compare.</param>
    /// <returns><see langword="true" /> if <paramref name="left" /> equals <paramref name="right" />; otherwise, <see langword="false" />.</returns>
    public static bool operator ==(PSTR left, PSTR right) => left.Value == right.Value;

    /// <summary>
    /// Determines whether two <see cref="PSTR" /> instances are not equal.
    /// </summary>
    /// <param name="left">The first example to compare.</param>
    /// <param name="right">The second example to compare.</param>
    /// <returns><see langword="true" /> if <paramref name="left" /> does not equal <paramref name="right" />; otherwise, <see langword="false" />.</returns>
    public static bool operator !=(PSTR left, PSTR right) => !(left == right);

    /// <summary>Determines whether the specified <see cref="object" /> is equal to the current <see cref="PSTR" />.</summary>
    /// <param name="other">The <see cref="PSTR" /> to compare.</param>
    /// <returns><see langword="true" /> if the current <see cref="object" /> is equal to <paramref name="other" />; otherwise, <see langword="false" />.</returns>
    public bool Equals(PSTR other) => Value == other.Value;

    /// <summary>Determines whether the specified <see cref="object" /> is equal to the current <see cref="PSTR" />.</summary>
    /// <param name="obj">The <see cref="object" /> to compare.</param>
    /// <returns><see langword="true" /> if the current <see cref="object" /> is equal to <paramref name="obj" />; otherwise, <see langword="false" />.</returns>
    public override bool Equals(object obj) => obj is PSTR other && Equals(other);

    /// <summary>Serves as a hash function for the current <see cref="PSTR" />.</summary>
    /// <returns>A hash code for the current <see cref="object" />.</returns>
    public override int GetHashCode() => (int)Value;

    /// <summary>Returns the <see cref="string" /> representation of the value of this instance.</summary>
    /// <returns>A <see cref="string" /> representation of the value of this instance.</returns>
    public override string ToString() => new PCSTR(Value).ToString() ?? string.Empty;

    /// <summary>Converts the underlying pointer of a given value as <see cref="PSTR" /> to a <see cref="PCSTR" />.</summary>
    /// <param name="value">The <see cref="PSTR" /> to convert.</param>
    /// <returns>A <see cref="PCSTR" /> which wraps the <paramref name="value" />.</returns>
    public static implicit operator PCSTR(PSTR value) => new(value.Value);

    /// <summary>Gets the length of the string.</summary>
    /// <returns>The length of the string.</returns>
    internal int Length => new PCSTR(Value).Length;

    /// <summary>Gets the <see cref="PSTR" /> instance as an <see cref="Span{byte}" />.</summary>
    /// <returns>The <see cref="PSTR" /> instance as an <see cref="Span{byte}" />.</returns>
    internal Span<byte> AsSpan() => Value is not null ? new Span<byte>(Value, Length) : default;

    /// <summary>
    /// ToString already turns null into an empty string, so no fallback is needed here.
    /// </summary>
    private string DebuggerDisplay => ToString();
}
