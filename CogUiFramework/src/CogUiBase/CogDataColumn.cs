/*
 * Text column for the grid that adds a visibility switch, a typing limit, a validation switch, a
 * header group name and a cell style, each stored as a dependency property or forwarded to a
 * member of the base grid column. Visible and HeaderGroupName copy their new value onto base
 * members in their change callbacks. ConfigureBinding copies AllowValidation onto the cell binding
 * each time the base builds it. GenerateEditingElement hands every editing TextBox to the virtual
 * PrepareEditingTextBox, where subclasses add their own setup after MaxLength.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Syncfusion.UI.Xaml.Grid;

namespace CogUiFramework.CogUiBase;

/// <summary>
/// Text column of a CogDataGrid: Visible hides it, MaxLength limits the text typed into a cell,
/// AllowValidation shows the data item's validation errors, HeaderGroupName names the header group
/// it sits under, and Style styles its cells.
/// </summary>
public class CogDataColumn : GridTextColumn
{
    /// <summary>
    /// Visible is the inverse of the base IsHidden, so false hides the column; only this direction
    /// is kept, and setting IsHidden directly leaves Visible unchanged.
    /// </summary>
    public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register(nameof(Visible), typeof(bool),
        typeof(CogDataColumn), new PropertyMetadata(true, (d, e) => ((CogDataColumn)d).IsHidden = !(bool)e.NewValue));
    public bool Visible
    {
        get => (bool)GetValue(VisibleProperty);
        set => SetValue(VisibleProperty, value);
    }

    /// <summary>
    /// A MaxLength of 0, the default, puts no limit on a WPF TextBox; the value is read when an
    /// editing box is built, so a change reaches the next edit.
    /// </summary>
    public static readonly DependencyProperty MaxLengthProperty = DependencyProperty.Register(nameof(MaxLength), typeof(int),
        typeof(CogDataColumn), new PropertyMetadata(0));
    public int MaxLength
    {
        get => (int)GetValue(MaxLengthProperty);
        set => SetValue(MaxLengthProperty, value);
    }

    /// <summary>
    /// A change calls RefreshBinding so the new flag can reach the cell binding through
    /// ConfigureBinding.
    /// </summary>
    public static readonly DependencyProperty AllowValidationProperty = DependencyProperty.Register(nameof(AllowValidation), typeof(bool),
        typeof(CogDataColumn), new PropertyMetadata(true, (d, _) => ((CogDataColumn)d).RefreshBinding()));
    public bool AllowValidation
    {
        get => (bool)GetValue(AllowValidationProperty);
        set => SetValue(AllowValidationProperty, value);
    }

    public static readonly DependencyProperty AllowGroupingProperty = DependencyProperty.Register(nameof(AllowGrouping), typeof(bool),
        typeof(CogDataColumn), new PropertyMetadata(true));
    public bool AllowGrouping
    {
        get => (bool)GetValue(AllowGroupingProperty);
        set => SetValue(AllowGroupingProperty, value);
    }

    /// <summary>
    /// A value that is not a string becomes a null ColumnGroupName.
    /// </summary>
    public static readonly DependencyProperty HeaderGroupNameProperty = DependencyProperty.Register(nameof(HeaderGroupName), typeof(string),
        typeof(CogDataColumn), new PropertyMetadata(null, (d, e) => ((CogDataColumn)d).ColumnGroupName = e.NewValue as string));
    public string HeaderGroupName
    {
        get => (string)GetValue(HeaderGroupNameProperty);
        set => SetValue(HeaderGroupNameProperty, value);
    }

    /// <summary>The style of the column's cells.</summary>
    public Style Style
    {
        // Style has no storage of its own; it reads and writes CellStyle.
        get => CellStyle;
        set => CellStyle = value;
    }

    protected override void ConfigureBinding(Binding binding)
    {
        base.ConfigureBinding(binding);
        // Both switches follow the one flag, so IDataErrorInfo and INotifyDataErrorInfo errors are
        // shown or hidden together.
        binding.ValidatesOnDataErrors = AllowValidation;
        binding.ValidatesOnNotifyDataErrors = AllowValidation;
    }

    protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
    {
        var element = base.GenerateEditingElement(cell, dataItem);
        // Only a TextBox is prepared; any other editing element is returned unchanged.
        if (element is TextBox box)
            PrepareEditingTextBox(box);
        return element;
    }

    /// <summary>
    /// Overrides should call base first so MaxLength is still applied.
    /// </summary>
    protected virtual void PrepareEditingTextBox(TextBox box)
    {
        box.MaxLength = MaxLength;
    }
}
