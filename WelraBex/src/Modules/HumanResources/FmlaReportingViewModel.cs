using CogUiFramework.Services;
using Microsoft.Extensions.Logging;
using WelraBex.Common;
using CommunityToolkit.Mvvm.Input;
using System.Diagnostics.CodeAnalysis;

namespace WelraBex.Modules.HumanResources;

/// <summary>
/// Provides view model logic for the FMLA Reporting menu, which opens the export windows for the
/// Absence Pro, The Standard and MetLife files.
/// </summary>
public partial class FmlaReportingViewModel : GaltezaBaseViewModel
{
    /// <summary>
    /// Logger for this ViewModel.
    /// </summary>
    private readonly ILogger<FmlaReportingViewModel> _logger;

    #region Constructor
    /// <summary>
    /// Default constructor, used by WPF Previewer to create design instance of View Model.
    /// </summary>
    public FmlaReportingViewModel()
    {
    }

    /// <summary>
    /// Constructor used by window file and anything else where we want to instantiate the ViewModel.
    /// </summary>
    /// <param name="logger">Logger instance.</param>
    public FmlaReportingViewModel(ILogger<FmlaReportingViewModel> logger) : this()
    {
        _logger = logger;
    }
    #endregion Constructor

    #region Commands

    /// <summary>
    /// Opens the Absence Pro Plan Window for FMLA Reporting.
    /// </summary>
    [RelayCommand]
    private void OpenAbsenceProWindow()
    {
        // The insurer window is opened before this menu closes, so the menu works only as a
        // launcher and is gone once a choice is made.
        GaltezaWindowService.CogShowWindow<AbsenceProFileWindow>(null);
        WpfWindow.Close();
    }

    /// <summary>
    /// Opens the The Standard Export Window for FMLA Reporting.
    /// </summary>
    [RelayCommand]
    private void OpenTheStandardWindow()
    {
        // Same order as the other commands: the export window is shown first, then the menu is
        // closed.
        GaltezaWindowService.CogShowWindow<TheStandardExportWindow>(null);
        WpfWindow.Close();
    }

    /// <summary>
    /// Opens the MetLife File Window for FMLA Reporting.
    /// </summary>
    [RelayCommand]
    private void OpenMetLifeWindow()
    {
        // Same order as the other commands: the export window is shown first, then the menu is
        // closed.
        GaltezaWindowService.CogShowWindow<MetLifeFileWindow>(null);
        WpfWindow.Close();
    }
    #endregion Commands
}
