using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using WelraBex.Common;
using Galteza.Data;
using Galteza.Data.Tables;
using Syncfusion.Windows.Controls.Input;
using CogUiFramework.CogUiBase.CogWindow;
using Galteza.Data.Common;

namespace WelraBex.Controls.AccountControls
{
    /// <summary>
    /// Names the two visual states of the BoxModeStates group that a template can define for the
    /// box and combo layouts; this class itself switches modes only by setting BoxMode and makes no
    /// VisualStateManager call.
    /// </summary>
    [Syncfusion.Windows.TemplateVisualState(GroupName = "BoxModeStates", Name = "BoxMode")]
    [Syncfusion.Windows.TemplateVisualState(GroupName = "BoxModeStates", Name = "ComboMode")]
    public class GaltezaAccountControl : Control, IDisposable
    {
        #region "Constants"

        /// <summary>
        /// Upper bound on account levels. Every per-level array below has this many slots,
        /// addressed by a 0-based level index, while GLAccts.AcctLevel is 1-based, so an account of
        /// AcctLevel n lives in slot n - 1. Cleanup loops walk all eight slots; lookup loops stop
        /// at _accountLevelsUsed.
        /// </summary>
        private const int MaxNumberOfAccountLevels = 8;

        #endregion

        #region "Class Fields and Properties"

        /// <summary>
        /// Set once in the constructor from the system message font, with floors of 10 and 8;
        /// nothing else in the class changes them.
        /// </summary>
        public double FontSizeSmall { get; set; }
        public double FontSizeSmaller { get; set; }

        private Window _applicationCurrentWindow;
        /// <summary>
        /// Active level count, copied from Settings.AccountLevelsUsed in ApplySettings with 0
        /// promoted to 1. The slot at _accountLevelsUsed - 1 is treated as the complete account:
        /// only accounts at that depth pass ComboAutoFiltering, and outside partial mode only they
        /// count as valid in SetTitleBarInfo.
        /// </summary>
        private int _accountLevelsUsed;

        /// <summary>
        /// Re-entrancy gates swapped with Interlocked.Exchange, 1 meaning held and 0 free; a caller
        /// that swaps in 1 and gets 1 back skips its work instead of waiting. _lockedResource
        /// guards OnExitValidation, _textChangedLocked guards writes to ComboAccount.Text, and
        /// _boxlostfocusLocked guards the lookup part of BoxLostFocus.
        /// </summary>
        private int _lockedResource;
        private int _textChangedLocked;
        private int _boxlostfocusLocked;
        /// <summary>
        /// While true, BoxLostFocus returns before touching any state.
        /// </summary>
        private bool _boxModeSwitching;
        /// <summary>
        /// Empty filter set passed to Filtered during entry lookups, so those lookups do not apply
        /// the bound Filters; Filters is applied only in SetTitleBarInfo, ComboAutoFiltering,
        /// SetDataRecordValues and OpenTreeView.
        /// </summary>
        private FilterSettings _noFilterSettings;
        /// <summary>
        /// Account id read from DataRecord when LoadDisplayValues ran without an explicit id, or
        /// null when the record held no int id. SetDataRecordValues compares against it so that an
        /// unchanged id is written back even when the entry is now judged invalid.
        /// </summary>
        private int? _originalId;

        /// <summary>
        /// Per-level working state, slot i belonging to level i + 1: the typed or resolved segment
        /// text, the level text box, the matched account, the description and title text blocks,
        /// and the fixed character count of the segment.
        /// </summary>
        private readonly string[] _inputText = new string[8];
        private readonly SfTextBoxExt?[] _boxes = new SfTextBoxExt[8];
        private readonly GLAccts?[] _glAcctArray = new GLAccts[8];
        private readonly TextBlock?[] _comboDescriptions = new TextBlock[8];
        private readonly TextBlock?[] _comboTitles = new TextBlock[8];
        private readonly int[] _acctLengths = new int[8];

        /// <summary>
        /// Used to shrink the description columns of unused levels to nothing.
        /// </summary>
        private readonly GridLength GridLengthZero = new(0.0);

        /// <summary>
        /// Title-bar labels; SetTitleBarInfo updates them only when all four are present, though it
        /// sets Retired and ValidInput either way.
        /// </summary>
        private TextBlock? LabelAccountName { get; set; }
        private TextBlock? LabelAccountCode { get; set; }
        private TextBlock? LabelAccountType { get; set; }
        private TextBlock? LabelAccountContent { get; set; }

        /// <summary>
        /// Single text box holding the whole account as one string. LoadDisplayValues and
        /// SetComboBoxText rebuild its text from _inputText, and ParseComboBox and
        /// ProcessCurrentAccountValues split it back into levels.
        /// </summary>
        private SfTextBoxExt? ComboAccount { get; set; }
        private Grid? ComboDescriptionLayout { get; set; }

        /// <summary>
        /// Column index + 1 of BoxLayout and of ComboDescriptionLayout belongs to level index, so
        /// ApplySettings and SetAcctBoxLength offset every level by one column.
        /// </summary>
        private Grid? BoxLayout { get; set; }
        private Grid? ComboLayout { get; set; }

        #endregion

        #region "Constructor and Initialization"

        /// <summary>
        /// The constructor hooks lifetime and focus events and touches no template parts; the
        /// methods that use those parts check them for null first.
        /// </summary>
        public GaltezaAccountControl()
        {
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
            IsKeyboardFocusWithinChanged += OnIsKeyboardFocusWithinChanged;

            // Example: a message font of 12 gives 9 and 7.5, which the floors raise to 10 and 8; a
            // font of 16 gives 12 and 10 unchanged.
            var comboSize = SystemFonts.MessageFontSize;
            FontSizeSmall = comboSize * 0.75;
            FontSizeSmaller = comboSize * 0.625;
            if (FontSizeSmall < 10) FontSizeSmall = 10;
            if (FontSizeSmaller < 8) FontSizeSmaller = 8;

            // Minimum text box height exposed as a resource for the template: a message font size
            // of 12 gives 23.
            Resources["AcctMinTextBoxHeight"] = SystemFonts.MessageFontSize + 11;

            _noFilterSettings = new FilterSettings();
        }

