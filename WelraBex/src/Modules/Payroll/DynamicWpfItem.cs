/*
 * Plain settable holders that describe one WPF input: a header, a control kind, a binding path,
 * and settings grouped by control kind (combo lists, currency digits, text length), with ComboItem
 * pairing a tag and display text.
 */
using System.Windows;
using System.Windows.Controls;

namespace WelraBex.Modules.Payroll;

public class ComboItem
{
 public object? Tag { get; set; }
 public string? Text { get; set; }
}

public class DynamicWpfItem
{
 // Common
 public string? HeaderText { get; set; }
 public DynamicWpfTypes WpfType { get; set; }
 public string BindingPath { get; set; }

 // Combo-specific
 public IEnumerable<ComboItem>? ItemList { get; set; }
 public string? SelectedValuePath { get; set; }
 public string? DisplayMemberPath { get; set; }

 // Cur-specific
 public int? NumberCurrencyDecimalDigits { get; set; }
 public int? MinimumCurrencyDecimalDigits { get; set; }
 public int? MaximumCurrencyDecimalDigits { get; set; }

 // Text-specific
 public int? MaxTextLength { get; set; }
}
