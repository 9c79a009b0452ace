/*
 * Backs a reusable maintenance-window toolbar control whose code-behind consists only of WPF
 * dependency properties and a constructor that loads the XAML markup. No method here reads or
 * reacts to any property value. Each standard button (find, filter, new, save, delete, cancel,
 * refresh, document management, print) gets an ICommand plus an enabled flag or a Visibility
 * value, and most buttons get both. Only save, delete and cancel also get a command parameter. A
 * second group exposes a Syncfusion ICollectionViewAdv, first/previous/next/last commands and
 * record counters for a data navigator. Hosting windows set or bind these properties, and the
 * defaults registered here decide the toolbar's state when a host sets nothing.
 */
using WelraBex.Common;
using Syncfusion.Data;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.Windows.Shared;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace WelraBex.Controls
{
    /// <summary>
    /// Interaction logic for MaintWindowToolbar.xaml
    /// </summary>
    public partial class MaintWindowToolbar : UserControl
    {
        /// <summary>
        /// Creates the toolbar. Every property starts at its registered metadata default until a
        /// host sets a local value, a binding or a style.
        /// </summary>
        public MaintWindowToolbar()
        {
            // Builds the visual tree from the XAML markup. Named elements from the markup exist
            // only after this call, so any code added to the constructor that touches them must
            // come after it.
            InitializeComponent();
        }



        #region Toolbar Button Dependency Properties

        /// <summary>
        /// Each registration in this region follows one pattern: a property name, a value type,
        /// this control as owner, and a default. The name string must match the CLR wrapper's name,
        /// or XAML and bindings that use the wrapper name will not find the property. Here the
        /// default is true, so the find button starts enabled.
        /// </summary>
        public static readonly DependencyProperty FindButtonEnabledProperty =
         DependencyProperty.Register(
             "FindButtonEnabled",
             typeof(bool),
             typeof(MaintWindowToolbar),
             new PropertyMetadata(true));

        /// <summary>
        /// Registered with nameof, so renaming the wrapper keeps the registration in step. The
        /// string-literal registrations elsewhere would have to be edited by hand. A null default
        /// means no custom buttons are supplied.
        /// </summary>
        public static readonly DependencyProperty CustomButtonsProperty =
            DependencyProperty.Register(
                nameof(CustomButtons),
                typeof(IEnumerable<MaintToolbarButton>),
                typeof(MaintWindowToolbar),
                new PropertyMetadata(null));

        /// <summary>
        /// WPF bindings, styles and XAML attribute setters call GetValue and SetValue on the
        /// dependency property directly and skip these CLR wrappers. Any validation or side effect
        /// put in a setter would therefore not run for bound values. Such logic belongs in a
        /// property-changed or coerce callback passed in the metadata.
        /// </summary>
        public bool FindButtonEnabled
        {
            get => (bool)GetValue(FindButtonEnabledProperty);
            set => SetValue(FindButtonEnabledProperty, value);
        }

        /// <summary>
        /// Change notification fires only when a different sequence reference is assigned. Adding
        /// items to the same non-observable collection after assignment raises no change for this
        /// property.
        /// </summary>
        public IEnumerable<MaintToolbarButton> CustomButtons
        {
            get => (IEnumerable<MaintToolbarButton>)GetValue(CustomButtonsProperty);
            set => SetValue(CustomButtonsProperty, value);
        }

        /// <summary>
        /// Defaults to true, so the filter button starts enabled.
        /// </summary>
        public static readonly DependencyProperty FilterButtonEnabledProperty =
         DependencyProperty.Register(
             "FilterButtonEnabled",
             typeof(bool),
             typeof(MaintWindowToolbar),
             new PropertyMetadata(true));

        /// <summary>
        /// Defaults to true, so the filter toggle starts in its checked state. A host that wants
        /// filtering off at first must set it to false explicitly.
        /// </summary>
        public static readonly DependencyProperty FilterButtonCheckedProperty =
         DependencyProperty.Register(
             "FilterButtonChecked",
             typeof(bool),
             typeof(MaintWindowToolbar),
             new PropertyMetadata(true));

        /// <summary>
        /// The new, save, delete, cancel and refresh enabled flags all default to true. A host only
        /// needs to set them to disable a button.
        /// </summary>
        public static readonly DependencyProperty NewButtonEnabledProperty =
         DependencyProperty.Register(
             "NewButtonEnabled",
             typeof(bool),
             typeof(MaintWindowToolbar),
             new PropertyMetadata(true));

        public static readonly DependencyProperty SaveButtonEnabledProperty =
         DependencyProperty.Register(
             "SaveButtonEnabled",
             typeof(bool),
             typeof(MaintWindowToolbar),
             new PropertyMetadata(true));

        public static readonly DependencyProperty DeleteButtonEnabledProperty =
         DependencyProperty.Register(
             "DeleteButtonEnabled",
             typeof(bool),
             typeof(MaintWindowToolbar),
             new PropertyMetadata(true));

        public static readonly DependencyProperty CancelButtonEnabledProperty =
         DependencyProperty.Register(
             "CancelButtonEnabled",
             typeof(bool),
             typeof(MaintWindowToolbar),
             new PropertyMetadata(true));

        /// <summary>
        /// Last of the flags that default to true. From here on, the document and print flags
        /// default to false instead.
        /// </summary>
        public static readonly DependencyProperty RefreshButtonEnabledProperty =
         DependencyProperty.Register(
             "RefreshButtonEnabled",
             typeof(bool),
             typeof(MaintWindowToolbar),
             new PropertyMetadata(true));

        /// <summary>
        /// Defaults to false, and the matching visibility defaults to Collapsed. A host must change
        /// both before the document management button is shown and usable.
        /// </summary>
        public static readonly DependencyProperty DocManagementButtonEnabledProperty =
         DependencyProperty.Register(
             "DocManagementButtonEnabled",
             typeof(bool),
             typeof(MaintWindowToolbar),
             new PropertyMetadata(false));

        /// <summary>
        /// A plain flag defaulting to false. Nothing in this class derives it or reacts to it, so
        /// its effect depends entirely on what binds to it.
        /// </summary>
        public static readonly DependencyProperty DocButtonHasDocProperty =
         DependencyProperty.Register(
             "DocButtonHasDoc",
             typeof(bool),
             typeof(MaintWindowToolbar),
             new PropertyMetadata(false));

        /// <summary>
        /// Defaults to false. Like the document button, print starts both disabled and collapsed,
        /// so a host must set PrintButtonEnabled and PrintButtonVisible to offer printing.
        /// </summary>
        public static readonly DependencyProperty PrintButtonEnabledProperty =
         DependencyProperty.Register(
             "PrintButtonEnabled",
             typeof(bool),
             typeof(MaintWindowToolbar),
             new PropertyMetadata(false));

        /// <summary>
        /// Visibility is stored as the WPF Visibility enum rather than a bool. Hosts pass Visible,
        /// Hidden or Collapsed directly, or convert from a bool in their binding. Hidden keeps the
        /// button's layout space, while Collapsed removes it.
        /// </summary>
        public static readonly DependencyProperty FindButtonVisibleProperty =
         DependencyProperty.Register(
             "FindButtonVisible",
             typeof(Visibility),
             typeof(MaintWindowToolbar),
             new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Defaults to Visible, as do the new, save, delete, cancel, refresh and find visibility
        /// properties.
        /// </summary>
        public static readonly DependencyProperty FilterButtonVisibleProperty =
         DependencyProperty.Register(
             "FilterButtonVisible",
             typeof(Visibility),
             typeof(MaintWindowToolbar),
             new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty NewButtonVisibleProperty =
         DependencyProperty.Register(
             "NewButtonVisible",
             typeof(Visibility),
             typeof(MaintWindowToolbar),
             new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty SaveButtonVisibleProperty =
         DependencyProperty.Register(
             "SaveButtonVisible",
             typeof(Visibility),
             typeof(MaintWindowToolbar),
             new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty DeleteButtonVisibleProperty =
         DependencyProperty.Register(
             "DeleteButtonVisible",
             typeof(Visibility),
             typeof(MaintWindowToolbar),
             new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty CancelButtonVisibleProperty =
         DependencyProperty.Register(
             "CancelButtonVisible",
             typeof(Visibility),
             typeof(MaintWindowToolbar),
             new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty RefreshButtonVisibleProperty =
         DependencyProperty.Register(
             "RefreshButtonVisible",
             typeof(Visibility),
             typeof(MaintWindowToolbar),
             new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Defaults to Collapsed, so the document management button takes no space in the toolbar
        /// unless a host shows it.
        /// </summary>
        public static readonly DependencyProperty DocManagementButtonVisibleProperty =
         DependencyProperty.Register(
             "DocManagementButtonVisible",
             typeof(Visibility),
             typeof(MaintWindowToolbar),
             new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Defaults to Collapsed, matching the false default of PrintButtonEnabled.
        /// </summary>
        public static readonly DependencyProperty PrintButtonVisibleProperty =
         DependencyProperty.Register(
             "PrintButtonVisible",
             typeof(Visibility),
             typeof(MaintWindowToolbar),
             new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Defaults to Collapsed even though DataNavigatorEnabled defaults to true. The navigator
        /// is hidden at first but is already enabled once a host makes it visible.
        /// </summary>
        public static readonly DependencyProperty DataNavigatorVisibleProperty =
         DependencyProperty.Register(
             "DataNavigatorVisible",
             typeof(Visibility),
             typeof(MaintWindowToolbar),
             new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Command properties use the fully qualified System.Windows.Input.ICommand because the
        /// file has no using directive for that namespace. All command properties default to null,
        /// meaning no command is assigned.
        /// </summary>
        public static readonly DependencyProperty DocManagementButtonCommandProperty =
         DependencyProperty.Register(
             "DocManagementButtonCommand",
             typeof(System.Windows.Input.ICommand),
             typeof(MaintWindowToolbar),
             new PropertyMetadata(null));

        public static readonly DependencyProperty FindButtonCommandProperty =
         DependencyProperty.Register(
             "FindButtonCommand",
             typeof(System.Windows.Input.ICommand),
             typeof(MaintWindowToolbar),
             new PropertyMetadata(null));

        public static readonly DependencyProperty FilterButtonCommandProperty =
         DependencyProperty.Register(
             "FilterButtonCommand",
             typeof(System.Windows.Input.ICommand),
             typeof(MaintWindowToolbar),
             new PropertyMetadata(null));

        /// <summary>
        /// A separate property from FirstCommand, PreviousCommand, NextCommand and LastCommand
        /// registered further down. Setting one does not set any of the others.
        /// </summary>
        public static readonly DependencyProperty DataNavigatorNavigateCommandProperty =
         DependencyProperty.Register(
             "DataNavigatorNavigateCommand",
             typeof(System.Windows.Input.ICommand),
             typeof(MaintWindowToolbar),
             new PropertyMetadata(null));

        /// <summary>
        /// The new, save, delete, cancel, refresh and print commands each hold their own
        /// independent ICommand, defaulting to null.
        /// </summary>
        public static readonly DependencyProperty NewButtonCommandProperty =
         DependencyProperty.Register(
             "NewButtonCommand",
             typeof(System.Windows.Input.ICommand),
             typeof(MaintWindowToolbar),
             new PropertyMetadata(null));

        public static readonly DependencyProperty SaveButtonCommandProperty =
         DependencyProperty.Register(
             "SaveButtonCommand",
             typeof(System.Windows.Input.ICommand),
             typeof(MaintWindowToolbar),
             new PropertyMetadata(null));

        public static readonly DependencyProperty DeleteButtonCommandProperty =
         DependencyProperty.Register(
             "DeleteButtonCommand",
             typeof(System.Windows.Input.ICommand),
             typeof(MaintWindowToolbar),
             new PropertyMetadata(null));

        public static readonly DependencyProperty CancelButtonCommandProperty =
         DependencyProperty.Register(
             "CancelButtonCommand",
             typeof(System.Windows.Input.ICommand),
             typeof(MaintWindowToolbar),
             new PropertyMetadata(null));

        public static readonly DependencyProperty RefreshButtonCommandProperty =
         DependencyProperty.Register(
             "RefreshButtonCommand",
             typeof(System.Windows.Input.ICommand),
             typeof(MaintWindowToolbar),
             new PropertyMetadata(null));

        public static readonly DependencyProperty PrintButtonCommandProperty =
         DependencyProperty.Register(
             "PrintButtonCommand",
             typeof(System.Windows.Input.ICommand),
             typeof(MaintWindowToolbar),
             new PropertyMetadata(null));

        /// <summary>
        /// Typed as object, so any value, including null, can be passed with the delete command.
        /// Only delete, cancel and save have a parameter property. Find, filter, new, refresh,
        /// print and document commands have none.
        /// </summary>
        public static readonly DependencyProperty DeleteButtonCommandParameterProperty =
         DependencyProperty.Register(
             "DeleteButtonCommandParameter",
             typeof(object),
             typeof(MaintWindowToolbar),
             new PropertyMetadata(null));

        public static readonly DependencyProperty CancelButtonCommandParameterProperty =
         DependencyProperty.Register(
             "CancelButtonCommandParameter",
             typeof(object),
             typeof(MaintWindowToolbar),
             new PropertyMetadata(null));

        /// <summary>
        /// Defaults to null, like the delete and cancel parameters above.
        /// </summary>
        public static readonly DependencyProperty SaveButtonCommandParameterProperty =
         DependencyProperty.Register(
             "SaveButtonCommandParameter",
             typeof(object),
             typeof(MaintWindowToolbar),
             new PropertyMetadata(null));

        /// <summary>
        /// The default label is the literal "List", which pairs with the "ListIcon" resource used
        /// as the default icon below.
        /// </summary>
        public static readonly DependencyProperty FindButtonTextProperty =
         DependencyProperty.Register(
             "FindButtonText",
             typeof(string),
             typeof(MaintWindowToolbar),
             new PropertyMetadata("List"));

        /// <summary>
        /// The default icon is looked up in the application resources once, when this static field
        /// is initialised on first use of the class, and is then shared by every toolbar instance.
        /// Application.Current must exist at that moment. The "ListIcon" resource must be an
        /// ImageSource or absent, because WPF rejects a default value whose type does not match the
        /// property type. A missing key gives a null default.
        /// </summary>
        public static readonly DependencyProperty FindButtonIconProperty =
         DependencyProperty.Register(
             "FindButtonIcon",
             typeof(ImageSource),
             typeof(MaintWindowToolbar),
             new PropertyMetadata(System.Windows.Application.Current.Resources["ListIcon"]));

        #endregion

        /// <summary>
        /// CLR wrappers for the properties registered above. Each one casts the stored object back
        /// to its registered type. The casts hold because SetValue refuses values of the wrong
        /// type.
        /// </summary>
        public bool FilterButtonEnabled
        {
            get { return (bool)GetValue(FilterButtonEnabledProperty); }
            set { SetValue(FilterButtonEnabledProperty, value); }
        }

        /// <summary>
        /// Typed bool rather than bool?, so this property cannot represent an indeterminate third
        /// state for the filter toggle.
        /// </summary>
        public bool FilterButtonChecked
        {
            get { return (bool)GetValue(FilterButtonCheckedProperty); }
            set { SetValue(FilterButtonCheckedProperty, value); }
        }

        public bool NewButtonEnabled
        {
            get { return (bool)GetValue(NewButtonEnabledProperty); }
            set { SetValue(NewButtonEnabledProperty, value); }
        }

        public bool SaveButtonEnabled
        {
            get { return (bool)GetValue(SaveButtonEnabledProperty); }
            set { SetValue(SaveButtonEnabledProperty, value); }
        }

        public bool DeleteButtonEnabled
        {
            get { return (bool)GetValue(DeleteButtonEnabledProperty); }
            set { SetValue(DeleteButtonEnabledProperty, value); }
        }

        public bool CancelButtonEnabled
        {
            get { return (bool)GetValue(CancelButtonEnabledProperty); }
            set { SetValue(CancelButtonEnabledProperty, value); }
        }
        /// <summary>
        /// Like the other enabled flags, this wrapper only stores the value and does not touch any
        /// element itself.
        /// </summary>
        public bool RefreshButtonEnabled
        {
            get { return (bool)GetValue(RefreshButtonEnabledProperty); }
            set { SetValue(RefreshButtonEnabledProperty, value); }
        }

        /// <summary>
        /// Reads the flag that defaults to false, unlike most other enabled flags here.
        /// </summary>
        public bool DocManagementButtonEnabled
        {
            get { return (bool)GetValue(DocManagementButtonEnabledProperty); }
            set { SetValue(DocManagementButtonEnabledProperty, value); }
        }

        /// <summary>
        /// Returns false until a host sets it, because the registered default is false.
        /// </summary>
        public bool DocButtonHasDoc
        {
            get { return (bool)GetValue(DocButtonHasDocProperty); }
            set { SetValue(DocButtonHasDocProperty, value); }
        }

        /// <summary>
        /// Returns false by default, so print starts disabled even when PrintButtonVisible is
        /// changed to Visible.
        /// </summary>
        public bool PrintButtonEnabled
        {
            get { return (bool)GetValue(PrintButtonEnabledProperty); }
            set { SetValue(PrintButtonEnabledProperty, value); }
        }
        /// <summary>
        /// Visibility wrappers return the Visibility enum. A host binding a bool must convert it,
        /// for example with a boolean-to-visibility converter, because a raw bool will not convert
        /// to this type.
        /// </summary>
        public Visibility FindButtonVisible
        {
            get { return (Visibility)GetValue(FindButtonVisibleProperty); }
            set { SetValue(FindButtonVisibleProperty, value); }
        }

        public Visibility FilterButtonVisible
        {
            get { return (Visibility)GetValue(FilterButtonVisibleProperty); }
            set { SetValue(FilterButtonVisibleProperty, value); }
        }

        public Visibility NewButtonVisible
        {
            get { return (Visibility)GetValue(NewButtonVisibleProperty); }
            set { SetValue(NewButtonVisibleProperty, value); }
        }

        public Visibility SaveButtonVisible
        {
            get { return (Visibility)GetValue(SaveButtonVisibleProperty); }
            set { SetValue(SaveButtonVisibleProperty, value); }
        }

        public Visibility DeleteButtonVisible
        {
            get { return (Visibility)GetValue(DeleteButtonVisibleProperty); }
            set { SetValue(DeleteButtonVisibleProperty, value); }
        }

        public Visibility CancelButtonVisible
        {
            get { return (Visibility)GetValue(CancelButtonVisibleProperty); }
            set { SetValue(CancelButtonVisibleProperty, value); }
        }

        public Visibility RefreshButtonVisible
        {
            get { return (Visibility)GetValue(RefreshButtonVisibleProperty); }
            set { SetValue(RefreshButtonVisibleProperty, value); }
        }

        /// <summary>
        /// Returns Collapsed until set, in line with the registered default.
        /// </summary>
        public Visibility DocManagementButtonVisible
        {
            get { return (Visibility)GetValue(DocManagementButtonVisibleProperty); }
            set { SetValue(DocManagementButtonVisibleProperty, value); }
        }

        public Visibility PrintButtonVisible
        {
            get { return (Visibility)GetValue(PrintButtonVisibleProperty); }
            set { SetValue(PrintButtonVisibleProperty, value); }
        }

        /// <summary>
        /// Controls only the navigator's visibility. DataNavigatorEnabled separately controls
        /// whether it is enabled.
        /// </summary>
        public Visibility DataNavigatorVisible
        {
            get { return (Visibility)GetValue(DataNavigatorVisibleProperty); }
            set { SetValue(DataNavigatorVisibleProperty, value); }
        }
        /// <summary>
        /// Command wrappers return null when nothing is assigned, so code reading them must allow
        /// for a missing command.
        /// </summary>
        public System.Windows.Input.ICommand DocManagementButtonCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(DocManagementButtonCommandProperty); }
            set { SetValue(DocManagementButtonCommandProperty, value); }
        }

        public System.Windows.Input.ICommand FindButtonCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(FindButtonCommandProperty); }
            set { SetValue(FindButtonCommandProperty, value); }
        }

        public System.Windows.Input.ICommand FilterButtonCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(FilterButtonCommandProperty); }
            set { SetValue(FilterButtonCommandProperty, value); }
        }

        /// <summary>
        /// Independent of the four step commands in the DataNavigator region. Assigning this one
        /// leaves FirstCommand, PreviousCommand, NextCommand and LastCommand unchanged.
        /// </summary>
        public System.Windows.Input.ICommand DataNavigatorNavigateCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(DataNavigatorNavigateCommandProperty); }
            set { SetValue(DataNavigatorNavigateCommandProperty, value); }
        }

        public System.Windows.Input.ICommand NewButtonCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(NewButtonCommandProperty); }
            set { SetValue(NewButtonCommandProperty, value); }
        }

        public System.Windows.Input.ICommand SaveButtonCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(SaveButtonCommandProperty); }
            set { SetValue(SaveButtonCommandProperty, value); }
        }

        public System.Windows.Input.ICommand DeleteButtonCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(DeleteButtonCommandProperty); }
            set { SetValue(DeleteButtonCommandProperty, value); }
        }

        public System.Windows.Input.ICommand CancelButtonCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(CancelButtonCommandProperty); }
            set { SetValue(CancelButtonCommandProperty, value); }
        }

        public System.Windows.Input.ICommand RefreshButtonCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(RefreshButtonCommandProperty); }
            set { SetValue(RefreshButtonCommandProperty, value); }
        }

        public System.Windows.Input.ICommand PrintButtonCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(PrintButtonCommandProperty); }
            set { SetValue(PrintButtonCommandProperty, value); }
        }

        /// <summary>
        /// Returns whatever object was stored, with no cast, so callers receive the parameter
        /// exactly as set, including null.
        /// </summary>
        public object DeleteButtonCommandParameter
        {
            get { return GetValue(DeleteButtonCommandParameterProperty); }
            set { SetValue(DeleteButtonCommandParameterProperty, value); }
        }

        public object CancelButtonCommandParameter
        {
            get { return GetValue(CancelButtonCommandParameterProperty); }
            set { SetValue(CancelButtonCommandParameterProperty, value); }
        }

        public object SaveButtonCommandParameter
        {
            get { return GetValue(SaveButtonCommandParameterProperty); }
            set { SetValue(SaveButtonCommandParameterProperty, value); }
        }

        /// <summary>
        /// Returns "List" by default. Setting null is allowed because the property is a reference
        /// type.
        /// </summary>
        public string FindButtonText
        {
            get { return (string)GetValue(FindButtonTextProperty); }
            set { SetValue(FindButtonTextProperty, value); }
        }

        /// <summary>
        /// Returns the shared default ImageSource taken from the application resources unless a
        /// host assigns its own icon.
        /// </summary>
        public ImageSource FindButtonIcon
        {
            get { return (ImageSource)GetValue(FindButtonIconProperty); }
            set { SetValue(FindButtonIconProperty, value); }
        }

        #region DataNavigator Dependency Properties
        /// <summary>
        /// Holds a Syncfusion ICollectionViewAdv, the type provided by Syncfusion.Data. Assigning
        /// an object that does not implement it through SetValue throws an ArgumentException,
        /// because dependency properties check the value type.
        /// </summary>
        public static readonly DependencyProperty ItemSourceProperty =
         DependencyProperty.Register(
             nameof(ItemSource),
             typeof(ICollectionViewAdv),
             typeof(MaintWindowToolbar),
             new PropertyMetadata(null));

        /// <summary>
        /// Defaults to true, unlike the navigator's Collapsed visibility default.
        /// </summary>
        public static readonly DependencyProperty DataNavigatorEnabledProperty =
         DependencyProperty.Register(
             "DataNavigatorEnabled",
             typeof(bool),
             typeof(MaintWindowToolbar),
             new PropertyMetadata(true));

        /// <summary>
        /// The first, last, next and previous step commands each default to null and are stored
        /// independently. Nothing here links them to ItemSource or CurrentPosition.
        /// </summary>
        public static readonly DependencyProperty FirstCommandProperty =
         DependencyProperty.Register(
             "FirstCommand",
             typeof(System.Windows.Input.ICommand),
             typeof(MaintWindowToolbar),
             new PropertyMetadata(null));

        public static readonly DependencyProperty LastCommandProperty =
         DependencyProperty.Register(
             "LastCommand",
             typeof(System.Windows.Input.ICommand),
             typeof(MaintWindowToolbar),
             new PropertyMetadata(null));

        public static readonly DependencyProperty NextCommandProperty =
         DependencyProperty.Register(
             "NextCommand",
             typeof(System.Windows.Input.ICommand),
             typeof(MaintWindowToolbar),
             new PropertyMetadata(null));

        public static readonly DependencyProperty PreviousCommandProperty =
         DependencyProperty.Register(
             "PreviousCommand",
             typeof(System.Windows.Input.ICommand),
             typeof(MaintWindowToolbar),
             new PropertyMetadata(null));

        /// <summary>
        /// Defaults to 0. The value is stored as given, with no coercion or validation, so negative
        /// counts are not rejected here.
        /// </summary>
        public static readonly DependencyProperty TotalRecordsProperty =
         DependencyProperty.Register(
             "TotalRecords",
             typeof(int),
             typeof(MaintWindowToolbar),
             new PropertyMetadata(0));

        /// <summary>
        /// Defaults to -1, which together with TotalRecords at 0 describes a navigator with no
        /// current record. No coerce callback ties the two values: CurrentPosition 12 with
        /// TotalRecords 5 is stored unchanged. Keeping them consistent is up to the host.
        /// </summary>
        public static readonly DependencyProperty CurrentPositionProperty =
         DependencyProperty.Register(
             "CurrentPosition",
             typeof(int),
             typeof(MaintWindowToolbar),
             new PropertyMetadata(-1));

        /// <summary>
        /// Returns null until a host assigns a collection view, so readers must handle the
        /// no-source case.
        /// </summary>
        public ICollectionViewAdv ItemSource
        {
            get { return (ICollectionViewAdv)GetValue(ItemSourceProperty); }
            set { SetValue(ItemSourceProperty, value); }
        }
        /// <summary>
        /// Returns true by default, independently of DataNavigatorVisible.
        /// </summary>
        public bool DataNavigatorEnabled
        {
            get { return (bool)GetValue(DataNavigatorEnabledProperty); }
            set { SetValue(DataNavigatorEnabledProperty, value); }
        }

        /// <summary>
        /// Returns the step command assigned by the host, or null if none was assigned.
        /// </summary>
        public System.Windows.Input.ICommand FirstCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(FirstCommandProperty); }
            set { SetValue(FirstCommandProperty, value); }
        }

        public System.Windows.Input.ICommand LastCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(LastCommandProperty); }
            set { SetValue(LastCommandProperty, value); }
        }

        public System.Windows.Input.ICommand NextCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(NextCommandProperty); }
            set { SetValue(NextCommandProperty, value); }
        }

        public System.Windows.Input.ICommand PreviousCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(PreviousCommandProperty); }
            set { SetValue(PreviousCommandProperty, value); }
        }

        /// <summary>
        /// Returns 0 until set, and otherwise whatever integer the host last stored.
        /// </summary>
        public int TotalRecords
        {
            get { return (int)GetValue(TotalRecordsProperty); }
            set { SetValue(TotalRecordsProperty, value); }
        }

        /// <summary>
        /// Returns -1 until set. Any integer the host stores is returned unchanged, including
        /// positions beyond TotalRecords.
        /// </summary>
        public int CurrentPosition
        {
            get { return (int)GetValue(CurrentPositionProperty); }
            set { SetValue(CurrentPositionProperty, value); }
        }
        #endregion
    }
}
