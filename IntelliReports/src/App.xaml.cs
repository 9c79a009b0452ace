// ReSharper disable ConditionIsAlwaysTrueOrFalse
namespace IntelliReports;

using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

using CogUiFramework.CogUiBase.CogWindow;
using CogUiFramework.Services;

using IntelliReports.Helpers;

using Microsoft.Data.SqlClient;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

using NLog.Extensions.Logging;

using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.CustomData;

using Stimulsoft.Base;
using Stimulsoft.Base.Theme;

using Syncfusion.SfSkinManager;

using WahooORM;

/// <summary>Application</summary>
public partial class App
{
    /// <summary>Gets or sets the object that will provide our access to services via IoC integration.</summary>
    private IHost AppHost { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="App"/> class.
    /// </summary>
    [SuppressMessage("ReSharper", "RedundantStringFormatCall")]
    public App()
    {
        CogUiFramework.Services.CogApplication.ApplySyncfusionLicense();

        // Sizes theme text from the system message font, so the UI follows the Windows text-size
        // setting from the first window on.
        CogTheme.SetThemeFontSize(SystemFonts.MessageFontSize);
        SfSkinManager.ApplyThemeAsDefaultStyle = true;
        // The handler below re-applies that font size whenever Windows reports changed metrics
        // while the application is running.
        SystemParameters.StaticPropertyChanged += SystemParameters_StaticPropertyChanged;

        // Set the license for Stimulsoft
        StiLicense.Key = "YOUR_STIMULSOFT_LICENSE_KEY";

        // The host is only built here and is started later in Application_Startup. Every
        // registration is transient, so each GetService call for a window or view model returns a
        // new instance.
        this.AppHost = Host.CreateDefaultBuilder()
            .ConfigureServices((_, services) =>
            {
                // register all view models
                services.AddTransient<Modules.ReportViewerWindow>();
                services.AddTransient<Modules.IntelliReportsViewModel>();
                services.AddTransient<Modules.ReportDesignWindow>();
                services.AddTransient<Modules.ReportDesignViewModel>();
                services.AddTransient<Modules.ModifyReportTablesAndParameters>();
                services.AddTransient<Modules.ModifyReportTablesAndParametersViewModel>();
                services.AddTransient<Modules.ImagePasswordDialog>();
                services.AddTransient<Modules.SaveReportParameters>();
            })
            .ConfigureLogging((hostContext, logging) =>
            {
                // Removes the default host logging providers so that log output goes through NLog
                // only.
                _ = logging.ClearProviders();
                _ = logging.AddNLog();
            })
            .Build();
    }

    /// <summary>
    /// Runs when a static SystemParameters property changes. Only a NonClientMetrics change (for
    /// example a changed system text size) triggers the refresh.
    /// </summary>
    private void SystemParameters_StaticPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "NonClientMetrics")
        {
            // ApplyThemeAsDefaultStyle is switched off while the font size and theme are
            // re-applied, then switched back on afterwards.
            SfSkinManager.ApplyThemeAsDefaultStyle = false;
            CogTheme.SetThemeFontSize(SystemFonts.MessageFontSize);
            CogTheme.ChangeTheme(string.Empty);
            SfSkinManager.ApplyThemeAsDefaultStyle = true;
        }
    }

    /// <summary>
    /// Gets IoC.
    /// </summary>
    /// <returns>IoC container or null.</returns>
    public static IServiceProvider GetIoC()
    {
        // Depends on Current being this App and on the constructor having built AppHost.
        return ((App)Current).AppHost.Services;
    }

    private void Application_Startup(object sender, StartupEventArgs e)
    {
        // Queued on the dispatcher so that startup can await. The host is fully started before
        // CreateShell resolves any window from it.
        this.Dispatcher.InvokeAsync(async () =>
        {
            await this.AppHost.StartAsync().ConfigureAwait(true);

            await this.CreateShell().ConfigureAwait(true);
        });
    }

    /// <summary>Creates the shell.</summary>
    /// <returns>The shell (and initializes any other windows).</returns>
    [SuppressMessage("ReSharper", "StringIndexOfIsCultureSpecific.1")]
    [SuppressMessage("ReSharper", "RedundantStringFormatCall")]
    protected async Task<Window> CreateShell()
    {
        AppDomain.CurrentDomain.SetPrincipalPolicy(PrincipalPolicy.WindowsPrincipal);
        // Passes this app's service provider to the CogUiFramework so the framework can resolve
        // services itself.
        CogApplication.GetIoC = App.GetIoC();

        try
        {
            // Makes sure the folder for saved window states exists. It is handed to
            // CogApplication.WindowStateLocation further down.
            string savedFormStatesPath = Path.Combine(GaltezaLocalFilePaths.CommonAppDataPath, "SavedFormStates");
            if (!Directory.Exists(savedFormStatesPath))
            {
                Directory.CreateDirectory(savedFormStatesPath);
            }

            string serializedParameters = string.Empty;
            // The defaults make the app close as standalone unless a RUN or DES argument clears
            // this flag.
            bool isStandalone = true;
            bool isDesignerMode = false;
            string dbName = null;

            // Get our command line arguments
            string[] args = Environment.GetCommandLineArgs();
            // Every argument is tested against every prefix, ignoring case. GetCommandLineArgs
            // also returns the executable path, which is tested like any other argument. A
            // repeated option is overwritten by its last occurrence, and a value is whatever
            // follows the first '='.
            foreach (string strArg in args)
            {
                // Below is for testing only. This would not happen in a normal environment
                if (strArg.StartsWith("RUN", StringComparison.CurrentCultureIgnoreCase)) // Ok
                {
                    // Any argument starting with "RUN" cancels the standalone-shutdown path.
                    // GaltezaUserId 0 still forces that path further down.
                    isStandalone = false;
                }

                if (strArg.StartsWith("DB=", StringComparison.CurrentCultureIgnoreCase))
                {
                    // For example, "DB=Sales" gives dbName "Sales". A DATA payload that names a
                    // database replaces this value later.
                    dbName = strArg.Substring(strArg.IndexOf('=') + 1);
                }

                if (strArg.StartsWith("RPTID=", StringComparison.CurrentCultureIgnoreCase))
                {
                    // A non-numeric value makes Convert.ToInt32 throw. The catch block then shows
                    // the startup error and shuts the app down.
                    IntelliReportsParameters.ReportId = Convert.ToInt32(strArg.Substring(strArg.IndexOf('=') + 1));
                }

                if (strArg.StartsWith("PRN", StringComparison.CurrentCultureIgnoreCase))
                {
                    IntelliReportsParameters.PrintOnly = true;
                }

                if (strArg.StartsWith("Param=", StringComparison.CurrentCultureIgnoreCase))
                {
                    // Everything after the first '=' is kept, so "Param=a=b" stores "a=b".
                    IntelliReportsParameters.PassedParameters = strArg.Substring(strArg.IndexOf('=') + 1);
                }

                if (strArg.StartsWith("ExecNow", StringComparison.CurrentCultureIgnoreCase))
                {
                    IntelliReportsParameters.ImmediatelyRunReport = true;
                }

                if (strArg.StartsWith("JPG", StringComparison.CurrentCultureIgnoreCase))
                {
                    IntelliReportsParameters.ProduceJPG = true;
                }

                if (strArg.StartsWith("SPRN", StringComparison.CurrentCultureIgnoreCase))
                {
                    IntelliReportsParameters.UseSpecialPrint = true;
                }

                if (strArg.StartsWith("PRNC", StringComparison.CurrentCultureIgnoreCase))
                {
                    IntelliReportsParameters.PrintInColor = true;
                }

                if (strArg.StartsWith("SGT", StringComparison.CurrentCultureIgnoreCase))
                {
                    // Show Group Tree by default
                    IntelliReportsParameters.ShowGroupTree = true;
                }

                if (strArg.StartsWith("DATA", StringComparison.CurrentCultureIgnoreCase))
                {
                    // When the argument has no '=', IndexOf returns -1, and Substring(0) stores
                    // the whole argument.
                    serializedParameters = strArg.Substring(strArg.IndexOf('=') + 1);
                }

                if (strArg.StartsWith("DES", StringComparison.CurrentCultureIgnoreCase))
                {
                    // Designer mode also rules out the standalone shutdown, and later it selects
                    // the design window and builds connection strings from the INI file.
                    isDesignerMode = true;
                    isStandalone = false;
                }

                if (strArg.StartsWith("uid", StringComparison.CurrentCultureIgnoreCase) || strArg.StartsWith("PFAUID", StringComparison.CurrentCultureIgnoreCase))
                {
                    // Sets the user id that later chooses the user-specific settings. A malformed
                    // number throws into the catch block, just as RPTID does.
                    StaticData.GaltezaUserId = Convert.ToInt32(strArg.Substring(strArg.IndexOf('=') + 1));
                }
            }

            // New Intellireports parameters
            if (!string.IsNullOrEmpty(serializedParameters))
            {
                // This block runs after the argument loop, so any value the payload supplies wins
                // over the matching flag argument. Members left null keep the earlier values.
                CommandLineParameters mycmdLine = new CommandLineParameters();
                mycmdLine.FromByteString(serializedParameters);
                mycmdLine.SaveToGlobal();
                if (!string.IsNullOrEmpty(mycmdLine.DatabaseName))
                {
                    dbName = mycmdLine.DatabaseName;
                }

                if (mycmdLine.ReportId != null)
                {
                    IntelliReportsParameters.ReportId = (int)mycmdLine.ReportId;
                }

                if (mycmdLine.PrintOnly != null)
                {
                    IntelliReportsParameters.PrintOnly = (bool)mycmdLine.PrintOnly;
                }

                if (mycmdLine.PassedParameters != null)
                {
                    IntelliReportsParameters.PassedParameters = mycmdLine.PassedParameters;
                }

                if (mycmdLine.ReportId != null)
                {
                    // GetValueOrDefault turns a missing value into false.
                    IntelliReportsParameters.ImmediatelyRunReport = mycmdLine.ImmediatelyRunReport.GetValueOrDefault();
                }

                if (mycmdLine.UseSpecialPrint != null)
                {
                    IntelliReportsParameters.UseSpecialPrint = (bool)mycmdLine.UseSpecialPrint;
                }

                if (mycmdLine.PrintInColor != null)
                {
                    IntelliReportsParameters.PrintInColor = (bool)mycmdLine.PrintInColor;
                }

                if (mycmdLine.ShowGroupTree != null)
                {
                    IntelliReportsParameters.ShowGroupTree = (bool)mycmdLine.ShowGroupTree;
                }
            }

            // Override for design mode
            if (isDesignerMode)
            {
                IniFile myiniFile = new IniFile(GaltezaLocalFilePaths.GlobalSettingsIniFilePath);
                // Builds one connection string from three INI layers. Each layer is copied key by
                // key, so a later layer overwrites a key set by an earlier one. For example,
                // SQLServerName "srvA" gives Data Source=srvA, but a BaseConnectionString
                // containing Data Source=srvB leaves srvB. Encrypt=false holds unless a layer sets
                // Encrypt.
                SqlConnectionStringBuilder tbc = new SqlConnectionStringBuilder { Encrypt = false };
                string serverNameSQL = myiniFile.IniReadValue("PROGRAMSETTINGS", "SQLServerName");
                if (!string.IsNullOrEmpty(serverNameSQL) && !string.IsNullOrEmpty(serverNameSQL.Trim()))
                {
                    // The bare server name is wrapped as "Data Source=" so the builder can parse
                    // it.
                    var myServer = new SqlConnectionStringBuilder("Data Source=" + serverNameSQL);
                    if (myServer.Keys != null)
                    {
                        foreach (var key in myServer.Keys)
                        {
                            // ShouldSerialize limits the copy to keys that the parsed string
                            // actually set, so unset defaults never overwrite earlier layers.
                            if (key is string skey && myServer.ShouldSerialize(skey))
                            {
                                tbc[skey] = myServer[skey];
                            }
                        }
                    }
                }

                string baseConnectionString = myiniFile.IniReadValue("PROGRAMSETTINGS", "BaseConnectionString");
                if (!string.IsNullOrEmpty(baseConnectionString) && !string.IsNullOrEmpty(baseConnectionString.Trim()))
                {
                    var baseParams = new SqlConnectionStringBuilder(baseConnectionString);
                    if (baseParams.Keys != null)
                    {
                        foreach (var key in baseParams.Keys)
                        {
                            if (key is string skey && baseParams.ShouldSerialize(skey))
                            {
                                tbc[skey] = baseParams[skey];
                            }
                        }
                    }
                }

                string optionalParameters = myiniFile.IniReadValue("PROGRAMSETTINGS", "OptionalParameters");
                if (!string.IsNullOrEmpty(optionalParameters) && !string.IsNullOrEmpty(optionalParameters.Trim()))
                {
                    var myOptionalParams = new SqlConnectionStringBuilder(optionalParameters);
                    if (myOptionalParams.Keys != null)
                    {
                        foreach (var key in myOptionalParams.Keys)
                        {
                            if (key is string skey && myOptionalParams.ShouldSerialize(skey))
                            {
                                tbc[skey] = myOptionalParams[skey];
                            }
                        }
                    }
                }

                // The user id and password are placed in front of the merged settings. Together
                // they become the admin and user connection strings.
                StaticData.AdminConnectionString = $"User ID=CogAdmin;Password=ADMIN_PASSWORD_PLACEHOLDER;{tbc}";
                StaticData.UserConnectionString = $"User ID=GALTEZAUser;Password=USER_PASSWORD_PLACEHOLDER;{tbc}";
            }

            switch (StaticData.GaltezaUserId)
            {
                // GaltezaUserId 0 overrides the RUN and DES arguments and forces the standalone
                // exit.
                case 0:
                    isStandalone = true;
                    break;
            }

            if (isStandalone)
            {
                // No connection is opened and no window is created on this path. CreateShell
                // returns null after the shutdown is requested.
                _ = MessageBox.Show("IntelliReports is not designed to be used as a standalone application and will now close.", "Startup mode not supported", MessageBoxButton.OK, MessageBoxImage.Information);
                Current.Shutdown();
                return null;
            }

            // The connection is created only after the mode check, and both settings loads below
            // share it.
            ISqlInterfaceCalls wc = await StaticData.CreateWahooConnection();

            // Now that we have our permissions context, load the current application visual settings
            await AppSettings.LoadSettings(0, wc);

            // Load user-specific portions
            await AppSettings.LoadSettings(StaticData.GaltezaUserId, wc);

            // Set a default theme in case there is an error retrieving the default one from the database.
            if (string.IsNullOrEmpty(AppSettings.UsrCurrentTheme))
            {
                // Falls back to this theme when the settings load left no theme name.
                AppSettings.UsrCurrentTheme = "Office2019Colorful";
            }

            // Update title color based on current theme
            Current.Resources["WindowTitleColorBrush"] = new SolidColorBrush(CogTheme.GetColorFromHexString(AppSettings.UsrCurrentAccentColor));

            // Save the form states to the Temp folders
            CogApplication.WindowStateLocation = savedFormStatesPath;
            // Copies the user's online-help-only preference into the UI framework.
            CogApplication.UseOnlineHelp = AppSettings.UsrUseOnlineHelpOnly;

            // Matches Stimulsoft's report UI to the current CogTheme. The dark Material, Office
            // and Fluent styles map to Black, Office2019DarkGray maps to DarkGray, and every other
            // style uses White.
            switch (CogTheme.CurrentTheme)
            {
                case VisualStyles.MaterialDark:
                case VisualStyles.MaterialDarkBlue:
                case VisualStyles.Office2019Black:
                case VisualStyles.Office2019HighContrast:
                case VisualStyles.FluentDark:
                    StiUXTheme.ApplyNewTheme(StiThemeAppearance.Black, StiThemeAccentColor.Default, true);
                    break;
                case VisualStyles.Office2019DarkGray:
                    StiUXTheme.ApplyNewTheme(StiThemeAppearance.DarkGray, StiThemeAccentColor.Default, true);
                    break;
                case VisualStyles.MaterialLight:
                case VisualStyles.MaterialLightBlue:
                case VisualStyles.Office2019White:
                default:
                    StiUXTheme.ApplyNewTheme(StiThemeAppearance.White, StiThemeAccentColor.Default, true);
                    break;
            }

            // Keeps the database name already in StaticData unless a DB= argument or the DATA
            // payload supplied one.
            if (!string.IsNullOrEmpty(dbName))
            {
                StaticData.ReportDatabaseName = dbName;
            }

            // Get the window to display. Start with a placeholder.
            Window window = null;

            // The theme is applied to CogTheme and to the Syncfusion skin manager before the
            // window is resolved, so the new window is created with it.
            CogTheme.ChangeTheme(AppSettings.UsrCurrentTheme);
            SfSkinManager.ApplicationTheme = new Theme(AppSettings.UsrCurrentTheme);
            if (isDesignerMode)
            {
                // Get the object that will provide IoC integration into our application
                window = App.GetIoC().GetService(typeof(Modules.ReportDesignWindow)) as Window;
            }
            else
            {
                // The as cast yields null if the resolved service is not a Window. The
                // null-conditional Show below then skips showing it, and CreateShell returns null.
                window = App.GetIoC().GetService(typeof(Modules.ReportViewerWindow)) as Window;
            }

            this.MainWindow = window;
            this.MainWindow?.Show();
            return this.MainWindow;
        }
        catch (Exception ex)
        {
            // Catches any failure in the steps above, such as bad numeric arguments, directory
            // creation, the database connection or settings loading. It reports the message and
            // shuts the app down.
            _ = MessageBox.Show(ex.Message + Environment.NewLine + "An error occurred during the program startup." + Environment.NewLine + "Please check your settings and try again later.", "WelraBex", MessageBoxButton.OK, MessageBoxImage.Error);
            this.Shutdown();
            return null;
        }
    }

    private void Application_Exit(object sender, ExitEventArgs e)
    {
        // The using block disposes the host when it ends, after the stop request below has been
        // issued with a five-second timeout.
        using (this.AppHost)
        {
            _ = this.AppHost.StopAsync(TimeSpan.FromSeconds(5));
        }
    }

    private void Current_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
    {
        // Handled is not set, so WPF's default unhandled-exception handling still follows this
        // message.
        _ = MessageBox.Show($"An error has occurred in IntelliReports. The error was: {e.Exception.Message}", "IntelliReports error", MessageBoxButton.OK, MessageBoxImage.Error);
    }
}
