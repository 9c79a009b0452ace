using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables;
[WahooTable("Post"),WahooIgnore]
public partial class Post : TransData
{
    /// <summary>
    /// Separate from this record's own key; null when no transaction number is set.
    /// </summary>
    [ObservableProperty] public int? _transactionId;
    [PrimaryKey, AutoGen] public int PostTransactionId { get; set; }
}
[WahooTable("GLTrans"),WahooIgnore]
public partial class GLTrans : TransData
{
    [PrimaryKey, AutoGen]public int TransactionId { get; set; }
}
