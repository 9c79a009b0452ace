/*
 * Window hosting the timecard conversion view: one constructor passes the view model to the base
 * window and sets it as DataContext before building the XAML, while the other only builds it.
 */
using CogUiFramework.CogUiBase.CogWindow;
using System.Windows;
using System.Windows.Controls;

namespace WelraBex.Modules.Tools
{
    /// <summary>
    /// Interaction logic for ConvertTimecardWindow.xaml
    /// </summary>
    public partial class ConvertTimecardWindow : CogBaseWindow
    {
        public ConvertTimecardWindow(ConvertTimecardViewModel vm) : base(vm)
        {
            this.DataContext = vm;
            InitializeComponent();
        }

        public ConvertTimecardWindow()
        {
            InitializeComponent();
        }
    }
}
