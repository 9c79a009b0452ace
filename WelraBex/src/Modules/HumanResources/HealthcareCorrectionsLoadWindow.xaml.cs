using CogUiFramework.CogUiBase.CogWindow;
using CogUiFramework.CogUiBase.WpfMessageBox;
using System.Windows;

namespace WelraBex.Modules.HumanResources;

/// <summary>
/// Interaction logic for HealthcareCorrectionsLoadWindow.xaml
/// </summary>
public partial class HealthcareCorrectionsLoadWindow : CogBaseWindow
{
    #region Properties
    /// <summary>
    /// The ViewModel for the Healthcare Corrections tool.
    /// </summary>
    private HealthcareCorrectionsViewModel? _acaCorrectionsVm;
    #endregion Properties

    #region Constructor
    /// <summary>
    /// Constructor.
    /// </summary>
    public HealthcareCorrectionsLoadWindow() : base(null)
    {
        // No view model is passed to the base window. The corrections view model is taken from Tag
        // once the window has loaded.
        InitializeComponent();
    }
    #endregion Constructor

    #region Methods
    /// <summary>
    /// Window has loaded, hand this window to the corrections ViewModel passed in the Tag.
    /// </summary>
    /// <param name="sender">The window object.</param>
    /// <param name="e">Window args.</param>
    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        // The opener must place the corrections view model in Tag before the window loads. Any
        // other value leaves the field null.
        _acaCorrectionsVm = Tag as HealthcareCorrectionsViewModel;
        // The null-conditional assignment skips the hand-off when Tag did not hold the view model,
        // so the view model never receives this window.
        _acaCorrectionsVm?.MyWindow = this;
    }
    #endregion Methods
}
