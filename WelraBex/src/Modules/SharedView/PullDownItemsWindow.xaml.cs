/*
 * Code-behind for a pull-down items window: the view model is handed to the base window and set as
 * DataContext, and the grid named pickListGrid is disposed on close.
 */
using System;
using System.Windows;
using CogUiFramework.CogUiBase.CogWindow;
using Syncfusion.UI.Xaml.Grid;
using System.Windows.Controls;
using Syncfusion.Windows.Shared;
using Syncfusion.Windows.Tools.Controls;
using CogUiFramework.CogUiBase.WpfMessageBox;


namespace WelraBex.Modules.SharedView
{
    /// <summary>
    /// Interaction logic for PullDownItemsWindow.xaml
    /// </summary>
    public partial class PullDownItemsWindow : CogBaseWindow
    {
        public PullDownItemsWindow(PullDownItemsViewModel vm) : base(vm)
        {
            // DataContext is set before InitializeComponent so bindings created while the XAML
            // loads resolve against the view model.
            DataContext = vm;
            InitializeComponent();
        }

        public PullDownItemsWindow()
        {
            InitializeComponent();
        }

        protected override void OnClosed(EventArgs e)
        {
            // The grid is disposed before the base close handling runs.
            pickListGrid.Dispose();
            base.OnClosed(e);
        }

    }
}
