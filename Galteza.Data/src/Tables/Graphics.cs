using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables;

public partial class Graphics : WahooRecord
{
    /// <summary>
    /// The source generator turns this field into a public Graphic property that raises change
    /// notifications. Only the two image arrays notify; the other properties here do not.
    /// </summary>
    [ObservableProperty]
    private byte[]? _graphic;

    [ObservableProperty]
    private byte[]? _thumbnail;

    /// <summary>
    /// Primary key for Graphics
    /// </summary>
    [PrimaryKey, AutoGen]
    public int GraphicID { get; set; }

    /// <summary>
    /// Nullable flags give three states, so null reads as unset rather than false.
    /// </summary>
    public bool? IsHidden { get; set; }

    public bool? IsCompressed { get; set; }

    public short? ImageCategory { get; set; }

    public string? Password { get; set; }

    public string? Name { get; set; }

    public string? Code { get; set; }

    /// <summary>
    /// Flag to lazy load thumbnail data
    /// </summary>
    public bool IsMissingThumbnail { get; set; }
}
