/*
 * Builds a chromeless base window with a stacked busy indicator, Main Menu and Help title-bar
 * buttons, and a per-window text file that holds its position and size. The constructor gives the
 * view model this window and a fresh wait token. The view model sends wait messages on that token,
 * and HandleWaitMessage turns them into indicator updates. Loading runs the view model's
 * OnLoadedAsync. A close is first cancelled while OnClosingInternalAsync asks the view model,
 * closes owned and search windows, writes the position file and cancels the view model's token; it
 * then calls Close again to finish.
 */
using CogUiFramework.CogUiBase.Help;
using CogUiFramework.Services;
using CommunityToolkit.Mvvm.Messaging;
using Syncfusion.Data;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.UI.Xaml.Utility;
using Syncfusion.Windows.Controls.Notification;
using Syncfusion.Windows.Shared;
using System.ComponentModel;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using SfGrid = Syncfusion.UI.Xaml.Grid;
using WindowChrome = Syncfusion.Windows.WindowChrome;
using Syncfusion.Windows.Tools.Controls;

namespace CogUiFramework.CogUiBase.CogWindow;

public partial class CogBaseWindow : ChromelessWindow
{
    #region Public Fields

    /// <summary>
    /// Set only by the view-model constructor. When null, loading is skipped, closing is always
    /// allowed and the position file is named after the DataContext type instead.
    /// </summary>
    public readonly CogBaseWindowViewModel? BaseWindowViewModel;
    /// <summary>
    /// Message channel for this window's wait messages. It is a new GUID string per instance, so
    /// messages sent on it reach only this window.
    /// </summary>
    public string WaitToken;
    /// <summary>
    /// Closed and cleared when this window closes, after its content is detached.
    /// </summary>
    public CogMaintSearchWindow? _searchWindow;

    #endregion Public Fields

    #region Public Properties

    public ButtonAdv HelpButton { get; }

    public ButtonAdv MainWindowButton { get; }

    #endregion Public Properties

    #region Public Events

    public event EventHandler<EventArgs>? OnClosingControl;

    #endregion Public Events

    #region Dependency Properties

    public SfBusyIndicator WaitIndicator
    {
        get => (SfBusyIndicator)GetValue(WaitIndicatorProperty);
        set => SetValue(WaitIndicatorProperty, value);
    }

    public bool HideSearch { get; set; }

    public string VisualState
    {
        get => (string)GetValue(VisualStateProperty);
        set => SetValue(VisualStateProperty, value);
    }

    public SfGrid.SfDataGrid DataGridForSearch
    {
        get => (SfGrid.SfDataGrid)GetValue(DataGridForSearchGridProperty);
        set => SetValue(DataGridForSearchGridProperty, value);
    }

    public bool SaveWindowPosition
    {
        get => (bool)GetValue(SaveWindowPositionProperty);
        set => SetValue(SaveWindowPositionProperty, value);
    }

    public bool IsChildWindow
    {
        get => (bool)GetValue(IsChildWindowProperty);
        set => SetValue(IsChildWindowProperty, value);
    }

    public bool RunDefaultLoadedEvent
    {
        get => (bool)GetValue(RunDefaultLoadedEventProperty);
        set => SetValue(RunDefaultLoadedEventProperty, value);
    }

    /// <summary>
    /// Controls the visibility of the close button.
    /// </summary>
    public Visibility ShowCloseButton
    {
        get => (Visibility)GetValue(ShowCloseButtonProperty);
        set => SetValue(ShowCloseButtonProperty, value);
    }

    /// <summary>
    /// Controls the visibility of the Main Menu button.
    /// </summary>
    public Visibility ShowMainWindowButton
    {
        get => (Visibility)GetValue(ShowMainWindowButtonProperty);
        set => SetValue(ShowMainWindowButtonProperty, value);
    }

    /// <summary>
    /// Controls the visibility of the help button.
    /// </summary>
    public Visibility ShowHelpButton
    {
        get => (Visibility)GetValue(ShowHelpButtonProperty);
        set => SetValue(ShowHelpButtonProperty, value);
    }

    /// <summary>
    /// Gets / sets the window-specific help context id. This is passed to the
    /// help system when the 'Help' button is pressed. If this property
    /// is set to an empty string then the Help button will be hidden.
    /// The default value is an empty string.
    /// </summary>
    public string HelpContextId
    {
        get { return (string)GetValue(HelpContextIdProperty); }
        set { SetValue(HelpContextIdProperty, value); }
    }

