using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using WelraBex.Common;
using WahooORM;
using System;
using System.Linq;
using System.Threading.Tasks;
using CogUiFramework.CogUiBase.CogWindow;
using System.Windows;

namespace WelraBex.Modules;

/// <summary>
/// Interaction logic for ViewUserWindow.xaml
/// </summary>

public partial class ViewUserWindow : CogBaseWindow
{
    public ViewUserWindow() : base(null)
    {
        DataContext = this;
        InitializeComponent();

        Loguser.Text = StaticData.GaltezaUserName;
        Logfirst.Text = StaticData.GaltezaUserFirstName;
        Loglast.Text = StaticData.GaltezaUserLastName;
        Admintext.Text = StaticData.GaltezaUserIsAdmin ? "Admin" : "Regular";
    }

    private async void CogBaseWindow_Loaded(object sender, RoutedEventArgs e)
    {
        WahooTable<UserGroups> groups = null;
        WahooTable<UserAndGroups> memberships = null;
        string dbversion = string.Empty;

        // Task.Run puts the queries on a pool thread, so they do not run on the UI thread.
        var dbload = Task.Run(async () =>
        {
            var wahooconn = await StaticData.CreateWahooConnection();
            groups = await SecurityRepository.GetGroupsAsync(wahooconn);
            memberships = await SecurityRepository.GetGroupsForUserAsync(wahooconn, StaticData.GaltezaUserId);
            dbversion = await wahooconn.ExecuteScalerAsync<string>("select @@version");

        });

        // The UI thread stays free while the queries run. On a failure the fields that were not
        // loaded stay empty.
        try
        {
            await dbload;
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message);
        }

        string groupNames = string.Empty;

        if (memberships != null)
        {
            foreach (var membership in memberships.Rows)
            {
                // Memberships whose group id is missing from groups are skipped. If groups is null, no
                // names are added.
                var group =groups?.Rows.FirstOrDefault(lgrp => lgrp.UserGroupId == membership.FKUserGroupId);
                if (group != null)
                {
                    groupNames += group.Name + ",";
                }
            }
        }

        this.Dispatcher.InvokeAsync(() =>
        {
            // The loop leaves a trailing comma, so "A,B," becomes "A,B".
            Grouptext.Text = groupNames.TrimEnd(',');
            // Connection shows blank unless the caller put a string in Tag.
            Connecttext.Text = this.Tag as string;
            SqlServerVersionText.Text = dbversion;
        });
    }
}
