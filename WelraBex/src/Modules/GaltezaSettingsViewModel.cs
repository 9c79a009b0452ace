/*
 * Backs the settings window. It loads per-user and shared application settings, email profiles,
 * payroll lookup lists, the IP whitelist, event-notification choices, document-storage options and
 * confirmation-message preferences, and lets the user edit them through bound properties and
 * commands. OnLoadedAsync fills everything from the database and the named-pair store. DoneAsync
 * validates the input, saves it in a fixed order and closes the window, and OnClosingAsync then
 * reloads AppSettings and applies the accent colour to the title brush. Application settings are
 * moved by reflection: each public property of AppSettingsForBinding is matched by name to a
 * GaltezaSettings row and converted to and from its stored string. The class reads and updates
 * shared state in StaticData, StaticCode and AppSettings.
 */
using BlackBoxEmail;
using BlackBoxEmail.Providers;
using CogUiFramework.CogUiBase;
using CogUiFramework.Services;
using CogUiFramework.CogUiBase.CogWindow;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MailKit.Security;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Controllers;
using Galteza.Data.Converters;
using Galteza.Data.Enums;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using WelraBex.Common;
using WelraBex.Modules.SharedView;
using WelraBex.Modules.Tools;
using SharedCode;
using Syncfusion.SfSkinManager;
using Syncfusion.Themes.MaterialDarkBlue.WPF;
using Syncfusion.Themes.Office2019Black.WPF;
using Syncfusion.UI.Xaml.Grid;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Xml.Serialization;
using Syncfusion.Windows.Tools.Controls;
using WahooORM;
using Window = System.Windows.Window;
using Employees = Galteza.Data.Tables.PrFile;

namespace WelraBex.Modules;

public partial class GaltezaSettingsViewModel : GaltezaBaseViewModel
{
    /// <summary>
    /// Holds the selection that was current before NewEmailProfile replaced it.
    /// CancelNewEmailProfile puts it back, so cancelling a new profile returns the user to the
    /// profile they were looking at.
    /// </summary>
    private EmailProfiles _previousSelectedEmailProfile;

    /// <summary>
    /// Holds only the distinct PRYear values, newest first, as read in OnLoadedAsync. Like the
    /// other tables, it is configured there before it is queried.
    /// </summary>
    public WahooORM.WahooTable<PRW2> PrW2Table { get; } = new WahooORM.WahooTable<PRW2>();
    /// <summary>
    /// Holds the current user's own email profiles plus every shared profile. All add,
    /// authenticate, validate, save and delete steps work on these rows.
    /// </summary>
    public WahooORM.WahooTable<EmailProfiles> EmailProfilesTable { get; } = new WahooORM.WahooTable<EmailProfiles>();
    /// <summary>
    /// Accent colour picked in the window. It starts transparent and is replaced from AppSettings
    /// on load. Done writes its text form into one settings row, and OnClosingAsync uses it to
    /// rebuild the title brush.
    /// </summary>
    [ObservableProperty] private Color _selectedColor  = Colors.Transparent;
    /// <summary>
    /// Set only by DoneAsync. It tells OnClosingAsync to put back the fiscal-year start date it
    /// captured before reloading settings; after Cancel this stays false and the date is not
    /// restored.
    /// </summary>
    private bool _holdFiscalYearDate;
    /// <summary>
    /// Payroll types, read with only the id, code and description columns.
    /// </summary>
    [ObservableProperty] private WahooORM.WahooTable<PRTypes> _payrollTypeList = new WahooORM.WahooTable<PRTypes>();

    /// <summary>
    /// Holds one entry per menu item whose confirmation messages can be suppressed.
    /// LoadSuppressMessageSettings fills it from stored bytes, and SaveConfirmationMessageSettings
    /// turns each entry back into a byte.
    /// </summary>
    public ObservableCollection<SuppressMessageSettings> UserSuppressMessageSettings { get; } = new ObservableCollection<SuppressMessageSettings>();

    /// <summary>
    /// Holds the GaltezaSettings rows for user 0 and for the current user. The load and save
    /// methods map these rows to BindAppSettings properties by name, preferring the user's own row.
    /// </summary>
    private readonly WahooORM.WahooTable<GaltezaSettings> _appSettingsTable = new WahooORM.WahooTable<GaltezaSettings>();
    
    /// <summary>
    /// May be null, because the parameterless constructor passes null. Every use therefore goes
    /// through the null-conditional operator.
    /// </summary>
    private readonly ILogger<GaltezaSettingsViewModel> _logger;

    /// <summary>
    /// Assigned from StaticCode.UserMenuList during load.
    /// </summary>
    [ObservableProperty] private SynchronizedObservableCollection<MenuItem> _userMenuCategories = new SynchronizedObservableCollection<MenuItem>();
    
    /// <summary>
    /// Each change raises notifications for HasSelectedEmailProfile and IsAddingNewEmailProfile, so
    /// controls bound to those flags refresh.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasSelectedEmailProfile), nameof(IsAddingNewEmailProfile))]
    private EmailProfiles _selectedEmailProfile;

    public bool HasSelectedEmailProfile => SelectedEmailProfile is not null;
    /// <summary>
    /// True while the selected profile has not yet been stored, and false when nothing is selected.
    /// </summary>
    public bool IsAddingNewEmailProfile => SelectedEmailProfile?.IsNewRecord() ?? false;
    /// <summary>
    /// Themes offered in the theme picker, built once in the constructor.
    /// </summary>
    [ObservableProperty] private ObservableCollection<CogTheme> _cogThemes;

    [ObservableProperty] private string _helpContextId = "460";

    /// <summary>
    /// Entries shown in the whitelist grid. Done joins them into one comma-separated string under
    /// the MyWork Whitelist key, and load splits that string back into entries.
    /// </summary>
    [ObservableProperty] private ObservableCollection<WhitelistEntry> _ipWhitelist = new ObservableCollection<WhitelistEntry>();

    /// <summary>
    /// Text typed for a new whitelist entry. AddIpToWhitelist strips it, adds it and then clears
    /// it.
    /// </summary>
    [ObservableProperty] private string _ipWhitelistEdit;

    /// <summary>
    /// Fixed list of employee date fields, each paired with a display label. FieldName is the value
    /// stored in the SupervisorEvents and EmployeeEvents lists, so a stored name must match one of
    /// these nameof results exactly to restore its tick on load.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<EmployeeEventSettingForMyWork> _eventSettingList = new ObservableCollection<EmployeeEventSettingForMyWork>
    {
        new(nameof(Employees.DateOfBirth),               "Birthday"),
        new(nameof(Employees.DateOfHire),                "Anniversary"),
        new(nameof(Employees.LongevityDate),             "Longevity"),
        new(nameof(Employees.EventInsuranceRenewalDate), "Insurance Renewal"),
        new(nameof(Employees.LicExpDate),                "License Exp Date"),
        new(nameof(Employees.EventLicenseRenewalDate),   "License Renewal"),
        new(nameof(Employees.EventNextRaiseDate),        "Next Raise"),
        new(nameof(Employees.EventPerformanceReviewDate),"Performance Review"),
        new(nameof(Employees.EventProbationEndingDate),  "Probation Ending"),
        new(nameof(Employees.EventPromotionEligableDate),"Promotion Eligible"),
        new(nameof(Employees.PhyExpDate),                "Physical Exp Date"),
        new(nameof(Employees.EventUpcomingPhysicalDate), "Physical Date"),
        new(nameof(Employees.EventUpcomingRetirementDate), "Retirement Date"),
        new(nameof(Employees.EventMiscNoteDate),        "Misc Date 1"),
        new(nameof(Employees.EventMiscNote2Date),        "Misc Date 2"),
        new(nameof(Employees.EventMiscNote3Date),        "Misc Date 3"),
        new(nameof(Employees.EventMiscNote4Date),        "Misc Date 4"),
        new(nameof(Employees.EventMiscNote5Date),        "Misc Date 5"),
    };
    
