using CogUiFramework.CogUiBase.CogWindow;
using Galteza.Data.Common;

namespace WelraBex.Modules.Customers;

public partial class RoadNamesWindow
{
    #region Constructors


    /// <summary>
    /// Constructor accepting the view model
    /// </summary>
    /// <param name="vm"></param>
    public RoadNamesWindow(RoadNamesViewModel vm) : base(vm)
    {
        // The DataContext is set before InitializeComponent, so bindings have the view model from
        // the moment they are created.
        DataContext = vm;
        InitializeComponent();
    }

    /// <summary>
    /// This constructor is here so that the xaml is able to initialize. 
    /// </summary>
    public RoadNamesWindow()
    {
        InitializeComponent();
    }

    #endregion

    #region Commands

    /// <summary>
    /// Both Syncfusion grids are disposed when the window closes, before the base close handling
    /// runs.
    /// </summary>
    protected override void OnClosed(EventArgs e)
    {
        // Disposes the main road grid.
        MainDataGrid.Dispose();
        RdSegGrid.Dispose();
        
        base.OnClosed(e);
    }
    #endregion
}
