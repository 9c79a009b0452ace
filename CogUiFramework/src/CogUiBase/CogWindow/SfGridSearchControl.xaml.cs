/*
 * Provides a search box for the SfDataGrid given in DataGridForSearch. Each button click moves the
 * grid's current cell to the next match of the typed text.
 */
using System.Windows;
using System.Windows.Controls;

namespace CogUiFramework.CogUiBase.CogWindow;

/// <summary>
/// Interaction logic for SfGridSearchControl.xaml
/// </summary>
public partial class SfGridSearchControl : UserControl
{
    public static readonly DependencyProperty DataGridForSearchProperty =
        DependencyProperty.Register("DataGridForSearch", typeof(Syncfusion.UI.Xaml.Grid.SfDataGrid), typeof(SfGridSearchControl),
                                    new PropertyMetadata(default));

    /// <summary>
    /// The data grid to search in.
    /// </summary>
    public Syncfusion.UI.Xaml.Grid.SfDataGrid DataGridForSearch
    {
        get => (Syncfusion.UI.Xaml.Grid.SfDataGrid)GetValue(DataGridForSearchProperty);
        set => SetValue(DataGridForSearchProperty, value);
    }

    public SfGridSearchControl()
    {
        InitializeComponent();
    }

    /// <summary>
    /// DataGridForSearch must be set before the button is clicked, because every step reads from
    /// it.
    /// </summary>
    private void ButtonAdv_Click(object sender, RoutedEventArgs e)
    {
        // Changed text resets the previous search, so FindNext starts over for the new query
        // instead of continuing the old one.
        if( DataGridForSearch.SearchHelper.SearchText != searchQueryTxt.Text )
        {
            DataGridForSearch.SearchHelper.ClearSearch();
        }

        if( DataGridForSearch.SearchHelper.FindNext(searchQueryTxt.Text) )
        {
            DataGridForSearch.SelectionController.MoveCurrentCell(DataGridForSearch.SearchHelper.CurrentRowColumnIndex, true);
        }
        else
        {
            // When there is no further match, the search is cleared and the box emptied, so the
            // next click starts fresh.
            DataGridForSearch.SearchHelper.ClearSearch();
            searchQueryTxt.Text = string.Empty;
        }
    }
}
