using WahooORM;

namespace Galteza.Data.Tables;

// Table names for SQL the screens build themselves, under the names the screens use. Each is the
// table the record class maps to ([WahooTable] name, else the class name); the _Secure forms are
// the same names as bracketed identifiers.

public partial class DedHist
{
    public const string TableName = nameof(DedHist);
    public const string TableName_Secure = "[" + TableName + "]";
}

public partial class UsersFavoriteMenu
{
    public const string TableName = nameof(UsersFavoriteMenu);
}

public partial class GLSOE
{
    public const string TABLE_NAME = "GLSOE";
}

public partial class EquMeter
{
    public const string TABLE_NAME = nameof(EquMeter);
}

public partial class WorkOrde
{
    public const string TABLE_NAME = "WO";
}

public partial class PrFile
{
    public const string TableName = nameof(PrFile);
    public const string TABLENAME = TableName;
}

public partial class PmTask
{
    public const string TABLE_NAME = nameof(PmTask);
}

public partial class PayrollInfo
{
    public const string TableName = nameof(PayrollInfo);
    public const string TableName_Secure = "[" + TableName + "]";
}

public partial class PRTAX
{
    public const string TABLENAME = nameof(PRTAX);
}

public partial class Financials
{
    public const string CTableName = nameof(Financials);
}

public partial class Equipmen
{
    public const string TableName = nameof(Equipmen);
    public const string TABLE_NAME = TableName;
}

public partial class EquPm
{
    public const string TABLE_NAME = nameof(EquPm);
}

public partial class TransData
{
    /// <summary>
    /// The posted transactions table (GLTrans) the transaction records come from.
    /// </summary>
    public const string DatabaseCore = "GLTrans";
}

public partial class GLTrans
{
    public const string TableName_Secure = "[GLTrans]";
}
