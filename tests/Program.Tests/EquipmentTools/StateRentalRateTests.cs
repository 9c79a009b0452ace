using Galteza.Data.Common;
using WelraBex.Modules.Equipment;
using Xunit;

namespace Program.Tests.EquipmentTools;

/// <summary>
/// Update State Rental Rates (UpdateStateRentalRateViewModel): picking a year reads that year's state rate file from the
/// program's common data folder, and typing an equipment state code proposes that code's rate from it as the new
/// regular and state rate, which the update then writes to that code's equipment. The file is written
/// here; one already there is put back, and folders the test makes are removed.
/// </summary>
// Joins the collection of the other tests that make and remove the common data folder.
[Collection("AppSettings")]
public class StateRentalRateTests
{
    [Fact]
    public async Task A_state_code_proposes_its_rate_from_the_chosen_years_file()
    {
        var folder = Path.Combine(GaltezaLocalFilePaths.CommonAppDataPath, "EquRentalRates");
        var file = Path.Combine(folder, "StateRentalRates2025.ini");
        var madeFolders = new[] { folder, GaltezaLocalFilePaths.CommonAppDataPath }.Where(f => !Directory.Exists(f)).ToList();
        var kept = File.Exists(file) ? await File.ReadAllBytesAsync(file) : null;
        Directory.CreateDirectory(folder);
        try
        {
            // Amounts lined up in a column: a code is followed by several spaces.
            await File.WriteAllTextAsync(file, "; 2025 state rental rates\r\nA100     125.50\r\nA2050    88.00\r\n");
            // The window's load lists the years from the file names (after opening its SQL Server connection from the
            // settings, which isn't here); 2025 is picked from that list, then a code typed.
            var vm = new UpdateStateRentalRateViewModel();
            vm.SelectedEquRentalYear = 2025;
            vm.StateCode = "A100";

            Assert.Equal(((decimal?)125.50m, (decimal?)125.50m), (vm.NewRegularRate, vm.NewStateRate));
        }
        finally
        {
            if (kept is not null)
                await File.WriteAllBytesAsync(file, kept);
            else
                File.Delete(file);
            foreach (var made in madeFolders.Where(f => !Directory.EnumerateFileSystemEntries(f).Any()))
                Directory.Delete(made);
        }
    }

    // The equipment questionnaire file (EquipmentQuestionnaireCalcViewModel) writes each amount in fixed,
    // zero-filled places; a loss on disposal keeps its minus sign.
    [Theory]
    [InlineData(-1234.56, "-001234")]
    [InlineData(1234.56, "0001234")]
    public void Questionnaire_file_amounts_keep_their_sign(double amount, string written)
    {
        var format = typeof(EquipmentQuestionnaireCalcViewModel).GetMethod("FormatDecimal", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)!;
        Assert.Equal(written, format.Invoke(null, [(decimal?)(decimal)amount, 7]));
    }
}
