using System;
using System.Diagnostics;
using System.Text;

namespace Windows.Win32.Foundation;

/// <summary>Represents a null-terminated string of 8-bit ANSI characters.</summary>
/// <remarks>
/// Strings are used for most names and text in the Windows API. <see cref="PCSTR" /> designates a string to be passed to a function,
/// but that you won't alter (the ANSI version of <see cref="PCWSTR" />). <see cref="PSTR" /> designates a string that you can alter.
/// </remarks>
[DebuggerDisplay("{DebuggerDisplay}")]
internal readonly unsafe struct PCSTR : IEquatable<PCSTR>
{
    /// <summary>
    /// This points to bytes that end with a zero byte; the struct does not own that memory.
    /// </summary>
    internal readonly byte* Value;

    /// <summary>Initializes a new instance of the <see cref="PCSTR" /> struct.</summary>
    /// <param name="value">A pointer to a value of type <see cref="byte" />.</param>
    internal PCSTR(byte* value)
    {
        Value = value;
    }

    /// <summary>
    /// Gets the underlying pointer from a given <see cref="PCSTR" />.
    /// </summary>
    /// <param name="value">The <see cref="PCSTR" /> to retrieve the underlying pointer from.</param>
    /// <returns>The underlying pointer from <paramref name="value" />.</returns>
    public static implicit operator byte*(PCSTR value) => value.Value;

    /// <summary>
    /// Converts the underlying pointer of a given value to a <see cref="PCSTR" />.
    /// </summary>
    /// <param name="value">The value to convert to a <see cref="PCSTR" />.</param>
    /// <returns>A <see cref="PCSTR" /> which wraps <paramref name="value" />.</returns>
    public static explicit operator PCSTR(byte* value) => new PCSTR(value);

    /// <summary>Determines whether the specified <see cref="object" /> is equal to the current <see cref="PCSTR" />.</summary>
    /// <param name="other">The <see cref="PCSTR" /> to compare.</param>
    /// <returns><see langword="true" /> if the current <see cref="object" /> is equal to <paramref name="other" />; otherwise, <see langword="false" />.</returns>
    public bool Equals(PCSTR other) => Value == other.Value;

    /// <summary>Determines whether the specified <see cref="object" /> is equal to the current <see cref="PCSTR" />.</summary>
    /// <param name="obj">The <see cref="object" /> to compare.</param>
    /// <returns><see langword="true" /> if the current <see cref="object" /> is equal to <paramref name="obj" />; otherwise, <see langword="false" />.</returns>
    public override bool Equals(object obj) => obj is PCSTR other && Equals(other);

    /// <summary>Serves as a hash function for the current <see cref="PCSTR" />.</summary>
    /// <returns>A hash code for the current <see cref="object" />.</returns>
    public override int GetHashCode() => (int)Value;

    /// <summary>Gets the length of the string.</summary>
    /// <returns>The length of the string.</returns>
    internal int Length
    {
        // This walks the bytes up to the terminator each time it is read, so the cost grows with
        // the string's length.
        get
        {
            byte* current = Value;
            // A null pointer skips the loop, so Length returns 0 for null as well as for an empty
            // string.
            if (current is not null)
            {
                while (*current != '\0')
                {
                    current++;
                }
            }

            // checked makes a string longer than int.MaxValue throw instead of wrapping round to a
            // negative length.
            return checked((int)(current - Value));
        }
    }

    /// <summary>Returns the <see cref="string" /> representation of the value of this instance.</summary>
    /// <returns>The string this instance points to, or <see langword="null" /> if the pointer is null.</returns>
    public override string? ToString() => Value is not null ? new((sbyte*)Value, 0, Length, Encoding.Default) : null;

    /// <summary>Gets the <see cref="PCSTR" /> instance as an <see cref="ReadOnlySpan{byte}" />.</summary>
    /// <returns>The <see cref="PCSTR" /> instance as an <see cref="ReadOnlySpan{byte}" />.</returns>
    internal ReadOnlySpan<byte> AsSpan() => Value is not null ? new ReadOnlySpan<byte>(Value, Length) : default;

    /// <summary>
    /// This shows an empty string instead of null in the debugger when the pointer is null.
    /// </summary>
    private string DebuggerDisplay => ToString() ?? string.Empty;
}
