/*
 * Backs the add-group dialog. It checks that a group name is present, refuses a name already in
 * the groups table passed in at load, and otherwise appends a row with empty masks and saves the
 * table. OnLoadedAsync must supply that table first, because until then _groupsList is an empty
 * placeholder and the duplicate check has nothing to compare against.
 */
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data.Tables;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using WahooORM;
using WelraBex.Common;

namespace WelraBex.Modules.Security
{
    public partial class AddGroupViewModel : GaltezaValidationViewModelBase
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used, which is why logging below goes
        /// through the null-conditional operator.
        /// </summary>
        private readonly ILogger<AddGroupViewModel> _logger = null!;

        /// <summary>
        /// Placeholder until OnLoadedAsync swaps in the caller's table; the new row is added to and
        /// saved through whichever table is held here.
        /// </summary>
        private WahooTable<UserGroups> _groupsList = new();

        [ObservableProperty]
        [Required(ErrorMessage = "You must enter a group name.")]
        private string _groupName = null!;

        public AddGroupViewModel()
        { }

        public AddGroupViewModel(ILogger<AddGroupViewModel> logger) : this()
        {
            _logger = logger;
        }

        [RelayCommand]
        private void Cancel()
        {
            WpfWindow.Close();
        }

        [RelayCommand]
        private async Task CreateGroupAsync()
        {
            if (!HasErrors)
            {
                try
                {
                    // Exact, case-sensitive match against rows already held in the table, so a
                    // name that differs from an existing one only in letter case is accepted.
                    if (_groupsList.Rows.Any(grp => grp.Name == GroupName))
                    {
                        WpfMessageBox.Show(
                        WpfWindow,
                        $"There is already a group with the name {GroupName}.{Environment.NewLine}Please choose a different group name.",
                        "WelraBex",
                        System.Windows.MessageBoxButton.OK,
                        System.Windows.MessageBoxImage.Warning);
                        return;
                    }
                    var newGroup = _groupsList.NewRow();
                    newGroup.Name = GroupName ?? string.Empty;
                    // New byte arrays are zero-filled, so both masks start with every bit cleared,
                    // sized by the repository constants.
                    newGroup.Mask = new byte[SecurityRepository.MenuItemPermissionByteArraySize];
                    newGroup.ReportMask = new byte[SecurityRepository.ReportPermissionByteArraySize];

                    // Close runs only after this save completes; if it throws, the catch below
                    // keeps the dialog open for another try.
                    await _groupsList.UpdateAsync();

                    WpfWindow.Close();
                }
                catch (Exception ex)
                {
                    _logger?.LogError(ex, "There was an issue with creating the group.");
                    WpfMessageBox.Show(
                        WpfWindow,
                        $"There was an issue with creating the group. Please try again.",
                        "Group Creation Error",
                        System.Windows.MessageBoxButton.OK,
                        System.Windows.MessageBoxImage.Error,
                        exception: ex);
                }
            }
            else
            {
                WpfMessageBox.Show(
                        WpfWindow,
                        $"There are some validation errors. Please check the required fields and make sure they are all filled out correctly.",
                        "Validation Errors",
                        System.Windows.MessageBoxButton.OK,
                        System.Windows.MessageBoxImage.Warning);
            }
        }

        public async override Task OnLoadedAsync(object passed)
        {
            await base.OnLoadedAsync(passed);

            // Any other argument, including null, is ignored and the placeholder table stays in
            // use.
            if (passed is WahooTable<UserGroups> passedTable)
            {
                WahooTableConfiguration(passedTable);
                _groupsList = passedTable;
            }
        }
    }
}
