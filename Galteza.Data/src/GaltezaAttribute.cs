namespace Galteza.Data;

using Galteza.Data.Tables;

[AttributeUsage(AttributeTargets.Property)]
public sealed class GaltezaSettingsEnumId : Attribute
{
    public readonly int EnumId;

    public GaltezaSettingsEnumId(GaltezaSettingsId pId)
    {
        // The enum member is stored as its underlying int, so renumbering GaltezaSettingsId
        // changes which setting a marked property maps to.
        EnumId = (int)pId;
    }
}


/// <summary>
/// Marker only, with no data; its presence on a property is the whole signal.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class GaltezaUserSetting : Attribute
{
    public GaltezaUserSetting()
    {
    }
}
