/*
 * Renders the RV record: "RV" followed by the supplemental text requested as 510 characters filled
 * with spaces on the left, which makes 512 characters before the newline.
 */
using System.Text;
using Galteza.Data.Extensions;

namespace Galteza.Data.CustomData;

public class RvRecord
{
    public const string RecordIdentifier = "RV";
    public string SupplementalData { get; set; }

    public override string ToString()
    {
        var builder = new StringBuilder(512);

        builder.Append(RecordIdentifier); // fixed value
        builder.Append(SupplementalData.TrimAndPadLeft(510,' '));
        builder.AppendLine();
        return builder.ToString();
    }
}
