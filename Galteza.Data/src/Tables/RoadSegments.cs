/*
 * Holds one road segment record, with Bmp and Emp kept as decimals. Its generated observable
 * properties raise change notifications when set, and Display builds a label from the two
 * descriptions.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables;
/// <summary>
/// Used by the cloud Reported Incident process
/// </summary>
public partial class RoadSegments : WahooRecord
{
    [ObservableProperty]
    private int _segCogRoadID;//SEG - Segment; CR - Cog Road
    [ObservableProperty]
    private int _roadNamePRNo; //RS - Reported Segment
    [ObservableProperty]
    private decimal _bmp;
    [ObservableProperty]
    private decimal _emp;
    [ObservableProperty]
    private string? _fromDesc;
    [ObservableProperty]
    private string? _toDesc;
    [ObservableProperty]
    private int _fWSegID;
    [ObservableProperty]
    private bool _firstSegment;
    [ObservableProperty]
    private string? _cityTwp;
    [PrimaryKey,AutoGen]
    public int CogSegmentID { get; set; }
    /// <summary>
    /// When both descriptions are empty this gives a single space, not an empty string; otherwise a
    /// null side becomes blank, so FromDesc "Oak" with no ToDesc gives "Segment from Oak to ".
    /// </summary>
    public string Display => string.IsNullOrEmpty(FromDesc) && string.IsNullOrEmpty(ToDesc)
    ?
        " "
    :
        "Segment from " + (FromDesc ?? "") + " to " + (ToDesc ?? "");
    public RoadSegments() : base()
    {

    }
}