    #region App settings
    
    /// <summary>
    /// StaticData object is an instance of AppSettingsForBinding class that can be bound to properties on the Settings window.
    /// </summary>
    [ObservableProperty] private AppSettingsForBinding _bindAppSettings = new AppSettingsForBinding();

    #endregion

    /// <summary>
    /// Parameterless constructor that chains to the logging one with null, so the view model runs
    /// without a logger.
    /// </summary>
    public GaltezaSettingsViewModel() : this(null!)
    {
    }

    /// <summary>
    /// Stores the logger and builds the theme list. All database loading waits for OnLoadedAsync.
    /// </summary>
    public GaltezaSettingsViewModel(ILogger<GaltezaSettingsViewModel>? logger)
    {
        _logger = logger;

        // Thirteen themes. The Material styles use the Material palette, and the Office 2019 and
        // Windows 11 styles use the Office 2019 palette. VisualStudio2015 gets an empty palette.
        // Enum.GetName and nameof both give the member name, so CogName is always the style's
        // name.
        CogThemes = new ObservableCollection<CogTheme>
        {
            new CogTheme
            {
                CogStyle = Syncfusion.SfSkinManager.VisualStyles.MaterialDark,
                CogName = Enum.GetName(VisualStyles.MaterialDark),
                Pallet = default(MaterialPalette).ToDictionary(),
            },
            new CogTheme
            {
                CogStyle = Syncfusion.SfSkinManager.VisualStyles.MaterialDarkBlue,
                CogName = Enum.GetName(VisualStyles.MaterialDarkBlue),
                Pallet = default(MaterialPalette).ToDictionary(),
            },

            new CogTheme
            {
                CogStyle = Syncfusion.SfSkinManager.VisualStyles.MaterialLight,
                CogName = Enum.GetName(VisualStyles.MaterialLight),
                Pallet = default(MaterialPalette).ToDictionary(),
            },
            new CogTheme
            {
                CogStyle = Syncfusion.SfSkinManager.VisualStyles.MaterialLightBlue,
                CogName = Enum.GetName(VisualStyles.MaterialLightBlue),
                Pallet = default(MaterialPalette).ToDictionary(),
            },
            new CogTheme
            {
                CogStyle = Syncfusion.SfSkinManager.VisualStyles.Office2019Black,
                CogName = Enum.GetName(VisualStyles.Office2019Black),
                Pallet = default(Office2019Palette).ToDictionary(),
            },
            new CogTheme
            {
                CogStyle = Syncfusion.SfSkinManager.VisualStyles.Office2019Colorful,
                CogName = nameof(VisualStyles.Office2019Colorful),
                Pallet = default(Office2019Palette).ToDictionary(),
            },
            new CogTheme
            {
                CogStyle = Syncfusion.SfSkinManager.VisualStyles.Office2019DarkGray,
                CogName = nameof(VisualStyles.Office2019DarkGray),
                Pallet = default(Office2019Palette).ToDictionary(),
            },
            new CogTheme
            {
                CogStyle = Syncfusion.SfSkinManager.VisualStyles.Office2019HighContrast,
                CogName = nameof(VisualStyles.Office2019HighContrast),
                Pallet = default(Office2019Palette).ToDictionary(),
            },
            new CogTheme
            {
                CogStyle = Syncfusion.SfSkinManager.VisualStyles.Office2019HighContrastWhite,
                CogName = nameof(VisualStyles.Office2019HighContrastWhite),
                Pallet = default(Office2019Palette).ToDictionary(),
            },
            new CogTheme
            {
                CogStyle = Syncfusion.SfSkinManager.VisualStyles.Office2019White,
                CogName = nameof(VisualStyles.Office2019White),
                Pallet = default(Office2019Palette).ToDictionary(),
            },
            new CogTheme
            {
                CogStyle = Syncfusion.SfSkinManager.VisualStyles.VisualStudio2015,
                CogName = nameof(VisualStyles.VisualStudio2015),
                Pallet = new Dictionary<int, string>(),
            },
            new CogTheme
            {
                CogStyle = Syncfusion.SfSkinManager.VisualStyles.Windows11Dark,
                CogName = nameof(VisualStyles.Windows11Dark),
                Pallet = default(Office2019Palette).ToDictionary(),
            },
            new CogTheme
            {
                CogStyle = Syncfusion.SfSkinManager.VisualStyles.Windows11Light,
                CogName = nameof(VisualStyles.Windows11Light),
                Pallet = default(Office2019Palette).ToDictionary(),
            }
        };
    }

    [RelayCommand]
    private void ActivateLicense()
    {
        // Shows the license window as a modal dialog owned by this window.
        GaltezaWindowService.CogShowDialog<ApplyLicenseWindow>(WpfWindow);
    }

    [RelayCommand]
    private void Cancel()
    {
        //Check if the user wants to exit the Settings window.
        if (!ShowCancelConfirmation(WpfWindow, "Are you sure you want to cancel?"))
        {
            //User said they don't want to exit. (Clicked No)
            return;
        }

        // Resets the colour to the stored accent before closing. OnClosingAsync then rebuilds the
        // title brush from the saved colour rather than from an unsaved pick.
        SelectedColor = Utils.GetColorFromHexString(Galteza.Data.AppSettings.UsrCurrentAccentColor);
        WpfWindow.Close();
    }

    [RelayCommand]
    private static Task ChangeAccentColorAsync(object? param, CancellationToken token)
    {
        return Task.CompletedTask;
    }

    [RelayCommand]
    private void ChangePassword(object? param)
    {
        // The password dialog receives the current user id and false as its two parameters.
        object[] commandParams = new object[] { StaticData.GaltezaUserId, false };
        GaltezaWindowService.CogShowDialog<Security.ChangePasswordWindow>(WpfWindow, commandParams);
    }

    [RelayCommand]
    private void ChangeTheme(object? param)
    {
        // Only a string theme name is acted on; any other parameter leaves the theme unchanged.
        if (param is not string themeName)
        {
            return;
        }

        // Switches the Syncfusion application theme and then the Cog window theme, so both skins
        // change together.
        SfSkinManager.ApplicationTheme = new Theme(themeName);
        CogUiFramework.CogUiBase.CogWindow.CogTheme.ChangeTheme(themeName);
        // Done saves it, and the next login applies it.
        BindAppSettings.UsrCurrentTheme = themeName;
        // WPF's Color.ToString gives hex text such as #AARRGGBB. That text is parsed back into a
        // Color to build a new title brush.
        Application.Current.Resources["WindowTitleColorBrush"] = new SolidColorBrush(Utils.GetColorFromHexString(SelectedColor.ToString()!));
    }

    [RelayCommand]
    private void ChooseDocManagementDirectory()
    {
        // Single-folder picker. Closing it without choosing a folder leaves DocRootPath unchanged.
        var dialog = new OpenFolderDialog
        {
            Multiselect = false,
            Title = "Select a directory"
        };

        if (dialog.ShowDialog() == true)
        {
            DocRootPath = dialog.FolderName;
        }
    }

    [RelayCommand]
    private void ClearFormSavedPositions()
    {
        // Declining the prompt leaves both the sizes file and the saved-states folder untouched.
        if (!ShowDeleteConfirmation(WpfWindow, "Are you sure you want to clear all of the saved form sizes and positions?"))
        {
            return;
        }

        // File.Delete does nothing when the file does not exist, so clearing works even when
        // nothing was saved yet.
        File.Delete(Path.Combine(GaltezaLocalFilePaths.CommonAppDataPath, "FormSizes.ini"));

        var fullPath = Path.Combine(GaltezaLocalFilePaths.CommonAppDataPath, "SavedFormStates");

        if (Directory.Exists(fullPath))
        {
            // Deleting and recreating the folder leaves it empty but present for later saves.
            Directory.Delete(fullPath, recursive: true);
        }

        Directory.CreateDirectory(fullPath);
    }

