/*
 * Observable record for one journal with its description, bank account description, amount,
 * journal number, effective date and check-cleared date. It also holds a synchronized collection
 * of the GL transactions that belong to it.
 */
using System.ComponentModel.DataAnnotations.Schema;
using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;
using Tables = Galteza.Data.Tables;

namespace Galteza.Data.CustomData;

public partial class ApJournalForUnPay : WahooRecord
{
    [ObservableProperty] private string? _jrnlDescription;
    [ObservableProperty] private string? _bankAccountDescription;
    [ObservableProperty] private decimal? _amount;
    [ObservableProperty] private int? _jrnlNbr;
    [ObservableProperty] private DateTime? _effDate;
    [ObservableProperty] private DateTime? _checkCleared;

    [ObservableProperty]
    private SynchronizedObservableCollection<Tables.GLTrans> _journalTransactions = [];
    
}
