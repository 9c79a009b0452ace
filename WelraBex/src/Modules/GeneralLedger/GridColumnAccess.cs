using System.Windows.Controls;
using Syncfusion.UI.Xaml.Grid;

namespace WelraBex.Modules.GeneralLedger;

/// <summary>
/// The grid's Columns collection hands back its columns as WPF DataGridColumn; the general ledger
/// screens read and set the grid column members on them, which every column of these grids has
/// (each is a GridColumn).
/// </summary>
internal static class GridColumnAccess
{
    extension(DataGridColumn column)
    {
        public string MappingName => ((GridColumn)column).MappingName;

        public bool IsHidden
        {
            get => ((GridColumn)column).IsHidden;
            set => ((GridColumn)column).IsHidden = value;
        }

        public bool AllowResizing
        {
            get => ((GridColumn)column).AllowResizing;
            set => ((GridColumn)column).AllowResizing = value;
        }
    }
}
