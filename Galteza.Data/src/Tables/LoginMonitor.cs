using CommunityToolkit.Mvvm.ComponentModel;
using System;
using WahooORM;

namespace Galteza.Data.Tables;

public partial class LoginMonitor :WahooRecord
{
    /// <summary>
    /// UserId as the sole key allows one row per user, so a newer login replaces the machine shown.
    /// </summary>
    [ PrimaryKey]
    public int UserId { get; set; }
    [ObservableProperty] private string _machineName;
    [ObservableProperty] private DateTime _loginDate;
}
