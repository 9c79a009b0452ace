using System.Text;
using Galteza.Data.Extensions;

namespace WelraBex.Common;

/// <summary>
/// Contains both the Batch Header Record and Batch Control Record <see cref="https://en.wikipedia.org/wiki/Automated_Clearing_House#Batch_header.2Fcontrol"/>
/// </summary>
public partial class BatchHeader
{
    #region Public Properties

    /// <summary>
    /// Gets or sets the service class code <see cref="https://en.wikipedia.org/wiki/Automated_Clearing_House#Batch_header.2Fcontrol"/>
    /// </summary>
    public ServiceClassCode ServiceClassCode { get; set; } = ServiceClassCode.MixedCreditsDebits;

    /// <summary>
    /// Gets or sets the company name <see cref="https://en.wikipedia.org/wiki/Automated_Clearing_House#Batch_header.2Fcontrol"/>
    /// </summary>
    public string CompanyName { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the company discretionary data - up to 20 characters only <see cref="https://en.wikipedia.org/wiki/Automated_Clearing_House#Batch_header.2Fcontrol"/>
    /// </summary>
    public string CompanyDiscretionaryData { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the company identification <see cref="https://en.wikipedia.org/wiki/Automated_Clearing_House#Batch_header.2Fcontrol"/>
    /// </summary>
    public string CompanyId { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the standard entry class code <see cref="https://en.wikipedia.org/wiki/Automated_Clearing_House#Batch_header.2Fcontrol"/>
    /// </summary>
    public StandardEntryClassCode StandardEntryClass { get; set; } = StandardEntryClassCode.Internet;

    /// <summary>
    /// Gets or sets the company entry description <see cref="https://en.wikipedia.org/wiki/Automated_Clearing_House#Batch_header.2Fcontrol"/>
    /// </summary>
    public string CompanyEntryDescription { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the company descriptive date - possibly the date the money should be available <see cref="https://en.wikipedia.org/wiki/Automated_Clearing_House#Batch_header.2Fcontrol"/>
    /// </summary>
    public DateTime CompanyDescriptiveDate { get; set; } = DateTime.UtcNow;

    /// <summary>
    /// Gets or sets the effective entry date <see cref="https://en.wikipedia.org/wiki/Automated_Clearing_House#Batch_header.2Fcontrol"/>
    /// </summary>
    public DateTime EffectiveEntryDate { get; set; } = DateTime.UtcNow;

    /// <summary>
    /// Gets or sets the batch number
    /// </summary>
    public int BatchNumber { get; set; }

    #endregion Public Properties

    #region Public Methods

    /// <summary>
    /// Builds the file header
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
        // Fields go in a fixed order without separators, so each value must match its width to
        // keep later columns aligned.
        var sb = new StringBuilder(94);
        sb.Append(RecordTypeCode); //1 character, 5=batch header
        // The enum's numeric value is written unpadded, so it must be three digits to fill the
        // field.
        sb.Append((int)ServiceClassCode); //3 characters, right padded (220 ach entries only, 200 mixed debits and credits, 225 debits only)
        sb.Append(CompanyName.TrimAndPadRight(16)); //16 characters, right padded
        sb.Append(CompanyDiscretionaryData.TrimAndPadRight(20)); //20 characters, right padded
        // The batch control also writes CompanyId as it stands, so its length affects both
        // records.
        sb.Append(CompanyId.TrimAndPadLeft(10, ' ')); //10 characters, left padded (* must be unique or odfi rejects, wT=US, CCD =40031, "1250028450")
        // This writes the class's three-letter code (WEB for Internet), not a number.
        sb.Append(StandardEntryClass.ToString()); //3 characters, standard entry class code (ARC, BOC, CCD, TEL, WEB)
        sb.Append(CompanyEntryDescription.TrimAndPadRight(10)); //10 characters, right padded, company entry description
        // Both dates default to the UTC time the header object was created and are written with a
        // two-digit year.
        sb.Append(CompanyDescriptiveDate.ToString(("yyMMdd"))); //6 characters, yymmdd
        sb.Append(EffectiveEntryDate.ToString("yyMMdd")); //6 characters, yymmdd
        // Both of these defaults come from shared constants and are written as they stand, without
        // padding.
        sb.Append(SettlementDate); //3 character, spaces, date set by odfi
        sb.Append(OriginatorStatusCode); //1 character
        sb.Append(Constants.ZeroString); //8 characters, odfi id, set when the entry detail records are placed into the ach network
        // Generate overwrites BatchNumber with the batch's 1-based position in the file before
        // writing.
        sb.Append(BatchNumber.ToString().TrimAndPadLeft(7, '0')); //7 characters, left padded 0, unique sequential number serving as entry trace number: 0000001, 0000002, ...
        sb.AppendLine();
        return sb.ToString();
    }

    #endregion Public Methods

    #region Internal Properties

    /// <summary>
    /// Gets or sets SettlementDate/Julian date
    /// </summary>
    internal string SettlementDate { get; set; } = Constants.SpaceString;

    /// <summary>
    /// Gets or sets OriginatorStatusCode - ODFI (Origination Depository Financial Institution) Holidays are 2, all other are 1
    /// </summary>
    internal string OriginatorStatusCode { get; set; } = Constants.PrimaryString;

    #endregion  Internal Properties

    #region Fields

    // Record Data
    /// <summary>
    /// Gets the record type codes, REQUIRED
    /// </summary>
    readonly int RecordTypeCode = 5;
    #endregion Fields
}
