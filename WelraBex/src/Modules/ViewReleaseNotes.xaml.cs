/*
 * Hosts the release-notes window, optionally bound to its view model, and puts a cutoff six months
 * before now in Tag.
 */
using CogUiFramework.CogUiBase.CogWindow;
using CogUiFramework.CogUiBase;
using Galteza.Data;
using Galteza.Data.Tables;
using WelraBex.Common;
using System;
using System.Windows;
using System.Windows.Controls;

namespace WelraBex.Modules;

/// <summary>
/// Interaction logic for ViewReleaseNotes.xaml
/// </summary>
public partial class ViewReleaseNotes : CogBaseWindow
{
    public ViewReleaseNotes(ViewReleaseNotesViewModel vm) : base(vm)
    {
        DataContext = vm;
        // AddMonths clamps the day to the target month's length, so opening on day 31 gives the
        // last day of a shorter month.
        Tag = DateTime.Now.AddMonths(-6);
        InitializeComponent();
    }

    public ViewReleaseNotes()
    {
        Tag = DateTime.Now.AddMonths(-6);
        InitializeComponent();
    }
}
