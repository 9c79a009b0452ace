/*
 * Loads release notes from a passed date, records when the user last viewed them, and closes the
 * window on command. Loading fetches the notes and then saves the viewing time to user settings;
 * any failure is logged and shown in a message box.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CogUiFramework.CogUiBase.CogWindow;
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using WelraBex.Common;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;

namespace WelraBex.Modules;

public partial class ViewReleaseNotesViewModel : GaltezaBaseViewModel
{
    readonly ILogger<ViewReleaseNotesViewModel> _logger;
    [ObservableProperty] private List<ReleaseNotesHeader> releaseNotesList = new();

    public ViewReleaseNotesViewModel()
    {
    }

    public ViewReleaseNotesViewModel(ILogger<ViewReleaseNotesViewModel> logger) : this()
    {
        _logger = logger;
    }

    [RelayCommand]
    private void Close()
    {
        this.WpfWindow.Close();
    }

    public override async Task OnLoadedAsync(object passed)
    {
        try
        {
            await base.OnLoadedAsync(passed);
            // An argument that is not a DateTime becomes default(DateTime), the earliest date.
            ReleaseNotesList = await UpdateManager.GetReleaseNotes(passed as DateTime? ?? default);
            // Set only after the fetch succeeds, so a failed fetch leaves the last-viewed date
            // unchanged.
            AppSettings.UsrLastViewedReleaseNotesDate = DateTime.Now;
            await AppSettings.SaveSettings(StaticData.GaltezaUserId, WahooConnection);
        }
        catch (Exception ex)
        {
            // _logger is null after the parameterless constructor, hence the null-conditional
            // call.
            _logger?.LogError(ex, "Unable to load release notes.");
            WpfMessageBox.Show(WpfWindow, "Unable to load release notes.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
        }
    }
}