    #endregion Dependency Properties

    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="CogBaseWindow"/> class.
    /// </summary>
    public CogBaseWindow(CogBaseWindowViewModel vm) : this()
    {
        // Stays empty when vm is null, which gives a file name ending in "_.txt".
        var windowName = string.Empty;
        BaseWindowViewModel = vm;
        if (vm is not null)
        {
            // this() has already run, so WaitToken holds the token this window listens on, and the
            // view model's ShowBusy and HideBusy send on it.
            vm.WaitToken = WaitToken;
            vm.WpfWindow = this;
            windowName = vm.GetType().Name;
        }

        if (!string.IsNullOrEmpty(CogApplication.WindowStateLocation))
        {
            // Example: a window type OrdersWindow with view model OrdersViewModel gives
            // OrdersWindow_OrdersViewModel.txt under the configured folder. An empty location
            // leaves the file name empty, which turns saving and restoring off.
            _windowLocationFile =
                Path.Combine(CogApplication.WindowStateLocation,
                    GetType().Name + "_" + windowName + ".txt");
        }
    }

    #endregion Constructor

    #region Public Constructors

    public CogBaseWindow()
    {
        DefaultStyleKey = typeof(ChromelessWindow);
        // Stays empty until a constructor or OnSourceInitialized builds a path; while it is empty,
        // the position is neither saved nor restored.
        _windowLocationFile = string.Empty;
        // Created hidden and idle. It is placed into the content panel only after the content
        // renders.
        WaitIndicator = new()
        {
            IsEnabled = false,
            IsBusy = false,


            Visibility = Visibility.Collapsed
        };
        WaitIndicator.SetResourceReference(BackgroundProperty, "BusyIndicatorBackground");

        //Set ChromelessWindow properties
        UseNativeChrome = true;
        AllowsTransparency = true;
        ResizeMode = ResizeMode.CanResizeWithGrip;
        WindowStyle = WindowStyle.None;
        // The property's registered default is false, so every window saves its position unless
        // this is turned off later.
        SaveWindowPosition = true;
        ShowIcon = true;
        CornerRadius = new(5);
        UseLayoutRounding = true;
        SnapsToDevicePixels = true;
        
        //Bind ChromelessWindow values for WPF light and dark themes
        SetResourceReference(TitleBarHeightProperty, "WindowTitleBarHeight");
        SetResourceReference(IconProperty, "WindowIcon");
        SetResourceReference(TitleBarBackgroundProperty, "WindowTitleColorBrush");
        SetResourceReference(BorderBrushProperty, "WindowTitleColorBrush");
        
        //Save current ButtonAdv control property.
        HelpButton = new ButtonAdv()
        {
            Background = Brushes.Transparent,
            BorderThickness = new Thickness(0, 0, 0, 0),
            SizeMode = SizeMode.Normal,
            Command = ApplicationCommands.Help,
            Visibility = Visibility.Collapsed,
            Label = string.Empty,
            Focusable = false,
            IsTabStop = false,
            ToolTip = "Help"
        };
        // Lets the button take clicks while it sits in the title bar.
        WindowChrome.SetIsHitTestVisibleInChrome(HelpButton, true);
        HelpButton.SetResourceReference(ButtonAdv.SmallIconProperty, "HelpIcon");

        // The Main Menu button's command is routed, so this binding on the window supplies its
        // execute and can-execute handlers.
        CommandBinding showParentCommandBinding = new(ShowParentWindowCommand, 
            ExecuteShowParentWindowCommand, 
            CanExecuteShowParentWindowCommand);

        CommandBindings.Add(showParentCommandBinding);

        // The main window is read once here. If none is set yet, the parameter is null and the
        // command does nothing.
        MainWindowButton = new ButtonAdv()
        {
            Background = Brushes.Transparent,
            BorderThickness = new Thickness(0, 0, 0, 0),
            Margin = new Thickness(0, 0, 5, 0),
            SizeMode = SizeMode.Small,
            Command = ShowParentWindowCommand,
            CommandParameter = Application.Current.MainWindow,
            Visibility = Visibility.Visible,
            Label = "Main Menu",
            Focusable = false,
            IsTabStop = false,
            ToolTip = "Main Menu"
        };
        WindowChrome.SetIsHitTestVisibleInChrome(MainWindowButton, true);
        MainWindowButton.SetResourceReference(ButtonAdv.SmallIconProperty, "ShowMainMenuIcon");

        // Both buttons go into the title bar's right header. Their Visibility is later driven by
        // the ShowMainWindowButton and ShowHelpButton callbacks.
        ObservableCollection<object> hiderHeaderItems = new()
        {
            MainWindowButton,HelpButton
        };
        RightHeaderItemsSource = hiderHeaderItems;

        // During construction the property still has its registered default of true, so both
        // handlers are attached here. Setting it to false later removes only the Loaded handler,
        // through its callback.
        if (RunDefaultLoadedEvent)
        {
            Loaded += CogWindow_Loaded;
            ContentRendered += CogWindow_ContentRendered;
        }

        HelpProvider.SetFilename(this, "GALTEZAHelp.chm");
        // The online-help flag is taken from the application setting at construction time.
        HelpProvider.SetUseOnlineHelp(this, CogApplication.UseOnlineHelp);

        WaitToken = Guid.NewGuid().ToString();

        //Setup Wait Register to accept wait requests.
        WeakReferenceMessenger.Default.Register<CogBaseWindow, WaitMessage, string>
            (this, WaitToken, HandleWaitMessage);
    }
    #endregion Public Constructors

