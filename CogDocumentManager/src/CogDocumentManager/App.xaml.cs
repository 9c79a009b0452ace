using CogDocumentManager.Modules;
using CogUiFramework.CogUiBase.CogWindow;

using CogUiFramework.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Controllers;
using Galteza.Data.Converters;
using Galteza.Data.CustomData;
using Galteza.Data.Enums;
using Galteza.Data.Tables;
using SharedCode;
using Syncfusion.SfSkinManager;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Security.Principal;
using System.Windows;
using System.Windows.Forms;
using WahooORM;


using Application = System.Windows.Application;
using Color = System.Windows.Media.Color;

namespace CogDocumentManager
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : System.Windows.Application
	{
		//Controls mutex to keep single instance of application running
		private static Mutex _singleappmutex;

		//Controls IPC read task flow
		private bool ipcListenStop = false;

		//Memory table name must match client so IPC communication and sharing can occur
		private const string MemoryShareName = "F86F7EBC-A4BC-44C7-B78F-B80014847DB7";

		private IHost AppHost { get; set; }

		/// <summary>
		/// Constructor
		/// </summary>
		public App()
		{
			//Syncfusion control license keys are application specific so no users can share this key with another application.
			CogUiFramework.Services.CogApplication.ApplySyncfusionLicense();

			//gets and sets startup theme font size
			CogTheme.SetThemeFontSize(SystemFonts.MessageFontSize);

			//Causes Syncfusion controls to inherit the user's Windows theme rather than their own
			SfSkinManager.ApplyThemeAsDefaultStyle = true;
			SystemParameters.StaticPropertyChanged += SystemParameters_StaticPropertyChanged;

			// The host is built here but only started from Application_Startup, so services can be
			// resolved before StartAsync runs.
			AppHost = Host.CreateDefaultBuilder()
			.ConfigureServices((context, services) =>
			{
				//Application needs to know the name of the shared memory table where IPC data will be exchanged then a listening loop is started
				services.AddSingleton<CogIpcManager>(provider =>
				{
					// Registered as a singleton so the scope created in CreateShell and the one in
					// ReadIpcTaskAsync resolve the same instance, sharing its opened memory and
					// cancellation token.
					return new CogIpcManager(MemoryShareName, 5000);
				});

				//Each module
				services.AddTransient<MainWindow>();
				services.AddTransient<MainViewModel>();
				services.AddTransient<AttachedDocumentsWindow>();
				services.AddTransient<AttachedDocumentsViewModel>();
				services.AddTransient<AttachExistingDocumentsWindow>();
				services.AddTransient<AttachExistingDocumentsViewModel>();
				services.AddTransient<ManageLinksWindow>();
				services.AddTransient<ManageLinksViewModel>();
				services.AddTransient<SelectReferenceWindow>();
				services.AddTransient<ScanWindow>();
				services.AddTransient<ScanViewModel>();
				services.AddTransient<ScanProgressWindow>();
				services.AddTransient<DocPropertiesViewModel>();
				services.AddTransient<DocPropertiesWindow>();

			}).Build();

		}

		//Overriding this interferes with Syncfusion Themes
		private void SystemParameters_StaticPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only a change to the system non-client metrics, such as the message font size,
			// triggers a theme reload.
			if (e.PropertyName == "NonClientMetrics")
			{
				SfSkinManager.ApplyThemeAsDefaultStyle = false; // needed to get theme font size for Syncfusion

				CogTheme.SetThemeFontSize(SystemFonts.MessageFontSize);
				// Reapplies the current theme so the new font size reaches controls already
				// created.
				CogTheme.ChangeTheme(String.Empty);

				SfSkinManager.ApplyThemeAsDefaultStyle = true; // might not be necessary
			}
		}

		/// <summary>
		/// provides access (for outside use) to the application service provider
		/// </summary>
		/// <returns></returns>
		public static IServiceProvider GetIoC()
		{
			// Throws if the current application is not this App type, since the cast is unchecked.
			return ((App)Current).AppHost.Services;
		}

		/// <summary>
		/// Application Startup
		/// Loads the application icon from the resources and creates the tray icon with an exit menu,
		/// then starts the application host and creates the main shell
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Application_Startup(object sender, StartupEventArgs e)
		{
			// The icon is optional; if the resource is missing, the tray icon is still created
			// without an image.
			Stream stream = GetResourceStream(new Uri(@"pack://application:,,,/PDFDOClogo.ico"))?.Stream;
			NotifyIcon ni = new NotifyIcon { Visible = true };

			if (stream != null)
			{
				ni.Icon = new System.Drawing.Icon(stream);
			}

			ContextMenuStrip menu = new ContextMenuStrip();
			_ = menu.Items.Add("Exit", null, ExitMenuItem_Click);
			ni.ContextMenuStrip = menu;

			// Queued on the dispatcher so startup returns first and the async host start and shell
			// creation run after the message loop is up.
			this.Dispatcher.InvokeAsync(async () =>
			{
				await AppHost.StartAsync();
				await CreateShell();
			});
		}

		private void ExitMenuItem_Click(object sender, EventArgs e)
		{
			Shutdown();
		}

		/// <summary>
		/// This function makes sure only a single instance is running, reads the command line parameters, loads the settings
		/// and the document management configuration and then starts the IPC listening task
		/// </summary>
		protected async Task<Window> CreateShell()
		{
			//Creates a named mutex so only a single instance of the application runs
			_singleappmutex = new Mutex(true, GaltezaConstants.DocManagerMutexName, out bool aNewSingleton);

			// Only the first process to create the named mutex continues; any later instance
			// reports that one is already running and shuts down.
			if (aNewSingleton)
			{
				string aCmdLineParameters = string.Empty;
				bool aIsMainProcessStart = true;

				try
				{
					foreach (string aArgument in Environment.GetCommandLineArgs())
					{
						// A RUN argument marks a launch by the main application; without it the
						// process is treated as a standalone start.
						if (aArgument.StartsWith("RUN", StringComparison.CurrentCultureIgnoreCase))
						{
							aIsMainProcessStart = false;
						}

						if (aArgument.StartsWith("DATA=", StringComparison.CurrentCultureIgnoreCase))
						{
							// Keeps everything after the first '=', so "DATA=a=b" yields "a=b".
							aCmdLineParameters = aArgument.Substring(aArgument.IndexOf('=') + 1);
						}
					}

					CommandLineParameters aCmdLineParas = new CommandLineParameters();
					aCmdLineParas.FromByteString(aCmdLineParameters);
					aCmdLineParas.SaveToGlobal();
					// Missing user id or connection string after parsing also forces the
					// standalone path, even when RUN was passed.
					if (StaticData.GaltezaUserId == 0 || string.IsNullOrEmpty(StaticData.UserConnectionString))
					{
						aIsMainProcessStart = true;
					}

					if (aIsMainProcessStart)
					{
						_singleappmutex.Close();
						_singleappmutex = null;
						_ = System.Windows.MessageBox.Show("Document Management is designed to work alongside WelraBex and not as a standalone application. Document Management will now close.", "Startup mode not supported", MessageBoxButton.OK, MessageBoxImage.Information);
						// Shutdown is only requested here, so startup stops here rather than going on
						// to load settings without a user or connection.
						Current.Shutdown();
						return null;
					}

					AppDomain.CurrentDomain.SetPrincipalPolicy(PrincipalPolicy.WindowsPrincipal);

					string savedFormStatesPath = Path.Combine(GaltezaLocalFilePaths.CommonAppDataPath, "SavedFormStates");
					if (!Directory.Exists(savedFormStatesPath))
					{
						_ = Directory.CreateDirectory(savedFormStatesPath);
					}

					var wahooConnection = await StaticData.CreateWahooConnection();

					// Loads user 0 settings first, then the current user's, so user values are
					// applied after the shared defaults.
					await AppSettings.LoadSettings(0, wahooConnection);
					await AppSettings.LoadSettings(StaticData.GaltezaUserId, wahooConnection);

					// Settings must be loaded before this, because the theme and accent colour
					// come from the user's settings.
					SfSkinManager.ApplicationTheme = new Theme(AppSettings.UsrCurrentTheme);
					CogTheme.ChangeTheme(AppSettings.UsrCurrentTheme);
					Current.Resources["WindowTitleColorBrush"] = new System.Windows.Media.SolidColorBrush(CogTheme.GetColorFromHexString(AppSettings.UsrCurrentAccentColor));

					CogApplication.WindowStateLocation = savedFormStatesPath;
					CogApplication.UseOnlineHelp = AppSettings.UsrUseOnlineHelpOnly;
					// Passes the provider instance itself, not the method, to the framework.
					CogApplication.GetIoC = GetIoC(); //for locating and using services for providers that implement IGaltezaProvider

					//load the document management path and settings. it is stored in Documentation as a type value
					DocManagerData.DocManagementFileHostingType = (FileHostingServices)SafeConverters.SafeConvertStringToInt(await NamedPairController.GetValue<string>("DocumentManagement", "FileHostingServiceType", wahooConnection));
					// The hosting type is stored as text; the string is converted to an int and
					// then cast to the enum.
					DocManagerData.DocManagementRootPath = await NamedPairController.GetValue<string>("DocumentManagement", "RootPath", wahooConnection);

					DocManagerData.NetworkFileDirectoryUsername = await NamedPairController.GetValue<string>("DocumentManagement", "Username", wahooConnection);

					string password = await NamedPairController.GetValue<string>("DocumentManagement", "Password", wahooConnection);
					// Decryption is skipped for a null or empty stored value, leaving the previous
					// password in place.
					if (!string.IsNullOrEmpty(password))
					{
						DocManagerData.NetworkFileDirectoryPassword = Crypto.DecryptString(password);
					}

					// Create a scope
					using var scope = GetIoC().CreateScope();

					// The scope provides another IServiceProvider; use this to resolve your service.
					object? service = scope.ServiceProvider.GetService(typeof(CogIpcManager));
					if (service is CogIpcManager memIpcService)
					{
						// The shared memory is opened before the listening task starts, so the
						// first read has a mapped region.
						memIpcService.Open();
						// LongRunning gives the listener its own thread; the token only stops the
						// task if cancelled before it starts, the loop also checks it.
						_ = Task.Factory.StartNew(ReadIpcTaskAsync, memIpcService.Cts.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
					}
				}
				catch (Exception ex)
				{
					_ = System.Windows.MessageBox.Show($"{ex.Message}{Environment.NewLine}An error occurred during the program startup. {Environment.NewLine}Please check your settings and try again later.", "WelraBex", MessageBoxButton.OK, MessageBoxImage.Error);
					Shutdown();
				}

			}
			else
			{
				_singleappmutex.Close();
				_singleappmutex = null;
				_ = System.Windows.MessageBox.Show($"WelraBex DocumentManager is already running.", "WelraBex", MessageBoxButton.OK, MessageBoxImage.Information);
				Current.Shutdown();
			}

			return null;

		}

		/// <summary>
		/// This function is the task that is launched on application startup and is used for maintaining shared memory IPC between this and the desktop FLow application
		/// </summary>
		/// <returns></returns>
		public async Task ReadIpcTaskAsync()
		{
			// Resolves the same singleton IPC manager that CreateShell opened.
			using var scope = GetIoC().CreateScope();   // Create a scope

			// The scope provides another IServiceProvider; use this to resolve your service.
			object? service = scope.ServiceProvider.GetService(typeof(CogIpcManager));
			if (service is CogIpcManager memIpcService)
			{
				using (WahooTable<DocumentFile> documentFileTable = new WahooTable<DocumentFile>())
				{
					var wahooConnection = await StaticData.CreateWahooConnection();

					documentFileTable.PortalInterfaceCalls = wahooConnection;
					documentFileTable.UserId = StaticData.GaltezaUserId;

					IDocumentManager fileManager = IDocumentManager.GetDocumentManager(documentFileTable);

					using (WahooTable<DocumentLinks> documentLinkTable = new WahooTable<DocumentLinks>())
					{
						documentLinkTable.PortalInterfaceCalls = wahooConnection;
						documentLinkTable.UserId = StaticData.GaltezaUserId;

						// The id of -1 prepares the table schema without loading rows, so NewRow
						// has columns to fill.
						await documentLinkTable.PrepareWahooQueryOnly("SELECT * FROM DocumentLinks WHERE DocumentLinksId=-1");

						// Counter cycles 1 to 5 to cascade new windows, shared by both hover
						// commands.
						int cnt = 0;
						while (!ipcListenStop)
						{
							//if task cancellation was requested, don't continue.
							if (memIpcService.Cts.Token.IsCancellationRequested)
							{
								return;
							}

							// A return of 0 means a message was read into _readBuffer; any other
							// value waits a second and polls again.
							if (memIpcService.ReadIpcBytes() == 0)
							{
								DocumentDataForIpc dataLocal = new DocumentDataForIpc();
								// Messages that fail to parse are dropped and the loop reads the
								// next one.
								if (!dataLocal.FromByteArray(memIpcService._readBuffer))
								{
									continue;
								}

								switch (dataLocal.Command)
								{
									case DocumentCommands.Init:
										continue;
									case DocumentCommands.LinkNewFile:

										if (fileManager == null || string.IsNullOrEmpty(dataLocal.LinkDescription))
										{
											continue;
										}

										try
										{
											string reference = string.Empty;
											string description = dataLocal.LinkDescription;
											//because IPC exchange is limited to 372 bytes per key/value pair exchanged, we need to encode any custom sharing we want to happen.
											string[] data = dataLocal.LinkDescription.Split(',');
											// With a comma, the first part is the reference and
											// the second the description; text after a second
											// comma is ignored.
											if (data.Length > 1) //EmpNo was included
											{
												reference = data[0];
												description = data[1];
											}

											int fileId = (await fileManager.AddDocumentManagerFileAsync(description,
																										documentLinkTable.UserId,
																										"internal",
																										string.Empty,
																										null,
																										dataLocal.Soe,
																										true).ConfigureAwait(false)).FileId;

											// The UserCanDelete flag selects relinking all
											// existing matching links to the new file instead of
											// adding one link row.
											if (dataLocal.UserCanDelete)
											{
												Debug.WriteLine("Link multiple generated documents to Expense Report");

												//Link Multiple documents

												var sql = $"UPDATE {nameof(DocumentLinks)} SET DocumentFileId={fileId} " +
															$"WHERE CategoryId={dataLocal.CategoryId ?? 0} AND EffDate='{dataLocal.EffDate.GetValueOrDefault().ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' " +
															$"AND ((RefType1={dataLocal.RefType1} AND RefInt1={dataLocal.RefInt1 ?? 0}) " +
															$"OR (RefType2={dataLocal.RefType1} AND RefInt2={dataLocal.RefInt1 ?? 0}))";

												await wahooConnection.ExecuteNonQueryAsync(sql, 0, false);

												continue;
											}

											Debug.WriteLine("Link single generated document to empployee(s)");

											DocumentLinks dl = documentLinkTable.NewRow();

											dl.Soe = dataLocal.Soe ?? string.Empty;
											dl.RefType1 = dataLocal.RefType1;
											dl.RefInt1 = dataLocal.RefInt1;
											dl.RefType2 = dataLocal.RefType2;
											dl.RefInt2 = dataLocal.RefInt2;
											dl.CategoryId = dataLocal.CategoryId ?? 0;
											dl.EffDate = dataLocal.EffDate;
											// Only the reference part is stored as the link
											// description; it stays empty when no comma was sent.
											dl.LinkDescription = reference;
											dl.LinkedBy = StaticData.GaltezaUserId;
											dl.LinkDate = DateTime.Today;
											dl.DocumentFileId = fileId;

											await documentLinkTable.UpdateAsync(dl);

										}
										catch (Exception)
										{
											// Any failure drops this command so the listener keeps
											// running.
											continue;
										}
										continue;
									case DocumentCommands.DeleteFile:

										// A file id of null or 0 is ignored.
										if (fileManager == null || dataLocal.RefInt1 == null || dataLocal.RefInt1 == 0)
										{
											continue;
										}

										try
										{
											await fileManager.DeleteDocumentManagerFileAsync(dataLocal.RefInt1.Value);
										}
										catch (Exception)
										{
											continue;
										}

										continue;
									case DocumentCommands.DocumentHover:

										bool isWindowOpen = false;

										// Before we go put the document links window open, we need to check if its already open... 
										Current.Dispatcher.Invoke(() =>
										{
											if (GaltezaWindowService.IsWindowOpen<AttachedDocumentsWindow>(string.Empty))
											{
												foreach (var aWindow in Current.Windows.OfType<AttachedDocumentsWindow>())
												{
													if (aWindow.Tag is DocumentDataForIpc windowData)
													{
														// A window matches on case-insensitive Soe plus
														// RefType1 and RefInt1; a match is brought forward
														// instead of opening a duplicate.
														if (string.Equals(dataLocal.Soe, windowData.Soe, StringComparison.OrdinalIgnoreCase) &&
															dataLocal.RefType1 == windowData.RefType1 &&
															dataLocal.RefInt1 == windowData.RefInt1)
														{
															if (aWindow.WindowState == WindowState.Minimized)
															{
																aWindow.WindowState = WindowState.Normal;
															}

															aWindow.Activate();
															// Toggling Topmost raises the window above others
															// without leaving it pinned on top.
															aWindow.Topmost = true;
															aWindow.Topmost = false;

															isWindowOpen = true;
															return;
														}
													}
												}
											}
										});

										if (isWindowOpen)
										{
											continue;
										}

										cnt %= 5;
										cnt++;

										// Position starts at 20 and shifts by 30 per cycle, e.g.
										// cnt 3 gives top and left of 110.
										dataLocal.top = 20;
										dataLocal.left = 20;

										dataLocal.top = (30 * cnt) + dataLocal.top;
										dataLocal.left = (30 * cnt) + dataLocal.left;

										await Task.Run(() =>
										{
											_ = GaltezaWindowService.CogShowWindow<AttachedDocumentsWindow>(null, dataLocal, allowMultipleInstances: true);
										});

										continue;
									case DocumentCommands.ManageLinksHover:

										bool isManageLinksWindowOpen = false;

										// Before we go put the link management window open, we need to check if its already open... 
										Current.Dispatcher.Invoke(() =>
										{
											if (GaltezaWindowService.IsWindowOpen<ManageLinksWindow>(string.Empty))
											{
												foreach (var aWindow in Current.Windows.OfType<ManageLinksWindow>())
												{
													if (aWindow.Tag is DocumentDataForIpc windowData)
													{
														if (string.Equals(dataLocal.Soe, windowData.Soe, StringComparison.OrdinalIgnoreCase) &&
															dataLocal.RefType1 == windowData.RefType1 &&
															dataLocal.RefInt1 == windowData.RefInt1)
														{
															if (aWindow.WindowState == WindowState.Minimized)
															{
																aWindow.WindowState = WindowState.Normal;
															}

															aWindow.Activate();
															aWindow.Topmost = true;
															aWindow.Topmost = false;

															isManageLinksWindowOpen = true;
															return;
														}
													}
												}
											}
										});

										if (isManageLinksWindowOpen)
										{
											continue;
										}

										cnt %= 5;
										cnt++;

										await Current.Dispatcher.InvokeAsync(() =>
										{
											dataLocal.top = 20;
											dataLocal.left = 20;
										});

										dataLocal.top = (30 * cnt) + dataLocal.top;
										dataLocal.left = (30 * cnt) + dataLocal.left;

										await Task.Run(() =>
										{
											_ = GaltezaWindowService.CogShowWindow<ManageLinksWindow>(null, dataLocal, allowMultipleInstances: true);
										});

										continue;
									case DocumentCommands.Exit:
										// Shutdown must run on the UI thread; returning ends the
										// listener.
										this.Dispatcher.Invoke(Shutdown);
										return;
								}
							}
							else
							{
								await Task.Delay(1000).ConfigureAwait(false);
							}
						}

					}
				}
			}

			// Resets the stop flag so a restarted listener would loop again.
			ipcListenStop = false;
		}

		/// <summary>
		/// This function shuts down any remaining running processes when the application exits.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Application_Exit(object sender, ExitEventArgs e)
		{
			// Signals the listener loop to leave on its next pass.
			ipcListenStop = true;

			this.Dispatcher.InvokeAsync(async () =>
			{
				using (AppHost)
				{
					// The host gets up to five seconds to stop its services before it is disposed.
					await AppHost.StopAsync(TimeSpan.FromSeconds(5));
				}
			});
		}
	}
}
