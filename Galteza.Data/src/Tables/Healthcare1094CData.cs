/*
 * Holds one year of employer-wide Form 1094-C figures as a single record keyed by the year, with
 * the monthly counts and coverage flags kept as twelve separately named fields per measure rather
 * than as a collection. The CommunityToolkit generator turns each underscored field into a public
 * property with change notification, such as EmpCountJan, so screens can bind to it directly.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables;

/// <summary>
/// The employer's Form 1094-C figures for one year: forms filed, the qualifying-offer and 98%
/// methods, and per month the employee and full-time counts and minimum essential coverage.
/// </summary>
public partial class Healthcare1094CData : WahooRecord
{
    /// <summary>
    /// nameof yields the class name, so the table name follows the class if it is renamed.
    /// </summary>
    public static string TableName => nameof(Healthcare1094CData);

    [ObservableProperty]
    [property: PrimaryKey]
    private int _year;

    /// <summary>
    /// Every figure is nullable, so null means not entered, which stays distinct from zero or
    /// false.
    /// </summary>
    [ObservableProperty] private int? _numFormsFiled;
    [ObservableProperty] private bool? _isQualifying;
    [ObservableProperty] private bool? _isNinetyEight;

    /// <summary>
    /// Code that walks the months has to name each of the twelve properties in turn, since there is
    /// no index by month.
    /// </summary>
    [ObservableProperty] private int? _empCountJan;
    [ObservableProperty] private int? _empCountFeb;
    [ObservableProperty] private int? _empCountMar;
    [ObservableProperty] private int? _empCountApr;
    [ObservableProperty] private int? _empCountMay;
    [ObservableProperty] private int? _empCountJun;
    [ObservableProperty] private int? _empCountJul;
    [ObservableProperty] private int? _empCountAug;
    [ObservableProperty] private int? _empCountSep;
    [ObservableProperty] private int? _empCountOct;
    [ObservableProperty] private int? _empCountNov;
    [ObservableProperty] private int? _empCountDec;

    [ObservableProperty] private int? _fulltimeEmpCountJan;
    [ObservableProperty] private int? _fulltimeEmpCountFeb;
    [ObservableProperty] private int? _fulltimeEmpCountMar;
    [ObservableProperty] private int? _fulltimeEmpCountApr;
    [ObservableProperty] private int? _fulltimeEmpCountMay;
    [ObservableProperty] private int? _fulltimeEmpCountJun;
    [ObservableProperty] private int? _fulltimeEmpCountJul;
    [ObservableProperty] private int? _fulltimeEmpCountAug;
    [ObservableProperty] private int? _fulltimeEmpCountSep;
    [ObservableProperty] private int? _fulltimeEmpCountOct;
    [ObservableProperty] private int? _fulltimeEmpCountNov;
    [ObservableProperty] private int? _fulltimeEmpCountDec;

    [ObservableProperty] private bool? _minEssentialCoverageJan;
    [ObservableProperty] private bool? _minEssentialCoverageFeb;
    [ObservableProperty] private bool? _minEssentialCoverageMar;
    [ObservableProperty] private bool? _minEssentialCoverageApr;
    [ObservableProperty] private bool? _minEssentialCoverageMay;
    [ObservableProperty] private bool? _minEssentialCoverageJun;
    [ObservableProperty] private bool? _minEssentialCoverageJul;
    [ObservableProperty] private bool? _minEssentialCoverageAug;
    [ObservableProperty] private bool? _minEssentialCoverageSep;
    [ObservableProperty] private bool? _minEssentialCoverageOct;
    [ObservableProperty] private bool? _minEssentialCoverageNov;
    [ObservableProperty] private bool? _minEssentialCoverageDec;
}
