/*
 * Runs the login window: on load it checks the SQL Server version and ODBC connection, stops if a
 * server update is scheduled, loads system settings and the license, confirms the database version
 * matches this client, runs update checks, rewrites the All Access group masks, and may sign the
 * user in through Active Directory. Typed credentials and mapped Active Directory accounts both go
 * through DoUserLogin. It handles a built-in Admin account, validates against the Users table,
 * enforces password age, fills StaticData, applies settings and theme, and opens the main menu.
 * The _checkVersionResults field is filled during loading and read again at login. Most failure
 * paths show a message, set IsLoadedCompleted and close the window.
 */
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices.ActiveDirectory;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Extensions.Logging;
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.CogWindow;
using CogUiFramework.CogUiBase.WpfMessageBox;
using System.IO;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using WahooORM;
using WelraBex.Common;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Controllers;
using Galteza.Data.Enums;
using Galteza.Data.Tables;
using Syncfusion.SfSkinManager;
using CogUiFramework.Services;
using System.Diagnostics;
using WelraBex.Modules.Tools;

namespace WelraBex.Modules.Security
{
	/// <summary>
	/// Logic behind LoginWindow.xaml
	/// </summary>
	public partial class LoginViewModel : GaltezaBaseViewModel
	{
		[ObservableProperty]
		private string _productName;
		
		[ObservableProperty]
		[Required(ErrorMessage = "Please enter your user name.")]
		private string _name;
		
		[ObservableProperty]
		private string _password;

		/// <summary>
		/// Gets or sets the application version to display on the form.
		/// </summary>
		public string CopyrightVersionText { get; }

		private readonly Version _appVersion;
		/// <summary>
		/// Stays null when the parameterless constructor is used alone, which is why every log call
		/// goes through the null-conditional operator.
		/// </summary>
		private readonly ILogger<LoginViewModel> _logger;

		public LoginViewModel(ILogger<LoginViewModel> logger)
			: this()
		{
			_logger = logger;

			SfSkinManager.ApplicationTheme = new Theme("Office2019Colorful");
			CogTheme.ChangeTheme("Office2019Colorful");
		}

		/// <summary>
		/// Shared between loading and login: OnLoadedAsync replaces and fills it from the update
		/// service, and DoUserLogin offers database updates to admins only when its GaltezaVersions
		/// list is not empty.
		/// </summary>
		private CheckVersionResults _checkVersionResults = new();

		public LoginViewModel()
		{
			var assembly = Assembly.GetExecutingAssembly();

			var copyrightAttribute = (AssemblyCopyrightAttribute?)assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0];
			
			_appVersion = assembly.GetName().Version;

			// Set copyright and version number pieces in on the form
			CopyrightVersionText = copyrightAttribute.Copyright
				+ (_appVersion != null
					?
					$"{Environment.NewLine}Version {_appVersion.Major}.{_appVersion.Minor} (build {_appVersion.Build})"
					: null);
		}
		
		#region LoginClick
		/// <summary>
		/// Performs user login
		/// </summary>
		[RelayCommand]
		private Task LoginClickedAsync()
		{
			// The typed password is encoded here before login, so DoUserLogin always receives an
			// encoded value; the Active Directory path passes the stored PasswordHash instead.
			return DoUserLogin(SecurityRepository.EncodePassword(Password), Name);
		}
		#endregion

		#region CancelClick
		/// <summary>
		/// Closes the login window
		/// </summary>
		[RelayCommand]
		private void CancelClicked()
		{
			// Closing the login window here ends the login attempt without calling DoUserLogin.
			WpfWindow.Close();
		}
		#endregion