        /// <summary>
        /// Focus moving between this control's own boxes keeps IsKeyboardFocusWithin true, so only
        /// focus leaving the control as a whole (new value false) commits the entry through
        /// ForceRecordUpdate.
        /// </summary>
        private void OnIsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue == false)
                ForceRecordUpdate();
        }

        #endregion

        #region "Setup DependencyProperties"

        /// <summary>
        /// Name of the DataRecord property holding the account id. It is resolved with
        /// Type.GetProperty, so it must be a single public property name on the record's own type;
        /// a dotted binding path finds no property, and the id is then neither read nor written.
        /// </summary>
        public static readonly DependencyProperty AccountIdPathProperty =
            DependencyProperty.Register("AccountIdPath", typeof(string), typeof(GaltezaAccountControl),
                new PropertyMetadata(string.Empty));

        /// <summary>
        /// Property names on DataRecord for the eight segment strings, read in LoadDisplayValues
        /// and written in SetDataRecordValues; an empty name, or one the record's type lacks, skips
        /// that level.
        /// </summary>
        public static readonly DependencyProperty Acct1PathProperty =
            DependencyProperty.Register("Acct1Path", typeof(string), typeof(GaltezaAccountControl),
                new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty Acct2PathProperty =
            DependencyProperty.Register("Acct2Path", typeof(string), typeof(GaltezaAccountControl),
                new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty Acct3PathProperty =
            DependencyProperty.Register("Acct3Path", typeof(string), typeof(GaltezaAccountControl),
                new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty Acct4PathProperty =
            DependencyProperty.Register("Acct4Path", typeof(string), typeof(GaltezaAccountControl),
                new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty Acct5PathProperty =
            DependencyProperty.Register("Acct5Path", typeof(string), typeof(GaltezaAccountControl),
                new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty Acct6PathProperty =
            DependencyProperty.Register("Acct6Path", typeof(string), typeof(GaltezaAccountControl),
                new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty Acct7PathProperty =
            DependencyProperty.Register("Acct7Path", typeof(string), typeof(GaltezaAccountControl),
                new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty Acct8PathProperty =
            DependencyProperty.Register("Acct8Path", typeof(string), typeof(GaltezaAccountControl),
                new PropertyMetadata(string.Empty));

        /// <summary>
        /// Default Settings used until one is assigned. As a reference-type metadata default it is
        /// one object shared by every control instance that keeps the default, and
        /// OnSettingsChanged does not run for it, so ApplySettings first runs only when a Settings
        /// value is actually set.
        /// </summary>
        public static readonly DependencyProperty SettingsProperty =
            DependencyProperty.Register("Settings", typeof(AccountControlSettings), typeof(GaltezaAccountControl),
                new PropertyMetadata(new AccountControlSettings
                {
                    Account1Length = 10,
                    Account2Length = 10,
                    Account3Length = 10,
                    Account4Length = 10,
                    Account5Length = 10,
                    Account6Length = 10,
                    Account7Length = 10,
                    Account8Length = 10,
                    AccountLevelsUsed = MaxNumberOfAccountLevels,
                    UseBoxMode = false,
                    UseDelimiter = true,
                    DelimeterChar = '#',
                    Acct1Title = "Fund",
                    Acct2Title = "Very long second one",
                    Acct3Title = "Very long third one",
                    Acct4Title = "Very long fourth one",
                    Acct5Title = "Very long fifth one",
                    Acct6Title = "Very long sixth one",
                    Acct7Title = "Very long seventh one",
                    Acct8Title = "Very long eighth one"
                }, OnSettingsChanged));

        /// <summary>
        /// Filtering rules (retired accounts, account types, funds) applied to validity, matching
        /// and the tree dialog; a change refreshes the title bar through OnFilterChanged.
        /// </summary>
        public static readonly DependencyProperty FiltersProperty = DependencyProperty.Register("Filters", typeof(FilterSettings), typeof(GaltezaAccountControl), new PropertyMetadata(null, OnFilterChanged));

        /// <summary>
        /// Set by SetDataRecordValues to the id of the deepest level that has both text and a
        /// matched account, or null when no level does.
        /// </summary>
        public static readonly DependencyProperty LastAccountIdProperty = DependencyProperty.Register("LastAccountId", typeof(int?), typeof(GaltezaAccountControl));

        /// <summary>
        /// True shows one text box per level, false the single combined box; ToggleState flips it
        /// and ApplySettings copies it from Settings.UseBoxMode.
        /// </summary>
        internal static readonly DependencyProperty BoxModeProperty = DependencyProperty.Register("BoxMode", typeof(bool), typeof(GaltezaAccountControl), new PropertyMetadata(false));

        /// <summary>
        /// Set by SetTitleBarInfo and possibly cleared by the Filters checks in
        /// SetDataRecordValues; it decides whether a changed account id or 0 is written back.
        /// </summary>
        internal static readonly DependencyProperty ValidInputProperty = DependencyProperty.Register("ValidInput", typeof(bool), typeof(GaltezaAccountControl), new PropertyMetadata(true));

        /// <summary>
        /// The object whose properties receive the account; OnDataRecordChanged moves the
        /// PropertyChanged subscription to the new object and reloads the display.
        /// </summary>
        public static readonly DependencyProperty DataRecordProperty = DependencyProperty.Register("DataRecord", typeof(object), typeof(GaltezaAccountControl),
            new PropertyMetadata(null, OnDataRecordChanged));

        /// <summary>
        /// Width for the drop-down area, computed in ApplySettings from the combo MaxLength and
        /// CharacterWidth and capped at 210.
        /// </summary>
        public static readonly DependencyProperty DropdownAcctWidthProperty =
            DependencyProperty.Register("DropdownAcctWidth", typeof(double), typeof(GaltezaAccountControl));

        public AccountControlSettings Settings
        {
            get => (AccountControlSettings)GetValue(SettingsProperty);
            set => SetValue(SettingsProperty, value);
        }

        public object? DataRecord
        {
            get => GetValue(DataRecordProperty);
            set => SetValue(DataRecordProperty, value);
        }

        public double DropdownAcctWidth
        {
            get => (double)GetValue(DropdownAcctWidthProperty);
            set => SetValue(DropdownAcctWidthProperty, value);
        }

        public string AccountIdPath
        {
            get => (string)GetValue(AccountIdPathProperty);
            set => SetValue(AccountIdPathProperty, value);
        }

        public string Acct1Path
        {
            get => (string)GetValue(Acct1PathProperty);
            set => SetValue(Acct1PathProperty, value);
        }

        public string Acct2Path
        {
            get => (string)GetValue(Acct2PathProperty);
            set => SetValue(Acct2PathProperty, value);
        }

        public string Acct3Path
        {
            get => (string)GetValue(Acct3PathProperty);
            set => SetValue(Acct3PathProperty, value);
        }

        public string Acct4Path
        {
            get => (string)GetValue(Acct4PathProperty);
            set => SetValue(Acct4PathProperty, value);
        }

        public string Acct5Path
        {
            get => (string)GetValue(Acct5PathProperty);
            set => SetValue(Acct5PathProperty, value);
        }

        public string Acct6Path
        {
            get => (string)GetValue(Acct6PathProperty);
            set => SetValue(Acct6PathProperty, value);
        }

        public string Acct7Path
        {
            get => (string)GetValue(Acct7PathProperty);
            set => SetValue(Acct7PathProperty, value);
        }

        public string Acct8Path
        {
            get => (string)GetValue(Acct8PathProperty);
            set => SetValue(Acct8PathProperty, value);
        }

        public FilterSettings? Filters
        {
            get => (FilterSettings)GetValue(FiltersProperty);
            set => SetValue(FiltersProperty, value);
        }

        public int? LastAccountId
        {
            get => (int?)GetValue(LastAccountIdProperty);
            set => SetValue(LastAccountIdProperty, value);
        }

        public bool SingleLineMode
        {
            get => (bool)GetValue(SingleLineModeProperty);
            set => SetValue(SingleLineModeProperty, value);
        }

        public bool AllowPartialAccounts
        {
            get => (bool)GetValue(AllowPartialAccountsProperty);
            set => SetValue(AllowPartialAccountsProperty, value);
        }

        internal bool BoxMode
        {
            get => (bool)GetValue(BoxModeProperty);
            set => SetValue(BoxModeProperty, value);
        }

        internal bool ValidInput
        {
            get => (bool)GetValue(ValidInputProperty);
            set => SetValue(ValidInputProperty, value);
        }

        public static readonly DependencyProperty SingleLineModeProperty =
            DependencyProperty.Register("SingleLineMode", typeof(bool), typeof(GaltezaAccountControl),
                new PropertyMetadata(false));

        /// <summary>
        /// When true, an entry may stop above the last level: box validation runs level by level
        /// through PartialAccountValidation, combo lookups do not auto-fill single candidates, and
        /// the deepest matched level stands for the account.
        /// </summary>
        public static readonly DependencyProperty AllowPartialAccountsProperty =
            DependencyProperty.Register("AllowPartialAccounts", typeof(bool), typeof(GaltezaAccountControl),
                new PropertyMetadata(false));

        #region "Box (Text) Modes"

        /// <summary>
        /// One invalid flag per level, set only through SetBoxInvalidState so that level index 0
        /// maps to Box1Invalid and so on; a level is flagged when it has text but no matching
        /// account.
        /// </summary>
        internal static readonly DependencyProperty Box1InvalidProperty =
            DependencyProperty.Register("Box1Invalid", typeof(bool), typeof(GaltezaAccountControl));

        internal static readonly DependencyProperty Box2InvalidProperty =
            DependencyProperty.Register("Box2Invalid", typeof(bool), typeof(GaltezaAccountControl));

        internal static readonly DependencyProperty Box3InvalidProperty =
            DependencyProperty.Register("Box3Invalid", typeof(bool), typeof(GaltezaAccountControl));

        internal static readonly DependencyProperty Box4InvalidProperty =
            DependencyProperty.Register("Box4Invalid", typeof(bool), typeof(GaltezaAccountControl));

        internal static readonly DependencyProperty Box5InvalidProperty =
            DependencyProperty.Register("Box5Invalid", typeof(bool), typeof(GaltezaAccountControl));

        internal static readonly DependencyProperty Box6InvalidProperty =
            DependencyProperty.Register("Box6Invalid", typeof(bool), typeof(GaltezaAccountControl));

        internal static readonly DependencyProperty Box7InvalidProperty =
            DependencyProperty.Register("Box7Invalid", typeof(bool), typeof(GaltezaAccountControl));

        internal static readonly DependencyProperty Box8InvalidProperty =
            DependencyProperty.Register("Box8Invalid", typeof(bool), typeof(GaltezaAccountControl));

        internal bool Box1Invalid
        {
            get => (bool)GetValue(Box1InvalidProperty);
            set => SetValue(Box1InvalidProperty, value);
        }

        internal bool Box2Invalid
        {
            get => (bool)GetValue(Box2InvalidProperty);
            set => SetValue(Box2InvalidProperty, value);
        }

        internal bool Box3Invalid
        {
            get => (bool)GetValue(Box3InvalidProperty);
            set => SetValue(Box3InvalidProperty, value);
        }

        internal bool Box4Invalid
        {
            get => (bool)GetValue(Box4InvalidProperty);
            set => SetValue(Box4InvalidProperty, value);
        }

        internal bool Box5Invalid
        {
            get => (bool)GetValue(Box5InvalidProperty);
            set => SetValue(Box5InvalidProperty, value);
        }

        internal bool Box6Invalid
        {
            get => (bool)GetValue(Box6InvalidProperty);
            set => SetValue(Box6InvalidProperty, value);
        }

        internal bool Box7Invalid
        {
            get => (bool)GetValue(Box7InvalidProperty);
            set => SetValue(Box7InvalidProperty, value);
        }

        internal bool Box8Invalid
        {
            get => (bool)GetValue(Box8InvalidProperty);
            set => SetValue(Box8InvalidProperty, value);
        }

        #endregion

        /// <summary>
        /// True when any matched level in _glAcctArray is marked retired; recomputed at the start
        /// of every SetTitleBarInfo call.
        /// </summary>
        internal static readonly DependencyProperty RetiredProperty =
            DependencyProperty.Register("Retired", typeof(bool), typeof(GaltezaAccountControl));

        internal bool Retired
        {
            get => (bool)GetValue(RetiredProperty);
            set => SetValue(RetiredProperty, value);
        }

        public static readonly DependencyProperty UpdateBoundAccountCommandProperty = DependencyProperty.Register("UpdateBoundAccountCommand", typeof(ICommand), typeof(GaltezaAccountControl), new PropertyMetadata(null));

        /// <summary>
        /// Commands, visibility flags and icons for up to three template buttons, applied to a
        /// named button part by SetButtonProperties.
        /// </summary>
        public static readonly DependencyProperty Button1CommandProperty = DependencyProperty.Register("Button1Command", typeof(ICommand), typeof(GaltezaAccountControl), new PropertyMetadata(null));
        public static readonly DependencyProperty Button2CommandProperty = DependencyProperty.Register("Button2Command", typeof(ICommand), typeof(GaltezaAccountControl), new PropertyMetadata(null));
        public static readonly DependencyProperty Button3CommandProperty = DependencyProperty.Register("Button3Command", typeof(ICommand), typeof(GaltezaAccountControl), new PropertyMetadata(null));
        public static readonly DependencyProperty UseButton1Property = DependencyProperty.Register("UseButton1", typeof(bool), typeof(GaltezaAccountControl), new PropertyMetadata(false));
        public static readonly DependencyProperty UseButton2Property = DependencyProperty.Register("UseButton2", typeof(bool), typeof(GaltezaAccountControl), new PropertyMetadata(false));
        public static readonly DependencyProperty UseButton3Property = DependencyProperty.Register("UseButton3", typeof(bool), typeof(GaltezaAccountControl), new PropertyMetadata(false));
        public static readonly DependencyProperty CanChangeModeProperty = DependencyProperty.Register("CanChangeMode", typeof(bool), typeof(GaltezaAccountControl), new PropertyMetadata(true));

        public static readonly DependencyProperty Button1IconProperty = DependencyProperty.Register("Button1Icon", typeof(Path), typeof(GaltezaAccountControl));
        public static readonly DependencyProperty Button2IconProperty = DependencyProperty.Register("Button2Icon", typeof(Path), typeof(GaltezaAccountControl));
        public static readonly DependencyProperty Button3IconProperty = DependencyProperty.Register("Button3Icon", typeof(Path), typeof(GaltezaAccountControl));

        public ICommand? Button1Command
        {
            get => (ICommand)GetValue(Button1CommandProperty);
            set => SetValue(Button1CommandProperty, value);
        }

        public ICommand? Button2Command
        {
            get => (ICommand)GetValue(Button2CommandProperty);
            set => SetValue(Button2CommandProperty, value);
        }

        public ICommand? Button3Command
        {
            get => (ICommand)GetValue(Button3CommandProperty);
            set => SetValue(Button3CommandProperty, value);
        }

        public ICommand? UpdateBoundAccountCommand
        {
            get => (ICommand)GetValue(UpdateBoundAccountCommandProperty);
            set => SetValue(UpdateBoundAccountCommandProperty, value);
        }

        public bool UseButton1
        {
            get => (bool)GetValue(UseButton1Property);
            set => SetValue(UseButton1Property, value);
        }

        public bool UseButton2
        {
            get => (bool)GetValue(UseButton2Property);
            set => SetValue(UseButton2Property, value);
        }

        public bool UseButton3
        {
            get => (bool)GetValue(UseButton3Property);
            set => SetValue(UseButton3Property, value);
        }

        public bool CanChangeMode
        {
            get => (bool)GetValue(CanChangeModeProperty);
            set => SetValue(CanChangeModeProperty, value);
        }

        public Path? Button1Icon
        {
            get => (Path)GetValue(Button1IconProperty);
            set => SetValue(Button1IconProperty, value);
        }

        public Path? Button2Icon
        {
            get => (Path)GetValue(Button2IconProperty);
            set => SetValue(Button2IconProperty, value);
        }

        public Path? Button3Icon
        {
            get => (Path)GetValue(Button3IconProperty);
            set => SetValue(Button3IconProperty, value);
        }

        #endregion

        #region "Events"

        /// <summary>
        /// Raised at the end of OnExitValidation, after the record has been written.
        /// </summary>
        public event EventHandler<EventArgs>? OnExitControl = null;

        private double LineHeight { get; set; }
        /// <summary>
        /// Width of one character, used in ApplySettings and SetAcctBoxLength to turn character
        /// counts into column and drop-down widths.
        /// </summary>
        public double CharacterWidth { get; private set; }

        private bool CanOnExitControl() => OnExitControl != null;

        private static void OnFilterChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // Equal old and new values are ignored, so assigning the same FilterSettings again
            // does not refresh.
            if (obj is not GaltezaAccountControl oAct || Equals(args.NewValue, args.OldValue)) return;
            oAct.FilterChanged();
        }

        /// <summary>
        /// Refreshes only validity and labels; lookups and record values stay as they are until the
        /// next commit. Does nothing while Settings has no AccountListIndex.
        /// </summary>
        public void FilterChanged()
        {
            if (Settings?.AccountListIndex is null) return;
            SetTitleBarInfo();
        }

        private void RaiseOnExitControl(EventArgs e)
        {
            OnExitControl?.Invoke(this, e);
        }

        private static void OnDataRecordChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // Equal values are ignored, so reassigning the same record neither resubscribes nor
            // reloads.
            if (obj is not GaltezaAccountControl oAct || Equals(args.NewValue, args.OldValue)) return;
            oAct.OnSelectedItemChanged(args);
        }

        private void Record_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // The record may raise PropertyChanged from any thread, so the check runs on the
            // control's dispatcher. Only a change to the id property, compared case-insensitively
            // with AccountIdPath, reloads the display; changes to the segment properties are not
            // watched.
            Dispatcher.Invoke(() =>
            {
                if (string.IsNullOrEmpty(e.PropertyName) || string.IsNullOrEmpty(AccountIdPath)) return;
                if (string.Compare(e.PropertyName, AccountIdPath, StringComparison.OrdinalIgnoreCase) == 0)
                    LoadDisplayValues();
            });
        }

        protected void OnSelectedItemChanged(DependencyPropertyChangedEventArgs args)
        {
            // Returns before touching subscriptions while Settings has no AccountListIndex or
            // AccountIdPath is empty; otherwise the old record is released before the new one is
            // watched, so a replaced record no longer triggers reloads.
            if (Settings?.AccountListIndex is null || string.IsNullOrEmpty(AccountIdPath)) return;

            if (args.OldValue is INotifyPropertyChanged oldNotify)
                oldNotify.PropertyChanged -= Record_PropertyChanged;
            if (args.NewValue is INotifyPropertyChanged newNotify)
                newNotify.PropertyChanged += Record_PropertyChanged;

            LoadDisplayValues();
        }

        #endregion

        private void OnApplicationWindowClosed(object? sender, EventArgs e)
        {
            // Detaches the constructor's handlers and the window's Closed handler, then disposes
            // the control.
            Loaded -= OnLoaded;
            Unloaded -= OnUnloaded;
            IsKeyboardFocusWithinChanged -= OnIsKeyboardFocusWithinChanged;
            if (Application.Current is not null && _applicationCurrentWindow is not null && !DesignerProperties.GetIsInDesignMode(this))
                _applicationCurrentWindow.Closed -= OnApplicationWindowClosed;

            Dispose();
        }

        #region IDisposable Implementation

        public void Dispose()
        {
            // Standard dispose pattern; Dispose(false) releases nothing.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Reverses the subscriptions made in the constructor and OnLoaded, then disposes the combo
        /// box and each level box that exists. Removing a handler that was never added is a no-op,
        /// so this may follow OnUnloaded safely.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing) return;
            Loaded -= OnLoaded;
            Unloaded -= OnUnloaded;
            IsKeyboardFocusWithinChanged -= OnIsKeyboardFocusWithinChanged;

            if (Application.Current is not null && _applicationCurrentWindow is not null && !DesignerProperties.GetIsInDesignMode(this))
            {
                if (_applicationCurrentWindow is CogBaseWindow curWindow)
                    curWindow.OnClosingControl -= OnClosing;
            }

            if (ComboAccount != null)
            {
                DataObject.RemoveCopyingHandler(ComboAccount, NoDragCopy);
                ComboAccount.GotFocus -= Control_GotFocus;
                ComboAccount.GotKeyboardFocus -= Control_GotKeyboardFocus;
                ComboAccount.MouseDoubleClick -= OnTextboxDoubleClick;
                ComboAccount.SelectedItemChanged -= OnComboAccountSelectedItemChanged;
            }

            ComboAccount?.Dispose();

            for (var i = 0; i < MaxNumberOfAccountLevels; i++)
            {
                // Only slots that hold a box are detached and disposed.
                if (_boxes[i] is not { } b) continue;
                DataObject.RemoveCopyingHandler(b, NoDragCopy);
                b.GotFocus -= Control_GotFocus;
                b.GotKeyboardFocus -= Control_GotKeyboardFocus;
                b.PreviewLostKeyboardFocus -= OnBoxLostKeyboardFocus;
                b.Dispose();
            }
        }

        #endregion

        #region "DG Validation"

        private void OnClosing(object? sender, EventArgs e)
        {
            // Commits the pending entry when the host window signals closing, so typed text
            // reaches the record even if focus never leaves the control.
            ForceRecordUpdate();
        }

        private GLAccts? ProcessCurrentAccountValues()
        {
            // Resolves the current entry to the deepest matching account without writing the
            // record. Box mode with partial accounts validates level by level; box mode without
            // them re-reads every box and looks up from the first non-empty level; combo mode
            // starts from a clean slate and parses the combined text. Returns null when nothing
            // matches or Settings lacks the needed index.
            GLAccts? matchedAccount = null;

            if (BoxMode)
            {
                if (AllowPartialAccounts)
                {
                    // Top-down order matters: PartialAccountValidation for a level searches the
                    // children of the previous level's match, so each level must be resolved
                    // before the next; matchedAccount ends as the deepest level that matched.
                    for (var i = 0; i < _accountLevelsUsed; i++)
                    {
                        PartialAccountValidation(i);
                        if (_glAcctArray[i] is not null)
                            matchedAccount = _glAcctArray[i];
                    }
                }
                else
                {
                    // Matches are cleared and every active box is re-read, so the lookup sees
                    // exactly what is on screen.
                    for (var i = 0; i < _accountLevelsUsed; i++)
                    {
                        _glAcctArray[i] = null;
                        _inputText[i] = _boxes[i]?.Text ?? string.Empty;
                    }

                    // The lookup starts at the first level with text, so leading levels may be
                    // left blank. Example: boxes "", "200", "3" start the lookup at level index 1
                    // with the second-level index; all boxes empty leave matchedAccount null.
                    var prefilledStartLevel = -1;
                    for (var i = 0; i < _accountLevelsUsed; i++)
                    {
                        if (!string.IsNullOrEmpty(_inputText[i]))
                        {
                            prefilledStartLevel = i;
                            break;
                        }
                    }

                    if (prefilledStartLevel >= 0)
                    {
                        matchedAccount = DoLookupStartingAtLevel(prefilledStartLevel);
                    }
                }
            }
            else
            {
                // Copy of the segments parsed from the combined text. At the end it replaces
                // _inputText, so levels that the lookups filled in on their own revert to what was
                // typed, and levels with no typed segment end up null rather than empty.
                var origInputText = new string[MaxNumberOfAccountLevels];

                // Zero these sin shouldn't remember data in combo box mode
                ResetAllInternals();

                // sort of live code (comboAccount is scan code? look it up)
                if (Settings?.ScanCodeIndex is null) return null;
                if (ComboAccount is null) return null;
                // A whole text equal to a scan-code key short-circuits parsing and returns that
                // account directly.
                if (Settings.ScanCodeIndex.ContainsKey(ComboAccount.Text))
                {
                    matchedAccount = Settings.ScanCodeIndex[ComboAccount.Text];
                }
                else
                {
                    // Stays empty when fixed-length text is shorter than the first level, leaving
                    // every level empty for the lookup.
                    var accountSegments = new List<string>();
                    if (Settings.UseDelimiter)
                    {
                        // Delimited split, for example with '#': "10 # 200#3" becomes "10", "200",
                        // "3". Segments beyond _accountLevelsUsed are ignored by the copy loop
                        // below.
                        accountSegments = ComboAccount.Text.Split(Settings.DelimeterChar).ToList();
                        for (var i = 0; i < accountSegments.Count; i++)
                        {
                            accountSegments[i] = accountSegments[i].Trim();
                        }
                    }
                    else
                    {
                        // Fixed-length split by the per-level lengths. Example: lengths 2, 3, 4
                        // and text "10200ab" give "10" and "200"; the trailing "ab" is shorter
                        // than 4 and is dropped.
                        var remainingText = ComboAccount.Text;
                        for (var i = 0; i < _accountLevelsUsed; i++)
                        {
                            if (remainingText.Length < _acctLengths[i]) break;
                            accountSegments.Add(remainingText.Substring(0, _acctLengths[i]));
                            remainingText = remainingText.Substring(_acctLengths[i]);
                        }
                    }

                    var startingLevel = 0;

                    // After ResetAllInternals every _inputText slot is empty, so each non-empty
                    // segment is copied into its level, its box and the snapshot.
                    for (var i = 0; i < accountSegments.Count && i < _accountLevelsUsed; i++)
                    {
                        if (string.Compare(_inputText[i], accountSegments[i].Trim(), StringComparison.OrdinalIgnoreCase) != 0)
                        {
                            _inputText[i] = accountSegments[i].Trim();
                            if (_boxes[i] is { } box) box.Text = _inputText[i];
                            origInputText[i] = _inputText[i];
                        }
                    }

                    // Single candidates are auto-filled only when partial accounts are not
                    // allowed.
                    matchedAccount = DoLookupStartingAtLevel(startingLevel, !AllowPartialAccounts);

                    // Second pass for SharedAcct1AutoComplete when partial accounts are off and
                    // the first pass did not reach a full-depth account: the same segments are
                    // reread as starting at StartSearchLevel. Example: StartSearchLevel 2 and
                    // "200#3" put "200" at level index 1 and "3" at index 2, and the lookup then
                    // starts at level index 1, so level index 0 takes no part.
                    if ((!AllowPartialAccounts && matchedAccount?.AcctLevel != _accountLevelsUsed)
                        && Settings.SearchType == AccountSearchMode.SharedAcct1AutoComplete)
                    {
                        startingLevel = Settings.StartSearchLevel - 1;
                        for (var i = 0; i < accountSegments.Count && (startingLevel + i) < _accountLevelsUsed; i++)
                        {
                            if (string.Compare(_inputText[startingLevel + i], accountSegments[i].Trim(), StringComparison.OrdinalIgnoreCase) == 0) continue;
                            _inputText[startingLevel + i] = accountSegments[i].Trim();
                            if (_boxes[startingLevel + i] is not { } box) continue;
                            box.Text = _inputText[startingLevel + i];
                        }

                        matchedAccount = DoLookupStartingAtLevel(startingLevel, !AllowPartialAccounts);
                    }

                    for (var i = 0; i < _inputText.Length; i++)
                    {
                        _inputText[i] = origInputText[i];
                    }
                }
            }

            return matchedAccount;
        }

        public void ForceRecordUpdate()
        {
            // Commit sequence used on focus loss and window closing: resolve the text, reload
            // every level from the matched account's id (LoadDisplayValues resets and rebuilds
            // from the account tree), refresh descriptions and labels, then write the record in
            // OnExitValidation. Without a match the arrays stay as processing left them.
            var matchedAccount = ProcessCurrentAccountValues();

            if (matchedAccount != null) LoadDisplayValues(matchedAccount.AutoIncrementID);
            SetDescriptions();
            SetTitleBarInfo();
            OnExitValidation();
        }

        #endregion

        #region "Windows events"

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (Application.Current is not null && _applicationCurrentWindow is not null && !DesignerProperties.GetIsInDesignMode(this))
            {
                if (_applicationCurrentWindow is CogBaseWindow curWindow)
                    curWindow.OnClosingControl += OnClosing;
            }

            // Each handler is removed before it is added, so a control that is loaded again after
            // being unloaded does not collect duplicate handlers. AllowDrop false plus NoDragCopy
            // block drag-and-drop in both directions while leaving keyboard copy and paste alone.
            if (ComboAccount != null)
            {
                ComboAccount.AllowDrop = false;
                DataObject.AddCopyingHandler(ComboAccount, NoDragCopy);
                ComboAccount.GotFocus -= Control_GotFocus;
                ComboAccount.GotFocus += Control_GotFocus;
                ComboAccount.GotKeyboardFocus -= Control_GotKeyboardFocus;
                ComboAccount.GotKeyboardFocus += Control_GotKeyboardFocus;
                ComboAccount.MouseDoubleClick -= OnTextboxDoubleClick;
                ComboAccount.MouseDoubleClick += OnTextboxDoubleClick;
                ComboAccount.SelectedItemChanged -= OnComboAccountSelectedItemChanged;
                ComboAccount.SelectedItemChanged += OnComboAccountSelectedItemChanged;
            }

            for (var i = 0; i < MaxNumberOfAccountLevels; i++)
            {
                if (_boxes[i] is not { } b) continue;
                DataObject.AddCopyingHandler(b, NoDragCopy);
                b.AllowDrop = false;
                b.GotFocus -= Control_GotFocus;
                b.GotFocus += Control_GotFocus;
                b.GotKeyboardFocus -= Control_GotKeyboardFocus;
                b.GotKeyboardFocus += Control_GotKeyboardFocus;
                b.PreviewLostKeyboardFocus -= OnBoxLostKeyboardFocus;
                b.PreviewLostKeyboardFocus += OnBoxLostKeyboardFocus;
            }

        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Mirrors OnLoaded, so an unloaded control holds no handlers on its parts; the next
            // Loaded adds them again.
            if (Application.Current is not null && _applicationCurrentWindow is not null && !DesignerProperties.GetIsInDesignMode(this))
            {
                if (_applicationCurrentWindow is CogBaseWindow curWindow)
                    curWindow.OnClosingControl -= OnClosing;
            }

            if (ComboAccount != null)
            {
                DataObject.RemoveCopyingHandler(ComboAccount, NoDragCopy);
                ComboAccount.GotFocus -= Control_GotFocus;
                ComboAccount.GotKeyboardFocus -= Control_GotKeyboardFocus;
                ComboAccount.MouseDoubleClick -= OnTextboxDoubleClick;
                ComboAccount.SelectedItemChanged -= OnComboAccountSelectedItemChanged;
            }

            for (var i = 0; i < MaxNumberOfAccountLevels; i++)
            {
                if (_boxes[i] is not { } b) continue;
                DataObject.RemoveCopyingHandler(b, NoDragCopy);
                b.GotFocus -= Control_GotFocus;
                b.GotKeyboardFocus -= Control_GotKeyboardFocus;
                b.PreviewLostKeyboardFocus -= OnBoxLostKeyboardFocus;
            }
        }

        private static void OnTextboxDoubleClick(object sender, RoutedEventArgs e)
        {
            (sender as SfTextBoxExt)?.SelectAll();
        }

        private static void NoDragCopy(object sender, DataObjectCopyingEventArgs e)
        {
            // Cancels a copy only when it comes from a drag; clipboard copies pass.
            if (e.IsDragDrop) e.CancelCommand();
        }

        private void Control_GotFocus(object sender, RoutedEventArgs e)
        {
            // Both focus events select all, so typing replaces the text whichever way the box
            // received focus.
            if (sender is SfTextBoxExt senderBox) senderBox.SelectAll();
        }

        private void Control_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (sender is SfTextBoxExt senderBox) senderBox.SelectAll();
        }
        #endregion

        #region "GUI Management"

        private void LoadDisplayValues(int id = 0)
        {
            // Rebuilds all levels for an account id. With id 0 the id is first read from
            // DataRecord through AccountIdPath and remembered in _originalId. An id found in
            // AccountListIndex fills every level from the account tree; otherwise the segment
            // strings are read from the record's Acct paths, unless the id property existed but
            // held no int. Finally the boxes and the combined text are rewritten. Skipped in the
            // designer and while Settings has no AccountListIndex.
            if (Settings?.AccountListIndex is null) return;
            if (DesignerProperties.GetIsInDesignMode(this)) return;

            // The combined text is cleared first under the text lock; if another write holds the
            // lock, the clearing is skipped.
            if (Interlocked.Exchange(ref _textChangedLocked, 1) == 0)
            {
                if (ComboAccount != null) ComboAccount.Text = string.Empty;
                Interlocked.Exchange(ref _textChangedLocked, 0);
            }

            var origId = false;

            ResetAllInternals();
            if (id == 0)
            {
                _originalId = null;
                if (!string.IsNullOrEmpty(AccountIdPath))
                {
                    // A nullable int holding null fails the int pattern, so origId marks a record
                    // whose id property exists but is empty; such a record is shown blank instead
                    // of from its segment properties.
                    if (DataRecord?.GetType().GetProperty(AccountIdPath) is { } pInfoId)
                    {
                        if (pInfoId.GetValue(DataRecord) is int intValue)
                        {
                            id = intValue;
                            _originalId = intValue;
                        }
                        else
                        {
                            origId = true;
                        }
                    }
                }
            }

            // Without the combo box the method stops here, leaving all levels empty from
            // ResetAllInternals.
            if (ComboAccount == null) return;
            SetTitleBarInfo();

            // When the id is not in the index, including id 0 when none was found, the display
            // falls back to the raw segment strings on the record.
            if (!Settings.AccountListIndex.TryGetValue(id, out var dataRow))
            {
                var dataRecordType = DataRecord?.GetType();
                var recordAccount = new GLAccts();
                if (dataRecordType is not null && !origId)
                {
                    if (!string.IsNullOrEmpty(Acct1Path))
                    {
                        if (dataRecordType.GetProperty(Acct1Path) is { } pInfoAcct1)
                            recordAccount.Acct1 = (string)pInfoAcct1.GetValue(DataRecord) ?? string.Empty;
                    }

                    if (!string.IsNullOrEmpty(Acct2Path))
                    {
                        if (dataRecordType.GetProperty(Acct2Path) is { } pInfoAcct2)
                            recordAccount.Acct2 = (string)pInfoAcct2.GetValue(DataRecord);
                    }

                    if (!string.IsNullOrEmpty(Acct3Path))
                    {
                        if (dataRecordType.GetProperty(Acct3Path) is { } pInfoAcct3)
                            recordAccount.Acct3 = (string)pInfoAcct3.GetValue(DataRecord);
                    }

                    if (!string.IsNullOrEmpty(Acct4Path))
                    {
                        if (dataRecordType.GetProperty(Acct4Path) is { } pInfoAcct4)
                            recordAccount.Acct4 = (string)pInfoAcct4.GetValue(DataRecord);
                    }

                    if (!string.IsNullOrEmpty(Acct5Path))
                    {
                        if (dataRecordType.GetProperty(Acct5Path) is { } pInfoAcct5)
                            recordAccount.Acct5 = (string)pInfoAcct5.GetValue(DataRecord);
                    }

                    if (!string.IsNullOrEmpty(Acct6Path))
                    {
                        if (dataRecordType.GetProperty(Acct6Path) is { } pInfoAcct6)
                            recordAccount.Acct6 = (string)pInfoAcct6.GetValue(DataRecord);
                    }

                    if (!string.IsNullOrEmpty(Acct7Path))
                    {
                        if (dataRecordType.GetProperty(Acct7Path) is { } pInfoAcct7)
                            recordAccount.Acct7 = (string)pInfoAcct7.GetValue(DataRecord);
                    }

                    if (!string.IsNullOrEmpty(Acct8Path))
                    {
                        if (dataRecordType.GetProperty(Acct8Path) is { } pInfoAcct8)
                            recordAccount.Acct8 = (string)pInfoAcct8.GetValue(DataRecord);
                    }

                    // Level 1 was already made non-null on read; levels 2 to 8 may be null and
                    // become empty here.
                    _inputText[0] = recordAccount.Acct1;
                    _inputText[1] = recordAccount.Acct2 ?? string.Empty;
                    _inputText[2] = recordAccount.Acct3 ?? string.Empty;
                    _inputText[3] = recordAccount.Acct4 ?? string.Empty;
                    _inputText[4] = recordAccount.Acct5 ?? string.Empty;
                    _inputText[5] = recordAccount.Acct6 ?? string.Empty;
                    _inputText[6] = recordAccount.Acct7 ?? string.Empty;
                    _inputText[7] = recordAccount.Acct8 ?? string.Empty;
                }
            }
            else
            {
                //  Look sub-levels up the tree for key information and save
                var acctLevel = dataRow;
                // Walks from the found account up its Parent chain, storing each ancestor in the
                // slot for its own AcctLevel. Example: a level-3 account fills slots 2, 1 and 0,
                // and deeper slots stay empty from ResetAllInternals.
                while (acctLevel != null)
                {
                    var level = acctLevel.AcctLevel - 1;
                    _glAcctArray[level] = acctLevel;
                    _inputText[level] = acctLevel.AccountLevelValue ?? string.Empty;
                    if (_comboDescriptions?[level] is not null)
                    {
                        if (_comboDescriptions[level] is { } comboDescription)
                            comboDescription.Text = _glAcctArray[level]?.AcctName;
                    }

                    acctLevel = acctLevel.Parent;
                }
            }

            // Set combo text and mini-boxes
            var newValue = string.Empty;
            // Rebuilds the boxes and the combined text from all eight slots; an empty level adds
            // nothing, not even a delimiter. Example with '#': "10", "200", "3" give "10#200#3#"
            // and the trailing delimiter is trimmed below; without a delimiter the result is
            // "102003".
            for (var i = 0; i < MaxNumberOfAccountLevels; i++)
            {
                if (_boxes[i] is { } box)
                    box.Text = _inputText[i];

                if (string.IsNullOrEmpty(_inputText[i])) continue;
                newValue += _inputText[i];
                if (Settings.UseDelimiter)
                    newValue += Settings.DelimeterChar;
            }

            if (newValue.EndsWith(Settings.DelimeterChar))
                newValue = newValue.TrimEnd([Settings.DelimeterChar]);

            // Written under the text lock and skipped if another write holds it.
            if (Interlocked.Exchange(ref _textChangedLocked, 1) == 0)
            {
                ComboAccount.Text = newValue;
                Interlocked.Exchange(ref _textChangedLocked, 0);
            }

            SetTitleBarInfo();
        }

        public void CogSetFocus()
        {
            // Targets the first level box in box mode, the combined box otherwise; nothing happens
            // if that part is absent.
            if (BoxMode)
            {
                if (_boxes[0] is not { } b) return;
                b.Focus();
                Keyboard.Focus(b);
            }
            else
            {
                if (ComboAccount is null) return;
                ComboAccount.Focus();
                Keyboard.Focus(ComboAccount);
            }
        }
        #endregion

        #region "Validation methods and properties"

        private void PartialAccountValidation(int level)
        {
            // Partial-mode check of one level. Level 0 text is matched case-insensitively against
            // the first-level accounts in AccountLevelIndex[1]; deeper text is matched against the
            // children of the previous level's account, so an unmatched parent leaves the level
            // unmatched. If the level's match changed, all deeper active levels are cleared. Text
            // with no match flags the level invalid; an empty level is never flagged.
            var currentAcct = _glAcctArray[level];
            SetBoxInvalidState(level, false);
            if (level == 0)
            {
                if (Settings?.AccountLevelIndex?.ContainsKey(1) != true) return;
                _glAcctArray[0] = null;
                // The whole first-level list is scanned without stopping, so if two accounts share
                // a value the last one is kept; the child search below keeps the first.
                foreach (var gla in Settings.AccountLevelIndex[1] ?? [])
                {
                    if (string.Compare(gla.AccountLevelValue, _inputText[0], StringComparison.OrdinalIgnoreCase) == 0) _glAcctArray[0] = gla;
                }
            }
            else
            {
                var parentAcct = _glAcctArray[level - 1];

                _glAcctArray[level] = null;
                {
                    if (parentAcct is not null)
                        foreach (var ex in parentAcct.ChildAccountList ?? [])
                        {
                            if (string.Compare(ex.AccountLevelValue, _inputText[level], StringComparison.OrdinalIgnoreCase) != 0) continue;
                            _glAcctArray[level] = ex;
                            break;
                        }
                }
            }

            // Reference comparison: re-validating the same text finds the same account and keeps
            // the deeper levels, while changing level 0 from "10" to "20" clears level index 1
            // onward.
            if (currentAcct != _glAcctArray[level])
            {
                for (var i = level + 1; i < _accountLevelsUsed; i++)
                {
                    _glAcctArray[i] = null;
                    _inputText[i] = string.Empty;
                    if (_boxes[i] is { } box) box.Text = string.Empty;
                    SetBoxInvalidState(i, false);
                }
            }

            if (_glAcctArray[level] is null && !string.IsNullOrEmpty(_inputText[level]))
                SetBoxInvalidState(level, true);
        }

        private void BoxLostFocus(SfTextBoxExt box, int level)
        {
            // Validates one box when it loses keyboard focus. Whitespace-only text counts as
            // empty, and emptying a box clears that level and all deeper ones. In partial mode
            // only PartialAccountValidation runs. Otherwise the whole entry is looked up from its
            // first non-empty level; a failed lookup is checked against the level's own candidates
            // to decide on flagging, and a successful one is compared segment by segment before
            // the matched chain is written back into the boxes.
            if (_boxModeSwitching) return;
            if (string.IsNullOrWhiteSpace(box.Text))
            {
                box.Text = string.Empty;
            }

            _inputText[level] = box.Text;
            if (string.IsNullOrEmpty(_inputText[level]))
            {
                // Clearing a box clears it and the levels below it, up to and including the
                // last index.
                for (var i = level; i < MaxNumberOfAccountLevels; i++)
                {
                    _glAcctArray[i] = null;
                    _inputText[i] = string.Empty;
                    if (_boxes[i] is { } b) b.Text = string.Empty;
                    SetBoxInvalidState(i, false);
                }
            }
            // The clearing above runs even when another validation holds the lock; only the lookup
            // part is skipped.
            if (Interlocked.Exchange(ref _boxlostfocusLocked, 1) != 0) return;

            SetBoxInvalidState(level, false);

            if (AllowPartialAccounts)
            {
                PartialAccountValidation(level);
                Interlocked.Exchange(ref _boxlostfocusLocked, 0);
                return;
            }
            else
            {
                // Starts at the first level with text, as in ProcessCurrentAccountValues; with
                // every active level empty no lookup runs and only the redraw at the end happens.
                var startLevel = -1;
                for (var i = 0; i < _accountLevelsUsed; i++)
                {
                    if (string.IsNullOrEmpty(_inputText[i])) continue;
                    startLevel = i;
                    break;
                }

                if (startLevel >= 0)
                {
                    var curAccount = DoLookupStartingAtLevel(startLevel);

                    // No match: the level still counts as valid when its text names an existing
                    // account at that level, meaning an unfiltered first-level account for level
                    // 0, or a child of the previous level's match for deeper levels; an unmatched
                    // previous level leaves it invalid.
                    if (curAccount is null)
                    {
                        var invalidInput = true;
                        if (level == 0)
                        {
                            if (Settings?.AccountLevelIndex?.ContainsKey(1) == true)
                            {
                                foreach (var acct in Filtered(Settings.AccountLevelIndex[1], level,
                                             _noFilterSettings))
                                {
                                    if (string.Compare(acct.AccountLevelValue, _inputText[level],
                                            StringComparison.OrdinalIgnoreCase) == 0)
                                    {
                                        invalidInput = false;
                                        break;
                                    }
                                }
                            }
                        }
                        else if (_glAcctArray[level - 1] is not null)
                        {
                            foreach (var childAcct in _glAcctArray[level - 1]?.ChildAccountList ?? [])
                            {
                                if (string.Compare(childAcct.AccountLevelValue, _boxes[level]?.Text,
                                        StringComparison.OrdinalIgnoreCase) != 0) continue;
                                invalidInput = false;
                                break;
                            }
                        }

                        // Invalid text: the level is flagged unless empty, and every deeper level
                        // loses its text and match. Deeper boxes keep showing their old text until
                        // SetDescriptions copies _inputText back into every box.
                        if (invalidInput)
                        {
                            _glAcctArray[level] = null;
                            if (!string.IsNullOrEmpty(_inputText[level]))
                            {
                                SetBoxInvalidState(level, true);
                            }
                            else
                            {
                                SetBoxInvalidState(level, false);
                            }

                            for (var i = level; i < MaxNumberOfAccountLevels - 1; i++)
                            {
                                _glAcctArray[i + 1] = null;
                                _inputText[i + 1] = string.Empty;
                                SetBoxInvalidState(i + 1, false);
                            }

                            SetComboBoxText();
                            SetDescriptions();
                            SetTitleBarInfo();
                            Interlocked.Exchange(ref _boxlostfocusLocked, 0);
                            return;
                        }
                    }
                    else
                    {
                        // A match exists: its segments are compared with the typed ones from this
                        // level down, excluding the last active level. At the first difference
                        // that level is flagged, the walk-back below restarts from the previous
                        // level's match, and deeper levels are cleared. Example: if the match's
                        // Acct2 is "200" while level index 1 holds "201", that level is flagged
                        // and only level 0's match is written back.
                        for (var i = level; i < _accountLevelsUsed - 1; i++)
                        {
                            if (string.Compare(GetAccountLevelText(curAccount, i), _inputText[i],
                                    StringComparison.OrdinalIgnoreCase) == 0) continue;
                            
                            SetBoxInvalidState(i, true);
                            curAccount = i != 0 ? _glAcctArray[i - 1] : null;
                            _glAcctArray[i] = null;
                            for (var j = i + 1; j < _accountLevelsUsed; j++)
                            {
                                _glAcctArray[j] = null;
                                _inputText[j] = string.Empty;
                                if (_boxes[j] is { } b) b.Text = string.Empty;
                            }

                            break;
                        }
                    }

                    // Writes the matched chain back up the Parent links, so boxes show the stored
                    // spelling of each segment (comparisons ignore case) and their flags and
                    // descriptions are reset.
                    while (curAccount is not null)
                    {
                        var searchLevel = curAccount.AcctLevel - 1;
                        _glAcctArray[searchLevel] = curAccount;
                        if (_boxes[searchLevel] is { } b)
                        {
                            b.Text = _inputText[searchLevel] = curAccount.AccountLevelValue ?? string.Empty;
                        }
                        SetBoxInvalidState(searchLevel, false);

                        if (_comboDescriptions[searchLevel] is { } cDesc)
                        {
                            cDesc.Text = _glAcctArray[searchLevel]?.AcctName;
                        }

                        curAccount = curAccount.Parent;
                    }
                }
            }

            SetComboBoxText();
            SetDescriptions();
            SetTitleBarInfo();
            Interlocked.Exchange(ref _boxlostfocusLocked, 0);
        }

        private void OnBoxLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Each level box carries its level index as a string Tag, "0" to "7"; boxes with any
            // other tag are ignored.
            if (sender is not SfTextBoxExt box) return;
            if (box.Tag is not string tag) return;
            if (!int.TryParse(tag, out var level)) return;
            if (level is < 0 or > 7) return;
            BoxLostFocus(box, level);
        }

        private void SetBoxInvalidState(int level, bool isInvalid)
        {
            // Maps a level index to its flag property; indexes outside 0 to 7 are ignored.
            switch (level)
            {
                case 0:
                    Box1Invalid = isInvalid;
                    break;
                case 1:
                    Box2Invalid = isInvalid;
                    break;
                case 2:
                    Box3Invalid = isInvalid;
                    break;
                case 3:
                    Box4Invalid = isInvalid;
                    break;
                case 4:
                    Box5Invalid = isInvalid;
                    break;
                case 5:
                    Box6Invalid = isInvalid;
                    break;
                case 6:
                    Box7Invalid = isInvalid;
                    break;
                case 7:
                    Box8Invalid = isInvalid;
                    break;
            }
        }

        private void SetComboBoxText()
        {
            // Rebuilds the combined text from the active levels only, with no delimiter after the
            // last active level. Example with three levels and '#': "10", "", "3" give "10#3";
            // "10", "200", "" give "10#200#", and the trailing delimiter is trimmed.
            if (Settings == null) return;
            var newValue = string.Empty;
            for (var i = 0; i < _accountLevelsUsed; i++)
            {
                if (string.IsNullOrEmpty(_inputText[i])) continue;
                newValue += _inputText[i];
                if (i != _accountLevelsUsed - 1 && Settings.UseDelimiter)
                    newValue += Settings.DelimeterChar;
            }

            if (newValue.EndsWith(Settings.DelimeterChar))
                newValue = newValue.TrimEnd([Settings.DelimeterChar]);

            // Returns without writing while another text write holds the lock.
            if (Interlocked.Exchange(ref _textChangedLocked, 1) != 0) return;
            if (ComboAccount is not null)
                ComboAccount.Text = newValue;
            Interlocked.Exchange(ref _textChangedLocked, 0);
        }

        private static string? GetAccountLevelText(GLAccts gla, int level)
        {
            // Level index to segment; indexes outside 0 to 7 give an empty string.
            return level switch
            {
                0 => gla.Acct1,
                1 => gla.Acct2,
                2 => gla.Acct3,
                3 => gla.Acct4,
                4 => gla.Acct5,
                5 => gla.Acct6,
                6 => gla.Acct7,
                7 => gla.Acct8,
                _ => string.Empty
            };
        }

        #endregion

        #region "ComboAccount control helper methods"

        public bool ComboAutoFiltering(string search, object item)
        {
            // Decides whether a candidate item matches the typed text. Only complete accounts
            // (AcctLevel equal to the active level count) pass, then the Filters rules, then a
            // case-insensitive whole-segment comparison: "10#2" accepts an account with segments
            // "10" and "2" but not "10" and "200".
            if (item is not GLAccts account) return false;

            if (account.AcctLevel != _accountLevelsUsed) return false;
            if (Filters is not null)
            {
                if (Filters.ExcludeRetired && account.RetiredAccount == true) return false;
                // ValidAccountTypes is a string, so a type passes when it occurs anywhere in it;
                // "AE" admits "A", "E" and "AE". An account with no type fails whenever the list
                // is set.
                if (!string.IsNullOrEmpty(Filters.ValidAccountTypes) && (string.IsNullOrEmpty(account.AcctType) || !Filters.ValidAccountTypes.Contains(account.AcctType))) return false;
                if (Filters.ValidFund != null && !Filters.ValidFund.Contains(account.Acct1)) return false;
            }
            
            if (Settings?.UseDelimiter ?? false)
            {
                var accountSegments = search.Split(Settings.DelimeterChar);
                List<string> enteredAccounts = [];
                foreach (var current in accountSegments)
                {
                    // Segments are taken up to the first empty one, so "10##3" and "10#" both
                    // yield only "10"; text with no segment matches every complete account.
                    if (string.IsNullOrEmpty(current)) break;
                    enteredAccounts.Add(current.Trim());
                }
                if (enteredAccounts.Count == 0) return true;

                // First try: the segments are compared from level 1 onward.
                var allMatchingStarting = true;
                for (var i = 0; i < enteredAccounts.Count; i++)
                {
                    if (string.Compare(GetAccountLevelText(account, i), enteredAccounts[i],
                            StringComparison.OrdinalIgnoreCase) == 0) continue;
                    allMatchingStarting = false;
                    break;
                }

                if (allMatchingStarting) return true;

                // Second try: the segments are compared from StartSearchLevel onward. Example:
                // StartSearchLevel 2 and "200#3" compare "200" with Acct2 and "3" with Acct3. In
                // SharedAcct1AutoComplete mode, text with more segments than the remaining levels
                // is rejected; with AllowPartialAccounts the offset is reset to 0 and the
                // comparison starts at level 1 again.
                var ptrToStartingLevel = Settings.StartSearchLevel - 1;
                if (Settings.SearchType == AccountSearchMode.SharedAcct1AutoComplete)
                {
                    if (ptrToStartingLevel + enteredAccounts.Count > _accountLevelsUsed) return false;
                }

                if (AllowPartialAccounts) ptrToStartingLevel = 0;
                for (var i = 0; i < enteredAccounts.Count; i++)
                {
                    if (string.Compare(GetAccountLevelText(account, i + ptrToStartingLevel), enteredAccounts[i],
                            StringComparison.OrdinalIgnoreCase) != 0) return false;
                }
            }
            else
            {
                // fixed length
                List<string> accountSegments = [];
                // Fixed-length text is cut by the level lengths and compared from level 1 only;
                // characters that do not fill the next level's length are ignored, and text
                // shorter than the first length matches every complete account.
                var remainingText = search;

                for (var i = 0; i < _accountLevelsUsed; i++)
                {
                    if (remainingText.Length < _acctLengths[i]) break;
                    accountSegments.Add(remainingText.Substring(0, _acctLengths[i]));
                    remainingText = remainingText.Substring(_acctLengths[i]);
                }

                if (accountSegments.Count == 0) return true;

                for (var i = 0; i < accountSegments.Count; i++)
                {
                    if (string.Compare(GetAccountLevelText(account, i), accountSegments[i], StringComparison.OrdinalIgnoreCase) != 0) return false;
                }
            }

            return true;
        }

        private void ParseComboBox()
        {
            // Splits the combined text into the level slots when leaving combo mode, without
            // looking anything up: a scan-code match fills every level from the account tree,
            // otherwise the delimited or fixed-length segments are copied into _inputText and the
            // boxes as typed.
            if (ComboAccount == null) return;
            if (Settings == null) return;
            if (Settings.ScanCodeIndex == null) return;

            if (Settings.ScanCodeIndex.ContainsKey(ComboAccount.Text))
            {
                var acctFound = Settings.ScanCodeIndex[ComboAccount.Text];
                if (acctFound != null)
                {
                    SetComboAccount(acctFound);
                    for (var i = 0; i < MaxNumberOfAccountLevels; i++)
                    {
                        _inputText[i] = _glAcctArray[i]?.AccountLevelValue ?? string.Empty;
                        if (_boxes[i] is { } b) b.Text = _inputText[i];
                    }
                }
                // A scan-code key whose value is null still ends parsing, leaving the levels
                // unchanged.
                return;
            }

            List<string> accountSegments = new();
            if (Settings.UseDelimiter)
            {
                accountSegments = ComboAccount.Text.Split(Settings.DelimeterChar).ToList();
                for (var i = 0; i < accountSegments.Count; i++)
                {
                    accountSegments[i] = accountSegments[i].Trim();
                }
            }
            else
            {
                var remainingText = ComboAccount.Text;
                for (var i = 0; i < _accountLevelsUsed; i++)
                {
                    if (remainingText.Length < _acctLengths[i]) break;
                    accountSegments.Add(remainingText.Substring(0, _acctLengths[i]));
                    remainingText = remainingText.Substring(_acctLengths[i]);
                }
            }

            // Segments are copied only where they differ from the current text; matches in
            // _glAcctArray are not touched.
            for (var i = 0; i < accountSegments.Count && i < _accountLevelsUsed; i++)
            {
                if (string.Compare(_inputText[i], accountSegments[i].Trim(), StringComparison.OrdinalIgnoreCase) != 0)
                {
                    _inputText[i] = accountSegments[i].Trim();
                    if (_boxes[i] is not { } box) continue;
                    box.Text = _inputText[i];
                }
            }
        }

        private void SetComboAccount(GLAccts acct)
        {
            // Places an account in its level slot and fills each shallower slot from the Parent
            // chain, then updates labels and descriptions. Segment text is not set here;
            // ParseComboBox copies it afterwards when it needs it.
            ResetAllInternals();
            var currentLevel = acct.AcctLevel - 1;
            _glAcctArray[acct.AcctLevel - 1] = acct;
            for (var i = currentLevel - 1; i >= 0; i--)
            {
                _glAcctArray[i] = _glAcctArray[i + 1]?.Parent;
            }

            SetTitleBarInfo();

            for (var i = 0; i < MaxNumberOfAccountLevels; i++)
            {
                if (_comboDescriptions[i] is not { } b) continue;
                b.Text = _glAcctArray[i] == null ? string.Empty : _glAcctArray[i]?.AcctName;
            }
        }

        private void OnComboAccountSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Items that are not GLAccts, including a cleared selection, are ignored.
            if (e.NewValue as GLAccts is null) return;
            SetComboAccount((GLAccts)e.NewValue);
        }
        #endregion

        /// <summary>
        /// Finds the best account matches at each level and optionally auto-selects single-match
        /// levels. Returns the list that was searched at the deepest level reached.
        /// </summary>
        private List<GLAccts> FindGlAcctLevels(List<GLAccts> searchList, int level, bool autoAddSingle)
        {
            // At each level every candidate whose value equals the level's text, ignoring case, is
            // gathered, and the children of all such candidates form the next level's list. A
            // single match is stored in the level slot; with several or none the slot is left as
            // it was. Recursion stops at the last active level or when no match has children,
            // returning the list searched last. An empty list clears the slot and returns at once.
            if (searchList.Count == 0)
            {
                _glAcctArray[level] = null;
                return searchList; // No more data on level
            }

            List<GLAccts>? remainderList = null;
            var matchCount = 0;
            GLAccts? singleMatch = null;

            // Check to see if the search one can be deduced without a search
            if (searchList.Count == 1 && string.IsNullOrEmpty(_inputText[level]) && autoAddSingle && level != 0)
            {
                var autoMatch = searchList[0];
                _glAcctArray[level] = autoMatch;
                _inputText[level] = autoMatch.AccountLevelValue ?? string.Empty;
                
                if (autoMatch.ChildAccountList is { Count: > 0 })
                {
                    return FindGlAcctLevels(autoMatch.ChildAccountList.ToList(), ++level, autoAddSingle);
                }

                return
                [
                    autoMatch
                ];
            }

            // Example: level 0 text "10" matches one account whose children have values "200" and
            // "300"; with level 1 text "300" the second child is stored, and if it has no children
            // the two-item child list is returned.
            for (var j = 0; j < searchList.Count; j++)
            {
                const StringComparison strCompare = StringComparison.OrdinalIgnoreCase;
                if (string.Compare(searchList[j].AccountLevelValue, _inputText[level], strCompare) == 0)
                {
                    singleMatch = searchList[j];
                    matchCount++;
                    if (searchList[j].ChildAccountList is { Count: > 0 })
                    {
                        remainderList ??= [];
                        remainderList.AddRange(searchList[j].ChildAccountList ?? []);
                    }
                }
            }

            if (matchCount == 1)
            {
                _glAcctArray[level] = singleMatch;
                // If the user text isn't entered but the account lookup detects a single match, complete the input level box with the account data
                if (string.IsNullOrEmpty(_inputText[level])) _inputText[level] = singleMatch?.AccountLevelValue ?? string.Empty;
            }

            if (level >= _accountLevelsUsed - 1 || remainderList is null) return searchList; // Go no deeper
            return FindGlAcctLevels(remainderList, ++level, autoAddSingle);
        }

        /// <summary>
        /// Walks the account hierarchy starting at the given level, filtering and selecting
        /// accounts at each level. Returns the best-matching GLAccts at the end of the chain.
        /// </summary>
        private GLAccts? DoLookupStartingAtLevel(int level, bool autoAddSingle = true)
        {
            // Lookup entry point from a 0-based level. AccountLevelIndex is keyed by 1-based
            // level, so level 0 reads key 1, and the candidates pass through Filtered with the
            // empty filter set. The list FindGlAcctLevels returns is then narrowed to one account.
            if (Settings?.AccountLevelIndex?.ContainsKey(level + 1) != true)
                return null;

            var searchList = FindGlAcctLevels(
                Filtered(Settings.AccountLevelIndex[level + 1], level, _noFilterSettings),
                level, autoAddSingle);

            // A lone candidate is accepted when auto-fill is on and its level is empty or already
            // matches. If its level is empty it is stored, except at the first level, where null
            // is returned instead of picking a top-level account by itself.
            if (searchList is [{ } singleResult] && autoAddSingle
                && (string.IsNullOrEmpty(_inputText[singleResult.AcctLevel - 1])
                    || string.Compare(singleResult.AccountLevelValue, _inputText[singleResult.AcctLevel - 1], StringComparison.OrdinalIgnoreCase) == 0))
            {
                if (string.IsNullOrEmpty(_inputText[singleResult.AcctLevel - 1]))
                {
                    if (singleResult.AcctLevel != 1) _glAcctArray[singleResult.AcctLevel - 1] = singleResult;
                    else return null;
                }
                return singleResult;
            }

            // Otherwise exactly one exact match in the returned list is stored and returned;
            // duplicates or none fall through.
            var matchCount = 0;
            GLAccts? singleMatch = null;
            foreach (var gla in searchList)
            {
                if (string.Compare(gla.AccountLevelValue, _inputText[gla.AcctLevel - 1], StringComparison.OrdinalIgnoreCase) == 0)
                {
                    singleMatch = gla;
                    matchCount++;
                }
            }

            if (matchCount == 1)
            {
                _glAcctArray[(singleMatch?.AcctLevel ?? 1) - 1] = singleMatch;
                return singleMatch;
            }

            // Fallback: the deepest stored match from the last active level up to the second; the
            // first level alone counts only when partial accounts are allowed.
            for (var i = _accountLevelsUsed - 1; i >= 1; i--)
            {
                if (_glAcctArray[i] != null) return _glAcctArray[i];
            }

            if (AllowPartialAccounts)
            {
                for (var i = _accountLevelsUsed - 1; i >= 0; i--)
                {
                    if (_glAcctArray[i] != null) return _glAcctArray[i];
                }
            }

            return null;
        }

        #region "Helper methods"

        private void SetDescriptions()
        {
            // Copies _inputText into every box and shows each level's account name, clearing the
            // description where the level has no match.
            for (var i = 0; i < MaxNumberOfAccountLevels; i++)
            {
                if (_boxes[i] is { } b)
                    b.Text = _inputText[i];
                if (_glAcctArray[i] != null)
                {
                    if (_comboDescriptions[i] != null)
                    {
                        if (_comboDescriptions[i] is not { } cDesc) continue;
                        cDesc.Text = _glAcctArray[i]?.AcctName;
                    }
                }
                else if (_comboDescriptions[i] != null)
                {
                    if (_comboDescriptions[i] is not { } cDesc) continue;
                    cDesc.Text = string.Empty;
                }
            }
        }

        private void SetTitleBarInfo()
        {
            // Recomputes Retired, ValidInput and the labels from the arrays. The entry is valid
            // only when the first level's Acct1 is among the roots left by Filters and the last
            // active slot holds a full-depth account whose value is among its filtered siblings.
            Retired = false;
            var account = _glAcctArray[_accountLevelsUsed - 1];
            var validAcct = true;

            for (var i = 0; i < MaxNumberOfAccountLevels; i++)
            {
                if (_glAcctArray[i] != null && !Retired)
                {
                    // Stops updating once a retired level is found, so one retired ancestor marks
                    // the whole entry.
                    Retired = _glAcctArray[i]?.RetiredAccount ?? false;
                }
            }

            if (_glAcctArray[0] == null || !Filtered(Settings?.AccountTreeRoots, 0, Filters).Exists(ex => ex.Acct1 == _glAcctArray[0]?.Acct1))
            {
                validAcct = false;
            }

            if (account == null || account.AcctLevel != _accountLevelsUsed ||
                !Filtered(account.Parent?.ChildAccountList, account.AcctLevel - 1, Filters).Exists(ex => ex.AccountLevelValue == account.AccountLevelValue))
            {
                validAcct = false;
            }

            ValidInput = validAcct;

            if (AllowPartialAccounts)
            {
                // In partial mode any match below the first level makes the entry valid and
                // becomes the displayed account; the loop stops before index 0, so a first-level
                // match alone does not.
                for (var i = _accountLevelsUsed - 1; i > 0; i--)
                {
                    if (_glAcctArray[i] == null) continue;
                    account = _glAcctArray[i];
                    ValidInput = true;
                    break;
                }
            }

            if (LabelAccountName == null || LabelAccountCode == null || LabelAccountType == null || LabelAccountContent == null)
                return;

            // The fallback name depends on whether anything was typed: with nothing typed it asks
            // for an account number; with typed text but no named account it reports a missing
            // description in partial mode or an incomplete number otherwise.
            var emptyAccountMessage = "Enter Account Number";
            for (var i = 0; i < MaxNumberOfAccountLevels; i++)
            {
                if (string.IsNullOrWhiteSpace(_inputText[i])) continue;
                if (AllowPartialAccounts) 
                {
                    emptyAccountMessage = "Missing Level Description";
                }
                else
                {
                    emptyAccountMessage = "Incomplete Account Number";
                }
                break;
            }

            LabelAccountName.Text = string.IsNullOrEmpty(account?.AcctName) ? emptyAccountMessage : account?.AcctName;
            LabelAccountType.Text = account?.AcctType ?? string.Empty;
            LabelAccountContent.Text = account?.AcctContent ?? string.Empty;
            LabelAccountCode.Text = string.Empty;
        }

        private void ResetAllInternals()
        {
            // Clears text, matches, descriptions and invalid flags for all eight levels; titles
            // and settings are kept.
            for (var i = 0; i < MaxNumberOfAccountLevels; i++)
            {
                if (_boxes[i] != null)
                {
                    if (_boxes[i] is { } b) b.Text = string.Empty;
                }

                _inputText[i] = string.Empty;
                _glAcctArray[i] = null;

                if (_comboDescriptions?[i] != null)
                {
                    if (_comboDescriptions[i] is { } d) d.Text = string.Empty;
                }

                SetBoxInvalidState(i, false);
            }
        }

        public List<GLAccts> Filtered(IEnumerable<GLAccts>? unfilteredList, int level, FilterSettings filters)
        {
            // Delegates to GlAcctData.FilterAccounts with the active level count and uses its
            // result as is.
            return GlAcctData.FilterAccounts(unfilteredList, level, _accountLevelsUsed, filters);
        }

        #endregion

        #region "Style Methods and Property Handling"

        public static T? FindAncestor<T>(DependencyObject obj) where T : DependencyObject
        {
            // Walks up through GetParent starting from obj's parent, so obj itself is never
            // returned; a null argument or no ancestor of type T gives null.
            if (obj == null) return null;

            DependencyObject? checkObj = obj;
            do
            {
                checkObj = GetParent(checkObj);
                if (checkObj is T target) return target;
            } while (checkObj != null);

            return null;
        }

        /// <summary>
        /// Corrects for GetParent since not all DependencyObjects are Visual or ContentElements.
        /// This handles the case here.
        /// </summary>
        public static DependencyObject? GetParent(DependencyObject obj)
        {
            // VisualTreeHelper.GetParent accepts only Visual and Visual3D objects, so content
            // elements go through ContentOperations and then, for a FrameworkContentElement, its
            // logical Parent.
            if (obj == null) return null;
            if (obj is not ContentElement element) return VisualTreeHelper.GetParent(obj);
            var parent = ContentOperations.GetParent(element);
            return parent ?? (element as FrameworkContentElement)?.Parent;
        }

        private void ApplySettings()
        {
            // Pushes Settings into the per-level titles, box widths and lengths, the active level
            // count and the combo limits, then hides unused levels; absent parts are skipped.
            if (Settings == null) return;
            SetAcctTitle(0, Settings.Acct1Title);
            SetAcctTitle(1, Settings.Acct2Title);
            SetAcctTitle(2, Settings.Acct3Title);
            SetAcctTitle(3, Settings.Acct4Title);
            SetAcctTitle(4, Settings.Acct5Title);
            SetAcctTitle(5, Settings.Acct6Title);
            SetAcctTitle(6, Settings.Acct7Title);
            SetAcctTitle(7, Settings.Acct8Title);
            SetAcctBoxLength(0, Settings.Account1Length);
            SetAcctBoxLength(1, Settings.Account2Length);
            SetAcctBoxLength(2, Settings.Account3Length);
            SetAcctBoxLength(3, Settings.Account4Length);
            SetAcctBoxLength(4, Settings.Account5Length);
            SetAcctBoxLength(5, Settings.Account6Length);
            SetAcctBoxLength(6, Settings.Account7Length);
            SetAcctBoxLength(7, Settings.Account8Length);
            _acctLengths[0] = Settings.Account1Length;
            _acctLengths[1] = Settings.Account2Length;
            _acctLengths[2] = Settings.Account3Length;
            _acctLengths[3] = Settings.Account4Length;
            _acctLengths[4] = Settings.Account5Length;
            _acctLengths[5] = Settings.Account6Length;
            _acctLengths[6] = Settings.Account7Length;
            _acctLengths[7] = Settings.Account8Length;
            _accountLevelsUsed = Settings.AccountLevelsUsed == 0 ? 1 : Settings.AccountLevelsUsed;

            if (ComboAccount != null)
            {
                // Combo MaxLength is the sum of the active level lengths plus one delimiter
                // between levels. Example: lengths 2, 3, 4 with a delimiter give 9 + 2 = 11; a
                // non-positive total becomes 3.
                var maxLength = 0;
                for (var i = 0; i < _accountLevelsUsed; i++)
                {
                    maxLength += _acctLengths[i];
                }

                if (Settings.UseDelimiter) maxLength += _accountLevelsUsed - 1;
                if (maxLength <= 0) maxLength = 3;
                ComboAccount.MaxLength = maxLength;
                DropdownAcctWidth = ComboAccount.MaxLength * CharacterWidth;

                // The column's MaxWidth takes the uncapped width; only the DropdownAcctWidth
                // property is then capped at 210.
                if (ComboLayout != null) ComboLayout.ColumnDefinitions[1].MinWidth = CharacterWidth * 1.5;
                if (ComboLayout != null) ComboLayout.ColumnDefinitions[1].MaxWidth = DropdownAcctWidth;

                if (DropdownAcctWidth > 210) DropdownAcctWidth = 210;
                if (Settings.AccountListIndex != null)
                {
                    ComboAccount.AutoCompleteSource = Settings.AccountList;
                    ComboAccount.PopupDelay = new TimeSpan(1,20,0); //  useful to avoid auto-popup listing
                }
            }
            BoxMode = Settings.UseBoxMode;
            if (BoxLayout != null)
            {
                // Levels beyond the active count are collapsed, their boxes made non-focusable so
                // Tab skips them, and their description columns set to zero width; levels within
                // the count are not touched here.
                for (var i = _accountLevelsUsed; i < MaxNumberOfAccountLevels; i++)
                {
                    // Column gridlength
                    BoxLayout.ColumnDefinitions[i + 1].MinWidth = 0;
                    BoxLayout.ColumnDefinitions[i + 1].Width = GridLength.Auto;

                    // Column content items
                    if (_boxes[i] != null)
                        _boxes[i].Focusable = false;
                    if (_boxes[i] != null)
                        _boxes[i].Visibility = Visibility.Collapsed;
                    if (ComboDescriptionLayout != null)
                        ComboDescriptionLayout.ColumnDefinitions[i + 1].Width = GridLengthZero;
                    if (_comboTitles[i] != null)
                    {
                        if (_comboTitles[i] is { } cTitle) cTitle.Visibility = Visibility.Collapsed;
                    }

                    if (_comboDescriptions[i] != null)
                    {
                        if (_comboDescriptions[i] is { } cDesc) cDesc.Visibility = Visibility.Collapsed;
                    }
                }

                _ = BoxLayout.ActualWidth;
            }
        }

        private static void OnSettingsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs for each new non-null Settings value; the registered default never triggers it.
            if (sender is not GaltezaAccountControl sfsender) return;
            if (sfsender.Settings == null) return;
            sfsender.ApplySettings();
        }

        private void SetAcctTitle(int index, string title)
        {
            if (_comboTitles[index] is not { } b) return;
            b.Text = title;
        }

        private void SetAcctBoxLength(int index, int numCharacters)
        {
            // Sizes a level's box column in proportion to its character count. Example: 4
            // characters with a CharacterWidth of 7 give a star weight of 4, a minimum of 17.5
            // (2.5 characters) and a maximum of 28. The box's MaxLength is set to the same count.
            if (BoxLayout != null)
            {
                BoxLayout.ColumnDefinitions[index + 1].MinWidth = (CharacterWidth * 2) + (CharacterWidth * 0.5);
            }
            if (BoxLayout != null)
            {
                BoxLayout.ColumnDefinitions[index + 1].Width = new GridLength(numCharacters, GridUnitType.Star);
            }
            if (BoxLayout != null)
            {
                BoxLayout.ColumnDefinitions[index + 1].MaxWidth = CharacterWidth * numCharacters;
            }
            if (_boxes[index] is not { } b) return;
            b.MaxLength = numCharacters;
        }

        private void SetButtonProperties(string btnName, ICommand? command, bool useButton, Path? icon)
        {
            // Configures a template button by name: hidden unless useButton, bound to the command,
            // and given the icon only when one is supplied; a missing or non-button part is
            // ignored.
            if (GetTemplateChild(btnName) is not ButtonBase btn) return;
            btn.Visibility = useButton ? Visibility.Visible : Visibility.Collapsed;
            btn.Command = command;
            if (icon is not null) btn.Content = icon;
        }

        #endregion

        #region "Button clicks, keys, focus, and others"

        /// <summary>
        /// Opens the AccountTreeWindow dialog and updates the displayed account on selection.
        /// </summary>
        private void OpenTreeView()
        {
            // Roots offered in the dialog are filtered by Filters, and the dialog is sized 60
            // units smaller than the owner window's content.
            var filtered = Filtered(Settings?.AccountTreeRoots, 0, Filters);
            var treeWindow = new AccountTreeWindow(filtered, Settings ?? new AccountControlSettings())
            {
                Filters = Filters,
                Owner = Window.GetWindow(this),
                ShowMainWindowButton = Visibility.Collapsed
            };

            if (treeWindow.Owner?.Content is FrameworkElement focusControl)
            {
                treeWindow.Width = focusControl.ActualWidth - 60;
                treeWindow.Height = focusControl.ActualHeight - 60;
            }

            // The current entry is resolved first so the dialog can preselect the deepest matched
            // level.
            var acct = ProcessCurrentAccountValues();
            if (acct != null) LoadDisplayValues(acct.AutoIncrementID);

            for (var i = _accountLevelsUsed - 1; i >= 0; i--)
            {
                if (_glAcctArray[i] is not null)
                {
                    treeWindow.SelectedAccount = _glAcctArray[i];
                    break;
                }
            }

            // On confirmation the chosen account is loaded. In box mode focus goes to the box
            // before the first empty level, with the caret at its end, or to the last active box
            // when every level is filled. Example: levels "10", "200", "" focus the second box; an
            // empty first level focuses the first box.
            if (treeWindow.ShowDialog() == true && treeWindow.SelectedAccount is not null)
            {
                LoadDisplayValues(treeWindow.SelectedAccount.AutoIncrementID);
                if (BoxMode)
                {
                    for (var j = 0; j < _accountLevelsUsed; j++)
                    {
                        if (!string.IsNullOrEmpty(_inputText[j])) continue;
                        if (j - 1 < 0) j = 1;
                        {
                            if (_boxes[j - 1] is { } box1) box1.Focus();
                        }

                        {
                            if (_boxes[j - 1] is { } box) box.CaretIndex = _boxes[j - 1]?.Text.Length ?? 0;
                        }
                        return;
                    }

                    {
                        var index = _accountLevelsUsed - 1;
                        if (_boxes[index] is { } box1) box1.Focus();
                    }

                    {
                        var index = _accountLevelsUsed - 1;
                        if (_boxes[index] is { } box) box.CaretIndex = _boxes[index]?.Text.Length ?? 0;
                    }
                }
                else
                {
                    if (ComboAccount is not null)
                    {
                        ComboAccount.Focus();
                        ComboAccount.CaretIndex = ComboAccount.Text.Length;
                    }
                }
            }
        }

        private void ToggleState()
        {
            // Leaving combo mode clears the active boxes and splits the combined text into them
            // through ParseComboBox; leaving box mode converts nothing here. Focus then moves to
            // the new mode's first input.
            if (!BoxMode)
            {
                for (var i = 0; i < _accountLevelsUsed; i++)
                {
                    _inputText[i] = string.Empty;
                    if (_boxes[i] is { } box) box.Text = string.Empty;
                }

                ParseComboBox();
            }

            BoxMode = !BoxMode;
            CogSetFocus();
        }

        #endregion

        #region "Setting the data's properties"

        private void SetDataRecordValues()
        {
            // Writes the current entry onto DataRecord by reflection and sets LastAccountId.
            int? lastAccountid = null;
            LastAccountId = null;
            var hasValue = false;

            // Scans all eight slots: the last level with both text and a match supplies
            // LastAccountId, and any text at all sets hasValue.
            for (var i = 0; i < _inputText.Length; i++)
            {
                if (string.IsNullOrEmpty(_inputText[i])) continue;
                hasValue = true;
                var levelAccount = _glAcctArray[i];
                if (levelAccount != null) lastAccountid = levelAccount.AutoIncrementID;
            }

            LastAccountId = lastAccountid;
            if (DataRecord == null) return;
            // The account written is the last active slot, or in partial mode the deepest match.
            // With no match, a temporary GLAccts with id 0 carries the typed segments so they
            // still reach the record.
            var account = _glAcctArray[_accountLevelsUsed - 1];
            if (AllowPartialAccounts)
            {
                for (var i = _accountLevelsUsed - 1; i >= 0; i--)
                {
                    if (_glAcctArray[i] is not null)
                    {
                        account = _glAcctArray[i];
                        break;
                    }
                }
            }

            if (account is null)
            {
                account = new GLAccts
                {
                    AutoIncrementID = 0,
                    Acct1 = _inputText[0]
                };

                if (!string.IsNullOrEmpty(_inputText[1]))
                    account.Acct2 = _inputText[1];
                if (!string.IsNullOrEmpty(_inputText[2]))
                    account.Acct3 = _inputText[2];
                if (!string.IsNullOrEmpty(_inputText[3]))
                    account.Acct4 = _inputText[3];
                if (!string.IsNullOrEmpty(_inputText[4]))
                    account.Acct5 = _inputText[4];
                if (!string.IsNullOrEmpty(_inputText[5]))
                    account.Acct6 = _inputText[5];
                if (!string.IsNullOrEmpty(_inputText[6]))
                    account.Acct7 = _inputText[6];
                if (!string.IsNullOrEmpty(_inputText[7]))
                    account.Acct8 = _inputText[7];
            }

            var recordType = DataRecord.GetType();

            // Unsubscribed during the writes so the record's own PropertyChanged, raised by them,
            // does not call LoadDisplayValues mid-update; resubscribed at the end.
            if (DataRecord is INotifyPropertyChanged oldNotifyRecord)
                oldNotifyRecord.PropertyChanged -= Record_PropertyChanged;

            if (!string.IsNullOrEmpty(Acct1Path))
            {
                if (recordType.GetProperty(Acct1Path) is { } pInfoA1)
                {
                    // For the first segment only, nullable reference annotations decide the empty
                    // case: a property declared nullable receives null instead of an empty string,
                    // otherwise the value is written as is.
                    var nullabilityContext = new NullabilityInfoContext();
                    var nullabilityInfo = nullabilityContext.Create(pInfoA1);
                    if (nullabilityInfo.WriteState == NullabilityState.Nullable)
                    {
                        pInfoA1.SetValue(DataRecord, string.IsNullOrEmpty(account.Acct1) ? null! : account.Acct1);
                    }
                    else
                    {
                        pInfoA1.SetValue(DataRecord, account.Acct1);
                    }
                }
            }

            // Levels 2 to 8 are written as they are, null included.
            if (!string.IsNullOrEmpty(Acct2Path))
            {
                if (recordType.GetProperty(Acct2Path) is { } pInfoA2)
                    pInfoA2.SetValue(DataRecord, account.Acct2);
            }

            if (!string.IsNullOrEmpty(Acct3Path))
            {
                if (recordType.GetProperty(Acct3Path) is { } pInfoA3)
                    pInfoA3.SetValue(DataRecord, account.Acct3);
            }

            if (!string.IsNullOrEmpty(Acct4Path))
            {
                if (recordType.GetProperty(Acct4Path) is { } pInfoA4)
                    pInfoA4.SetValue(DataRecord, account.Acct4);
            }

            if (!string.IsNullOrEmpty(Acct5Path))
            {
                if (recordType.GetProperty(Acct5Path) is { } pInfoA5)
                    pInfoA5.SetValue(DataRecord, account.Acct5);
            }

            if (!string.IsNullOrEmpty(Acct6Path))
            {
                if (recordType.GetProperty(Acct6Path) is { } pInfoA6)
                    pInfoA6.SetValue(DataRecord, account.Acct6);
            }

            if (!string.IsNullOrEmpty(Acct7Path))
            {
                if (recordType.GetProperty(Acct7Path) is { } pInfoA7)
                    pInfoA7.SetValue(DataRecord, account.Acct7);
            }

            if (!string.IsNullOrEmpty(Acct8Path))
            {
                if (recordType.GetProperty(Acct8Path) is { } pInfoA8)
                    pInfoA8.SetValue(DataRecord, account.Acct8);
            }

            // The same rules as ComboAutoFiltering, applied to the written account; here they can
            // only turn ValidInput off, never on.
            if (ValidInput && Filters is not null)
            {
                if (Filters.ExcludeRetired && account.RetiredAccount == true)
                {
                    ValidInput = false;
                }

                if (!string.IsNullOrEmpty(Filters.ValidAccountTypes))
                {
                    if (string.IsNullOrEmpty(account.AcctType) || !Filters.ValidAccountTypes.Contains(account.AcctType))
                    {
                        ValidInput = false;
                    }
                }

                if (Filters.ValidFund != null && !Filters.ValidFund.Contains(account.Acct1))
                {
                    ValidInput = false;
                }
            }

            // Id written back: null when no level has text; the account id when it equals
            // _originalId; otherwise the id if ValidInput, else 0. Example: a record loaded with
            // 42 where a filtered-out account 57 is chosen receives 0, while keeping 42 writes 42
            // even if it is now invalid.
            if (!string.IsNullOrEmpty(AccountIdPath))
            {
                if (recordType.GetProperty(AccountIdPath) is { } pInfoId)
                {
                    if (!hasValue)
                    {
                        pInfoId.SetValue(DataRecord, null!);
                    }
                    else if (_originalId != account.AutoIncrementID)
                    {
                        pInfoId.SetValue(DataRecord, ValidInput ? account.AutoIncrementID : 0);
                    }
                    else
                    {
                        pInfoId.SetValue(DataRecord, account.AutoIncrementID);
                    }
                }
            }

            if (DataRecord is INotifyPropertyChanged newNotifyRecord)
                newNotifyRecord.PropertyChanged += Record_PropertyChanged;
        }

        #endregion

        #region "OnExitControl Events and Others"

        public void OnExitValidation()
        {
            // Final commit step. Labels refresh first because SetTitleBarInfo sets ValidInput,
            // which SetDataRecordValues reads, and OnExitControl is raised only after the record
            // is written. The lock drops nested calls, such as one from an OnExitControl handler,
            // instead of recursing.
            if (Interlocked.Exchange(ref _lockedResource, 1) != 0) return;
            SetDescriptions();
            SetTitleBarInfo();

            SetDataRecordValues();
            if (CanOnExitControl()) RaiseOnExitControl(EventArgs.Empty);
            Interlocked.Exchange(ref _lockedResource, 0);
        }

        #endregion
    }
}