    #region DP Delegate Functions

    /// <summary>
    /// Reacts only to a change to false. A change back to true does not attach the handler again.
    /// </summary>
    private static void RunDefaultLoadedEventChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue is not bool value || value) return;
        if (d is not CogBaseWindow window) return;
        window.Loaded -= window.CogWindow_Loaded;
    }

    private static void ShowMainWindowButtonChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not CogBaseWindow window) return;
        if (e.NewValue is not Visibility visibility) return;
        // The button is not bound to the property, so its Visibility is copied across here on each
        // change.
        window.MainWindowButton.Visibility = visibility;
    }

    private static void ShowHelpButtonChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not CogBaseWindow window) return;
        if (e.NewValue is not Visibility visibility) return;
        window.HelpButton.Visibility = visibility;
    }

    private static void HelpContextIdPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Null becomes empty, so clearing the id hides the help button just as an empty string
        // does.
        var contextId = e.NewValue is null ? string.Empty : e.NewValue.ToString();
        if (d is not CogBaseWindow) return;
        if (string.IsNullOrEmpty(contextId))
        {
            // Setting the visibility property fires ShowHelpButtonChangedCallback, which updates
            // the button itself.
            d.SetValue(ShowHelpButtonProperty, Visibility.Collapsed);
            return;
        }
        d.SetValue(ShowHelpButtonProperty, Visibility.Visible);
        // Only a non-empty id reaches this point. An id set earlier stays registered with the help
        // provider after the button is hidden.
        HelpProvider.SetOnlineHelpUrl(d, "http://help.example/index.htm?context=" + contextId);
        HelpProvider.SetContextId(d, contextId);
    }

    #endregion DP Delegate Functions

    #region Command Functions
    /// <summary>
    /// Shared by all windows; each window adds its own binding in the constructor.
    /// </summary>
    public static RoutedCommand ShowParentWindowCommand = new RoutedCommand();
    void ExecuteShowParentWindowCommand(object sender, ExecutedRoutedEventArgs e)
    {
        // The parameter is the window to bring forward; any other value is ignored.
        if (e.Parameter is not Window parentWindow) return;
        // A minimized window is restored first, and a hidden one is then left as it is.
        if (parentWindow.WindowState.Equals(WindowState.Minimized)) parentWindow.WindowState = WindowState.Normal;
        if (!parentWindow.IsVisible) return;
        parentWindow.Activate();
        // Turning Topmost on and then straight off brings the window above the others without
        // keeping it pinned there.
        parentWindow.Topmost = true;
        parentWindow.Topmost = false;
    }

    void CanExecuteShowParentWindowCommand(object sender, CanExecuteRoutedEventArgs e)
    {
        // Enabled only when the command comes from a Control, such as the Main Menu button.
        if (e.Source is Control)
            e.CanExecute = true;
        else
            e.CanExecute = false;
    }
    #endregion Command Functions

    #region Public Static Methods

    public static object? GetRecordDataFromDetailsView(FrameworkElement element)
    {
        // Walks from the element to its parent Grid and that grid's RecordEntry data context. It
        // returns null when either step does not match.
        return ((element.Parent as Grid)?.DataContext as RecordEntry)?.Data;
    }

    #endregion Public Static Methods

    #region Protected Static Methods

    private static void OnVisualStateChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
        if (obj is not CogBaseWindow window) return;
        // Every change of VisualState removes all of the window's input bindings. Setting the same
        // value again does not fire this.
        window.InputBindings.Clear();
    }

    #endregion Protected Static Methods

    #region Protected Methods

    /// <summary>
    /// Sets the drop-down grid's row heights and the text box's minimum height from the
    /// application resources, and transfers tabbing from the drop-down control to its text box.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void SetMultiColumnRowHeaderHeight(object sender, EventArgs e)
    {
        if (sender is not SfMultiColumnDropDownControl mcControl) return;
        var grid = mcControl.GetDropDownGrid();
        if (grid is not null)
        {
            // The resource keys must exist and hold double values, or the casts throw.
            grid.RowHeight = (double)Application.Current.Resources["MinSfGridRowHeight"];
            grid.HeaderRowHeight = (double)Application.Current.Resources["MinHeaderRowHeight"];
        }
        if (GridUtil.FindDescendantChildByType(mcControl, typeof(TextBox)) is not TextBox textBox) return;
        textBox.MinHeight = (double)Application.Current.Resources["MinTextBoxHeight"];
        // A binding on the drop-down's IsTabStop is moved onto the text box, so the text box, not
        // the drop-down, stays in the tab order.
        var isTabBinding = BindingOperations.GetBindingBase(mcControl, IsTabStopProperty);
        // Transfer tabbing to the contained text box.
        if (isTabBinding is not null)
        {
            BindingOperations.SetBinding(textBox, IsTabStopProperty, isTabBinding);
            BindingOperations.ClearBinding(mcControl, IsTabStopProperty);
            textBox.Tag = 1; // Indicator to not turn off tabbing if this control is lost.
        }
        else if (mcControl.IsTabStop)
        {
            BindingOperations.ClearBinding(textBox, IsTabStopProperty);
            textBox.Tag = 1; // Indicator to not turn off tabbing if this control is lost.
            textBox.IsTabStop = true;
        }
        else // There's no binding so only turn off tabbing if it wasn't transferred earlier.
        {
            // Example: a first call with IsTabStop true marks the text box with 1 and sets the
            // drop-down's IsTabStop to false. A later call then lands here and keeps the text box
            // tabbable because of that mark.
            if (!Equals(textBox.Tag, 1)) textBox.IsTabStop = false;
        }
        // Runs in each case where a text box is found, so the drop-down itself no longer holds a
        // tab stop afterwards.
        mcControl.IsTabStop = false;
    }

    /// <summary>
    /// Just sets focus to the control generating the event when it becomes visible.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void FocusOnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Only a change to visible moves focus; hiding does nothing.
        if (e.NewValue is bool and true)
            FocusControlOnLoaded(sender, new());
    }

    /// <summary>
    /// Focuses on the control generating the event. For a multi-column drop-down
    /// its text box is focused when it takes part in tabbing.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected virtual void FocusControlOnLoaded(object sender, RoutedEventArgs e)
    {
        if (sender is not UIElement control) return;
        if (control is SfMultiColumnDropDownControl dropdown)
        {
            // When it finds the text box, this call sets the drop-down's IsTabStop to false. The
            // check below therefore depends on the text box's mark of 1 and its own IsTabStop.
            SetMultiColumnRowHeaderHeight(sender, e);
            if (GridUtil.FindDescendantChildByType(dropdown, typeof(TextBox)) is TextBox textBox)
            {
                if (dropdown.IsTabStop
                || (textBox is not null
                && textBox.Tag is int i
                && i == 1
                && textBox.IsTabStop))
                    Dispatcher.BeginInvoke(textBox.Focus);
            }
        }
        else
        {
            // Focus is posted to the dispatcher, so it runs after the current loading or
            // visibility work finishes.
            Dispatcher.BeginInvoke(control.Focus);
        }
    }

    private void CogWindow_ContentRendered(object sender, EventArgs e)
    {
        // Once the indicator has a parent it is not added again. Content that is not a Panel gets
        // no indicator.
        if (WaitIndicator.Parent is not null) return;
        if (Content is not Panel panel) return;

        if (panel is Grid grid)
        {
            // Spanning one more than the definitions covers every row and column, including a grid
            // with none defined (span 1). Example: 3 rows and 2 columns give spans of 4 and 3.
            Grid.SetRowSpan(WaitIndicator, grid.RowDefinitions.Count + 1);
            Grid.SetColumnSpan(WaitIndicator, grid.ColumnDefinitions.Count + 1);
        }

        // Added last, so it sits above the panel's other children.
        panel.Children.Add(WaitIndicator);
    }

    #endregion Protected Methods

    #region OnClosing

    public async Task<bool> OnClosingAsync()
    {
        // With no view model the window may always close. Otherwise the view model decides, and by
        // default it refuses until loading has completed.
        return BaseWindowViewModel is null || await BaseWindowViewModel.OnClosingAsync();
    }

    /// <summary>
    /// Set by OnClosingInternalAsync from the view model's answer. Once it is true, OnClosing lets
    /// the close through.
    /// </summary>
    public bool AllowWindowClosing;
    /// <summary>
    /// Nonzero while a close check is running, so repeated close requests do not start a second
    /// check.
    /// </summary>
    private int _reentrance;

    private async Task OnClosingInternalAsync()
    {
        try
        {
            AllowWindowClosing = await OnClosingAsync();
            if (!AllowWindowClosing) return;
            // RestoreBounds holds the normal-state size, so a maximized window saves the size it
            // returns to rather than the screen size.
            double width = RestoreBounds.Width;
            double height = RestoreBounds.Height;
            // Owned windows are closed before this window finishes closing.
            foreach (var ownedWindow in OwnedWindows)
            {
                if (ownedWindow is Window window)
                    window.Close();
            }

            if (_searchWindow is not null)
            {
                // The content is detached before the search window closes.
                _searchWindow.MyContentPresenter.Content = null;
                _searchWindow.Close(); //Should trigger closing when main window closes, but just in case it didn't
                _searchWindow = null;
            }

            if (SaveWindowPosition && !string.IsNullOrEmpty(_windowLocationFile))
            {
                WindowLocationState state = new()
                {
                    Left = Left,
                    Top = Top,
                    Width = width,
                    Height = height,
                    CogWindowState = WindowState
                };

                try
                {
                    // Write failures are ignored. The window still closes, and the next open keeps
                    // its defaults.
                    await File.WriteAllTextAsync(_windowLocationFile, state.ToCsv());
                }
                catch
                {
                    //ignore
                }
            }

            // Signals the view model's WindowCancelToken so its pending work can stop.
            if (BaseWindowViewModel is not null)
                await BaseWindowViewModel.WindowCancelTokenSource.CancelAsync();
        }

        catch
        {
            //Ignore
        }
        finally
        {
            // Reset in every case, so a refused or failed check lets the user try closing again.
            Interlocked.Exchange(ref _reentrance, 0);
            // This second Close call passes OnClosing because AllowWindowClosing is now true.
            if (AllowWindowClosing) Close();  // call _closing again
        }
    }

    protected override void OnClosing(CancelEventArgs e)
    {
        // The first request starts the asynchronous check and is cancelled below. The check later
        // calls Close again.
        if (AllowWindowClosing == false && _reentrance == 0)
        {
            Interlocked.Increment(ref _reentrance);
            RaiseOnClosingControl(EventArgs.Empty);
            // Not awaited, because OnClosing has to return before the view model answers. The
            // answer is acted on in the check's finally block.
            OnClosingInternalAsync();
        }

        // The close stays cancelled until the check has set AllowWindowClosing to true.
        e.Cancel = !AllowWindowClosing;
        base.OnClosing(e);
    }

    protected override void OnSourceInitialized(EventArgs e)
    {
        base.OnSourceInitialized(e);
        // Without a view model, the file is named after the window type and the current
        // DataContext type.
        if (BaseWindowViewModel is null && !string.IsNullOrEmpty(CogApplication.WindowStateLocation))
        {
            _windowLocationFile =
                Path.Combine(CogApplication.WindowStateLocation,
                    GetType().Name + "_" + (DataContext?.GetType().Name) + ".txt");
        }
        if (!SaveWindowPosition || string.IsNullOrEmpty(_windowLocationFile)) return;
        double visibleWidth = SystemParameters.VirtualScreenWidth;
        double visibleHeight = SystemParameters.VirtualScreenHeight;
        double visibleLeft = SystemParameters.VirtualScreenLeft;
        double visibleTop = SystemParameters.VirtualScreenTop;
        try
        {
            // A missing or unreadable file, or text that cannot be parsed, ends up in the catch
            // and the window keeps its defaults. Values already assigned before the failure stay.
            var text = File.ReadAllText(_windowLocationFile);
            WindowLocationState state = new();
            state.FromCsv(text);
            Left = state.Left;
            Top = state.Top;
            // A saved size smaller than MinWidth or MinHeight is raised to that minimum.
            if (state.Width < MinWidth) state.Width = MinWidth;
            Width = state.Width;
            if (state.Height < MinHeight) state.Height = MinHeight;
            Height = state.Height;
            // A window saved as minimized reopens in the normal state.
            WindowState = state.CogWindowState == WindowState.Minimized ? WindowState.Normal : state.CogWindowState;
            // Keeps the window on the virtual screen. Example: with screen width 1920 and left 0,
            // a saved Left of 1800 and Width of 400 give Left 1520. The top check runs after the
            // bottom one, so a window taller than the screen ends up with its top at the screen
            // edge.
            if (Left < visibleLeft) Left = visibleLeft;
            if (Left + Width > visibleWidth)
                Left = visibleWidth - Width;
            if (Top + Height > visibleHeight)
                Top = visibleHeight - Height;
            if (Top < visibleTop) Top = visibleTop;
        }
        catch
        {
            // ignored
        }
    }

    #endregion OnClosing

    #region OnLoading

    private void CogWindow_Loaded(object sender, RoutedEventArgs e)
    {
        // The load task is started without being awaited, since the Loaded handler returns void.
        OnLoadedInternalAsync();
    }

    private async Task OnLoadedInternalAsync()
    {
        if (BaseWindowViewModel is null) return;
        // Set to false for the whole load. The view model's default OnClosingAsync reads it, so a
        // window still loading refuses to close. It is set back even when the load throws, so a
        // failed load does not leave the window unable to close.
        BaseWindowViewModel.IsLoadedCompleted = false;
        try
        {
            // The window's Tag is handed to the view model as its load argument.
            await BaseWindowViewModel.OnLoadedAsync(Tag);
        }
        finally
        {
            BaseWindowViewModel.IsLoadedCompleted = true;
        }
    }

    #endregion OnLoading

    #region OnClosed

    protected override void OnClosed(EventArgs e)
    {
        //Remove event handlers.
        Loaded -= CogWindow_Loaded;
        ContentRendered -= CogWindow_ContentRendered;

        base.OnClosed(e);
        // A full collection, then waiting for finalizers, then a second collection also reclaims
        // objects that those finalizers released.
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();
    }

    #endregion OnClosed

    #region DP Functions
    public static readonly DependencyProperty WaitIndicatorProperty = DependencyProperty.Register(
        nameof(WaitIndicator), typeof(SfBusyIndicator), typeof(CogBaseWindow), new PropertyMetadata(null));

    public static readonly DependencyProperty DataGridForSearchGridProperty = DependencyProperty.Register(
        nameof(DataGridForSearch), typeof(SfGrid.SfDataGrid), typeof(CogBaseWindow), new(null));

    /// <summary>
    /// Defaults to "Search"; OnVisualStateChanged runs on each later change.
    /// </summary>
    public static readonly DependencyProperty VisualStateProperty = DependencyProperty.Register("VisualState",
        typeof(string), typeof(CogBaseWindow),
        new PropertyMetadata("Search",
            OnVisualStateChanged));


    /// <summary>
    /// The registered default is false; the parameterless constructor sets it to true.
    /// </summary>
    public static readonly DependencyProperty SaveWindowPositionProperty = DependencyProperty.Register(
        nameof(SaveWindowPosition), typeof(bool), typeof(CogBaseWindow));

    public static readonly DependencyProperty IsChildWindowProperty = DependencyProperty.Register(
        "IsChildWindow", typeof(bool), typeof(CogBaseWindow), new(false));

    /// <summary>
    /// Defaults to true, so the constructor attaches the Loaded and ContentRendered handlers.
    /// </summary>
    public static readonly DependencyProperty RunDefaultLoadedEventProperty = DependencyProperty.Register(
        "RunDefaultLoadedEvent", typeof(bool), typeof(CogBaseWindow),
        new PropertyMetadata(true, RunDefaultLoadedEventChangedCallback));

    public static readonly DependencyProperty ShowCloseButtonProperty = DependencyProperty.Register(
        nameof(ShowCloseButton), typeof(Visibility), typeof(CogBaseWindow), new(Visibility.Visible));

    public static readonly DependencyProperty ShowMainWindowButtonProperty = DependencyProperty.Register(
        nameof(ShowMainWindowButton), typeof(Visibility), typeof(CogBaseWindow),
        new(Visibility.Visible, ShowMainWindowButtonChangedCallback));

    /// <summary>
    /// Defaults to Collapsed, matching the help button's starting state. A non-empty HelpContextId
    /// makes it Visible.
    /// </summary>
    public static readonly DependencyProperty ShowHelpButtonProperty = DependencyProperty.Register(
        nameof(ShowHelpButton), typeof(Visibility), typeof(CogBaseWindow),
        new(Visibility.Collapsed, ShowHelpButtonChangedCallback));

    public static readonly DependencyProperty HelpContextIdProperty = DependencyProperty.Register(
        nameof(HelpContextId), typeof(string), typeof(CogBaseWindow),
        new(string.Empty, HelpContextIdPropertyChangedCallback));

    /// <summary>
    /// Only the window's registration moves; the view model's WaitToken is left unchanged. A view
    /// model must be given the new token to keep reaching this window.
    /// </summary>
    public void ResetWaitToken(string token)
    {
        WeakReferenceMessenger.Default.Unregister<WaitMessage, string>(this, WaitToken);
        WaitToken = token;
        WeakReferenceMessenger.Default.Register<CogBaseWindow, WaitMessage, string>
            (this, WaitToken, HandleWaitMessage);
    }

    #region Events
    private void RaiseOnClosingControl(EventArgs e)
    {
        // Raised before the asynchronous close check starts, including for closes the view model
        // later refuses.
        OnClosingControl?.Invoke(this, e);
    }
    #endregion Events
    #region WaitIndicator

    /// <summary>
    /// Enables multiple messages to be displayed in sequence.
    /// </summary>
    private readonly ConcurrentStack<string> WaitMessageStack = new();
    private string? _windowLocationFile;

    /// <summary>
    /// Handles a wait indicator message. If it's an 'AddWait' message add it to the
    /// stack and display it in the busy indicator.
    /// Otherwise, pop the stack and display the next (previous) message.
    /// </summary> 
    /// <param name="recipient"></param>
    /// <param name="message"></param>
    private void HandleWaitMessage(object recipient, WaitMessage message)
    {
        // Example: ShowBusy("A") then ShowBusy("B") shows B. A HideBusy pops B and shows A;
        // another HideBusy pops A, empties the stack and hides the indicator.
        if (message.AddWait)
        {
            WaitMessageStack.Push(message.Message);
            WaitIndicator.Header = message.Message;
            WaitIndicator.IsBusy = true;
            WaitIndicator.Visibility = Visibility.Visible;
        }
        else
        {
            // A remove with nothing on the stack is ignored, so extra HideBusy calls have no
            // effect.
            if (!WaitMessageStack.TryPop(out var oldMessage)) return;
            // "1" is the message HideBusy(true) sends. It empties the whole stack, so the
            // indicator hides at once.
            if(message.Message =="1")
            {
                WaitMessageStack.Clear();
                WaitIndicator.Header = string.Empty;
            }
            if (!WaitMessageStack.IsEmpty)
            {
                if (WaitMessageStack.TryPeek(out var newMessage))
                    WaitIndicator.Header = newMessage;
            }
            else
            {
                WaitIndicator.IsBusy = false;
                WaitIndicator.Visibility = Visibility.Collapsed;
            }
        }

    }

    #endregion WaitIndicator

    #endregion DP Functions
}
