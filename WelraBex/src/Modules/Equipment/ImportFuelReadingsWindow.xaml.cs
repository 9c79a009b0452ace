/*
 * Code-behind for the fuel import window: the view-model constructor hands the model to the base
 * window and binds it before the XAML loads, and closing the window disposes both data grids
 * before base close handling runs.
 */
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.CogWindow;
using Microsoft.Data;
using Microsoft.Extensions.Logging;
using Microsoft.VisualBasic.FileIO;
using Microsoft.Win32;
using WelraBex.Common;
using WelraBex.Modules.Equipment;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using System;
using System.ComponentModel.Design;
using System.Printing;
using System.Reflection.PortableExecutable;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;

namespace WelraBex.Modules.Equipment
{
    /// <summary>
    /// Interaction logic for ImportFuelReadingsWindow.xaml
    /// </summary>
    public partial class ImportFuelReadingsWindow : CogBaseWindow
    {
        public ImportFuelReadingsWindow(ImportFuelReadingsViewModel vm) : base(vm)
        {
            // DataContext is set before InitializeComponent, so bindings created while the XAML
            // loads already see the view model.
            DataContext = vm;
            InitializeComponent();
        }

        /// <summary>
        /// Leaves DataContext unset and passes no view model to the base window.
        /// </summary>
        public ImportFuelReadingsWindow()
        {
            InitializeComponent();
        }

        protected override void OnClosed(EventArgs e)
        {
            ErrorsDataGrid.Dispose();
            ReadingsDataGrid.Dispose();
            base.OnClosed(e);
        }
    }   //==== End of class ==============================

}
