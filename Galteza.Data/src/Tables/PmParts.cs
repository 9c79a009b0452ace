/*
 * Part row for a PM task. Assigning Inv copies its InventorId into InvId and keeps the previous
 * Inventor in OldInv.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables;

public partial class PmParts : WahooORM.WahooRecord
{
    public Inventor OldInv;

    [PrimaryKey, AutoGen]
    public int PmPartsId { get; set; }

    [ObservableProperty]
    private int _pmId;

    [ObservableProperty]
    private int _invId;

    [ObservableProperty]
    private decimal? _qty;

    [ObservableProperty]
    private string _notes;

    [WahooIgnore]
    public PmTask Pm { get; set; }

    [ObservableProperty]
    [property: WahooIgnore]
    private Inventor _inv;

    /// <summary>
    /// A null new value leaves InvId unchanged, but OldInv still records the prior Inventor. For
    /// example, switching from item 5 to item 9 sets InvId to 9 and OldInv to item 5.
    /// </summary>
    partial void OnInvChanged(Inventor oldValue, Inventor newValue)
    {
        if (newValue != null)
        {
            InvId = newValue.InventorId;
        }

        OldInv = oldValue;
    }
}
