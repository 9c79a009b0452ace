/*
 * Declares the settings of a WPF toolbar control as dependency properties, so a hosting window can
 * set or data-bind them per button: whether it is enabled, whether it is visible, which ICommand
 * it runs and, for some buttons, a command parameter. Further groups configure the commit button's
 * caption and icon and a record navigator with a Syncfusion ICollectionViewAdv source, first,
 * last, next and previous commands, a record count and a current position. The code-behind holds
 * no state beyond these property values and no event handlers, and the constructor only loads the
 * markup.
 */
using WelraBex.Common;
using Syncfusion.Data;
using Syncfusion.UI.Xaml.Grid;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WelraBex.Controls
{
    /// <summary>
    /// Interaction logic for PostWindowToolbar.xaml
    /// </summary>
    public partial class PostWindowToolbar : UserControl
    {
        /// <summary>
        /// The enabled flags are plain bools with a default of true, so a button is usable unless
        /// the host turns it off. The exceptions are DocManagementButtonEnabled, DocButtonHasDoc
        /// and PrintButtonEnabled, which default to false.
        /// </summary>
        public static readonly DependencyProperty CommitButtonEnabledProperty = DependencyProperty.Register("CommitButtonEnabled", typeof(bool), typeof(PostWindowToolbar), new PropertyMetadata(true));

        /// <summary>
        /// Registered without metadata, so the default is null rather than an empty sequence, and
        /// anything reading CustomButtons has to allow for null.
        /// </summary>
        public static readonly DependencyProperty CustomButtonsProperty = DependencyProperty.Register("CustomButtons", typeof(IEnumerable<MaintToolbarButton>), typeof(PostWindowToolbar));

        public static readonly DependencyProperty UnloadButtonEnabledProperty = DependencyProperty.Register("UnloadButtonEnabled", typeof(bool), typeof(PostWindowToolbar), new PropertyMetadata(true));

        public static readonly DependencyProperty NewButtonEnabledProperty = DependencyProperty.Register("NewButtonEnabled", typeof(bool), typeof(PostWindowToolbar), new PropertyMetadata(true));

        public static readonly DependencyProperty SaveButtonEnabledProperty = DependencyProperty.Register("SaveButtonEnabled", typeof(bool), typeof(PostWindowToolbar), new PropertyMetadata(true));

        public static readonly DependencyProperty DeleteButtonEnabledProperty = DependencyProperty.Register("DeleteButtonEnabled", typeof(bool), typeof(PostWindowToolbar), new PropertyMetadata(true));

        public static readonly DependencyProperty DeleteAllButtonEnabledProperty = DependencyProperty.Register("DeleteAllButtonEnabled", typeof(bool), typeof(PostWindowToolbar), new PropertyMetadata(true));

        public static readonly DependencyProperty CancelButtonEnabledProperty = DependencyProperty.Register("CancelButtonEnabled", typeof(bool), typeof(PostWindowToolbar), new PropertyMetadata(true));

        public static readonly DependencyProperty RefreshButtonEnabledProperty = DependencyProperty.Register("RefreshButtonEnabled", typeof(bool), typeof(PostWindowToolbar), new PropertyMetadata(true));

        /// <summary>
        /// Defaults to false, unlike the core buttons, so the document-management button stays
        /// inactive until the host enables it.
        /// </summary>
        public static readonly DependencyProperty DocManagementButtonEnabledProperty = DependencyProperty.Register("DocManagementButtonEnabled", typeof(bool), typeof(PostWindowToolbar), new PropertyMetadata(false));

        /// <summary>
        /// A separate flag from DocManagementButtonEnabled. It also defaults to false, and the two
        /// can be set independently of each other.
        /// </summary>
        public static readonly DependencyProperty DocButtonHasDocProperty = DependencyProperty.Register("DocButtonHasDoc", typeof(bool), typeof(PostWindowToolbar), new PropertyMetadata(false));

        /// <summary>
        /// Defaults to false, which matches PrintButtonVisible defaulting to Collapsed, so printing
        /// is opt-in on both counts.
        /// </summary>
        public static readonly DependencyProperty PrintButtonEnabledProperty = DependencyProperty.Register("PrintButtonEnabled", typeof(bool), typeof(PostWindowToolbar), new PropertyMetadata(false));

        /// <summary>
        /// Each CLR property is only a wrapper around GetValue and SetValue. WPF bindings, styles
        /// and XAML attribute values go straight through the dependency property system and never
        /// call these accessors, so validation or side effects added here would be bypassed.
        /// Metadata callbacks are the place for such logic.
        /// </summary>
        public bool CommitButtonEnabled { get => (bool)GetValue(CommitButtonEnabledProperty); set => SetValue(CommitButtonEnabledProperty, value); }

        /// <summary>
        /// Holds whatever sequence the host assigns. No copy is made and no collection-change
        /// handling happens here.
        /// </summary>
        public IEnumerable<MaintToolbarButton> CustomButtons { get => (IEnumerable<MaintToolbarButton>)GetValue(CustomButtonsProperty); set => SetValue(CustomButtonsProperty, value); }

        public bool UnloadButtonEnabled { get => (bool)GetValue(UnloadButtonEnabledProperty); set => SetValue(UnloadButtonEnabledProperty, value); }

        public bool NewButtonEnabled { get => (bool)GetValue(NewButtonEnabledProperty); set => SetValue(NewButtonEnabledProperty, value); }

        public bool SaveButtonEnabled { get => (bool)GetValue(SaveButtonEnabledProperty); set => SetValue(SaveButtonEnabledProperty, value); }

        public bool DeleteButtonEnabled { get => (bool)GetValue(DeleteButtonEnabledProperty); set => SetValue(DeleteButtonEnabledProperty, value); }

        public bool DeleteAllButtonEnabled { get => (bool)GetValue(DeleteAllButtonEnabledProperty); set => SetValue(DeleteAllButtonEnabledProperty, value); }

        public bool CancelButtonEnabled { get => (bool)GetValue(CancelButtonEnabledProperty); set => SetValue(CancelButtonEnabledProperty, value); }

        public bool RefreshButtonEnabled { get => (bool)GetValue(RefreshButtonEnabledProperty); set => SetValue(RefreshButtonEnabledProperty, value); }

        public bool DocManagementButtonEnabled { get => (bool)GetValue(DocManagementButtonEnabledProperty); set => SetValue(DocManagementButtonEnabledProperty, value); }

        public bool DocButtonHasDoc { get => (bool)GetValue(DocButtonHasDocProperty); set => SetValue(DocButtonHasDocProperty, value); }

        public bool PrintButtonEnabled { get => (bool)GetValue(PrintButtonEnabledProperty); set => SetValue(PrintButtonEnabledProperty, value); }


        /// <summary>
        /// Visibility is exposed as the Visibility enum rather than a bool, so the host picks
        /// between Visible, Hidden (keeps its layout space) and Collapsed (takes none). No
        /// converter is involved. The core buttons default to Visible.
        /// </summary>
        public static readonly DependencyProperty CommitButtonVisibleProperty = DependencyProperty.Register("CommitButtonVisible", typeof(Visibility), typeof(PostWindowToolbar), new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty UnloadButtonVisibleProperty = DependencyProperty.Register("UnloadButtonVisible", typeof(Visibility), typeof(PostWindowToolbar), new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty NewButtonVisibleProperty = DependencyProperty.Register("NewButtonVisible", typeof(Visibility), typeof(PostWindowToolbar), new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty SaveButtonVisibleProperty = DependencyProperty.Register("SaveButtonVisible", typeof(Visibility), typeof(PostWindowToolbar), new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty DeleteButtonVisibleProperty = DependencyProperty.Register("DeleteButtonVisible", typeof(Visibility), typeof(PostWindowToolbar), new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty DeleteAllButtonVisibleProperty = DependencyProperty.Register("DeleteAllButtonVisible", typeof(Visibility), typeof(PostWindowToolbar), new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty CancelButtonVisibleProperty = DependencyProperty.Register("CancelButtonVisible", typeof(Visibility), typeof(PostWindowToolbar), new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty RefreshButtonVisibleProperty = DependencyProperty.Register("RefreshButtonVisible", typeof(Visibility), typeof(PostWindowToolbar), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Defaults to Collapsed, so the document-management button takes no space in the toolbar
        /// unless the host shows it.
        /// </summary>
        public static readonly DependencyProperty DocManagementButtonVisibleProperty = DependencyProperty.Register("DocManagementButtonVisible", typeof(Visibility), typeof(PostWindowToolbar), new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Defaults to Collapsed like the document-management button, so printing appears only when
        /// the host asks for it.
        /// </summary>
        public static readonly DependencyProperty PrintButtonVisibleProperty = DependencyProperty.Register("PrintButtonVisible", typeof(Visibility), typeof(PostWindowToolbar), new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Defaults to Collapsed even though DataNavigatorEnabled defaults to true. The navigator
        /// is therefore hidden but nominally active until the host sets this to Visible.
        /// </summary>
        public static readonly DependencyProperty DataNavigatorVisibleProperty = DependencyProperty.Register("DataNavigatorVisible", typeof(Visibility), typeof(PostWindowToolbar), new PropertyMetadata(Visibility.Collapsed));

        public Visibility CommitButtonVisible { get => (Visibility)GetValue(CommitButtonVisibleProperty); set => SetValue(CommitButtonVisibleProperty, value); }

        public Visibility UnloadButtonVisible { get => (Visibility)GetValue(UnloadButtonVisibleProperty); set => SetValue(UnloadButtonVisibleProperty, value); }

        public Visibility NewButtonVisible { get => (Visibility)GetValue(NewButtonVisibleProperty); set => SetValue(NewButtonVisibleProperty, value); }

        public Visibility SaveButtonVisible { get => (Visibility)GetValue(SaveButtonVisibleProperty); set => SetValue(SaveButtonVisibleProperty, value); }

        public Visibility DeleteButtonVisible { get => (Visibility)GetValue(DeleteButtonVisibleProperty); set => SetValue(DeleteButtonVisibleProperty, value); }

        public Visibility DeleteAllButtonVisible { get => (Visibility)GetValue(DeleteAllButtonVisibleProperty); set => SetValue(DeleteAllButtonVisibleProperty, value); }

        public Visibility CancelButtonVisible { get => (Visibility)GetValue(CancelButtonVisibleProperty); set => SetValue(CancelButtonVisibleProperty, value); }

        public Visibility RefreshButtonVisible { get => (Visibility)GetValue(RefreshButtonVisibleProperty); set => SetValue(RefreshButtonVisibleProperty, value); }

        public Visibility DocManagementButtonVisible { get => (Visibility)GetValue(DocManagementButtonVisibleProperty); set => SetValue(DocManagementButtonVisibleProperty, value); }

        public Visibility PrintButtonVisible { get => (Visibility)GetValue(PrintButtonVisibleProperty); set => SetValue(PrintButtonVisibleProperty, value); }

        public Visibility DataNavigatorVisible { get => (Visibility)GetValue(DataNavigatorVisibleProperty); set => SetValue(DataNavigatorVisibleProperty, value); }


        /// <summary>
        /// None of the command properties has metadata, so each defaults to null. The control
        /// supplies no behaviour of its own for any button, and the host must bind or assign every
        /// command it wants to run.
        /// </summary>
        public static readonly DependencyProperty DocManagementButtonCommandProperty = DependencyProperty.Register("DocManagementButtonCommand", typeof(ICommand), typeof(PostWindowToolbar));

        public static readonly DependencyProperty CommitButtonCommandProperty = DependencyProperty.Register("CommitButtonCommand", typeof(ICommand), typeof(PostWindowToolbar));

        public static readonly DependencyProperty UnloadButtonCommandProperty = DependencyProperty.Register("UnloadButtonCommand", typeof(ICommand), typeof(PostWindowToolbar));


        /// <summary>
        /// A single navigation command, separate from the First, Last, Next and Previous commands
        /// declared further down. It has no companion parameter property.
        /// </summary>
        public static readonly DependencyProperty DataNavigatorNavigateCommandProperty = DependencyProperty.Register("DataNavigatorNavigateCommand", typeof(ICommand), typeof(PostWindowToolbar));

        /// <summary>
        /// New has no matching parameter property, unlike Save, Delete, DeleteAll, Cancel and
        /// Print.
        /// </summary>
        public static readonly DependencyProperty NewButtonCommandProperty = DependencyProperty.Register("NewButtonCommand", typeof(ICommand), typeof(PostWindowToolbar));

        public static readonly DependencyProperty SaveButtonCommandProperty = DependencyProperty.Register("SaveButtonCommand", typeof(ICommand), typeof(PostWindowToolbar));

        public static readonly DependencyProperty DeleteButtonCommandProperty = DependencyProperty.Register("DeleteButtonCommand", typeof(ICommand), typeof(PostWindowToolbar));

        public static readonly DependencyProperty DeleteAllButtonCommandProperty = DependencyProperty.Register("DeleteAllButtonCommand", typeof(ICommand), typeof(PostWindowToolbar));

        public static readonly DependencyProperty CancelButtonCommandProperty = DependencyProperty.Register("CancelButtonCommand", typeof(ICommand), typeof(PostWindowToolbar));

        /// <summary>
        /// Refresh also has no parameter property, so any context it needs has to come through the
        /// command object itself.
        /// </summary>
        public static readonly DependencyProperty RefreshButtonCommandProperty = DependencyProperty.Register("RefreshButtonCommand", typeof(ICommand), typeof(PostWindowToolbar));

        public static readonly DependencyProperty PrintButtonCommandProperty = DependencyProperty.Register("PrintButtonCommand", typeof(ICommand), typeof(PostWindowToolbar));

        
        public ICommand DocManagementButtonCommand { get => (ICommand)GetValue(DocManagementButtonCommandProperty); set => SetValue(DocManagementButtonCommandProperty, value); }

        public ICommand CommitButtonCommand { get => (ICommand)GetValue(CommitButtonCommandProperty); set => SetValue(CommitButtonCommandProperty, value); }

        public ICommand UnloadButtonCommand { get => (ICommand)GetValue(UnloadButtonCommandProperty); set => SetValue(UnloadButtonCommandProperty, value); }

        public ICommand DataNavigatorNavigateCommand { get => (ICommand)GetValue(DataNavigatorNavigateCommandProperty); set => SetValue(DataNavigatorNavigateCommandProperty, value); }

        public ICommand NewButtonCommand { get => (ICommand)GetValue(NewButtonCommandProperty); set => SetValue(NewButtonCommandProperty, value); }

        public ICommand SaveButtonCommand { get => (ICommand)GetValue(SaveButtonCommandProperty); set => SetValue(SaveButtonCommandProperty, value); }

        public ICommand DeleteButtonCommand { get => (ICommand)GetValue(DeleteButtonCommandProperty); set => SetValue(DeleteButtonCommandProperty, value); }

        public ICommand DeleteAllButtonCommand { get => (ICommand)GetValue(DeleteAllButtonCommandProperty); set => SetValue(DeleteAllButtonCommandProperty, value); }

        public ICommand CancelButtonCommand { get => (ICommand)GetValue(CancelButtonCommandProperty); set => SetValue(CancelButtonCommandProperty, value); }

        public ICommand RefreshButtonCommand { get => (ICommand)GetValue(RefreshButtonCommandProperty); set => SetValue(RefreshButtonCommandProperty, value); }

        public ICommand PrintButtonCommand { get => (ICommand)GetValue(PrintButtonCommandProperty); set => SetValue(PrintButtonCommandProperty, value); }


        /// <summary>
        /// Parameter properties exist for exactly five buttons: Delete, DeleteAll, Cancel, Save and
        /// Print. They are typed as object and default to null, so the host can pass any value, for
        /// example a selected record, and the receiving command must cast it itself.
        /// </summary>
        public static readonly DependencyProperty DeleteButtonCommandParameterProperty = DependencyProperty.Register("DeleteButtonCommandParameter", typeof(object), typeof(PostWindowToolbar));

        public static readonly DependencyProperty DeleteAllButtonCommandParameterProperty = DependencyProperty.Register("DeleteAllButtonCommandParameter", typeof(object), typeof(PostWindowToolbar));

        public static readonly DependencyProperty CancelButtonCommandParameterProperty = DependencyProperty.Register("CancelButtonCommandParameter", typeof(object), typeof(PostWindowToolbar));

        public static readonly DependencyProperty SaveButtonCommandParameterProperty = DependencyProperty.Register("SaveButtonCommandParameter", typeof(object), typeof(PostWindowToolbar));

        public static readonly DependencyProperty PrintButtonCommandParameterProperty = DependencyProperty.Register("PrintButtonCommandParameter", typeof(object), typeof(PostWindowToolbar));


        /// <summary>
        /// Like the other parameter wrappers, this needs no cast because GetValue already returns
        /// object.
        /// </summary>
        public object DeleteButtonCommandParameter { get => GetValue(DeleteButtonCommandParameterProperty); set => SetValue(DeleteButtonCommandParameterProperty, value); }

        public object DeleteAllButtonCommandParameter { get => GetValue(DeleteAllButtonCommandParameterProperty); set => SetValue(DeleteAllButtonCommandParameterProperty, value); }

        public object CancelButtonCommandParameter { get => GetValue(CancelButtonCommandParameterProperty); set => SetValue(CancelButtonCommandParameterProperty, value); }

        public object SaveButtonCommandParameter { get => GetValue(SaveButtonCommandParameterProperty); set => SetValue(SaveButtonCommandParameterProperty, value); }

        public object PrintButtonCommandParameter { get => GetValue(PrintButtonCommandParameterProperty); set => SetValue(PrintButtonCommandParameterProperty, value); }


        /// <summary>
        /// The commit button's caption defaults to the literal "List". A host that repurposes the
        /// button sets both this and CommitButtonIcon.
        /// </summary>
        public static readonly DependencyProperty CommitButtonTextProperty = DependencyProperty.Register("CommitButtonText", typeof(string), typeof(PostWindowToolbar), new PropertyMetadata("List"));

        /// <summary>
        /// The default icon is looked up once, when this static field is initialised on first use
        /// of the type, and that one value is shared as the default by every instance. An
        /// Application must therefore already be running when the first toolbar is created. A
        /// missing "ListIcon" key gives a null default, because the ResourceDictionary indexer
        /// returns null. A resource that is not an ImageSource makes registration reject the
        /// default value.
        /// </summary>
        public static readonly DependencyProperty CommitButtonIconProperty = DependencyProperty.Register("CommitButtonIcon", typeof(ImageSource), typeof(PostWindowToolbar), new PropertyMetadata(Application.Current.Resources["ListIcon"]));

        public string CommitButtonText { get => (string)GetValue(CommitButtonTextProperty); set => SetValue(CommitButtonTextProperty, value); }

        /// <summary>
        /// Setting this replaces the shared default only for this instance. Clearing the local
        /// value with ClearValue brings back the icon captured at type initialisation.
        /// </summary>
        public ImageSource CommitButtonIcon { get => (ImageSource)GetValue(CommitButtonIconProperty); set => SetValue(CommitButtonIconProperty, value); }


        /// <summary>
        /// Typed as Syncfusion's ICollectionViewAdv rather than a plain IEnumerable, so only a
        /// Syncfusion collection view, such as one exposed by a data grid, can be bound here. It
        /// has no default and starts as null.
        /// </summary>
        public static readonly DependencyProperty ItemSourceProperty = DependencyProperty.Register("ItemSource", typeof(ICollectionViewAdv), typeof(PostWindowToolbar));

        /// <summary>
        /// Defaults to true. It has no visible effect on its own, because DataNavigatorVisible
        /// starts Collapsed.
        /// </summary>
        public static readonly DependencyProperty DataNavigatorEnabledProperty = DependencyProperty.Register("DataNavigatorEnabled", typeof(bool), typeof(PostWindowToolbar), new PropertyMetadata(true));

        /// <summary>
        /// The four navigation commands have no metadata and default to null. They are independent
        /// of ItemSource, so moving through records depends entirely on what the host binds here.
        /// </summary>
        public static readonly DependencyProperty FirstCommandProperty = DependencyProperty.Register("FirstCommand", typeof(ICommand), typeof(PostWindowToolbar));

        public static readonly DependencyProperty LastCommandProperty = DependencyProperty.Register("LastCommand", typeof(ICommand), typeof(PostWindowToolbar));

        public static readonly DependencyProperty NextCommandProperty = DependencyProperty.Register("NextCommand", typeof(ICommand), typeof(PostWindowToolbar));

        public static readonly DependencyProperty PreviousCommandProperty = DependencyProperty.Register("PreviousCommand", typeof(ICommand), typeof(PostWindowToolbar));

        /// <summary>
        /// Starts at 0, so a navigator shown before any binding reports no records.
        /// </summary>
        public static readonly DependencyProperty TotalRecordsProperty = DependencyProperty.Register("TotalRecords", typeof(int), typeof(PostWindowToolbar), new PropertyMetadata(0));

        /// <summary>
        /// Starts at -1 rather than 0, so the default does not point at the first record. Together
        /// with TotalRecords at 0, the initial state is an empty navigator with no current item.
        /// </summary>
        public static readonly DependencyProperty CurrentPositionProperty = DependencyProperty.Register("CurrentPosition", typeof(int), typeof(PostWindowToolbar), new PropertyMetadata(-1));

        public ICollectionViewAdv ItemSource { get => (ICollectionViewAdv)GetValue(ItemSourceProperty); set => SetValue(ItemSourceProperty, value); }

        public bool DataNavigatorEnabled { get => (bool)GetValue(DataNavigatorEnabledProperty); set => SetValue(DataNavigatorEnabledProperty, value); }

        public ICommand FirstCommand { get => (ICommand)GetValue(FirstCommandProperty); set => SetValue(FirstCommandProperty, value); }

        public ICommand LastCommand { get => (ICommand)GetValue(LastCommandProperty); set => SetValue(LastCommandProperty, value); }

        public ICommand NextCommand { get => (ICommand)GetValue(NextCommandProperty); set => SetValue(NextCommandProperty, value); }

        public ICommand PreviousCommand { get => (ICommand)GetValue(PreviousCommandProperty); set => SetValue(PreviousCommandProperty, value); }

        /// <summary>
        /// Nothing here ties TotalRecords to ItemSource. The host has to keep the count in step
        /// with the bound collection.
        /// </summary>
        public int TotalRecords { get => (int)GetValue(TotalRecordsProperty); set => SetValue(TotalRecordsProperty, value); }

        /// <summary>
        /// There is no coercion or validation callback, so values outside the range implied by
        /// TotalRecords are accepted as given. For example, a CurrentPosition of 5 with a
        /// TotalRecords of 3 is stored unchanged, and the host is responsible for keeping the two
        /// consistent.
        /// </summary>
        public int CurrentPosition { get => (int)GetValue(CurrentPositionProperty); set => SetValue(CurrentPositionProperty, value); }

        /// <summary>
        /// Besides loading the markup, the constructor sets no property values. Every instance
        /// starts from the metadata defaults above until the host assigns or binds values.
        /// </summary>
        public PostWindowToolbar()
        {
            // Loads the compiled markup for the control and connects its named elements. It must
            // run before any of those elements are used, and any local values set before it runs
            // would only be on the dependency properties, not on child controls.
            InitializeComponent();
        }
    }
}
