/*
 * Code-behind for the main menu window. It shows the settings dialog, launches a remote-support
 * tool, a QuickSupport executable or a training page, and guards shutdown. Closing runs in a fixed
 * order: an optional confirmation prompt, then a refusal while the view model reports IsDelphi,
 * then the view model's DLL is closed, then the base close runs, and last a blocking wait clears
 * program locks and logs the user out. The view model field is shared by every step of the close,
 * and when it is null the close path does no cleanup at all.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CogUiFramework.CogUiBase.CogWindow;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.Services;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using WelraBex.Common;

namespace WelraBex.Modules {
    /// <summary>
    /// Interaction logic for MainMenu.xaml
    /// </summary>
    public partial class MainMenu : CogBaseWindow {
        /// <summary>
        /// Null when the parameterless constructor is used, which is why OnClosing and
        /// ClearLocksAndLogoutAsync check it before use.
        /// </summary>
        protected MainViewModel MainWindowViewModel;
        /// <summary>
        /// Also null under the parameterless constructor, hence the null-conditional calls wherever
        /// it logs.
        /// </summary>
        private readonly ILogger<MainMenu> _logger;

        public MainMenu(MainViewModel vm, ILogger<MainMenu> logger) : base( vm ) {
            _logger = logger;
            // DataContext is assigned before InitializeComponent, so bindings created by the
            // markup resolve against the view model straight away.
            DataContext = vm;
            MainWindowViewModel = vm;
            InitializeComponent();
        }

        /// <summary>
        /// Leaves the view model and logger null, so closing this instance skips confirmation and
        /// cleanup and calls no base OnClosing.
        /// </summary>
        public MainMenu() {
            InitializeComponent();
        }

        private void MainGrid_ManipulationBoundaryFeedback(object sender, System.Windows.Input.ManipulationBoundaryFeedbackEventArgs e) {
            // Marking the event handled stops WPF's default window bounce when a touch
            // manipulation reaches a boundary.
            e.Handled = true;
        }

        private void settingsBtn_Click( object sender, RoutedEventArgs e ) {
            GaltezaWindowService.CogShowDialog<GALTEZASettingsWindow>( this );
        }

        protected override void OnClosing( CancelEventArgs e ) {
            if ( this.MainWindowViewModel == null )
                return;
            // EXECUTE the prompt if the appsetting SkipCloseConfirmation is not true AND
            // the app setting UsrDispAppConfirmOnClose is true
            if ( !App.SkipCloseConfirmation && AppSettings.UsrDispAppConfirmOnClose  && WpfMessageBox.Show( this, "Are you sure you want to exit?", SystemText.CaptionAppName, MessageBoxButton.YesNo, MessageBoxImage.Information ) != MessageBoxResult.Yes ) {
                // Cancelling here aborts the close before any cleanup, so the window stays fully
                // usable.
                e.Cancel = true;
                return;
            }

            // Don't permit closing when in Delphi programs
            if ( MainWindowViewModel.IsDelphi ) {
                // The close is refused outright, with no choice offered, until that window is
                // closed.
                WpfMessageBox.Show( this, "There is a post or maintenance window open. Please close the open window before exiting WelraBex.", SystemText.CaptionAppName, MessageBoxButton.OK, MessageBoxImage.Information );
                e.Cancel = true;
                return;
            }

            // The DLL is closed before the base close and the logout, and only once both checks
            // above have let the close go ahead.
            this.MainWindowViewModel.CloseGaltezaDll();
            base.OnClosing( e );

            // Waited on, so the window finishes closing only after the locks are cleared and the
            // user is logged out. It runs on a pool thread so the wait does not block its own
            // continuations, and any exception from it is logged.
            try {
                Task.Run( () => ClearLocksAndLogoutAsync() ).GetAwaiter().GetResult();
            }
            catch ( Exception ex ) {
                _logger?.LogError( ex, "Failed to clear program locks and log out on exit." );
            }
        }

        /// <summary>
        /// Locks are cleared first while the user is still logged in, and only then is the
        /// connection logged out. An exception from either step reaches the catch in OnClosing.
        /// </summary>
        private async Task ClearLocksAndLogoutAsync() {
            if ( MainWindowViewModel == null )
                return;
            await MainWindowViewModel.ClearProgramLocks();
            // When exiting the application, logout the user
            await SecurityRepository.LogoutUserAsync( MainWindowViewModel.WahooConnection );
			
        }

        private void remotecontrolBtn_Click( object sender, RoutedEventArgs e ) {
            try {
                // With no base directory neither the remote tool nor its installer path can be
                // built, so the handler stops with a message.
                if ( string.IsNullOrEmpty( GaltezaLocalFilePaths.BaseAppDirectoryPath ) ) {
                    WpfMessageBox.Show( this, " Unable to start remote service, base app directory path not found." + SystemText.CaptionAppName + ".", SystemText.CaptionAppName, MessageBoxButton.OK, MessageBoxImage.Information );
                    return;
                }

                var baseAppDirPath = GaltezaLocalFilePaths.BaseAppDirectoryPath;
                var appDataPath = GaltezaLocalFilePaths.CommonAppDataPath;

                // The ".." steps up from the base app directory, so Dravelor Remote is looked for
                // in a sibling folder.
                string remoteAppPath = Path.Combine( baseAppDirPath, "..", "Dravelor Remote" );
                // For a base of C:\Apps\Main the result is C:\Apps\Main\..\Dravelor
                // Remote\DravelorRemote.exe, which resolves beside the Main folder.
                string remoteExePath = Path.Combine( remoteAppPath, "DravelorRemote.exe" );

                if ( File.Exists( remoteExePath ) ) {
                    var process = new Process {
                        StartInfo = {
                            FileName = remoteExePath,
                            WorkingDirectory = remoteAppPath,
                            UseShellExecute = true
                        }
                    };
                    // Launched through the shell with no wait, so the click returns as soon as the
                    // process starts.
                    process.Start();
                }
                else if ( WpfMessageBox.Show( "Dravelor Remote not found. Would you like to install the Dravelor Remote?", "Install Dravelor Remote?", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No ) == MessageBoxResult.Yes ) {
                    //check if exe exists:
                    var installerExePath = Path.Combine( appDataPath, "Dravelor Remote Install.exe" );
                    // The installer is looked for in the common app data folder, not beside the
                    // application.
                    if ( File.Exists( installerExePath ) ) {
                        var process = new Process {
                            StartInfo = {
                                FileName = installerExePath,
                                WorkingDirectory = remoteAppPath,
                                UseShellExecute = true
                            }
                        };
                        process.Start();
                    }
                    else {
                        WpfMessageBox.Show(this, "Unable to start Dravelor Remote, Dravelor Remote Installer not present.", caption: "Dravelor Remote Installer Not Present", icon: MessageBoxImage.Warning );
                    }
                }
                else {
                    // Reached when the user answers No, or dismisses the prompt, whose default
                    // result is No.
                    WpfMessageBox.Show(this, "Unable to start Dravelor Remote, Dravelor Remote not installed.", caption: "Dravelor Remote not installed", icon: MessageBoxImage.Warning);
                }
            }
            catch ( Win32Exception ex ) when ( ex.NativeErrorCode == 1223 ) {
            }
            catch ( Exception ex ) {
                _logger?.LogError(ex, "There was a problem starting the remote control session.");
                WpfMessageBox.Show( this, "There was a problem starting the remote control session. Please try again.", "Remote Control Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex );
            }
        }

        private void TeamViewerBtn_Click( object sender, RoutedEventArgs e ) {
            try {
                if ( string.IsNullOrEmpty( GaltezaLocalFilePaths.BaseAppDirectoryPath ) ) {
                    WpfMessageBox.Show( this, "Unable to start TeamViewer QuickSupport, base app directory path not found.", SystemText.CaptionAppName, MessageBoxButton.OK, MessageBoxImage.Information );
                    return;
                }

                var baseAppDirPath = GaltezaLocalFilePaths.BaseAppDirectoryPath;
                // A 64-bit OS gives TeamViewerQS_x64.exe; otherwise it is TeamViewerQS.exe.
                string exeFileName = "TeamViewerQS" + ( Environment.Is64BitOperatingSystem ? "_x64" : "" ) + ".exe";
                string fullExeFilePath = Path.Combine( baseAppDirPath, exeFileName );

                var startInfo = new ProcessStartInfo( fullExeFilePath ) {
                    WorkingDirectory = baseAppDirPath,
                    UseShellExecute = true
                };
                // The file's existence is not checked first. If it is missing, Process.Start
                // throws, and the catch below logs the error with the OS bitness and tells the
                // user.
                Process.Start( startInfo );
            }
            catch ( Exception ex ) {
                _logger?.LogError( ex, "Failed to start TeamViewer QuickSupport. 64 bit: {is64}", Environment.Is64BitOperatingSystem );
                WpfMessageBox.Show( this, "There was a problem starting the TeamViewer QuickSupport session. Please try again.", "Remote Control Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex );
            }
        }
        private void trainingvids_Click( object sender, RoutedEventArgs e ) {
            // UseShellExecute hands the address to the shell, which opens it in the default
            // browser. No exception handling surrounds this call.
            Process.Start(new ProcessStartInfo
            {
                FileName = "https://www.fund-ledger-training.example/Training",
                UseShellExecute = true
            });
        }
    }
}