    [RelayCommand]
    private async Task DoneAsync()
    {
        try
        {
            // In custom-segment search mode a segment from 1 to 8 must be chosen. For example,
            // null, 0 or 9 stop the save before anything is written or the busy indicator appears.
            if (BindAppSettings is { UsrAccountSearchMode: AccountSearchMode.CustomSegment, UsrAccountSearchSpecificSegment: null or < 1 or > 8 })
            {
                WpfMessageBox.Show(WpfWindow, "Select a specific account segment to start account searches with.", "Cannot Save", icon: MessageBoxImage.Error);

                return;
            }

            ShowBusy("Please wait while your changes are being applied");

            //Save Color Selected
            var selectedAccentColor = _appSettingsTable.Rows.FirstOrDefault(rw => rw.EnumId == 74);

            // Only the settings row with EnumId 74 receives the colour text. If no such row was
            // loaded, the colour is simply not saved.
            if (selectedAccentColor is not null)
            {
                selectedAccentColor.SettingsValue = SelectedColor.ToString();
            }

            // Application settings are written first. They stay saved even if the email-profile
            // check below fails and the window stays open.
            await SaveAppSettingProperties();

            bool isAllEmailProfilesValid = await SaveEmailProfilesAsync();

            if (!isAllEmailProfilesValid)
            {
                //not all email profiles are valid. stop save
                HideBusy(isError: true);
                // Returning here keeps the window open so the user can correct the profile named
                // in the validation message.
                return;
            }

            #region Whitelist

            if (IpWhitelist.Any())
            {
                string serializedWhitelist = string.Join(',', IpWhitelist.Select(wle => wle.IpAddress));
                await NamedPairController.SetValue("MyWork", "Whitelist", serializedWhitelist, WahooConnection);
            }
            else
            {
                await NamedPairController.RemoveValue("MyWork", "Whitelist", WahooConnection);
            }

            #endregion

            #region Event Notifications

            // Joins the FieldName of each event ticked for supervisors with commas. OnLoadedAsync
            // splits the same text to restore the ticks, and with none ticked the key is removed.
            var serializedSupervisors = string.Join(',', EventSettingList.Where(wh => wh.ShowForSupervisor).Select(sel => sel.FieldName));

            if (!string.IsNullOrEmpty(serializedSupervisors))
            {
                await NamedPairController.SetValue("MyWork", "SupervisorEvents", serializedSupervisors, WahooConnection);
            }
            else
            {
                await NamedPairController.RemoveValue("MyWork", "SupervisorEvents", WahooConnection);
            }

            // Employee ticks use the same scheme under their own key.
            var serializedEmployees = string.Join(',', EventSettingList.Where(wh => wh.ShowForEmployee).Select(sel => sel.FieldName));

            if (!string.IsNullOrEmpty(serializedEmployees))
            {
                await NamedPairController.SetValue("MyWork", "EmployeeEvents", serializedEmployees, WahooConnection);
            }
            else
            {
                await NamedPairController.RemoveValue("MyWork", "EmployeeEvents", WahooConnection);
            }

            #endregion

            #region Document Management

            // SelectedFileHostingService is a nullable int, and a null nullable's ToString returns
            // an empty string. With no choice made, the stored type is left as it was.
            string? fileHostingService = SelectedFileHostingService.ToString();

            if (!string.IsNullOrEmpty(fileHostingService))
            {
                await NamedPairController.SetValue("DocumentManagement", "FileHostingServiceType", fileHostingService, WahooConnection);
            }

            // An empty root path also leaves the stored path unchanged.
            if (!string.IsNullOrEmpty(DocRootPath))
            {
                await NamedPairController.SetValue("DocumentManagement", "RootPath", DocRootPath, WahooConnection);
            }

            // The username is always written, as an empty string when null, so clearing the box
            // clears the stored value.
            await NamedPairController.SetValue("DocumentManagement", "Username", DocUsername ?? "", WahooConnection);

            if (!string.IsNullOrEmpty(DocPassword))
            {
                // The password is stored encrypted. OnLoadedAsync reverses this with
                // Crypto.DecryptString.
                string encryptedPassword = Crypto.EncryptString(DocPassword);
                await NamedPairController.SetValue("DocumentManagement", "Password", encryptedPassword, WahooConnection);
            }
            else
            {
                // An empty password clears the stored one.
                await NamedPairController.SetValue("DocumentManagement", "Password", "", WahooConnection);
            }

            #endregion

            // Passing "false" saves the suppression bytes without showing the success message box.
            await SaveConfirmationMessageSettingsCommand.ExecuteAsync("false");

            _holdFiscalYearDate = true;
            App.SkipCloseConfirmation = false;

            // Closing runs OnClosingAsync, which reloads settings and applies the accent colour.
            WpfWindow.Close();

            //Fire after close so we don't hold up the process
            HideBusy(isError: false);
        }
        catch (Exception ex)
        {
            // Any failure leaves the window open. Settings already written before the failure stay
            // written.
            HideBusy(isError: true);

            _logger?.LogError(ex, "There was an error when saving your preferences.");

            WpfMessageBox.Show(WpfWindow, "There was an error when saving your preferences. Please try again.", "Save Error", ex: ex);
        }
    }

    [RelayCommand]
    private void OpenHelpVideo()
    {
        // Reads the tab control, so it only works when the owning window is the settings window.
        if (WpfWindow is not GALTEZASettingsWindow sWindow)
        {
            return;
        }

        try
        {
            // The selected tab's Name picks the video. Any tab other than the three named ones
            // opens the general video.
            string videoUrl = ((TabItemExt)sWindow.SettingsTabs.SelectedItem).Name switch
            {
                "MessagingTab" => "https://youtu.be/BsMEtGz7rCk",
                "ApiSetupTab"  => "https://youtu.be/wbdiInhIWyg",
                "DocSetupTab"  => "https://youtu.be/coiyMWa59lc",
                _              => "https://youtu.be/w55nG2GlJOI",
            };

            // With UseShellExecute set, the link opens in the system's default handler.
            Process.Start(new ProcessStartInfo { FileName = videoUrl, UseShellExecute = true });
        }
        catch (Exception ex)
        {
            _logger?.LogError("There was an error opening the help video.");

            WpfMessageBox.Show(WpfWindow, "There was an error opening the help video. Please try again.", "Help Video Error", ex: ex);
        }
    }

