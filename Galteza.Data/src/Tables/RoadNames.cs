/*
 * Holds one road name record. Its generated observable properties raise change notifications when
 * set, and a FullName change also notifies FullNameAndCogRoadID so that bound labels refresh. The
 * related segments table is carried as a property marked WahooIgnore.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables;
/// <summary>
/// Used by the cloud Reported Incident process
/// </summary>
public partial class RoadNames : WahooRecord
{
    public string FullNameAndCogRoadID
    {
        get
        {
            // -1 is the initializer default, so a record whose ID was never set gives an empty
            // label; FullName "Main St" with ID 12 gives "Main St (12)".
            if (CogRoadID == -1)
                return string.Empty;
            return $"{FullName} ({CogRoadID})";
        }
    }
    [ObservableProperty]
    private int _rS_PRNo; //RS - Reported Segment
    [ObservableProperty]
    private string? _pDir;
    [ObservableProperty]
    private string? _name;
    [ObservableProperty]
    private string? _type;
    [ObservableProperty]
    private string? _sDir;
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(FullNameAndCogRoadID))]
    private string? _fullName;
    [PrimaryKey, AutoGen]
    public int CogRoadID { get; set; } = -1;//CR - Cog Road
    [ObservableProperty]
    private bool _userDefined;
    [ObservableProperty]
    [property:WahooIgnore]
    private WahooTable<RoadSegments> _roadSegmentsTable = null!;
    public RoadNames() : base()
    {
    }
}
