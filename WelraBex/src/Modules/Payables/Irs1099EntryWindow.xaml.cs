/*
 * Code-behind for the 1099 entry window; the view-model constructor passes the model to the base
 * window and binds it as DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using CogUiFramework.CogUiBase.CogWindow;

namespace WelraBex.Modules.Payables;


public partial class Irs1099EntryWindow : CogBaseWindow
{
    public Irs1099EntryWindow(Irs1099EntryViewModel vm) : base(vm)
    {
        DataContext = vm;
        InitializeComponent();
    }
    
    public Irs1099EntryWindow()
    {
        InitializeComponent();
    }
}
