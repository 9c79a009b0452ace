/*
 * Code-behind for the window that saves its spreadsheet control to a file path supplied by the
 * view model and reports success or failure in a message box.
 */
using CogUiFramework.CogUiBase.CogWindow;
using Microsoft.Win32;
using WelraBex.Common;
using Syncfusion.UI.Xaml.Spreadsheet;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace WelraBex.Modules.GeneralLedger
{
    public partial class Act51Window : CogBaseWindow
    {

        protected readonly Act51ViewModel Act51VM;


        /// <summary>
        /// DataContext and Act51VM are set before InitializeComponent, so markup bindings see the
        /// view model.
        /// </summary>
        public Act51Window(Act51ViewModel vm) : base(vm)
        {

            DataContext = vm;
            Act51VM = vm;
            InitializeComponent();

        }

        /// <summary>
        /// Act51VM stays null here, so the save handler returns without saving.
        /// </summary>
        public Act51Window()
        {
            InitializeComponent();
        }

        private void ButtonAdv_ClickSave(object sender, RoutedEventArgs e)
        {
            try
            {
                var path = Act51VM?.GetSaveFileName();
                // With no path, nothing is written and no message appears.
                if (path == null || string.IsNullOrEmpty(path)) { return; }
                spreadsheet.SaveAs(path);
                CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(this, " Saved successfully", "Saved", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                // Failures from GetSaveFileName or SaveAs both land here, and the exception is
                // passed to the message box.
                CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(this, "There was an issue saving the file.", "Unable to Save File", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);

            }


        }


    }

}
