// Completes the generated Win32 interop (CsWin32 output; the generator is not served here).
using System;
using System.Diagnostics;

namespace Windows.Win32.Foundation;

/// <summary>A pointer to a null-terminated UTF-16 string the callee may write to.</summary>
[DebuggerDisplay("{DebuggerDisplay}")]
internal readonly struct PWSTR : IEquatable<PWSTR>
{
    internal unsafe readonly char* Value;

    internal unsafe PWSTR(char* value)
    {
        Value = value;
    }

    public static unsafe implicit operator char*(PWSTR value) => value.Value;

    public static unsafe implicit operator PWSTR(char* value) => new PWSTR(value);

    public static unsafe implicit operator PCWSTR(PWSTR value) => new PCWSTR(value.Value);

    public static unsafe bool operator ==(PWSTR left, PWSTR right) => left.Value == right.Value;

    public static bool operator !=(PWSTR left, PWSTR right) => !(left == right);

    public unsafe bool Equals(PWSTR other) => Value == other.Value;

    public override bool Equals(object obj) => obj is PWSTR other && Equals(other);

    /// <summary>
    /// Casts the address to int, so in 64-bit processes only the low 32 bits feed the hash;
    /// equality still compares the full pointer.
    /// </summary>
    public override unsafe int GetHashCode() => (int)Value;

    internal unsafe int Length
    {
        get
        {
            char* current = Value;
            // A null pointer skips the scan, leaving current equal to Value, so the length below
            // is 0.
            if (current is not null)
            {
                while (*current != '\0')
                {
                    current++;
                }
            }

            // The distance is counted in chars, not bytes: for "abc" the walk stops at the
            // terminator 3 chars on, giving 3. checked throws OverflowException instead of
            // wrapping past int.MaxValue.
            return checked((int)(current - Value));
        }
    }

    /// <summary>
    /// A null pointer yields null rather than an empty string; DebuggerDisplay maps that null to
    /// empty.
    /// </summary>
    public override unsafe string ToString() => Value is not null ? new(Value) : null;

    /// <summary>
    /// The span excludes the terminator and writes straight through to the native buffer; Length
    /// scans for the terminator first.
    /// </summary>
    internal unsafe Span<char> AsSpan() => Value is not null ? new Span<char>(Value, Length) : default;

    private string DebuggerDisplay => ToString() ?? string.Empty;
}
