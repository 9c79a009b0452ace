/*
 * Code-behind for a window that either binds the given CorsViewModel as its data context and
 * passes it to the base window, or only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace WelraBex.Modules.GeneralLedger;

/// <summary>
/// Interaction logic for CorsWindow.xaml
/// </summary>
public partial class CorsWindow
{
    
    public CorsWindow(CorsViewModel vm) : base(vm)
    {
        DataContext = vm;
        InitializeComponent();
        
    }
    public CorsWindow()
    {
        InitializeComponent();
    }
    
    
    
}