    public override async Task OnLoadedAsync(object passed)
    {
        try
        {
            // A window of any other type throws here, and the catch reports it as a load error.
            var sWindow = (GALTEZASettingsWindow)WpfWindow;

            //select the first visible tab
            foreach (TabItemExt tab in sWindow.SettingsTabs.Items)
            {
                // Some tabs can be hidden, so the first visible tab is selected rather than index
                // 0.
                if (tab.Visibility == Visibility.Visible)
                {
                    sWindow.SettingsTabs.SelectedIndex = sWindow.SettingsTabs.Items.IndexOf(tab);
                    break;
                }
            }

            ShowBusy("Loading settings");

            // Base loading runs first. The tables are configured after it and before any of them
            // is queried.
            await base.OnLoadedAsync(passed);

            WahooTableConfiguration(PrW2Table);
            WahooTableConfiguration(EmailProfilesTable);
            WahooTableConfiguration(PayrollTypeList);
            WahooTableConfiguration(_appSettingsTable);

            // Read from AppSettings before LoadSettings runs, so it uses the value already in
            // memory.
            SelectedColor = Utils.GetColorFromHexString(AppSettings.UsrCurrentAccentColor);

            // Refreshes the shared AppSettings for this user before BindAppSettings is filled from
            // the table.
            await AppSettings.LoadSettings(StaticData.GaltezaUserId, WahooConnection);

            await LoadAppSettingProperties();

            // Change notifications stay off while rows are read and their SMTP options rebuilt,
            // and are switched back on afterwards.
            EmailProfilesTable.Rows.SuppressChangeNotifications = true;

            // Inserts the user id into the SQL text. The query returns the user's own profiles and
            // every shared profile.
            await EmailProfilesTable.PrepareWahooQueryAndReadResults($"SELECT * FROM EmailProfiles WHERE UserId = {StaticData.GaltezaUserId} OR Shared = 1");

            foreach (var profile in EmailProfilesTable.Rows)
            {
                // SMTP profiles keep their options as XML in AuthData. The options are rebuilt
                // here only when they are not already set and auth data exists.
                if (profile.EmailProvider == (int)EmailServiceProvider.Smtp && profile.SmtpOptions is null && profile.AuthData is not null)
                {
                    try
                    {
                        using var stream = new MemoryStream(profile.AuthData);
                        profile.SmtpOptions = new XmlSerializer(typeof(BBSmtpOptions)).Deserialize(stream) as BBSmtpOptions;
                    }
                    catch
                    {
                        // XML that cannot be deserialised yields fresh default options instead of
                        // stopping the load.
                        profile.SmtpOptions = new BBSmtpOptions();
                    }
                }
            }

            EmailProfilesTable.Rows.SuppressChangeNotifications = false;

            PayrollTypeList.Rows.SuppressChangeNotifications = true;

            await PayrollTypeList.PrepareWahooQueryAndReadResults("SELECT PRTypesId, PRCode, Description FROM prtypes");

            PayrollTypeList.Rows.SuppressChangeNotifications = false;

            // Reads the distinct W-2 years, newest first.
            await PrW2Table.PrepareWahooQueryAndReadResults("SELECT DISTINCT PRYear FROM PRW2 ORDER BY PRYear DESC");

            UserMenuCategories = StaticCode.UserMenuList;

            // Clamped to 1..7 to match Acct2Visible through Acct7Visible, so a stored 0 becomes 1
            // and 9 becomes 7. The assignment runs OnNbrLvlsUsedChanged, which fills the level
            // lists. For example, 0 to 3 adds 1, 2 and 3.
            NbrLvlsUsed = Math.Clamp(AppSettings.SysNumberOfAccountLevelsUsed, 1, 7);

            string? whitelist = await NamedPairController.GetValue<string>("MyWork", "Whitelist", WahooConnection);

            if (!string.IsNullOrEmpty(whitelist))
            {
                // Each comma-separated piece becomes one entry, appended to whatever the list
                // already holds.
                foreach (string ipAddress in whitelist.Split(','))
                {
                    IpWhitelist.Add(new WhitelistEntry { IpAddress = ipAddress });
                }
            }

            string? supervisorEvents = await NamedPairController.GetValue<string>("MyWork", "SupervisorEvents", WahooConnection);

            if (!string.IsNullOrEmpty(supervisorEvents))
            {
                foreach (string fieldName in supervisorEvents.Split(','))
                {
                    // Matching is ordinal and case-sensitive. Stored names that match no entry in
                    // EventSettingList are skipped.
                    var eventSetting = EventSettingList.FirstOrDefault(fd => string.Equals(fd.FieldName, fieldName));

                    if (eventSetting is not null)
                    {
                        eventSetting.ShowForSupervisor = true;
                    }
                }
            }

            string? employeeEvents = await NamedPairController.GetValue<string>("MyWork", "EmployeeEvents", WahooConnection);

            if (!string.IsNullOrEmpty(employeeEvents))
            {
                foreach (string fieldName in employeeEvents.Split(','))
                {
                    // Employee ticks are restored the same way.
                    var eventSetting = EventSettingList.FirstOrDefault(fd => string.Equals(fd.FieldName, fieldName));

                    if (eventSetting is not null)
                    {
                        eventSetting.ShowForEmployee = true;
                    }
                }
            }

            string? fileHostingService = await NamedPairController.GetValue<string>("DocumentManagement", "FileHostingServiceType", WahooConnection);
            SelectedFileHostingService = SafeConverters.SafeConvertStringToInt(fileHostingService);

            // The root path, username and password are read from the DocumentManagement keys that
            // DoneAsync writes.
            DocRootPath = await NamedPairController.GetValue<string>("DocumentManagement", "RootPath", WahooConnection);

            DocUsername = await NamedPairController.GetValue<string>("DocumentManagement", "Username", WahooConnection);

            string? encryptedPassword = await NamedPairController.GetValue<string>("DocumentManagement", "Password", WahooConnection);

            try
            {
                if (encryptedPassword is not null)
                {
                    // A value that fails to decrypt is ignored, leaving DocPassword as it was.
                    DocPassword = Crypto.DecryptString(encryptedPassword);
                }
            }
            catch
            {
                //ignore
            }

            // Fills the suppression list from StaticCode.UserSuppressMessages.
            LoadSuppressMessageSettings();

            HideBusy(isError: false);
        }
        catch (Exception ex)
        {
            HideBusy(isError: true);

            _logger?.LogError(ex, "Unable to load Settings.");

            WpfMessageBox.Show(WpfWindow, "Unable to load Settings.", "Load Error", ex: ex);
        }
    }

    public override async Task<bool> OnClosingAsync()
    {
        try
        {
            // Captured before the reload so that, when Done ran, the date can be put back
            // afterwards.
            var sysFiscalYearStartDate = StaticData.SysFiscalYearStartDate;

            // Reloads from the database, so AppSettings matches what is stored whether Done or
            // Cancel closed the window.
            await AppSettings.LoadSettings(StaticData.GaltezaUserId, WahooConnection);

            if (_holdFiscalYearDate)
            {
                StaticData.SysFiscalYearStartDate = sysFiscalYearStartDate;
            }

            // Resetting the level count also rebuilds the three level lists through
            // OnNbrLvlsUsedChanged.
            NbrLvlsUsed = AppSettings.SysNumberOfAccountLevelsUsed;

            //Set the accent color off of the DB value, in case they canceled changes.
            var selectedAccountBackgroundColor = Utils.GetColorFromHexString(SelectedColor.ToString()!);

            //only assign when it has changed otherwise it will lose it's referenced value and not update the theme color
            Color? currentResource = (Application.Current.Resources["WindowTitleColorBrush"] as SolidColorBrush)?.Color;

            // The brush is replaced only when its colour differs, which keeps the existing brush
            // object otherwise.
            if (currentResource != selectedAccountBackgroundColor)
            {
                Application.Current.Resources["WindowTitleColorBrush"] = new SolidColorBrush(selectedAccountBackgroundColor);
            }

            App.SkipCloseConfirmation = false;
        }
        catch (Exception ex)
        {   
            _logger?.LogError(ex, "There was an issue closing the Settings window.");

            // The exception is rethrown after logging, so the base closing step does not run and
            // the caller sees the failure.
            throw;
        }

        return await base.OnClosingAsync();
    }

    [RelayCommand]
    private async Task SaveConfirmationMessageSettings(string showMessage)
    {
        // Writes each setting's byte into StaticCode.UserSuppressMessages at the index given by
        // its menu id. Entries without a menu id are skipped.
        foreach (var setting in UserSuppressMessageSettings)
        {
            // Convert SuppressMessageSettings into a byte to be saved to the DB
            if (setting.MenuId != null)
            {
                StaticCode.UserSuppressMessages[setting.MenuId.Value] = SuppressMessageSettingsToByte(setting);
            }
        }

        try
        {
            // Persists the whole array. The success message appears only when showMessage parses
            // as true.
            await StaticCode.SaveUserSuppressMessages();

            // Tell the user that saving the confirmation message preferences was successful.
            if (SafeConverters.SafeConvertStringToBool(showMessage))
            {
                WpfMessageBox.Show(this.WpfWindow, "Successfully updated confirmation message settings.", "Updated Settings", icon: MessageBoxImage.Information);
            }
        }
        catch (Exception ex)
        {
            WpfMessageBox.Show(this.WpfWindow, "Unable to update confirmation message settings.", "Unable to Update Settings", ex: ex);
        }
    }

