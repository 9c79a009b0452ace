/*
 * Window for ITIN matching: the view-model constructor sets the DataContext before loading the
 * XAML, and closing disposes both grids before the base close logic runs.
 */
using CogUiFramework.CogUiBase.CogWindow;
using Syncfusion.Drawing;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using System;
using System.Windows;
using System.Windows.Controls;
using WahooORM;

namespace WelraBex.Modules.Payables
{
    /// <summary>
    /// Interaction logic for ITINMatchingWindow.xaml
    /// </summary>
    public partial class ITINMatchingWindow : CogBaseWindow
    {
        public ITINMatchingWindow()
        {
            InitializeComponent();
        }

        public ITINMatchingWindow(ITINMatchingViewModel vm) : base(vm)
        {
            // Set before InitializeComponent, so bindings built while the XAML loads resolve
            // against the view model at once.
            this.DataContext = vm;
            InitializeComponent();
        }

        protected override void OnClosed(EventArgs e)
        {
            // The two named grids are disposed here, each time the window closes.
            vendorgrid.Dispose();
            resultsgrid.Dispose();
            base.OnClosed(e);
        }
    }
}
