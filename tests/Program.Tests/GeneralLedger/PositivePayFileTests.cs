/*
 * Drives DoThePositivePay on a view model made without its constructor. The bank account and
 * selected checks are set directly, and the private _sw writer is pointed at a memory stream. The
 * written text is then split into one string per record, and every check is dated 5 March 2024.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Galteza.Data.Enums;
using Galteza.Data.Tables;
using WelraBex.Modules.GeneralLedger;
using Xunit;

namespace Program.Tests.GeneralLedger;

/// <summary>
/// The positive pay file gets one record per selected check in the layout of the bank account's
/// positive pay type.
/// </summary>
public class PositivePayFileTests
{
    private static string[] Records(PositivePayTypes type, params BankRecTransactions[] checks)
    {
        var vm = (PositivePayViewModel)RuntimeHelpers.GetUninitializedObject(typeof(PositivePayViewModel));
        vm.BankAccount = new BankAccountInfo { AccountNumber = "1234567890", PositivePayMisc = "04X", PositivePayType = (int)type };
        vm.SelectedTransactions = new ObservableCollection<object>(checks);

        using var stream = new MemoryStream();
        var writer = new StreamWriter(stream);
        typeof(PositivePayViewModel).GetField("_sw", BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(vm, writer);
        typeof(PositivePayViewModel).GetMethod("DoThePositivePay", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(vm, null);
        // StreamWriter buffers its output, so without this flush the stream could still be empty
        // when it is read.
        writer.Flush();

        var text = System.Text.Encoding.UTF8.GetString(stream.ToArray());
        // RemoveEmptyEntries drops the empty piece that follows the final newline.
        return text.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
    }

    private static BankRecTransactions Check(string number, decimal amount, string payTo) =>
        new() { CheckNumber = number, Amount = amount, CheckDate = new DateTime(2024, 3, 5), PayTo = payTo };

    [Fact]
    public void Huntington_records_are_fixed_width_with_zero_filled_number_and_amount()
    {
        var record = Assert.Single(Records(PositivePayTypes.Huntington, Check("4711", 12.5m, "Smith, John Road Supply Company")));

        Assert.Equal(80, record.Length);
        // Traced: check 4711 becomes 0000004711, 12.50 becomes 0000001250 in cents, and the date
        // becomes 030524. The payee loses its comma and is cut to 20 characters.
        Assert.Equal("C04X001234567890 RA 00000047110000001250030524Smith John Road Supp", record.TrimEnd());
    }

    [Fact]
    public void Chase_records_are_comma_separated_with_commas_taken_out_of_the_payee()
    {
        var records = Records(PositivePayTypes.Chase, Check("100", 1500m, "Acme, Inc."), Check("101", 7.25m, "Bob"));

        // Each record holds the account, check number, amount with two decimals, date as
        // MM/dd/yyyy, the payee without commas and a closing I. Two empty fields sit where shown.
        Assert.Equal(new[] { "1234567890,100,1500.00,03/05/2024,,Acme Inc.,,I", "1234567890,101,7.25,03/05/2024,,Bob,,I" }, records);
    }
}