    /// <summary>
    /// Runs may overlap, each with its own token, and the generated cancel command stops them.
    /// </summary>
    [RelayCommand(IncludeCancelCommand = true, AllowConcurrentExecutions = true)]
    private async Task AuthenticateEmailProfileAsync(EmailProfiles? param, CancellationToken ct)
    {
        if (param is null)
        {
            return;
        }

        try
        {
            // Marks the profile as signing in for the UI. The finally block clears the flag on
            // every path.
            param.IsAuthenticating = true;

            // Creates a sender for the profile's provider, passing null as the second argument.
            using var sender = BlackBoxSender.Create((EmailServiceProvider)param.EmailProvider, null);

            await sender.ConnectAsync(ct);

            // Only a fresh sign-in copies the username into the From address and stores the new
            // auth data. Otherwise the profile is left unchanged.
            if (sender.Reauthenticated)
            {
                param.FromAddress = sender.Username;
                param.AuthData = sender.AuthenticationData;
            }

            await sender.DisconnectAsync(ct);

        }
        catch (OperationCanceledException ex)
        {
            // Cancellation raised by this command's own token is swallowed. Any other
            // OperationCanceledException propagates.
            if (ex.CancellationToken != ct || !ct.IsCancellationRequested)
            {
                throw;
            }
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an error authenticating the selected email profile.");

            WpfMessageBox.Show(WpfWindow, "There was an error authenticating the selected email profile. Please try again.", "Authentication Error", ex: ex);
        }
        finally
        {
            param.IsAuthenticating = false;
        }
    }

    [RelayCommand]
    private void CancelNewEmailProfile()
    {
        if (SelectedEmailProfile is not null)
        {
            // Asks for confirmation only when the profile has pending edits. Declining returns at
            // once, so the profile, selection and grid stay as they are.
            if (!SelectedEmailProfile.HasPendingChanges() || ShowCancelConfirmation(WpfWindow, "Are you sure you want to cancel?"))
            {
                EmailProfilesTable.DeleteRow(SelectedEmailProfile);
            }
            else
            {
                return;
            }
        }
            
        // Stops any sign-in still running for the discarded profile.
        AuthenticateEmailProfileCancelCommand.Execute(null);

        // Returns to the profile that was selected before NewEmailProfile.
        SelectedEmailProfile = _previousSelectedEmailProfile;

        if (WpfWindow is not GALTEZASettingsWindow sWindow)
        {
            return;
        }

        // Pairs with the BeginInit in NewEmailProfile and releases the grid view.
        sWindow.EmailProfilesDataGrid.View.EndInit();
    }

    [RelayCommand]
    private async Task DeleteEmailProfileAsync(object? param)
    {
        EmailProfiles? profile = param as EmailProfiles;

        if (profile is null)
        {
            return;
        }
            
        try
        {
            // A row that is New and not already Deleted is removed without confirmation; every
            // other row asks first. New alone skips the prompt, while New together with Deleted
            // shows it.
            if ((profile.WahooModified & (WahooORM.WahooRecordStatus.New | WahooORM.WahooRecordStatus.Deleted)) == WahooORM.WahooRecordStatus.New ||
                ShowDeleteConfirmation(WpfWindow, "Are you sure you want to delete the selected item?"))
            {
                // Clears the selection first, so bound panels let go of the row before it is
                // deleted.
                SelectedEmailProfile = null;

                EmailProfilesTable.DeleteRow(profile);

                // Writes the deletion to the database immediately, without waiting for Done.
                await EmailProfilesTable.DeleteRecords();
            }
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an error deleting the selected email profile.");

            WpfMessageBox.Show(WpfWindow, "There was an error deleting the selected email profile. Please try again.", "Delete Error", ex: ex);
        }
    }

    [RelayCommand]
    private void NewEmailProfile(object? param)
    {
        EmailServiceProvider serviceProvider;
            
        // Only an EmailServiceProvider parameter creates a profile; anything else returns without
        // change.
        if (param is EmailServiceProvider provider)
        {
            serviceProvider = provider;
        }
        else
        {
            return;
        }
            
        // Remembered so that CancelNewEmailProfile can return to it.
        _previousSelectedEmailProfile = SelectedEmailProfile;

        // The new profile belongs to the current user, starts as not valid, uses the chosen
        // provider, and is marked New.
        SelectedEmailProfile = EmailProfilesTable.NewRow(true);
        SelectedEmailProfile.UserId = StaticData.GaltezaUserId;
        SelectedEmailProfile.IsValid = false;
        SelectedEmailProfile.EmailProvider = (int)serviceProvider;
        SelectedEmailProfile.WahooModified = WahooORM.WahooRecordStatus.New;

        if (WpfWindow is not GALTEZASettingsWindow sWindow)
        {
            return;
        }

        // Holds the grid view in an init block while the new profile is edited. SaveEmailProfile
        // or CancelNewEmailProfile ends it.
        sWindow.EmailProfilesDataGrid.View.BeginInit(true);
    }

    [RelayCommand]
    private async Task SaveEmailProfile()
    {
        //No items in grid, nothing to save
        if (SelectedEmailProfile is null)
        {
            return;
        }
        
        // Auth data is filled before validation, so the checks see current values.
        SelectedEmailProfile.FillAuthData();

        // An invalid profile is not stored; ValidateEmailProfile has already shown the reason.
        if (ValidateEmailProfile(SelectedEmailProfile))
        {
            await EmailProfilesTable.UpdateAsync(SelectedEmailProfile);
        }

        // Saving can change whether the profile counts as new, so the flag is raised again.
        OnPropertyChanged(nameof(IsAddingNewEmailProfile));

        if (WpfWindow is GALTEZASettingsWindow sWindow)
        {
            // The init block ends even when validation failed.
            sWindow.EmailProfilesDataGrid.View.EndInit();
        }
    }

