/*
 * Backs the password-change dialog. OnLoadedAsync expects an object array holding a user id and a
 * setup flag, loads that user's row and reads the minimum length setting. DoneAsync checks the
 * existing password, emptiness and confirmation, and, for users with policy enforced, length and
 * reuse of the two stored previous hashes. On success it changes the password on the loaded row,
 * writes the table, closes the window and runs the exit command. CancelAsync closes with a false
 * DialogResult only after the user confirms.
 */
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using WelraBex.Common;
using Galteza.Data;
using Galteza.Data.Tables;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using WahooORM;


namespace WelraBex.Modules.Security;

public partial class ChangePasswordViewModel : GaltezaBaseViewModel
{
	[ObservableProperty]
	public partial string ExistingPassword { get; set; }
	[ObservableProperty]
	public partial string NewPassword { get; set; }
	[ObservableProperty]
	public partial string ConfirmPassword { get; set; }
	[ObservableProperty]
	public partial bool IsSetupPassword { get; set; }
	[ObservableProperty]
	public partial bool? DialogResult { get; set; }

	/// <summary>
	/// OnLoadedAsync replaces this unbound table with one on WahooConnection, and DoneAsync writes
	/// through whichever instance is held.
	/// </summary>
	private WahooTable<Users> _usertable = new WahooTable<Users>();
	private Users			  _currentUser;
	private int				  _minPasswordChars;

	private readonly ILogger<ChangePasswordViewModel> _logger;

	public ChangePasswordViewModel() { }

	public ChangePasswordViewModel(ILogger<ChangePasswordViewModel> logger) : this()
	{
		_logger = logger;
	}


	[RelayCommand]
	private Task CancelAsync()
	{
		if (!GaltezaBaseViewModel.ShowCancelConfirmation(WpfWindow, "Are you sure you want to cancel?", "WelraBex"))
			return Task.CompletedTask;

		this.DialogResult = false;
		this.WpfWindow.Close();
		return Task.CompletedTask;
	}


	[RelayCommand]
	private async Task DoneAsync()
	{
		// The lifted comparison is false only when a user is loaded and the hashes differ; with no
		// user loaded the result is null and this check is skipped.
		if (_currentUser?.PasswordHash.Equals(SecurityRepository.EncodePassword(this.ExistingPassword)) == false)
		{
			WpfMessageBox.Show(this.WpfWindow,		"The existing password is incorrect.", "Existing Password Incorrect", MessageBoxButton.OK, MessageBoxImage.Error);
			this.ExistingPassword = null;
			return;
		}

		if(string.IsNullOrEmpty(this.NewPassword))
		{
			WpfMessageBox.Show(this.WpfWindow, "Please enter a value for the new password.", "Password is Empty", MessageBoxButton.OK, MessageBoxImage.Warning);
			return;
		}

		if(!string.Equals(this.ConfirmPassword, this.NewPassword))
		{
			WpfMessageBox.Show(this.WpfWindow, "Please make sure the new password and confirm passwords are the same.", "Passwords Do Not Match", MessageBoxButton.OK, MessageBoxImage.Warning);
			return;
		}

		// Length and history rules apply only when the loaded user has EnforcePwdPolicy set; with
		// no user loaded they are skipped.
		if (this._currentUser?.EnforcePwdPolicy ?? false)
		{
			if (this.NewPassword.Length < _minPasswordChars)
			{
				WpfMessageBox.Show(this.WpfWindow, $"The password needs to have at least {_minPasswordChars.ToString()} characters." + Environment.NewLine + $"Please make sure the password has at least {_minPasswordChars.ToString()} characters and try again.", "Password Length Invalid", MessageBoxButton.OK, MessageBoxImage.Warning);
				return;
			}

			var newHash = SecurityRepository.EncodePassword(this.NewPassword);
			// Reuse is detected by comparing hashes, so only the two previous hashes kept on the
			// row can be caught.
			if (newHash.Equals(_currentUser.PasswordHash1) ||
				 newHash.Equals(_currentUser.PasswordHash2))
			{
				WpfMessageBox.Show(this.WpfWindow, @"The new password cannot be the same as the previous 2 passwords.", "Invalid Password", MessageBoxButton.OK, MessageBoxImage.Warning);
				this.NewPassword	  = null;
				this.ConfirmPassword = null;
				return;
			}
		}

		using (new CogUiFramework.Services.OverrideCursor(System.Windows.Input.Cursors.Wait))
		{
			// The row is passed by reference, and the table update that follows saves it.
			if (_currentUser != null)
				SecurityRepository.ChangeUserPassword(ref _currentUser, this.NewPassword);

			await _usertable.UpdateAsync();
		}
		WpfMessageBox.Show(this.WpfWindow, $"The password was successfully changed. {Environment.NewLine}WelraBex will now exit to apply the changes.", "Password Changed Successfully", MessageBoxButton.OK, MessageBoxImage.Warning);
		this.WpfWindow.Close();
		// The application exits after a successful change, as the message above tells the user.
		ExitCommand.Execute(null);
	}


	public override async Task OnLoadedAsync(object passed)
	{
		try 
		{
			await base.OnLoadedAsync(passed);
			ShowBusy("Loading Data");
			this.WahooTableConfiguration(_usertable);
			// param[0] must unbox as an int user id and param[1] as a bool setup flag; any other
			// shape throws in the casts and is handled by the catch below.
			if (passed is object[] param)
			{
				this.IsSetupPassword = (bool)param[1];
				if(this.WpfWindow is ChangePasswordWindow cw)
					cw.SetFocus(this.IsSetupPassword ? "NewPwdBox" : "ExistPwdBox");

				_usertable			  = new WahooTable<Users>(WahooConnection);
				await _usertable.PrepareWahooQueryAndReadResults($"select * from users where userid={((int)param[0]).ToString()};");
				_currentUser = _usertable.Rows.FirstOrDefault();
				_minPasswordChars = AppSettings.SysMinPasswordChars;
			}
			else
			{
				// Without the expected parameter array the dialog closes at once.
				this.IsLoadedCompleted = true;
				this.WpfWindow.Close();
			}
			HideBusy();
		}
		catch (Exception ex)
		{
			HideBusy(true);
			_logger?.LogError(ex, "Unable to load Update Password.");
			WpfMessageBox.Show(this.WpfWindow, "Unable to load Update Password.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
		}
	}
}
