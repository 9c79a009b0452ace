/*
 * Builds the text of an electronic W-2 file by appending record strings in a fixed nesting order.
 * The RA submitter record comes first. Each employer then adds its RE record, every RW employee
 * record followed by that employee's RS state records, and the employer's total record. The RF
 * final record comes last.
 */
using System.Text;
using Galteza.Data.CustomData;

namespace WelraBex.Modules.Payroll;

public class W2ElectronicFile
{
    public RaRecord SubmitterRaRecord { get; set; } = new();

    public ICollection<ReRecord> EmployerRecords { get; set; } = [];

    public RfRecord FinalRecord { get; set; } = new();

    /// <summary>
    /// Append(object) uses each record's ToString. No separators are inserted, so each record's
    /// ToString must supply its own line ending and field layout.
    /// </summary>
    public string GenerateEfW2File()
    {
        var sb = new StringBuilder();

        sb.Append(SubmitterRaRecord);

        foreach (var employer in EmployerRecords)
        {
            sb.Append(employer);

            foreach (var employee in employer.EmployeeRwRecords)
            {
                sb.Append(employee);
                foreach (var state in employee.EmployeeRsRecords) sb.Append(state);
            }

            // Each employer's total record follows all of that employer's employee and state
            // records.
            sb.Append(employer.TotalRecord);
        }

        sb.Append(FinalRecord);

        return sb.ToString();
    }
}
