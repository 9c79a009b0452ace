using System.Text;
using Galteza.Data.Extensions;

namespace WelraBex.Common;

/// <summary>
/// Contains both the File Header Record and File Control Record <see cref="https://en.wikipedia.org/wiki/Automated_Clearing_House#Container_.2F_envelope_structure_.28file_control.29"/>
/// </summary>
public class FileHeader
{
    #region Public Fields

    /// <summary>
    /// Gets or sets the priority code <see cref="https://en.wikipedia.org/wiki/Automated_Clearing_House#Container_.2F_envelope_structure_.28file_control.29"/>
    /// </summary>
    public int PriorityCode = 1;

    /// <summary>
    /// Gets or sets the immediate destination (10 characters).
    /// Represents where the file is going (generally the transmitters routing number for ODFIs)<see cref="https://en.wikipedia.org/wiki/Automated_Clearing_House#Container_.2F_envelope_structure_.28file_control.29"/>
    /// </summary>
    public string ImmediateDestination = string.Empty;

    /// <summary>
    /// Gets or sets the immediate origin (10 characters) <see cref="https://en.wikipedia.org/wiki/Automated_Clearing_House#Container_.2F_envelope_structure_.28file_control.29"/>
    /// </summary>
    public string ImmediateOrigin = string.Empty;

    /// <summary>
    /// Gets or sets the file creation date and time <see cref="https://en.wikipedia.org/wiki/Automated_Clearing_House#Container_.2F_envelope_structure_.28file_control.29"/>
    /// </summary>
    public DateTime FileCreationDateTime = DateTime.UtcNow;

    /// <summary>
    /// Gets or sets the file modifier
    /// </summary>
    public string FileIdModifier = "A";

    /// <summary>
    /// Gets the record size
    /// </summary>
    public readonly int RecordSize = 94;

    /// <summary>
    /// Gets the blocking factor
    /// </summary>
    public readonly int BlockingFactor = 10;

    /// <summary>
    /// Gets the format code <see cref="https://en.wikipedia.org/wiki/Automated_Clearing_House#Container_.2F_envelope_structure_.28file_control.29"/>
    /// </summary>
    public readonly int FormatCode = 1;

    /// <summary>
    /// Gets or sets the name of the immediate destination <see cref="https://en.wikipedia.org/wiki/Automated_Clearing_House#Container_.2F_envelope_structure_.28file_control.29"/>
    /// </summary>
    public string ImmediateDestinationName = string.Empty;

    /// <summary>
    /// Gets or sets the name of the immediate origin <see cref="https://en.wikipedia.org/wiki/Automated_Clearing_House#Container_.2F_envelope_structure_.28file_control.29"/>
    /// </summary>
    public string ImmediateOriginName = string.Empty;

    /// <summary>
    /// Gets or sets the reference code <see cref="https://en.wikipedia.org/wiki/Automated_Clearing_House#Container_.2F_envelope_structure_.28file_control.29"/>
    /// </summary>
    public string ReferenceCode = string.Empty;

    // not configurable

    /// <summary>
    /// Initializes a new record type code that is hard-coded to 1.
    /// Represent the start of the Header of an ACH file <see cref="https://en.wikipedia.org/wiki/Automated_Clearing_House#Container_.2F_envelope_structure_.28file_control.29"/>
    /// </summary>
    public readonly int RecordTypeCode = 1;

    #endregion Public Fields

    #region Public Methods

    /// <summary>
    /// Builds the file header
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
        // Fields are written in a fixed order without separators, so each width must hold for
        // later fields to keep their columns.
        var sb = new StringBuilder(94);
        sb.Append(RecordTypeCode);
        sb.Append(PriorityCode.ToString().TrimAndPadLeft(2, '0')); //2 characters, padded left and zero, to indicate highest priority
        sb.Append(ImmediateDestination.TrimAndPadLeft(10, ' ')); //10 characters, padded left and empty, originating financial institution
        sb.Append(ImmediateOrigin.TrimAndPadLeft(10, ' ')); //10 characters, padded left and empty, receiving bank ID
        // Date and time come from one value, which defaults to the UTC time when the header was
        // created, not when it is written.
        sb.Append(FileCreationDateTime.ToString("yyMMdd")); //6 characters, yymmdd format, file creation date, (2018-09-25 22:21:58.501 +00:00, 180925)
        sb.Append(FileCreationDateTime.ToString("HHmm")); //4 characters, hhmm format, file creation time, (2018-09-25 22:21:58.501 +00:00, 2221)
        // Only the first character of FileIdModifier is kept, and null or empty writes a space.
        sb.Append(TrimAndPad.TrimAndPadRight(FileIdModifier, 1)); //1 character, ascii character, file id modifier "A", "B", "c", "1", ...
        sb.Append(RecordSize.ToString().TrimAndPadLeft(3, '0')); //3 characters, ("094", "80", )
        // Appended without padding, so only a two-digit value keeps the following fields in place.
        sb.Append(BlockingFactor); //2 characters,
        // Appended without padding, so it must stay one digit.
        sb.Append(FormatCode); //1 character,
        // Names and the reference code are cut or space-padded to their exact widths, so a long
        // value is truncated and never shifts later fields.
        sb.Append(TrimAndPad.TrimAndPadRight(ImmediateDestinationName, 23)); //23 characters, padded right and empty, immediate destination
        sb.Append(TrimAndPad.TrimAndPadRight(ImmediateOriginName, 23)); //23 characters, padded right and empty, immediate Origin
        sb.Append(TrimAndPad.TrimAndPadRight(ReferenceCode, 8)); //8 characters, padded right and empty, immediate origin code
        // AppendLine adds Environment.NewLine after the fields, so the line ending depends on the
        // platform.
        sb.AppendLine();
        return sb.ToString();
    }

    #endregion Public Methods
}
