/*
 * Holds one bank-type record for WahooORM, with change-notifying properties generated by the
 * CommunityToolkit.Mvvm source generator from the underscore fields. Setting CalcType also
 * notifies IsHoursBnkType and calls the virtual CalcTypeChanged hook. Setting a ParamNTitle also
 * notifies the matching DefaultparamN prompt, which DefaultValuePrompt builds from that title.
 */
using System;
using System.Collections.ObjectModel;
using WahooORM;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Galteza.Data.Tables
{
public partial class BnkTypes : WahooRecord
{
    //IDENTITY
    [PrimaryKey, AutoGen]
    public int BnkTypesId { get; set; } = -1;
    [ObservableProperty] private string _bankCode = string.Empty;

    [ObservableProperty] private string _description;
    [ObservableProperty] private string _shortName1;
    [ObservableProperty] private string _shortName2;

    /// <summary>
    /// IsHoursBnkType reads CalcType, so it is notified here too. Without this, bound views would
    /// keep showing a stale value.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsHoursBnkType))]
    private int? _calcType;

    [ObservableProperty]
    private string _associatedBank;
    
    /// <summary>
    /// Each title notifies its DefaultparamN so the prompt text built from it refreshes whenever
    /// the title changes.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Defaultparam1))]
    private string _param1Title;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Defaultparam2))]
    private string _param2Title;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Defaultparam3))]
    private string _param3Title;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Defaultparam4))]
    private string _param4Title;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Defaultparam5))]
    private string _param5Title;

    [ObservableProperty]
    public decimal? _param1;

    [ObservableProperty]
    public decimal? _param2;

    [ObservableProperty]
    public decimal? _param3;

    [ObservableProperty]
    public decimal? _param4;

    [ObservableProperty]
    public decimal? _param5;

    [ObservableProperty]
    public DateTime? _startEarningsDate;
    
    [ObservableProperty]
    private string _notes;

    [ObservableProperty]
    private bool _allowNegativeBalance;
    
    [ObservableProperty]
    private string _includedPaytypesIds;

    /// <summary>
    /// These plain auto-properties raise no change notifications, unlike the generated ones above.
    /// </summary>
    public string ParamFile1 { get; set; }
    public string ParamFile2 { get; set; }

    public string PRParam1Title { get; set; }
    public string PRParam2Title { get; set; }
    public string PRParam3Title { get; set; }
    public string PRParam4Title { get; set; }
    public string PRParam5Title { get; set; }
    public string PRSParam1Title { get; set; }
    public string PRSParam2Title { get; set; }
    public string PRSParam3Title { get; set; }

    public string Acct1 { get; set; }
    public string Acct2 { get; set; }
    public string Acct3 { get; set; }
    public string Acct4 { get; set; }
    public string Acct5 { get; set; }
    public string Acct6 { get; set; }
    public string Acct7 { get; set; }
    public string Acct8 { get; set; }

    /// <summary>
    /// Is true only when CalcType is exactly 5. A null CalcType gives false.
    /// </summary>
    public bool IsHoursBnkType => CalcType == 5;

    public string Defaultparam1 => DefaultValuePrompt(1);
    public string Defaultparam2 => DefaultValuePrompt(2);
    public string Defaultparam3 => DefaultValuePrompt(3);
    public string Defaultparam4 => DefaultValuePrompt(4);
    public string Defaultparam5 => DefaultValuePrompt(5);

    /// <summary>
    /// The property: target places WahooIgnore on the generated SelectedTrans property rather than
    /// on the backing field.
    /// </summary>
    [ObservableProperty]
    [property: WahooIgnore]
    private ObservableCollection<object> _selectedTrans = new ObservableCollection<object>();

    /// <summary>
    /// The toolkit calls this generated partial hook after CalcType changes. Partial methods cannot
    /// be overridden, so it forwards to the virtual method. The base version of that method does
    /// nothing.
    /// </summary>
    partial void OnCalcTypeChanged(int? value) => CalcTypeChanged(value);

    public virtual void CalcTypeChanged(int? value) { }

    /// <summary>
    /// With Param2Title "Rate", index 2 gives "Enter default value for Rate". If that title is null
    /// or empty, it gives "Enter default value for parameter 2". An index outside 1–5 makes title
    /// null, which interpolates as empty text.
    /// </summary>
    private string DefaultValuePrompt(int paramIndex)
    {
        string title = paramIndex switch
        {
            1 => string.IsNullOrEmpty(Param1Title) ? "parameter 1" : Param1Title,
            2 => string.IsNullOrEmpty(Param2Title) ? "parameter 2" : Param2Title,
            3 => string.IsNullOrEmpty(Param3Title) ? "parameter 3" : Param3Title,
            4 => string.IsNullOrEmpty(Param4Title) ? "parameter 4" : Param4Title,
            5 => string.IsNullOrEmpty(Param5Title) ? "parameter 5" : Param5Title,
            _ => null
        };
        return $"Enter default value for {title}";
    }
}
}
