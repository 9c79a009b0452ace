using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Windows.Win32.Foundation;

/// <summary>Represents an embedded array of characters.</summary>
internal struct __CHAR_14
{
    /// <summary>
    /// This count has to match the fourteen fields _0 to _13, because the span methods cover
    /// SpanLength elements from _0.
    /// </summary>
    private const int SpanLength = 14;

    /// <summary>
    /// The fields have to stay in order and next to each other, since AsSpan treats _0 as the start
    /// of a contiguous block of 14.
    /// </summary>
    internal CHAR _0;

    internal CHAR _1;

    internal CHAR _2;

    internal CHAR _3;

    internal CHAR _4;

    internal CHAR _5;

    internal CHAR _6;

    internal CHAR _7;

    internal CHAR _8;

    internal CHAR _9;

    internal CHAR _10;

    internal CHAR _11;

    internal CHAR _12;

    internal CHAR _13;

    /// <summary>Gets the Length of the span.</summary>
    internal readonly int Length => SpanLength;

    /// <summary>Gets the <see cref="__CHAR_14" /> instance as a <see cref="Span{CHAR}" />.</summary>
    /// <returns>The <see cref="__CHAR_14" /> instance as a <see cref="Span{CHAR}" />.</returns>
    [UnscopedRef]
    internal Span<CHAR> AsSpan() => MemoryMarshal.CreateSpan(ref _0, SpanLength);

    /// <summary>Gets the <see cref="__CHAR_14" /> instance as a <see cref="ReadOnlySpan{CHAR}" />.</summary>
    /// <returns>The <see cref="__CHAR_14" /> instance as a <see cref="ReadOnlySpan{CHAR}" />.</returns>
    [UnscopedRef]
    internal readonly ReadOnlySpan<CHAR> AsReadOnlySpan() => MemoryMarshal.CreateReadOnlySpan(in Unsafe.AsRef(in _0), SpanLength);

    /// <summary>Copies the given characters into a new <see cref="__CHAR_14" /> and clears the remaining elements.</summary>
    /// <param name="value">The characters to copy.</param>
    /// <returns>A <see cref="__CHAR_14" /> holding <paramref name="value" />.</returns>
    public static implicit operator __CHAR_14(ReadOnlySpan<CHAR> value)
    {
        // SkipInit leaves result unset, which is safe only because the next two steps write all 14
        // elements.
        Unsafe.SkipInit(out __CHAR_14 result);
        // CopyTo throws when value holds more than 14 characters, so longer input is rejected, not
        // cut short.
        value.CopyTo(result.AsSpan());
        int initLength = value.Length;
        // This zeros the tail. With 5 input characters, it clears elements 5 through 13, which is
        // 9 of them.
        result.AsSpan().Slice(initLength, SpanLength - initLength).Clear();
        return result;
    }
}