    [RelayCommand(IncludeCancelCommand = true)]
    private async Task TestEmailSettingsAsync(object? param, CancellationToken ct)
    {
        if (SelectedEmailProfile is null)
        {
            return;
        }

        try
        {
            ShowBusy("Testing the email profile settings");

            var recipientAddress = SelectedEmailProfile.FromAddress;

            // The recipient dialog is shown centred on its owner, without a minimise button,
            // without the main-window button and without saving its position.
            var window = GaltezaWindowService.CogLoadWindow<EmailTestDialog>(WpfWindow);

            if (window is EmailTestDialog dlg)
            {
                dlg.ShowMainWindowButton = Visibility.Collapsed;
                dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                dlg.SaveWindowPosition = false;
                dlg.ShowMinimizeButton = false;
            }

            bool? dialogResult = window?.ShowDialog();

            // The recipient is the address entered in the dialog when it returns
            // true. A false result stops the test. With no dialog result, the profile's own From
            // address is used as the recipient.
            if (dialogResult.HasValue)
            {
                if (dialogResult.Value)
                {
                    recipientAddress = ((EmailTestDialog)window!).RecipientAddress;
                }
                else
                {
                    return;
                }
            }

            if (string.IsNullOrEmpty(recipientAddress))
            {
                WpfMessageBox.Show(WpfWindow, "Please enter a recipient email address to send the test email to.", "Test Email Settings", icon: MessageBoxImage.Warning);
                return;
            }

            // Refreshes the auth data from the current edits before sending, so unsaved changes
            // are tested.
            SelectedEmailProfile.FillAuthData();

            string bodyText = "This is a test email generated by WelraBex to test your email configuration settings." +
                              Environment.NewLine +
                              Environment.NewLine +
                              "This message contains confidential information and is intended only for the email recipient. If you are not the named addressee, you should " +
                              "not disseminate, distribute or copy this email. Please notify the sender immediately if you have received this email by mistake and delete " +
                              "this email from your system. Finally, the recipient should check this email and any attachments for the presence of viruses. Northwind Labs LLC " +
                              "accepts no liability for any damage caused by any virus transmitted by this email.";

            // Sends the test through the selected profile, writing to the settings email log, with
            // this command's token.
            var sent = await EmailHelper.SendEmailAsync("Test email from WelraBex", bodyText,
                                                         false, recipientAddress, null, SelectedEmailProfile, false,
                                                         GaltezaLocalFilePaths.GlobalSettingsEmailLogFilePath, ct);

            var sysMessage = sent
                ? "Test email was sent successfully. Please check your inbox for the test email."
                : "There was an issue with sending the test email. Please try again later.";

            WpfMessageBox.Show(WpfWindow, sysMessage, "WelraBex", icon: sent ? MessageBoxImage.Information : MessageBoxImage.Warning);
            HideBusy(isError: false);
        }
        catch (OperationCanceledException ex)
        {
            if (!ct.IsCancellationRequested || ex.CancellationToken != ct)
            {
                throw;
            }

            // A cancelled test ends quietly with the busy indicator cleared.
            HideBusy(isError: true);
        }
        catch (Exception ex)
        {
            HideBusy(isError: true);

            _logger?.LogError(ex, "An error occurred while sending the test email.");

            WpfMessageBox.Show(WpfWindow, "An error occurred while sending the test email. Please try again.", "Email Send Error", ex: ex);
        }
        finally
        {
            // This runs on every exit, including the early returns above, so the busy indicator is
            // always hidden.
            HideBusy(isError: false);
        }
    }

    [RelayCommand]
    private void ShowCurrentPOLayout()
    {
        try
        {
            string filePath = Path.Combine(GaltezaLocalFilePaths.FormsPath, "PDFPurchaseOrderLayouts.pdf");

            // A missing file is reported instead of opening an empty viewer.
            if (!File.Exists(filePath))
            {
                WpfMessageBox.Show(WpfWindow, "There is no purchase order layouts file available.", "Missing Purchase Order Layouts File", icon: MessageBoxImage.Error);
                return;
            }

            var pdfViewer = new StartCogPdfViewer(filePath, null, "Purchase Order PDF Layouts");
            pdfViewer.DisplayPdf();
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue viewing the purchase order layouts file.");

            WpfMessageBox.Show(WpfWindow, "There was an issue viewing the purchase order layouts file. Please try again.", "Error", ex: ex);
        }
    }

    [RelayCommand]
    private void ShowPOGridStyles()
    {
        try
        {
            string filePath = Path.Combine(GaltezaLocalFilePaths.FormsPath, "PDFGridStyles.pdf");

            // A missing file is reported in the same way as for the layouts file.
            if (!File.Exists(filePath))
            {
                WpfMessageBox.Show(WpfWindow, "There is no grid styles file available.", "Missing Grid Styles File", icon: MessageBoxImage.Error);
                return;
            }

            var pdfViewer = new StartCogPdfViewer(filePath, null, "PDF Grid Styles");
            pdfViewer.DisplayPdf();
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue viewing the grid styles file.");

            WpfMessageBox.Show(WpfWindow, "There was an issue viewing the grid styles file. Please try again.", "Error", ex: ex);
        }
    }

    [RelayCommand]
    private void AddIpToWhitelist()
    {
        // Empty input adds nothing.
        if (string.IsNullOrEmpty(IpWhitelistEdit))
        {
            return;
        }

        //strip characters that would break the comma separated list
        string ipAddress = new string(IpWhitelistEdit.Where(ch => ch is not (' ' or '"' or '\'' or ',')).ToArray());

        IpWhitelist.Add(new WhitelistEntry { IpAddress = ipAddress });
        IpWhitelistEdit = string.Empty;
    }

    [RelayCommand]
    private void DeleteFromWhitelist(WhitelistEntry entry)
    {
        // Only removes the entry from the list; the stored value changes when Done runs.
        IpWhitelist.Remove(entry);
    }

    private async Task LoadAppSettingProperties()
    {
        try
        {
            //we want to filter to just notifications with 0 (global/default) or the current user
            string sql = $"SELECT * FROM GaltezaSettings WHERE UserId IN (0, {StaticData.GaltezaUserId})";

            // Loads the rows that both the load and save loops below search.
            await _appSettingsTable.PrepareWahooQueryAndReadResults(sql);

            // Get all public properties in AppSettingsForBinding.
            var properties = typeof(AppSettingsForBinding).GetProperties();

            foreach (var pInfo in properties)
            {
                //subsection for a special property that's a legacy backup
                if (!string.Equals(pInfo.Name, "SysFiscalYearStartDate", 
                                   StringComparison.OrdinalIgnoreCase) && 
                    !string.Equals(pInfo.Name, "SysFiscalYearStartMonthNumber", 
                                   StringComparison.OrdinalIgnoreCase) && 
                    !string.Equals(pInfo.Name, "SysFiscalMonthStartDate", 
                                   StringComparison.OrdinalIgnoreCase))
                {
                    // The user's own row comes before the shared row, as in AppSettings.LoadSettings.
                    var appSetting = _appSettingsTable.Rows.FirstOrDefault(rw => rw.UserId == StaticData.GaltezaUserId && string.Equals(rw.SettingsName, pInfo.Name, StringComparison.OrdinalIgnoreCase))
                        ?? _appSettingsTable.Rows.FirstOrDefault(rw => string.Equals(rw.SettingsName, pInfo.Name, StringComparison.OrdinalIgnoreCase));

                    //some properties might not exist in default yet. We're not going to make the user
                    //generate everything to use. It will get generated if the other phrases calls it
                    if (appSetting is not null)
                    {
                        try
                        {
                            // Each property is converted on its own, so one bad stored value is
                            // logged and skipped without stopping the rest.
                            PropertyFromString(pInfo, appSetting.SettingsValue, BindAppSettings);
                        }
                        catch (Exception ex)
                        {
                            _logger?.LogError(ex, "Unable to load setting {SettingName}.", pInfo.Name);
                        }
                    }
                }
            }

            // The fiscal date and month come from StaticData, not from the table, and only when a
            // date is set there.
            if (StaticData.SysFiscalYearStartDate is not null)
            {
                BindAppSettings.SysFiscalYearStartDate = StaticData.SysFiscalYearStartDate.Value;
                BindAppSettings.SysFiscalYearStartMonthNumber = StaticData.SysFiscalYearStartMonthNumber;
            }
        }
        catch (Exception ex)
        {
            // Any failure outside the per-property conversion is shown to the user with only its
            // message.
            WpfMessageBox.Show(ex.Message);
        }
    }

