/*
 * Main window code-behind: the injected view model becomes the data context, and the document grid
 * is disposed on close before base handling runs.
 */
using CogUiFramework.CogUiBase.CogWindow;
using Syncfusion.SfSkinManager;

namespace CogDocumentManager.Modules;
/// <summary>
/// Interaction logic for MainWindow.xaml
/// </summary>
public partial class MainWindow : CogBaseWindow
{
    protected readonly MainViewModel _vm;

    public MainWindow(MainViewModel vm) : base(vm)
    {
        DataContext = vm;
        _vm = vm;

        InitializeComponent();
    }

    /// <summary>
    /// Leaves _vm null and sets no data context.
    /// </summary>
    public MainWindow()
    {
        InitializeComponent();   
    }

    protected override void OnClosed(EventArgs e)
    {
        DisplayDocGrid.Dispose();
        base.OnClosed(e);
    }
}
