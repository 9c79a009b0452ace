/*
 * Takes a list of tax rows passed in at load and exposes it as an observable property for binding.
 * If loading throws, it hides the busy indicator, shows an error and closes the window.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CogUiFramework.CogUiBase.WpfMessageBox;
using WelraBex.Common;
using Galteza.Data.Tables;

namespace WelraBex.Modules.Payroll
{
    public partial class QuarterlyTaxAdjustedEmployeesViewModel: GaltezaBaseViewModel
    {
        public override async Task OnLoadedAsync(object passed)
        {
            try
            {
                await base.OnLoadedAsync(passed);

                // Any other payload, including null, leaves AdjustedEmployees unchanged.
                if (passed is List<PRTAX> adjustedEmployees)
                {
                    AdjustedEmployees = adjustedEmployees;
                }
            }
            catch (Exception ex)
            {
                HideBusy(true);
                WpfMessageBox.Show(WpfWindow, "Unable to load Quartely Tax Adjusted Employees.", "Load Error", icon: System.Windows.MessageBoxImage.Error, ex: ex);
                IsLoadedCompleted = true;
                WpfWindow.Close();
            }
        }
        [ObservableProperty]
        private List<PRTAX> _adjustedEmployees;
    }
}
