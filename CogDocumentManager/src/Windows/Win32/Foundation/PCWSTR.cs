using System;
using System.Diagnostics;

namespace Windows.Win32.Foundation;

/// <summary>Represents a string to be passed to a function that will not alter it.</summary>
[DebuggerDisplay("{DebuggerDisplay}")]
internal readonly struct PCWSTR : IEquatable<PCWSTR>
{
    /// <summary>
    /// This points to UTF-16 characters that end with a null character; the struct does not own
    /// that memory.
    /// </summary>
    internal unsafe readonly char* Value;

    /// <summary>Initializes a new instance of the <see cref="PCWSTR" /> struct.</summary>
    /// <param name="value">A pointer to a value of type <see cref="char" />.</param>
    internal unsafe PCWSTR(char* value)
    {
        Value = value;
    }

    /// <summary>
    /// Gets the pointer representation of a given <see cref="PCWSTR" />.
    /// </summary>
    /// <param name="value">The <see cref="PCWSTR" /> to retrieve the underlying pointer from.</param>
    /// <returns>The underlying pointer from <paramref name="value" />.</returns>
    public static unsafe explicit operator char*(PCWSTR value) => value.Value;

    /// <summary>
    /// Converts the underlying pointer of a given value to a <see cref="PCWSTR" />.
    /// </summary>
    /// <param name="value">The value to convert to a <see cref="PCWSTR" />.</param>
    /// <returns>A <see cref="PCWSTR" /> which wraps <paramref name="value" />.</returns>
    public static unsafe implicit operator PCWSTR(char* value) => new PCWSTR(value);

    /// <summary>Determines whether the specified <see cref="object" /> is equal to the current <see cref="PCWSTR" />.</summary>
    /// <param name="other">The <see cref="object" /> to compare.</param>
    /// <returns><see langword="true" /> if the current <see cref="object" /> is equal to <paramref name="other" />; otherwise, <see langword="false" />.</returns>
    public unsafe bool Equals(PCWSTR other) => Value == other.Value;

    /// <summary>Determines whether the specified <see cref="object" /> is equal to the current <see cref="PCWSTR" />.</summary>
    /// <param name="obj">The <see cref="object" /> to compare.</param>
    /// <returns><see langword="true" /> if the current <see cref="object" /> is equal to <paramref name="obj" />; otherwise, <see langword="false" />.</returns>
    public override bool Equals(object obj) => obj is PCWSTR other && Equals(other);

    /// <summary>Serves as a hash function for the current <see cref="PCWSTR" />.</summary>
    /// <returns>A hash code for the current <see cref="object" />.</returns>
    public override unsafe int GetHashCode() => (int)Value;

    /// <summary>Gets the length of the string.</summary>
    /// <returns>The length of the string.</returns>
    internal unsafe int Length
    {
        get
        {
            // As in PCSTR, a null pointer gives a length of 0. Each read of Length scans up to the
            // terminator.
            char* current = Value;
            if (current is not null)
            {
                while (*current != '\0')
                {
                    current++;
                }
            }

            // checked makes an overlong string throw instead of returning a wrapped length.
            return checked((int)(current - Value));
        }
    }

    /// <summary>Returns the string representation of a <see cref="PCWSTR" />.</summary>
    /// <returns>The string representation of the <see cref="PCWSTR" />.</returns>
    public override unsafe string? ToString() => Value is not null ? new(Value) : null;

    /// <summary>Gets the <see cref="PCWSTR" /> instance as an <see cref="ReadOnlySpan{char}" />.</summary>
    /// <returns>The <see cref="PCWSTR" /> instance as an <see cref="ReadOnlySpan{char}" />.</returns>
    internal unsafe ReadOnlySpan<char> AsSpan() => Value is not null ? new ReadOnlySpan<char>(Value, Length) : default;

    /// <summary>
    /// This shows an empty string instead of null in the debugger when the pointer is null.
    /// </summary>
    private string DebuggerDisplay => ToString() ?? string.Empty;
}
