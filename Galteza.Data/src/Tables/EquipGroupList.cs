/*
 * Record holding a group name and its own table of EquGroup rows.
 */
using WahooORM;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Galteza.Data.Tables;
public partial class EquipGroupList : WahooRecord {
    [ObservableProperty] string groupName;
    /// <summary>
    /// Starts as an empty table, so new records can take rows at once.
    /// </summary>
    public WahooTable<EquGroup>EquGroups{get;set;}=new WahooTable<EquGroup>();


}