		#region AuthenticateUserToActiveDirectory
		/// <summary>
		/// Validates the SQL Server version and that the database connection exists on this computer.
		/// </summary>
		private async static Task ValidateConnectionSettings(ISqlInterfaceCalls wahooConnection, int minSqlServerVersion)
		{
			// A null result means the version could not be read and only a message is shown; false
			// shows a warning and requests shutdown, but the method does not return there, so the
			// DSN checks below still run.
			var sqlVersionGood = await StaticCode.IsSqlServerMinVersion(wahooConnection, minSqlServerVersion);
			if(!sqlVersionGood.HasValue)
			{
				WpfMessageBox.Show(null, "There was an issue determining the current SQL Server version.", "Issue finding the current SQL Server version", MessageBoxButton.OK, MessageBoxImage.Error);
			}
			else if(!sqlVersionGood.Value)
			{
				WpfMessageBox.Show(null, "The current SQL Server is older than SQL Server 2019 and will not be supported by WelraBex after 12/1/2024. Please upgrade to the current version of SQL Server.", "SQL Server not supported", MessageBoxButton.OK, MessageBoxImage.Warning);
				Application.Current.Dispatcher.Invoke(() =>
				{
					Application.Current.Shutdown();
				});
			}

			// The DSN is looked up first in the machine-wide registry, using the 64-bit flag of
			// the running system, and then in the current user's registry with that flag false;
			// finding it in either returns without further action.
			if(OdbcManager.DsnExists("COGMSDB", Microsoft.Win32.Registry.LocalMachine, Environment.Is64BitOperatingSystem))
				return;
			if(OdbcManager.DsnExists("COGMSDB", Microsoft.Win32.Registry.CurrentUser, false))
				return;
			// Reached only when neither registry has the DSN: the user is told, ClientPrep.exe is
			// started from the base application directory (an empty base gives a relative path),
			// and the application is shut down.
			WpfMessageBox.Show(null, "The database connection information does not exist on this computer. WelraBex will now launch the program to create the database connection.", "Missing database connection", MessageBoxButton.OK, MessageBoxImage.Warning);
			var processInfo = new ProcessStartInfo()
			{
				FileName = Path.Combine(GaltezaLocalFilePaths.BaseAppDirectoryPath ?? string.Empty, "ClientPrep.exe"),
				WorkingDirectory = Path.Combine(GaltezaLocalFilePaths.BaseAppDirectoryPath ?? string.Empty)
			};
			Process.Start(processInfo);
			// Shutdown is invoked through the application dispatcher so it runs on the UI thread
			// whatever thread this async method resumes on.
			Application.Current.Dispatcher.Invoke(() =>
			{
				Application.Current.Shutdown();
			});
		}
		
		/// <summary>
		/// Authenticates the user if Active Directory Single Sign On has been set up.
		/// </summary>
		private async Task AuthenticateUserToActiveDirectory()
		{
			// The busy indicator is hidden on every exit path: the not-in-domain return, the
			// no-match case, or the finally of DoUserLogin after a mapped login.
			ShowBusy("Preparing login environment");
			try
			{
				Domain.GetComputerDomain();
			}
			catch (ActiveDirectoryObjectNotFoundException)
			{
				// The computer is not part of a domain, don't complete the login
				HideBusy(true);
				return;
			}

			// Get the full list of users that are mapped to Active Directory users
			var usersTable = new WahooTable<Users>();

			try
			{
				// Sets up the table before the query reads all users; the matching below is done
				// in memory on the loaded rows.
				WahooTableConfiguration<Users>(usersTable);
				await usersTable.PrepareWahooQueryAndReadResults("select * from users");

				// Compares each row's MappedUser with the current Windows principal's user
				// principal name using ordinal, case-sensitive equality.
				var currentAdUser = usersTable.Rows.FirstOrDefault(usr => string.Equals(usr.MappedUser, UserPrincipal.Current.UserPrincipalName));
				if(currentAdUser?.MappedUser != null)
				{
					// Login proceeds only when the thread principal is authenticated and IsInRole
					// returns true for the mapped name; otherwise the busy indicator is hidden and
					// the user logs in by hand.
					if (System.Threading.Thread.CurrentPrincipal?.Identity?.IsAuthenticated == true && System.Threading.Thread.CurrentPrincipal.IsInRole(currentAdUser.MappedUser))
					{
						// The stored hash is passed as the password and the stored user name as
						// the user name, so DoUserLogin can validate without any typed input.
						await DoUserLogin(currentAdUser.PasswordHash, currentAdUser.UserName);
						return;
					}
				}
				HideBusy();
			}
			finally
			{
				usersTable?.Dispose();
			}
		}
		#endregion

