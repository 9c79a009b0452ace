/*
 * Renders the RF record: "RF", five spaces, the RW-record count requested as nine zero-filled
 * characters, and 496 spaces, which makes 512 characters before the newline.
 */
using System.Text;
using Galteza.Data.Extensions;

namespace Galteza.Data.CustomData;

public class RfRecord
{
    public const string RecordIdentifier = "RF";
    public int NumberofRwRecords { get; set; }

    public override string ToString()
    {
        var builder = new StringBuilder(512);

        builder.Append(RecordIdentifier); // fixed value
        builder.Append(" ".PadLeft(5));
        builder.Append(NumberofRwRecords.ToString().TrimAndPadLeft(9,'0'));
        builder.Append(" ".PadLeft(496));
        builder.AppendLine();
        return builder.ToString();
    }
}
