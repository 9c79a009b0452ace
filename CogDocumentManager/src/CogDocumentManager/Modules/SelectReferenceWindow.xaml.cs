/*
 * Lets the user pick a reference in a data grid; the links view model arrives through Tag on load,
 * and a double-click asks it to open the attached documents window.
 */
using System.Windows;
using System.Windows.Input;
using CogUiFramework.CogUiBase.CogWindow;

namespace CogDocumentManager.Modules;

/// <summary>
/// Логика взаимодействия для SelectReferenceWindow.xaml
/// </summary>
public partial class SelectReferenceWindow : CogBaseWindow
{
    private ManageLinksViewModel? _vm;

    public SelectReferenceWindow()
        : base(null)
    {
        InitializeComponent();
    }

    private void SelectReferenceWindow_Loaded(object sender, RoutedEventArgs e)
    {
        // If Tag holds no ManageLinksViewModel when the window loads, _vm stays null and
        // double-clicks do nothing.
        if (Tag is ManageLinksViewModel vm)
        {
            DataContext = vm;
            _vm = vm;
        }
    }

    private void SelectReferenceDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        _ = _vm?.OpenAttachedDocumentsWindowAsync(this);
    }
}