		#region ClearUserMenuMonitor
		/// <summary>
		/// Removes this computer's rows from the MenuLockMonitor table after a successful login;
		/// single quotes in the machine name are doubled so the name stays inside the SQL string
		/// literal.
		/// </summary>
		private async Task ClearUserMenuMonitor()
		{
			using WahooORM.DirectSqlCalls wahooConn = new(StaticData.GetConnectionString(false));

			var query =
				$"DELETE FROM {nameof(MenuLockMonitor)} " +
				$"WHERE MachineName = '{SecurityRepository.GetMachineName()?.Replace("'", "''")}'";
			await wahooConn.ExecuteNonQueryAsync(query, 0, false);
		}
		#endregion

		#region DoUserLogin
		/// <summary>
		/// Performs user login
		/// </summary>
		private async Task DoUserLogin(string password, string userName)
		{
			// Every exit path, including early returns, hides the busy indicator in the finally
			// block; an exception also logs, shows the error and closes the window.
			try
			{
				// Turn on wait cursor
				ShowBusy("Verifying your credentials");

				//Check to see if the user is the admin user
				if(Name == "Admin")
				{
					// The Admin branch checks the bound Name and Password properties rather than
					// the method arguments, comparing the typed text with a value computed from
					// the current date and hour.
					if (Password == CogMsdbHelpers.GetAdminPassword(DateTime.Now, DateTime.Now.Hour))
					{
						HideBusy();

						// Admin gets a fixed user id of 99999, a fixed name and font size, and a
						// login history entry before the menu entries are built.
						StaticData.GaltezaUserId = 99999;
						StaticData.GaltezaUserName = "Admin";
						AppSettings.UsrFontSize = 14.667;
						
						await ActivityLogger.WriteLoginHistory(99999, (int)UserStatusType.SuccessfulLogin, WahooConnection).ConfigureAwait(false);
						// Adds a Security Manager menu entry with full view, change and delete
						// rights and a Monitor User Menus child, so the security window opened
						// next can be used.
						var itm = new Galteza.Data.Tables.MenuItem()
						{
							CanView = true,
							CanChange = true,
							CanDelete = true,
							MenuIdentifier = (int)MenuItems.SecurityManager,
							MenuItems = new SynchronizedObservableCollection<Galteza.Data.Tables.MenuItem>()
							{
								new ()
								{
									CanView = true,
									CanChange = true,
									CanDelete = true,
									MenuIdentifier = (int)MenuItems.MonitorUserMenus
								}
							}
						};

						StaticCode.UserMenuList.Add(itm);
						
						// The window is opened through the application dispatcher because the
						// awaited call above uses ConfigureAwait(false) and may leave this method
						// on a worker thread.
						Application.Current.Dispatcher.Invoke(new Action(() =>
						{
							GaltezaWindowService.CogShowWindow<GaltezaSecurityWindow>(WpfWindow, "admin");
						}));
						return;
					}
					
					WpfMessageBox.Show(WpfWindow, "Incorrect admin password.", "Login Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
					return;
				}

				// Find the user in the Users table
				var loginUsr = await SecurityRepository.LoginUserAsync(WahooConnection, userName, password);
				// A null result means no matching user was found, and the message names the bound
				// Name property.
				if (loginUsr == null)
				{
					WpfMessageBox.Show(WpfWindow, $"The username {Name} is incorrect.",
						"Login Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
					return;
				}

				// LoginStatus is cast to UserStatusType; each status other than SuccessfulLogin
				// only shows a message or dialog and leaves the login window open.
				switch ((UserStatusType)loginUsr.LoginStatus)
				{
					case UserStatusType.SuccessfulLogin:
						// Get a reference to this user and populate the static
						// data fields with this user's information
						var usr = await SecurityRepository.FindUserAsync(WahooConnection, loginUsr.UserID);

						// When FindUserAsync returns null, none of the user fields are set, but
						// settings still load below using the current StaticData.GaltezaUserId.
						if (usr != null)
						{
							// Password age is checked only for users with the policy on and a
							// recorded last change, and only when SysDaysToResetPassword is above
							// zero.
							if (usr.EnforcePwdPolicy && usr.LastPWChange != null)
							{
								var maxAgeMonths = AppSettings.SysDaysToResetPassword;
								if (maxAgeMonths > 0)
								{
									// The setting is added as days: with a value of 90 and a last
									// change 100 days ago, the reset date has passed and the user
									// must change the password.
									var resetDate = usr.LastPWChange.Value.AddDays(maxAgeMonths);
									if (DateTime.Today >= resetDate.Date)
									{
										WpfMessageBox.Show(WpfWindow,
											$"Your password has expired, please change your password now.",
											"Password Expired",
											MessageBoxButton.OK, MessageBoxImage.Warning);

										{
											var parms = new object[] { loginUsr.UserID, false };
											// Closing the change-password dialog without a true
											// result stops the login; the second parameter passed
											// here is false, unlike the PasswordExpired case
											// below.
											if (GaltezaWindowService.CogShowDialog<ChangePasswordWindow>(WpfWindow, parms) != true)
												return;
										}
									}
								}
							}

							// These static values identify the signed-in user to the rest of the
							// application and must be set before LoadSettings, which reads
							// GaltezaUserId.
							StaticData.GaltezaUserId = loginUsr.UserID;
							StaticData.GaltezaUserName = usr.UserName;

							StaticData.GaltezaUserFirstName = usr.Firstname;
							StaticData.GaltezaUserLastName = usr.Lastname;
							StaticData.GaltezaUserFullName = usr.FullName;
							
							StaticData.GaltezaUserIsAdmin = usr.IsAdmin;
							StaticData.GaltezaUserPermissions = loginUsr.Permissions;

							StaticCode.UserSuppressMessages = usr.ConfirmationPreferences;

							await SecurityRepository.SetUserLoggedInStatusAsync(WahooConnection);
							
							// Runs after the logged-in status is set and clears menu lock rows
							// left for this computer.
							await ClearUserMenuMonitor();
						}

						// Loads the user's own settings, unlike the system settings loaded with id
						// 0 during OnLoadedAsync.
						await AppSettings.LoadSettings(StaticData.GaltezaUserId, WahooConnection);

						// The accent color from the user's settings sets the window title brush
						// used by the application resources.
						Application.Current.Resources["WindowTitleColorBrush"] = new SolidColorBrush(Utils.GetColorFromHexString(AppSettings.UsrCurrentAccentColor));

						CogApplication.UseOnlineHelp = AppSettings.UsrUseOnlineHelpOnly;

						// Check for any Database updates
						if (StaticData.GaltezaUserIsAdmin && _checkVersionResults.GaltezaVersions.Count > 0 )
						{
							// Database updates are offered only to admin users, and only if
							// OnLoadedAsync already filled the version list.
							await UpdateManager.CheckForDatabaseUpdates(WpfWindow, _logger, WahooConnection, _checkVersionResults);
						}

						if (string.IsNullOrEmpty(AppSettings.UsrCurrentTheme))
							AppSettings.UsrCurrentTheme = "Office2019Colorful";

						// Known theme names are kept as they are; any other value, such as a
						// misspelled name, is replaced by Office2019Colorful before it is applied.
						switch (AppSettings.UsrCurrentTheme)
						{
							case "MaterialDark":
							case "MaterialDarkBlue":
							case "MaterialLight":
							case "MaterialLightBlue":
							case "Office2019Black": break;
							case "Office2019White": break;
							case "Office2019Colorful": break;
							case "Office2019DarkGray": break;
							case "Office2019HighContrast":break;
							case "Office2019HighContrastWhite":break;
							case "SystemTheme":break;
							case "Windows11Dark":break;
							case "Windows11Light":break;
							default:
								AppSettings.UsrCurrentTheme = "Office2019Colorful";
								break;
						}
						// Both the Syncfusion skin manager and CogTheme get the same theme name so
						// the two libraries stay in step.
						SfSkinManager.ApplicationTheme = new Theme(AppSettings.UsrCurrentTheme);
						CogTheme.ChangeTheme(AppSettings.UsrCurrentTheme);
						
						// The main menu becomes the application's main window before the login
						// window closes, so closing the login window does not leave the
						// application with no main window.
						Application.Current.MainWindow = GaltezaWindowService.CogShowWindow<MainMenu>(null);

						WpfWindow.Close();
						break;

					case UserStatusType.PasswordChanged:
						WpfMessageBox.Show(WpfWindow, $"The username {Name} is incorrect.",
							"Login Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
						break;
					case UserStatusType.Disabled:
						WpfMessageBox.Show(WpfWindow, $"The username {Name} has been disabled by the security administrator.",
							"Login Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
						break;
					case UserStatusType.PasswordExpired:
						// Unlike the expiry found in the successful branch, this passes true as
						// the second parameter, and the dialog's result is not checked.
						var resetPwdParms = new object[] { loginUsr.UserID, true };
						GaltezaWindowService.CogShowDialog<ChangePasswordWindow>(WpfWindow, resetPwdParms);
						break;
					case UserStatusType.IncorrectPassword:
						WpfMessageBox.Show(WpfWindow, $"The password you entered for the username {Name} is incorrect.",
							"Login Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
						break;
					default:
						WpfMessageBox.Show(WpfWindow, "There was an issue locating your username and password.",
							"Login Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
						break;
				}
			}
			catch (Exception exx)
			{
				// The window closes after any unexpected error during login, so the user must
				// restart to try again.
				HideBusy(true);
					_logger?.LogError(exx, " There was a problem logging into WelraBex.");
					WpfMessageBox.Show(WpfWindow, "There was a problem logging into WelraBex.", "Login failed", MessageBoxButton.OK, MessageBoxImage.Error, ex: exx);
					WpfWindow.Close();
			}
			finally
			{
				HideBusy();
			}
			
		}
		#endregion

		/// <summary>
		/// Runs when the window loads and goes through the startup checks in order; most failures
		/// set IsLoadedCompleted and close the window, while an early return from the update
		/// section leaves the window open for a manual login.
		/// </summary>
		public override async Task OnLoadedAsync(Object passed)
		{
			try
			{
				ShowBusy("Verifying Local Data");

				// Get the current database version
				try
				{
					// The base loading runs first, before the connection checks below use
					// WahooConnection.
					await base.OnLoadedAsync(passed);

					// The minimum SQL Server version passed here is 15; a failing check can shut
					// the application down.
					await ValidateConnectionSettings(WahooConnection, 15);

					App.SkipCloseConfirmation = false;

					// Check to see if there is an Update scheduled

					var updTime = await NamedPairController.GetValue("GaltezaUpdate", "StartDate", WahooConnection);
					// Any stored value for the GaltezaUpdate start date blocks loading, whatever
					// the date is.
					if (updTime != null)
					{
						WpfMessageBox.Show(WpfWindow, "The server is currently being updated by your administrator. Please try loading WelraBex again after the administrator has finished applying the server updates.",
							"WelraBex",
							MessageBoxButton.OK, MessageBoxImage.Warning);
						IsLoadedCompleted = true;
						WpfWindow.Close();
						return;
					}

					// Loads system-level settings with user id 0 so the fiscal year values and the
					// single sign-on flag are available before any user logs in.
					await AppSettings.LoadSettings(0, WahooConnection);

					Galteza.Data.Common.StaticData.SysFiscalYearStartDate = AppSettings.SysFiscalYearStartDate;
					Galteza.Data.Common.StaticData.SysFiscalYearStartMonthNumber = AppSettings.SysFiscalYearStartMonthNumber;

					StaticData.ActivationCode = await LicenseController.GetLicenseKey();

					// An empty or missing activation key opens the license dialog and then closes
					// the login window, whatever the dialog's result.
					if(string.IsNullOrEmpty(StaticData.ActivationCode))
					{
						WpfMessageBox.Show(WpfWindow, "Activation key not found. Please activate this product and try again.", "WelraBex", MessageBoxButton.OK,
							MessageBoxImage.Warning);

						GaltezaWindowService.CogShowDialog<ApplyLicenseWindow>(WpfWindow);

						IsLoadedCompleted = true;
						WpfWindow.Close();
						return;
					}

					await StaticCode.GetCurrentDatabaseVersion(WahooConnection);
					
				}
				catch (Exception exx)
				{
					WpfMessageBox.Show(WpfWindow, "There was a problem starting WelraBex.", "Error Starting",
						MessageBoxButton.OK, MessageBoxImage.Error, ex: exx);
					IsLoadedCompleted = true;
					WpfWindow.Close();
					return;
				}

				// When the database version read above differs from the one value this client
				// accepts, the user may only update or quit; both choices close the window.
				if(Common.StaticCode.CurrentDatabaseVersion != 8121 )
				{
					if (WpfMessageBox.Show(WpfWindow,
							$"The client version of WelraBex currently installed does not support the current server version you have. WelraBex client needs to be updated in order to continue working.{Environment.NewLine}Would you like to update your client to a compatible version now?",
							$"WelraBex - {StaticCode.CurrentDatabaseVersion}",
							MessageBoxButton.YesNo,
							MessageBoxImage.Warning) == MessageBoxResult.Yes)
					{
						try
						{
							_checkVersionResults = new();
							// The first call fills the list of available versions; a false result
							// closes the window without a message.
							if (!await UpdateManager.CheckForUpdates(WpfWindow, _logger, WahooConnection, _checkVersionResults))
							{
								IsLoadedCompleted = true;
								WpfWindow.Close();
								return;
							}

							if (_checkVersionResults.GaltezaVersions.Count == 0)
							{
								WpfMessageBox.Show(WpfWindow, "There was a problem getting the available versions.", "WelraBex", MessageBoxButton.OK, MessageBoxImage.Error);
								IsLoadedCompleted = true;
								WpfWindow.Close();
								return;
							}

							// Picks the client release that matches the server's database version;
							// no match stops the update.
							_checkVersionResults.UpdateVersion = _checkVersionResults.GaltezaVersions.FirstOrDefault(fd => fd.GaltezaDb == StaticCode.CurrentDatabaseVersion);

							if (_checkVersionResults.UpdateVersion == null)
							{
								WpfMessageBox.Show(WpfWindow, "Problem locating the version of the software required to install.", "WelraBex", MessageBoxButton.OK, MessageBoxImage.Error);
								IsLoadedCompleted = true;
								WpfWindow.Close();
								return;
							}
							
							_checkVersionResults.UpdateMode = UpdateManager.UpdateMode.Full;
							
							// The second call runs in Full mode with the chosen version before the
							// update window is shown.
							if (!await UpdateManager.CheckForUpdates(WpfWindow, _logger, WahooConnection, _checkVersionResults))
							{
								WpfMessageBox.Show(WpfWindow, "There was a problem checking for updates.", "WelraBex", MessageBoxButton.OK, MessageBoxImage.Error);
								IsLoadedCompleted = true;
								WpfWindow.Close();
								return;
							}

							GaltezaWindowService.CogShowDialog<UpdateWindow>(null, _checkVersionResults);
						}
						catch (Exception exx)
						{
							WpfMessageBox.Show(WpfWindow, "There was a problem checking for updates.", "Error Checking For Updates", MessageBoxButton.OK, MessageBoxImage.Error, ex: exx);
						}
					}

					IsLoadedCompleted = true;
					WpfWindow.Close();
					return;
				}

				// Check for critical files and edit them if needed.  Missing files means the client is
				// trying to do a first run and/or run a new updated version of VelleNor
				if (!File.Exists(GaltezaLocalFilePaths.GlobalSettingsReportDataFilePath))
				{
					try
					{
						WpfMessageBox.Show(WpfWindow, "There are critical files missing, attempting to update the system from the internet.", "Critical Files Missing", MessageBoxButton.RetryCancel, MessageBoxImage.Error, MessageBoxResult.OK, 3);

						var checkVersionResults = new CheckVersionResults();

						if (await UpdateManager.CheckForUpdates(WpfWindow, _logger, WahooConnection, checkVersionResults))
						{
							checkVersionResults.UpdateMode = UpdateManager.UpdateMode.Silent;
							GaltezaWindowService.CogShowDialog<UpdateWindow>(null, checkVersionResults);
						}
					}
					catch (Exception exx)
					{
						WpfMessageBox.Show(WpfWindow, "There was an unexpected problem checking for updates.", "Error Checking For Updates", MessageBoxButton.OK, MessageBoxImage.Error, ex: exx);
					}

					IsLoadedCompleted = true;
					WpfWindow.Close();
					return;
				}

				StaticCode.LicensedProduct = LicenseController.GetProductFromLicenseCode();

				// Maps the licensed product to its display name; any other value throws, which the
				// outer catch reports as a load error and then closes the window.
				ProductName = StaticCode.LicensedProduct switch
				{
					DravelorProducts.Unknown => string.Empty,
					DravelorProducts.Municipal => "Municipal",
					DravelorProducts.Highway => "Highway",
					DravelorProducts.StateTruckline => "State Trunkline",
					DravelorProducts.UtilAbility => "UtilAbility",
					_ => throw new ArgumentOutOfRangeException($"{nameof(StaticCode.LicensedProduct)}", "Invalid value for product"),
				};

				if (string.IsNullOrEmpty(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)))
				{
					WpfMessageBox.Show(WpfWindow, $"The location of the My Documents folder cannot be found or is invalid.{Environment.NewLine}This can be the result of redirecting the My Documents folder to a server that does not exist anymore.{Environment.NewLine}Please contact your computer tech support staff for help in correcting the My Documents location.", "Invalid my documents folder", MessageBoxButton.OK, MessageBoxImage.Error);
					// ExitCommand runs but the method does not return here, so loading continues
					// to the next check.
					ExitCommand.Execute(null);
				}

				if (string.IsNullOrEmpty(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)))
				{
					WpfMessageBox.Show(WpfWindow, $"The file path to the Application Data folder cannot be found or is invalid.{Environment.NewLine}Please contact your computer tech support staff for help with repairing Windows.", "Invalid application data folder", MessageBoxButton.OK, MessageBoxImage.Error);
					ExitCommand.Execute(null);
				}

				if (AppSettings.SysEnableActiveDirectorySingleSignOn == true)
				{
					await AuthenticateUserToActiveDirectory();

					// A single sign-on login has set the user and opened the main menu, so this
					// window closes and loading stops here.
					if (StaticData.GaltezaUserId != 0)
					{
						IsLoadedCompleted = true;
						WpfWindow.Close();
						return;
					}
				}

				// With no rows in Users, the security window opens with a full-rights Security
				// Manager menu so a first user can be created; loading then continues.
				if (await WahooConnection.ExecuteScalerAsync<int>("SELECT COUNT(UserId) from Users") <= 0)
				{
					WpfMessageBox.Show(WpfWindow, $"There are no users currently set up.{Environment.NewLine}Please click OK to start creating the first user.", "No users created", MessageBoxButton.OK, MessageBoxImage.Information);

					var itm = new Galteza.Data.Tables.MenuItem()
					{
						CanView = true,
						CanChange = true,
						CanDelete = true,
						MenuIdentifier = (int)MenuItems.SecurityManager,
						MenuItems = new SynchronizedObservableCollection<Galteza.Data.Tables.MenuItem>()
						{
							new ()
							{
								CanView = true,
								CanChange = true,
								CanDelete = true,
								MenuIdentifier = (int)MenuItems.MonitorUserMenus
							}
						}
					};
					StaticCode.UserMenuList.Add(itm);
					
					GaltezaWindowService.CogShowWindow<GaltezaSecurityWindow>(this, "nousers");
				}

				using var groupTable = new WahooTable<UserGroups>(WahooConnection);
				await groupTable.PrepareWahooQueryAndReadResults("SELECT * FROM UserGroups WHERE Name='All Access'");
				var allAccessGroup = groupTable.Rows.FirstOrDefault();
				if (allAccessGroup != null)
				{
					// Builds a mask of MenuItemPermissionByteArraySize bytes, each set to 11, and
					// a report mask of 600 bytes, each set to 255; a group mask is replaced only
					// when it differs.
					byte[] mask = new byte[SecurityRepository.MenuItemPermissionByteArraySize];
					Array.Fill(mask, (byte)11);
					if (!allAccessGroup.Mask.SequenceEqual(mask))
					{
						allAccessGroup.Mask = mask;
					}
					
					byte[] repMask = new byte[600];
					Array.Fill(repMask, (byte)255);
					if (!allAccessGroup.ReportMask.SequenceEqual(repMask))
					{
						allAccessGroup.ReportMask = repMask;
					}
					
					// UpdateAsync runs whenever the All Access group exists, even if neither mask
					// changed.
					await groupTable.UpdateAsync();
				}

				try
				{
					var manifestPath = Path.Combine(GaltezaLocalFilePaths.CommonAppDataPath, "Manifest.xml");
					if (File.Exists(manifestPath))
					{
						var fileDate = File.GetLastWriteTime(manifestPath);
						// A manifest written today skips the temp cleanup and update check and
						// leaves the window open for login.
						if(fileDate.Date == DateTime.Today)
						{
							return;
						}
					}

					var tempFilePath = GaltezaLocalFilePaths.LocalAppDataTempPath;
					var dirExists = true;

					// A failure to check the temp directory counts as missing, so cleanup is
					// skipped rather than stopping the load.
					try
					{
						dirExists = Directory.Exists(tempFilePath);
					}
					catch (Exception)
					{
						dirExists = false;
					}

					if (dirExists)
					{
						try
						{
							var files = Directory.GetFiles(tempFilePath);

							foreach (var file in files)
							{
								// Files that fail to delete are ignored, so one locked file does
								// not stop the rest from being removed.
								try
								{
									File.Delete(file);
								}
								catch
								{
								}
							}
						}
						catch (Exception)
						{
							
						}
					}

					// The shared results are replaced here so that DoUserLogin later sees the
					// versions from this check.
					_checkVersionResults = new();

					if (!await UpdateManager.CheckForUpdates(WpfWindow, _logger, WahooConnection, _checkVersionResults))
					{
						return;
					}

					if (_checkVersionResults.GaltezaVersions.Count == 0)
					{
						WpfMessageBox.Show(WpfWindow, "There was a problem determining the available versions.", "WelraBex", MessageBoxButton.OK, MessageBoxImage.Error);
						return;
					}

					_checkVersionResults.UpdateVersion = _checkVersionResults.GaltezaVersions.FirstOrDefault(fd => fd.GaltezaDb == StaticCode.CurrentDatabaseVersion);

					if (_checkVersionResults.UpdateVersion == null)
					{
						WpfMessageBox.Show(WpfWindow, "Problem locating the version of the software required to install.", "WelraBex", MessageBoxButton.OK, MessageBoxImage.Error);
						return;
					}

					var appVersion = _appVersion?.ToString();

					if (!string.Equals(_checkVersionResults.UpdateVersion?.GaltezaVersion, appVersion, StringComparison.OrdinalIgnoreCase) &&
							WpfMessageBox.Show(WpfWindow, $"A new version of the WelraBex client is available.{Environment.NewLine}Would you like to update now?", "WelraBex",
							MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
					{
						_checkVersionResults.UpdateMode = UpdateManager.UpdateMode.Full;
						if (!await UpdateManager.CheckForUpdates(WpfWindow, _logger, WahooConnection, _checkVersionResults))
						{
							WpfMessageBox.Show(WpfWindow, "There was a problem checking for updates.", "WelraBex", MessageBoxButton.OK, MessageBoxImage.Error);
							return;
						}
						GaltezaWindowService.CogShowDialog<UpdateWindow>(null, _checkVersionResults);

						IsLoadedCompleted = true;
						WpfWindow.Close();
						return;
					}
					
					// Without a client version change, any rows in the remote file table start a
					// silent update, after which the login window stays open.
					if (_checkVersionResults.RemoteTable.Rows.Count > 0)
					{
						WpfMessageBox.Show(WpfWindow, "Detected that your local client files are out of date, attempting to update the system from the internet.", "Out of date files", MessageBoxButton.RetryCancel, MessageBoxImage.Information, MessageBoxResult.OK, 3);
						_checkVersionResults.UpdateMode = UpdateManager.UpdateMode.Silent;
						GaltezaWindowService.CogShowDialog<UpdateWindow>(null, _checkVersionResults);
					}
				}
				catch (Exception exx)
				{
					WpfMessageBox.Show(WpfWindow, "There was a problem checking for updates.", "Error Checking For Updates", MessageBoxButton.OK, MessageBoxImage.Error, ex: exx);
				}
			}
			catch (Exception exx)
			{
				// Any error not caught by the inner handlers, such as an unknown licensed product,
				// closes the login window.
				WpfMessageBox.Show(WpfWindow, "Unable to load the login window.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, ex: exx);
				IsLoadedCompleted = true;
				WpfWindow.Close();
			}
			finally
			{
				// Runs after every path, including the early returns from the update section, so
				// the busy indicator never stays visible.
				HideBusy();
			}
		}

	}
}
