/*
 * Builds ACH files in code and checks the fixed-width text that AchFile.Generate writes.
 * TwoEntryFile makes one batch with a savings credit and a checking debit of equal amounts. The
 * tests check record lengths, record type order, filler to a full block, and the counts, hashes
 * and totals in the batch and file control records. The last test calls the vendor ACH view
 * model's BuildAchFileForVendor by reflection in prenote mode. It checks the entry transaction
 * codes that come from the prefixes on the routing numbers.
 */
using System.Reflection;
using Galteza.Data.Enums;
using Galteza.Data.Tables;
using WelraBex.Common;
using WelraBex.Modules.Payables;
using Xunit;

namespace Program.Tests.Shell;

public class AchFileTests
{
    /// <summary>
    /// Each entry's trace number is the 8-digit originating DFI id plus a sequence digit, so they
    /// end 1 and 2.
    /// </summary>
    private static AchFile TwoEntryFile()
    {
        var file = new AchFile
        {
            Header = new FileHeader
            {
                ImmediateDestination = "0123456789",
                ImmediateOrigin = "1234567890",
                ImmediateDestinationName = "BANK",
                ImmediateOriginName = "CITY",
                ReferenceCode = "REF",
            },
        };
        var batch = new Batch
        {
            Header = new BatchHeader
            {
                CompanyName = "CITY",
                CompanyId = "1234567890",
                EntryDescription = "PAYROLL",
                StandardEntryClassCode = "PPD",
                OriginatingDfiIdentification = "12345678",
            },
        };
        // A savings credit and a checking debit: the totals must count every credit and debit code.
        batch.Entries.Add(new EntryDetail
        {
            TransactionCode = TransactionCode.SavingCredit, ReceivingDfiIdentification = "123456789",
            DfiAccountNumber = "111", IndividualName = "SMITH", IndividualIdentificationNumber = "0001",
            Amount = 150.25m, TraceNumber = "12345678" + "1",
        });
        // The debit has the same amount as the credit, so the control records show equal debit and
        // credit totals of 15025 cents.
        batch.Entries.Add(new EntryDetail
        {
            TransactionCode = TransactionCode.CheckingDebit, ReceivingDfiIdentification = "987654321",
            DfiAccountNumber = "222", IndividualName = "CITY", IndividualIdentificationNumber = "000",
            Amount = 150.25m, TraceNumber = "12345678" + "2",
        });
        file.Batches.Add(batch);
        return file;
    }

    [Fact]
    public void Generate_WritesBlocksOf94CharacterRecords()
    {
        var lines = TwoEntryFile().Generate().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);

        // Records 1, 5, 6, 6, 8 and 9 make six lines. Four filler rows bring the file to a full
        // block of ten.
        Assert.Equal(10, lines.Length); // 6 records and 4 filler rows
        Assert.All(lines, l => Assert.Equal(94, l.Length));
        Assert.Equal(new[] { '1', '5', '6', '6', '8', '9' }, lines[..6].Select(l => l[0]));
        // The batch header carries the Standard Entry Class code at zero-based offset 50. Its last
        // seven characters are the batch number, 0000001.
        Assert.Equal("PPD", lines[1].Substring(50, 3));
        Assert.Equal("0000001", lines[1][^7..]);
    }

    [Fact]
    public void Controls_CarryTotalsAndHashOfBothEntries()
    {
        var lines = TwoEntryFile().Generate().Split(Environment.NewLine);
        var batchControl = lines[4];
        var fileControl = lines[5];

        Assert.Equal("200", batchControl.Substring(1, 3));           // debits and credits
        Assert.Equal("000002", batchControl.Substring(4, 6));         // entries
        // The entry hash adds the first eight digits of each receiving routing number: 12345678 +
        // 98765432 = 111111110, padded to ten digits.
        Assert.Equal("0111111110", batchControl.Substring(10, 10));  // entry hash: 12345678 + 98765432
        // Amounts are written in cents: 150.25 becomes 15025, zero-padded to twelve digits.
        Assert.Equal("000000015025", batchControl.Substring(20, 12)); // debits
        Assert.Equal("000000015025", batchControl.Substring(32, 12)); // credits
        Assert.Equal("12345678", batchControl.Substring(79, 8));

        Assert.Equal("000001", fileControl.Substring(1, 6));          // batches
        // The block count is one because the ten lines fill exactly one block.
        Assert.Equal("000001", fileControl.Substring(7, 6));          // blocks
        Assert.Equal("00000002", fileControl.Substring(13, 8));       // entries
        Assert.Equal("0111111110", fileControl.Substring(21, 10));
        Assert.Equal("000000015025", fileControl.Substring(31, 12));
        Assert.Equal("000000015025", fileControl.Substring(43, 12));
    }

    [Fact]
    public void VendorPrenote_UsesThePrenoteCreditCodes()
    {
        // The vendor ACH window in prenote mode with a checking and a savings vendor selected.
        var vm = new CreateVendorAchFileViewModel
        {
            AchEffDate = new DateTime(2030, 1, 15),
            SelectedVendorsForPrenote =
            [
                new VendFile { VndCode = "ACME", VndName = "Acme Supply", VndRoutingNbr = "C021000021", VndAccountNbr = "55501" },
                new VendFile { VndCode = "BOLT", VndName = "Bolt Works", VndRoutingNbr = "S011000015", VndAccountNbr = "66602" },
            ],
        };
        var bank = new BankAccountInfo
        {
            ImmediateDestination = "0123456789", ImmediateOrigin = "1234567890", ImmediateDestinationName = "FIRST BANK",
            ImmediateOriginName = "CITY", ReferenceCode = "REF", CompanyName = "CITY", CompanyIdentification = "1234567890",
            OriginatingDfiIdentification = "12345678", RoutingNumberOfAchOperator = "07200001",
        };

        // BuildAchFileForVendor is non-public, so the test reaches it by reflection and
        // deconstructs its Tuple into the file, the total amount and the entry count.
        var (file, total, count) = (Tuple<AchFile, decimal, int>)typeof(CreateVendorAchFileViewModel)
            .GetMethod("BuildAchFileForVendor", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(vm, [bank, (int)PrenoteModeEnum.Prenote])!;
        var entries = file.Generate().Split(Environment.NewLine).Where(l => l.StartsWith('6')).ToList();

        Assert.Equal((0m, 2), (total, count));
        // The 'C' and 'S' routing prefixes choose prenote codes 23 and 33. After the code comes
        // the 9-digit routing number with the prefix stripped. The total is 0 because prenotes
        // carry no money.
        Assert.Equal(["623021000021", "633011000015"], entries.Select(e => e[..12]));
    }
}
