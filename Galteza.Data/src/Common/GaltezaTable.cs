namespace Galteza.Data.Common;

/// <summary>
/// Database table names for SQL the screens build themselves; each is the name of the record
/// class mapped to that table.
/// </summary>
public static class GaltezaTable
{
    public const string CallLog = nameof(Tables.CallLog);
    public const string CallLogCorrespondence = nameof(Tables.CallLogCorrespondence);
    public const string RoadNames = nameof(Tables.RoadNames);
    public const string RoadSegments = nameof(Tables.RoadSegments);
}
