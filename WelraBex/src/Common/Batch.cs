using System.Text;

namespace WelraBex.Common;

/// <summary>
/// A batch of entry detail records together with its header and control records
/// </summary>
public sealed class Batch
{
    #region Constructors

    /// <summary>
    /// A batch with no entries still writes its header and control records.
    /// </summary>
    public Batch()
    {
        Header  = new();
        Entries = new List<EntryDetail>();
    }

    #endregion Constructors

    #region Public Properties

    /// <summary>
    /// Gets or sets the batch header <see cref="BatchHeader"/>
    /// </summary>
    public BatchHeader Header { get; set; }

    /// <summary>
    /// Gets the entry detail records of the batch
    /// </summary>
    public ICollection<EntryDetail> Entries { get; internal set; }

    /// <summary>
    /// Gets the batch control <see cref="BatchControl"/>
    /// </summary>
    public BatchControl Control => new(this);

    #endregion Public Properties

    #region Public Methods

    /// <summary>
    /// Builds the batch header, entries and batch control records
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
        var sb = new StringBuilder();
        // This must run before the header is appended, because it sets the header's service class
        // from the control.
        Header.ServiceClass = Control.ServiceClass;
        sb.Append(Header);
        foreach (var entry in Entries)
        {
            sb.Append(entry);
        }
        // The control is rebuilt on each access, so its totals match the entries just written.
        sb.Append(Control);
        return sb.ToString();
    }

    #endregion Public Methods
}
