/*
 * Markup extension returning a fixed int written in XAML, so an object-typed attribute receives an
 * Int32 instead of a string.
 */
using System;
using System.Windows;
using System.Windows.Markup;

namespace WelraBex.Extensions;

/// <summary>
/// To be used like {local:Int32 553210}
/// </summary>
[MarkupExtensionReturnType(typeof(Int32))]

public sealed class Int32Extension : MarkupExtension
{
    public int Value { get; set; }

    public Int32Extension(int value)
    {
        Value = value;
    }

    public override object ProvideValue(IServiceProvider sp)
    {
        return Value;
    }
}