    /// <summary>
    /// Converts a string to a selected object property
    /// </summary>
    /// <param name="pInfo">Property Information Object</param>
    /// <param name="settingValue">Value to Store as String</param>
    /// <param name="setThis">Any WahooSet object that has the passed property info</param>
    /// <exception cref="ArgumentOutOfRangeException"></exception>
    public void PropertyFromString(PropertyInfo pInfo, string? settingValue, object setThis)
    {
        Type? underlying = Nullable.GetUnderlyingType(pInfo.PropertyType);

        // For a nullable property, null clears it and any other text is converted to the
        // underlying type. For example, "3" for an int? gives 3.
        if (underlying != null)
        {
            if (settingValue is null)
            {
                pInfo.SetValue(setThis, null);
            }
            else
            {
                pInfo.SetValue(setThis, Convert.ChangeType(settingValue, underlying));
            }
        }
        else if (settingValue is null)
        {
            pInfo.SetValue(setThis, null);
        }
        else if (settingValue == "")
        {
            // Empty text for a non-nullable property keeps the property's current value.
            return;
        }
        else if (pInfo.PropertyType.Name == "AccountSearchMode")
        {
            // AccountSearchMode is stored as a number. Non-numeric text is ignored, and an
            // undefined number throws, which the caller logs.
            if (Int32.TryParse(settingValue, out int enumNumber))
            {
                if (!Enum.IsDefined(typeof(AccountSearchMode), enumNumber))
                {
                    throw new ArgumentOutOfRangeException(pInfo.Name);
                }

                pInfo.SetValue(setThis, (AccountSearchMode)enumNumber);
            }
        }
        else
        {
            // Every other property type goes through Convert.ChangeType, so "True" becomes a bool
            // and "12" an int.
            object settingValueReturn = Convert.ChangeType(settingValue, pInfo.PropertyType);

            pInfo.SetValue(setThis, settingValueReturn);
        }
    }

    /// <summary>
    /// Converts any property setting into a string that can be store in our settings table.
    /// </summary>
    /// <param name="pInfo"></param>
    /// <param name="getThis"></param>
    /// <returns></returns>
    public string? PropertyToString(PropertyInfo pInfo, object getThis)
    {
        object? settingObject = pInfo.GetValue(getThis);

        if (pInfo.PropertyType == typeof(AccountSearchMode))
        {
            // AccountSearchMode is written as its number, matching the parse in
            // PropertyFromString; a null value becomes 0.
            settingObject = (int?)settingObject ?? 0;
        }

        // A null property value returns null, which is stored as a null SettingsValue.
        return settingObject?.ToString();
    }

    private async Task SaveAppSettingProperties()
    {
        // Get all public properties in AppSettingsForBinding.
        var properties = typeof(AppSettingsForBinding).GetProperties();

        // Only the two fiscal-year start names are skipped here, so SysFiscalMonthStartDate is
        // written back like any other property.
        foreach (var pInfo in properties)
        {
            //subsection for a special property that's a legacy backup
            if (!string.Equals(pInfo.Name, "SysFiscalYearStartDate", 
                               StringComparison.OrdinalIgnoreCase) && 
                !string.Equals(pInfo.Name, "SysFiscalYearStartMonthNumber", 
                               StringComparison.OrdinalIgnoreCase))
            {
                // The same row the load above read, so a user's own value is not written to the shared row.
                var dataBaseRow = _appSettingsTable.Rows.FirstOrDefault(rw => rw.UserId == StaticData.GaltezaUserId && string.Equals(rw.SettingsName, pInfo.Name, StringComparison.OrdinalIgnoreCase))
                    ?? _appSettingsTable.Rows.FirstOrDefault(rw => string.Equals(rw.SettingsName, pInfo.Name, StringComparison.OrdinalIgnoreCase));

                //some properties might not exist in default yet. We're not going to make the user
                //generate everything to use. It will get generated if the other phrases calls it
                if (dataBaseRow is not null)
                {
                    // Only rows already in the table are updated. A property with no row is not
                    // added.
                    var setting = PropertyToString(pInfo, BindAppSettings);
                    dataBaseRow.SettingsValue = setting;
                }
            }
        }

        // The month number is taken from the date, so a start date in July gives 7.
        StaticData.SysFiscalYearStartDate = BindAppSettings.SysFiscalYearStartDate;
        StaticData.SysFiscalYearStartMonthNumber = BindAppSettings.SysFiscalYearStartDate.Month;
        // Writes every changed settings row, including the accent colour set in DoneAsync.
        await _appSettingsTable.UpdateAsync();

        // Reloads so the shared AppSettings reflect the values just saved.
        await AppSettings.LoadSettings(StaticData.GaltezaUserId, WahooConnection);
    }

    private async Task<bool> SaveEmailProfilesAsync()
    {
        //Email Profiles MailKit Options fix
        foreach (var profile in EmailProfilesTable.Rows.Where(profile => profile.EmailProvider == (int)default(EmailServiceProvider)).ToList())
        {
            // Rows whose provider equals the enum's default value are removed from the table
            // before validation.
            EmailProfilesTable.DeleteRow(profile);
        }

        //Update EmailProfiles
        var isAllValid = true;

        foreach (var profile in EmailProfilesTable.Rows)
        {
            profile.FillAuthData();
            // Every profile is validated, so several invalid profiles each show their own message,
            // and IsValid is written on each.
            profile.IsValid = ValidateEmailProfile(profile);

            if (!profile.IsValid)
            {
                isAllValid = false;
            }
        }

        if (isAllValid)
        {
            // Profiles are saved only when all of them are valid; otherwise none are written.
            await EmailProfilesTable.UpdateAsync();
        }

        return isAllValid;
    }

    private bool ValidateEmailProfile(EmailProfiles profile)
    {
        var provider = (EmailServiceProvider)profile.EmailProvider;

        switch (provider)
        {
            // Gmail and Outlook need non-empty auth data from sign-in. Both null and zero-length
            // data fail.
            case EmailServiceProvider.Gmail or EmailServiceProvider.Outlook when profile.AuthData is not { Length: > 0 }:
                WpfMessageBox.Show(WpfWindow, "The profile is not authenticated. Please click the Sign In button and log in with " +
                                                            "the service provider before saving.", "Email profile not authenticated", icon: MessageBoxImage.Warning);

                return false;
            // With options present, SMTP checks the host, encryption, username and password in
            // that order and stops at the first gap. SMTP with no options passes.
            case EmailServiceProvider.Smtp when profile.SmtpOptions is not null:
            {
                if (string.IsNullOrEmpty(profile.SmtpOptions.Host))
                {
                    WpfMessageBox.Show(WpfWindow, "The SMTP server name for '" + profile.FromAddress + "' is missing. Please fill in " +
                                                                "the server name before saving.", "Server name missing", icon: MessageBoxImage.Warning);

                    return false;
                }

                // The encryption number must be a defined MailKit SecureSocketOptions value.
                if (!Enum.IsDefined<SecureSocketOptions>((SecureSocketOptions)profile.SmtpOptions.Encryption))
                {
                    WpfMessageBox.Show(WpfWindow, "The SMTP encryption option for '" + profile.FromAddress + "' is invalid. Please choose a new " +
                                                                "encryption option.", "Invalid SMTP encryption choice", icon: MessageBoxImage.Warning);

                    return false;
                }

                if (string.IsNullOrEmpty(profile.SmtpOptions.Username))
                {
                    WpfMessageBox.Show(WpfWindow, "The SMTP username for '" + profile.FromAddress + "' is missing. Please " +
                                                                "fill in the username before saving.", "Username missing", icon: MessageBoxImage.Warning);

                    return false;
                }

                if (string.IsNullOrEmpty(profile.SmtpOptions.Password))
                {
                    WpfMessageBox.Show(WpfWindow, "The SMTP password for '" + profile.FromAddress + "' is missing. Please " +
                                                                "fill in the password before saving.", "Password missing", icon: MessageBoxImage.Warning);

                    return false;
                }

                break;
            }

            // SparkPost needs its API key text in AuthDataString.
            case EmailServiceProvider.Sparkpost when string.IsNullOrEmpty(profile.AuthDataString):
                WpfMessageBox.Show(WpfWindow, "The SparkPost API key for " + profile.FromAddress + " is missing. Please make sure the SparkPost " +
                                                            "API key is filled in.", "SparkPost API key needed", icon: MessageBoxImage.Warning);

                return false;
        }

        // Providers without a case here, and cases whose condition does not hold, count as valid.
        return true;
    }

