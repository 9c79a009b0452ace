/*
 * Backs the add-user dialog. After the first, last and user names pass validation, it refuses a
 * few reserved user names, then any name found in the loaded users table or, failing that, by a
 * count query on Users. Otherwise it appends an enabled row with an empty password hash, a
 * zero-filled permission array and password policy enforced, then saves. OnLoadedAsync has to
 * supply the users table first, since _usersList is an empty placeholder until then. Success
 * closes the dialog; a failure is logged and shown, leaving it open.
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
    public partial class AddUserViewModel : GaltezaValidationViewModelBase
    {
        /// <summary>
        /// Null when built through the parameterless constructor; hence the null-conditional
        /// logging in the catch.
        /// </summary>
        private readonly ILogger<AddUserViewModel> _logger = null!;
        private WahooTable<Users> _usersList = new();

        [ObservableProperty]
        [Required(ErrorMessage = "You must enter a first name.")]
        private string _firstName = null!;

        [ObservableProperty]
        [Required(ErrorMessage = "You must enter a last name.")]
        private string _lastName = null!;

        [ObservableProperty]
        [Required(ErrorMessage = "You must enter a user name.")]
        [MinLength(5, ErrorMessage = "User names must be a minimum of 5 characters")]
        private string _userName = null!;

        public AddUserViewModel()
        {
        }

        public AddUserViewModel(ILogger<AddUserViewModel> logger) : this()
        {
            _logger = logger;
        }

        [RelayCommand]
        private void Cancel()
        {
            WpfWindow.Close();
        }

        [RelayCommand]
        private async Task AddNewUserAsync()
        {
            if (!HasErrors)
            {
                try
                {
                    // Upper-casing makes the reserved-name test case-insensitive, so admin or
                    // Admin is refused like ADMIN; the table lookup below compares the name as
                    // typed.
                    var usrName = UserName?.ToUpper();
                    if (usrName == "COGAPPAY" ||
                        usrName == "COGPRCALC" ||
                        usrName == "ADMIN" ||
                        usrName == "COGBNKCALC")
                    {
                        WpfMessageBox.Show(
                        WpfWindow,
                        $"The user name {UserName} is reserved.{Environment.NewLine}Please choose a different user name.",
                        "User name is reserved",
                        System.Windows.MessageBoxButton.OK,
                        System.Windows.MessageBoxImage.Warning);
                        return;
                    }

                    var existingUser = _usersList.Rows.FirstOrDefault(usr => usr.UserName == UserName);

                    // Stays null when the name was found locally, so the database is only queried
                    // for names the loaded table lacks.
                    int? doesUserNameExist = null;
                    if (existingUser == null)
                    {
                        // Doubling each single quote keeps the name inside the quoted SQL literal,
                        // so O'Neil is sent as O''Neil.
                        var escapedUserName = UserName?.Replace("'", "''");
                        doesUserNameExist = await WahooConnection.ExecuteScalerAsync<int?>($"select count(UserId) from Users where UserName='{escapedUserName}'");
                    }

                    // A lifted comparison with a null int? is false, so a null from the query, or
                    // from skipping it, counts as no match; a count of 1 blocks the name.
                    if (existingUser != null || doesUserNameExist > 0)
                    {
                        WpfMessageBox.Show(
                        WpfWindow,
                        $"There is another user that has the same user name {UserName}.{Environment.NewLine}Please choose a different user name.",
                        "User name already in use",
                        System.Windows.MessageBoxButton.OK,
                        System.Windows.MessageBoxImage.Warning);
                        return;
                    }

                    var newUser = _usersList.NewRow();
                    // These null checks leave the row's default value in place for any name that
                    // is still null.
                    if (UserName != null)
                    {
                        newUser.UserName = UserName;
                    }

                    if (FirstName != null)
                    {
                        newUser.Firstname = FirstName;
                    }

                    if (LastName != null)
                    {
                        newUser.Lastname = LastName;
                    }

                    newUser.Permissions = new byte[SecurityRepository.MenuItemPermissionByteArraySize];

                    // An empty string rather than null; no password is set here.
                    newUser.PasswordHash = string.Empty;
                    newUser.Enabled = true;
                    newUser.EnforcePwdPolicy = true;

                    // Same order as the group dialog: the window closes only after the save
                    // returns.
                    await _usersList.UpdateAsync();

                    WpfWindow.Close();
                }
                catch (Exception ex)
                {
                    _logger?.LogError(ex, "There was an issue with adding a new user.");
                    WpfMessageBox.Show(
                        WpfWindow,
                        $"There was an issue with adding a new user. Please try again.",
                        "Add User Error",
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

        public override async Task OnLoadedAsync(object passed)
        {
            await base.OnLoadedAsync(passed);

            if (passed is WahooTable<Users> passedTable)
            {
                WahooTableConfiguration(passedTable);
                _usersList = passedTable;
            }
        }
    }
}