    /// <summary>
    /// Sub-account levels 1 to NbrLvlsUsed, kept in step by OnNbrLvlsUsedChanged, as are the
    /// equipment and fund levels below.
    /// </summary>
    [ObservableProperty] private ObservableCollection<int> _subAccountLevels = new ();

    [ObservableProperty] private ObservableCollection<int> _equipmentLevels = new ();

    [ObservableProperty] private ObservableCollection<int> _fundLevels = new ();

    private static SuppressMessageSettings ByteToSuppressMessageSettings(byte confirmationByte)
    {
        // A set flag means the message is suppressed, so its Show value is false. A byte with only
        // the Delete flag gives ShowCancel true, ShowDelete false and ShowSave true.
        var settings = (SuppressMessageFlags)confirmationByte;

        return new SuppressMessageSettings
        {
            ShowCancel = !settings.HasFlag(SuppressMessageFlags.Cancel),
            ShowDelete = !settings.HasFlag(SuppressMessageFlags.Delete),
            ShowSave   = !settings.HasFlag(SuppressMessageFlags.Save),
        };
    }

    private void LoadSuppressMessageSettings()
    {
        // With an empty or absent (NULL) stored array the list is not cleared or filled, so nothing
        // is offered to edit.
        if ((StaticCode.UserSuppressMessages?.Length ?? 0) == 0)
        {
            return;
        }

        // The list is rebuilt from scratch each time there is stored data.
        UserSuppressMessageSettings.Clear();

        foreach (var mTable in StaticCode.UserMenuList)
        {
            // Within each menu table, items are ordered by category and then by display name,
            // ignoring case.
            foreach (var mItem in mTable.MenuItems.OrderBy(ob => ob.MenuCategory)
                       .ThenBy(tb => tb.DisplayName, StringComparer.OrdinalIgnoreCase))
            {
                SuppressMessageSettings settings;

                // Only the menu ids listed here offer suppressible messages; every other item is
                // skipped.
                switch ((MenuId)mItem.MenuIdentifier)
                {
                    case MenuId.UnitsOfMeasure:
                    case MenuId.TermsOfPayment:
                    case MenuId.CashFlowSourceMgmt:
                    case MenuId.GeneralLedgerEntryPosting:
                    case MenuId.ApPvInvoiceEntryPosting:
                    case MenuId.ArInvoiceEntryPosting:
                    case MenuId.SecMgmtUserMgmt:
                    case MenuId.PayrollCheckBatchInput:
                    case MenuId.CreditCardEntrFromBankImport:
                    case MenuId.InterimInBalanceReportCalc:
                    case MenuId.CreditCardCaptAuthCodes:
                    case MenuId.CreditCardAuthCheckExports:
                    case MenuId.CCBatchCapturePosting:
                    case MenuId.CCInitialInputVouchers:
                    case MenuId.CCChargeInputVouchers:
                    case MenuId.JournalEntriesSubmitForApproval:
                    case MenuId.VendorMgmt:
                    case MenuId.Jobs:
                    case MenuId.Fund:
                    case MenuId.PRJobs:
                    case MenuId.Employees:
                    case MenuId.PaydayPayrollPeriodCalcs:
                    case MenuId.HelpAbout:
                    case MenuId.EmailSetup:
                    case MenuId.OcrSettings:
                    case MenuId.InvestmentEntryPosting:

                    case MenuId.QuickBooksParameters:
                    case MenuId.QbMapEquipmentAccounts:
                    case MenuId.QbMapFundAccounts:
                    case MenuId.QuickBooksToQuickBooks:
                    case MenuId.QuickBooksToVelleNor:
                    case MenuId.QbMapJobAccounts:
                    case MenuId.QbMapPoAccounts:
                    case MenuId.QuickBooksReports:
                    {
                        // Menu ids at or beyond the stored array's length are skipped, which keeps
                        // the index below in range.
                        if (mItem.MenuIdentifier < StaticCode.UserSuppressMessages.Length)
                        {
                            settings = ByteToSuppressMessageSettings(StaticCode.UserSuppressMessages[mItem.MenuIdentifier]);
                            settings.MenuId = mItem.MenuIdentifier;
                            settings.DisplayName = mItem.DisplayName;
                            UserSuppressMessageSettings.Add(settings);
                        }

                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only local and network storage are offered.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<FileHostingServices> _fileHostingServicesList = new ObservableCollection<FileHostingServices>
    {
        FileHostingServices.Local,
        FileHostingServices.Network,
    };

    [ObservableProperty] private string? _docRootPath;

    /// <summary>
    /// A change also refreshes DocIsNetwork and the root-path header text.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(DocIsNetwork), nameof(DocRootPathHeader))]
    private int? _selectedFileHostingService;

    [ObservableProperty] private string? _docUsername;

    [ObservableProperty] private string? _docPassword;

    public bool DocIsNetwork => SelectedFileHostingService == (int)FileHostingServices.Network;

    /// <summary>
    /// Network gives "Choose the network directory for storage". Any other value, or null, gives
    /// the local wording.
    /// </summary>
    public string DocRootPathHeader => "Choose the " + (DocIsNetwork ? "network" : "local") + " directory for storage";

    private static byte SuppressMessageSettingsToByte(SuppressMessageSettings confirmationPreferences)
    {
        // Starts with no flags, so each option turned off adds its flag and the clearing branches
        // leave the value as it is. ShowSave false alone gives just the Save flag.
        SuppressMessageFlags result = SuppressMessageFlags.None;

        if (confirmationPreferences.ShowCancel)
        {
            result &= ~SuppressMessageFlags.Cancel;
        }
        else
        {
            result |= SuppressMessageFlags.Cancel;
        }

        if (confirmationPreferences.ShowDelete)
        {
            result &= ~SuppressMessageFlags.Delete;
        }
        else
        {
            result |= SuppressMessageFlags.Delete;
        }

        if (confirmationPreferences.ShowSave)
        {
            result &= ~SuppressMessageFlags.Save;
        }
        else
        {
            result |= SuppressMessageFlags.Save;
        }

        return (byte)result;
    }
    
    /// <summary>
    /// A change also refreshes Acct2Visible through Acct7Visible.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(
        nameof(Acct2Visible),
        nameof(Acct3Visible),
        nameof(Acct4Visible),
        nameof(Acct5Visible),
        nameof(Acct6Visible),
        nameof(Acct7Visible)
    )]
    private int _nbrLvlsUsed;
    
    public bool Acct2Visible => NbrLvlsUsed >= 2;
    public bool Acct3Visible => NbrLvlsUsed >= 3;
    public bool Acct4Visible => NbrLvlsUsed >= 4;
    public bool Acct5Visible => NbrLvlsUsed >= 5;
    public bool Acct6Visible => NbrLvlsUsed >= 6;
    public bool Acct7Visible => NbrLvlsUsed >= 7;

    partial void OnNbrLvlsUsedChanged(int oldValue, int newValue)
    {
        // Kept in BindAppSettings so that Done saves the new count.
        BindAppSettings.SysNumberOfAccountLevelsUsed = newValue;
        
        // Going from 3 to 5 adds 4 and 5 to each list, and going from 5 to 2 removes 5, 4 and 3.
        // The lists stay 1..newValue as long as they held 1..oldValue before.
        if (newValue > oldValue)
        {
            for (int i = oldValue + 1; i <= newValue; i++)
            {
                EquipmentLevels.Add(i);
                SubAccountLevels.Add(i);
                FundLevels.Add(i);
            }
        }
        else if (newValue < oldValue)
        {
            for (int i = oldValue; i >= newValue + 1; i--)
            {
                EquipmentLevels.Remove(i);
                SubAccountLevels.Remove(i);
                FundLevels.Remove(i);
            }
        }
    }
}
