/*
 * Imports fuel purchase readings from a file laid out by one of several fuel system definitions
 * and posts them as inventory journal entries and equipment meter readings. OnLoadedAsync reads
 * the fuel system layouts from an XML file, loads the equipment, inventory and GL account data,
 * and restores the last saved settings. ImportReadingsAsync checks the selected layout and
 * accounts, then parses the chosen file in two passes. The first pass turns each row into a
 * FuelRead or a line error. The second pass drops already-posted rows and fills in accounts,
 * prices and amounts. PostReadingsAsync reads the readings list and the fuel system stored by the
 * last import, builds paired journal rows and meter updates, and saves them in one database
 * transaction.
 */
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Controllers;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using WelraBex.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using Microsoft.VisualBasic.FileIO;
using WahooORM;
using Microsoft.Win32;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace WelraBex.Modules.Equipment
{
    public partial class ImportFuelReadingsViewModel : GaltezaBaseViewModel
    {
        /// <summary>
        /// Rows shown to the user and read by PostReadingsAsync. It also holds rows that failed
        /// validation but carry a mileage or hours value, so their meters can still be posted;
        /// IsValidPost tells the two kinds apart.
        /// </summary>
        public SynchronizedObservableCollection<FuelRead> FuelReadingsToImport { get; } = new();
        /// <summary>
        /// One entry per rejected or partly bad row, keyed by file line number; a row can appear
        /// here and still be posted, for example when only its mileage failed to parse.
        /// </summary>
        public SynchronizedObservableCollection<MeterReadingErrorMsg> FuelReadingErrors { get; } = new();
        /// <summary>
        /// Filled once by OnLoadedAsync from the FuelSystems XML file, one entry per FuelSystem
        /// row.
        /// </summary>
        public ObservableCollection<FuelSystem> FuelSystems { get; } = new();

        /// <summary>
        /// Set by ImportReadingsAsync once a file is chosen and read by PostReadingsAsync, so
        /// posting follows the layout the readings were parsed with even if SelectedFuelSystem
        /// changes in between.
        /// </summary>
        private FuelSystem? _importedFuelSystem;
        /// <summary>
        /// Source of the DFE, ICA and inventory credit accounts resolved during import; only the
        /// two-argument constructor assigns it, and OnLoadedAsync loads its data.
        /// </summary>
        private readonly GlAcctData _glAcctData;
        /// <summary>
        /// Equipment rows (EquipmenId, Code, FuelSystemCode) loaded in OnLoadedAsync and searched
        /// for each file row's equipment number.
        /// </summary>
        private readonly WahooTable<Equipmen> _equCodeTable = new();
        /// <summary>
        /// Inventory rows loaded in OnLoadedAsync; searched by Code, or by ManufactureNbr for
        /// inventory code types 5 and 6, and supplies CreditAcctId and FixedSellPrice.
        /// </summary>
        private readonly WahooTable<Inventor> _invTable = new();
        private readonly ILogger<ImportFuelReadingsViewModel>? _logger;
        /// <summary>
        /// Loaded on the first import whose inventory code type is 1 to 3 and then kept for later
        /// imports, because the load is skipped while it already has rows.
        /// </summary>
        private readonly WahooTable<Address> _addressTable = new();

        /// <summary>
        /// Effective date for every posting when UseDatesFromData is false; the ICA total rows
        /// always use it, whatever UseDatesFromData is set to.
        /// </summary>
        [ObservableProperty]
        public partial DateTime EffDate { get; set; } = DateTime.Today;
        /// <summary>
        /// When true, each reading posts on its own file date and the dates are checked one by one
        /// against the fiscal year; saved as bit value 1 of the stored settings.
        /// </summary>
        [ObservableProperty]
        public partial bool UseDatesFromData { get; set; }

        /// <summary>
        /// When true, the latest mileage and hours per equipment are written as meter readings;
        /// saved as bit value 2 of the stored settings.
        /// </summary>
        [ObservableProperty]
        public partial bool PostMeterReadings { get; set; }

        /// <summary>
        /// Computed from the collection, which raises no change for this property, so each method
        /// that changes the list calls OnPropertyChanged(nameof(CanPost)) itself.
        /// </summary>
        public bool CanPost => FuelReadingsToImport.Count > 0;

        /// <summary>
        /// Prefills the open-file dialog with the last file chosen; cleared after a successful
        /// post.
        /// </summary>
        [ObservableProperty]
        public partial string? FileName { get; set; }

        [ObservableProperty]
        public partial string JournalDescription { get; set; } = string.Empty;

        /// <summary>
        /// Layout used by the next import; OnLoadedAsync restores it from the Id saved in the
        /// settings.
        /// </summary>
        [ObservableProperty]
        public partial FuelSystem? SelectedFuelSystem { get; set; }

        public ImportFuelReadingsViewModel()
        {
        }

        /// <summary>
        /// Chains to the parameterless constructor first, then stores the injected account data and
        /// logger.
        /// </summary>
        public ImportFuelReadingsViewModel(GlAcctData glAcctData, ILogger<ImportFuelReadingsViewModel> logger) : this()
        {
            _glAcctData = glAcctData;
            _logger = logger;
        }

        /// <summary>
        /// The generated command is enabled only while UserCanEdit is true; each import replaces
        /// the readings and errors from the previous one.
        /// </summary>
        [RelayCommand(CanExecute = nameof(UserCanEdit))]
        private async Task ImportReadingsAsync()
        {
            // Returns without a message when the user lacks edit rights.
            if (!UserCanEdit) return;

            // Copied to a local so that every check and parse below uses the same layout across
            // the awaits.
            var fuelSystem = SelectedFuelSystem;
            if (fuelSystem is null)
            {
                CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, "Select a fuel system to import fuel readings from.", "No Fuel System Selected", 
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return;
            }

            try
            {
                // Layout checks throw, so the outer catch logs the problem and shows the generic
                // import error instead of a specific message.
                if (fuelSystem.EquCode.StartPos < 0) throw new Exception("Fuel system has equipment code start < 0 or undefined");
                if (fuelSystem.Qty.StartPos < 0) throw new Exception("Quantity start is < 0");
                // Price is optional: when it is null the lifted comparison is false, so a missing
                // price field passes this check.
                if (fuelSystem.Price?.StartPos < 0) throw new Exception("Price start is < 0");
                // Type 1 builds the lookup code from the site field, so it cannot run without a
                // site position.
                if (fuelSystem?.InvCodeType == 1 && (fuelSystem.Site is null || fuelSystem.Site.Value.StartPos < 0))
                    throw new Exception("Inventory code type 1 requires a site position to be defined");
                // Without an inventory code position, every row must use the fixed
                // SpecificInvCode.
                if (fuelSystem.InvCode.StartPos < 0 && string.IsNullOrEmpty(fuelSystem.SpecificInvCode))
                    throw new Exception("Specific inventory code required if inventory code start is undefined");

                // Checks only that at least one DFE account exists before the file dialog opens;
                // each equipment's own DFE account is resolved per row later.
                if (!_glAcctData.AccountTable.Rows.Any(gla => string.Equals(gla.AcctContent, "DFE", StringComparison.OrdinalIgnoreCase)))
                {
                    CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, 
                        "No direct fuel expense (DFE) account is set up. Cannot import without a DFE account.", 
                        "No DFE Account Set Up", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                    return;
                }

                // Credit card layouts post totals through an inventory clearing account, so that
                // account must resolve before any file is read.
                if (fuelSystem.TotalsToIca)
                {
                    // The default ICA account is the ICA-content account with the highest
                    // AccountLevel; MaxBy yields null when there is none, and every segment then
                    // falls back to null.
                    var maxIcaAcct = _glAcctData.AccountTable.Rows.Where(wh => string.Equals(wh.AcctContent, "ICA", StringComparison.OrdinalIgnoreCase))
                        .MaxBy(m => m.AccountLevel);
                    // Each of the eight segments is taken from the layout when it is non-empty and
                    // otherwise from the default account, so a layout may override only some
                    // segments.
                    var acct1 = !string.IsNullOrEmpty(fuelSystem.IcaAcct1) ? fuelSystem.IcaAcct1 : maxIcaAcct?.Acct1;
                    var acct2 = !string.IsNullOrEmpty(fuelSystem.IcaAcct2) ? fuelSystem.IcaAcct2 : maxIcaAcct?.Acct2;
                    var acct3 = !string.IsNullOrEmpty(fuelSystem.IcaAcct3) ? fuelSystem.IcaAcct3 : maxIcaAcct?.Acct3;
                    var acct4 = !string.IsNullOrEmpty(fuelSystem.IcaAcct4) ? fuelSystem.IcaAcct4 : maxIcaAcct?.Acct4;
                    var acct5 = !string.IsNullOrEmpty(fuelSystem.IcaAcct5) ? fuelSystem.IcaAcct5 : maxIcaAcct?.Acct5;
                    var acct6 = !string.IsNullOrEmpty(fuelSystem.IcaAcct6) ? fuelSystem.IcaAcct6 : maxIcaAcct?.Acct6;
                    var acct7 = !string.IsNullOrEmpty(fuelSystem.IcaAcct7) ? fuelSystem.IcaAcct7 : maxIcaAcct?.Acct7;
                    var acct8 = !string.IsNullOrEmpty(fuelSystem.IcaAcct8) ? fuelSystem.IcaAcct8 : maxIcaAcct?.Acct8;
                    var invAcctId = _glAcctData.GetAccountId(acct1, acct2, acct3, acct4, acct5, acct6, acct7, acct8);
                    // Stored on the shared FuelSystem object; PostReadingsAsync reads it through
                    // _importedFuelSystem for the CIC rows.
                    fuelSystem.IcaAcct = _glAcctData.GetGlAcctsFromId(invAcctId);
                    if (fuelSystem.IcaAcct is null)
                    {
                        CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow,
                        "This is a credit card fuel import and an account for the Inventory Clearing Account (ICA) is not present. Cannot continue.",
                        "No ICA Account Set Up", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                        return;
                    }
                }

                OpenFileDialog ofd = new OpenFileDialog()
                {
                    Title = "Choose a fuel system data file to import",
                    ClientGuid = FileDialogGuids.ImportFuelReadings,
                    CheckFileExists = true,
                    CheckPathExists = true,
                    Multiselect = false,
                };
                // A cancelled dialog returns through the finally block, which hides the busy
                // indicator and clears the suppression flags even though neither was set.
                if (!string.IsNullOrEmpty(FileName)) ofd.FileName = FileName;
                if (ofd.ShowDialog() != true) return;

                ShowBusy("Loading fuel data from file");
                FileName = ofd.FileName;
                _importedFuelSystem = fuelSystem;

                // Notifications stay off while both lists are rebuilt and are switched back on in
                // the finally block, whether the import finishes, returns or throws.
                FuelReadingsToImport.SuppressChangeNotifications = true;
                FuelReadingErrors.SuppressChangeNotifications = true;
                FuelReadingsToImport.Clear();
                FuelReadingErrors.Clear();

                // Divisor is 10 to the power QtyDecimals, for example 3 decimals gives 1000, so a
                // raw quantity of 12345 becomes 12.345; a null or zero setting leaves it at 1.
                decimal qtyDivisor = decimal.One;
                for (int p = fuelSystem.QtyDecimals ?? 0; p > 0; p--) qtyDivisor *= 10;

                // Only address codes starting with PV are read, matching the PV prefix that
                // inventory code types 1 to 3 put in front of the code they look up.
                if (_addressTable.Rows.Count == 0 && fuelSystem.InvCodeType is >= 1 and <= 3)
                {
                    WahooTableConfiguration(_addressTable);
                    await _addressTable.PrepareWahooQueryAndReadResults("SELECT Name, AddressCode FROM Address WHERE AddressCode LIKE 'PV%'");
                }

                // Year-day dates carry no year, so the file's creation time supplies it; other
                // layouts never read this value.
                var fileDate = fuelSystem.EffDateIsYearDay ? new FileInfo(ofd.FileName).CreationTime : DateTime.MinValue;
                List<FuelDataRow> fuelRows;
                // ToList drains the lazy reader while the stream is still open; a deferred
                // enumeration would run after the using block had disposed the stream.
                await using (var fuelStream = ofd.OpenFile())
                    fuelRows = ReadFuelDataFile(fuelStream, fuelSystem).ToList();
                // Drops trailing rows: with 10 rows and SkipEndRowCount 2 the last two go, and
                // when the file has fewer rows than SkipEndRowCount nothing is removed.
                if (fuelSystem.SkipEndRowCount > 0 && fuelRows.Count >= fuelSystem.SkipEndRowCount)
                    fuelRows.RemoveRange(fuelRows.Count - fuelSystem.SkipEndRowCount, fuelSystem.SkipEndRowCount);
                // Rows that pass the first pass are kept with their inventory record for the
                // duplicate and price pass below.
                var validFuelReads = new List<(FuelRead FuelRead, Inventor FuelInv)>();
                foreach (var fld in fuelRows)
                {
                    // Rows longer than the layout's Length are rejected with an error, not cut
                    // short.
                    if (fld.Length > fuelSystem.Length)
                    {
                        FuelReadingErrors.Add(new MeterReadingErrorMsg { LineNbr = fld.RowNumber, ErrorMessage = $"Record too long (got {fld.Length}, expected {fuelSystem.Length})" });
                        continue;
                    }
                    // When a record id is defined, rows whose text at RecordIdStart does not equal
                    // RecordIdValue are skipped silently, with no error and no row in the list.
                    if (fuelSystem.RecordIdStart != null && !string.Equals(fld.RawText.SafeSubstring(fuelSystem.RecordIdStart.Value, fuelSystem.RecordIdValue.Length), fuelSystem.RecordIdValue))
                    {
                        continue;
                    }

                    FuelRead newRead = new FuelRead { RowNbr = fld.RowNumber };

                    // The date field is as long as its format string, for example 8 characters for
                    // yyyyMMdd.
                    var dataFileDate = fld.GetAtPosition(fuelSystem.EffDateStart, fuelSystem.EffDateFormat.Length);
                    DateTime dataFileDateTime;
                    if (fuelSystem.EffDateIsYearDay)
                    {
                        // Non-numeric, zero and negative year days are rejected before a year is
                        // chosen.
                        if (!int.TryParse(dataFileDate, out var fileYearDay) || fileYearDay < 1)
                        {
                            FuelReadingErrors.Add(new MeterReadingErrorMsg { LineNbr = fld.RowNumber, ErrorMessage = $"Invalid year day: {dataFileDate}" });
                            continue;
                        }
                        // A day past 181 in a file created in January is taken as last year: a
                        // file created 2024-01-03 with day 365 gives 2023, with day 2 gives 2024.
                        var year = fileYearDay > 181 && fileDate.Month == 1 ? fileDate.Year - 1 : fileDate.Year;
                        // 365 or 366 depending on the chosen year, so day 366 is accepted only in
                        // leap years.
                        var maxYearDay = new DateTime(year, 12, 31).DayOfYear;
                        if (fileYearDay > maxYearDay)
                        {
                            FuelReadingErrors.Add(new MeterReadingErrorMsg { LineNbr = fld.RowNumber, ErrorMessage = $"Invalid year day: {dataFileDate}" });
                            continue;
                        }
                        // Day 1 is January 1; for example day 60 of 2024 gives February 29.
                        dataFileDateTime = new DateTime(year, 1, 1).AddDays(fileYearDay - 1);
                    }
                    else if (!DateTime.TryParseExact(dataFileDate, fuelSystem.EffDateFormat, System.Globalization.DateTimeFormatInfo.InvariantInfo, System.Globalization.DateTimeStyles.None,
                        out dataFileDateTime))
                    {
                        // The exact parse uses the invariant culture, so the text must match
                        // EffDateFormat character for character.
                        FuelReadingErrors.Add(new MeterReadingErrorMsg { LineNbr = fld.RowNumber, ErrorMessage = $"Invalid date: {dataFileDate}" });
                        continue;
                    }
                    // Only the date part is kept, so a time in the file never affects posting or
                    // duplicate matching.
                    newRead.Date = dataFileDateTime.Date;

                    // The trimmed equipment number is matched case-insensitively against
                    // FuelSystemCode or Code, as EquCodeIsFuelSystemCode selects.
                    var dataFileEquNbr = fld.GetFixedField(fuelSystem.EquCode).Trim();
                    var fuelEqu = _equCodeTable.Rows.FirstOrDefault(fuelSystem.EquCodeIsFuelSystemCode ? fd => dataFileEquNbr.Equals(fd.FuelSystemCode, StringComparison.OrdinalIgnoreCase)
                        : fd => dataFileEquNbr.Equals(fd.Code, StringComparison.OrdinalIgnoreCase));
                    if (fuelEqu is null)
                    {
                        FuelReadingErrors.Add(new MeterReadingErrorMsg { LineNbr = fld.RowNumber, ErrorMessage = $"Fuel system truck {dataFileEquNbr} not found in equipment list" });
                        continue;
                    }
                    newRead.Equ = fuelEqu;

                    // A bad mileage or hours value only adds an error; the row goes on and can
                    // still post its fuel, just without that meter value.
                    if (fuelSystem.Mileage != null)
                    {
                        var mileageStr = fld.GetFixedField(fuelSystem.Mileage.Value);
                        if (decimal.TryParse(mileageStr, out var newMileage))
                            newRead.Mileage = newMileage;
                        else
                        {
                            FuelReadingErrors.Add(new MeterReadingErrorMsg { LineNbr = fld.RowNumber, ErrorMessage = $"Mileage reading is not a valid number ({mileageStr})" });
                        }
                    }

                    if (fuelSystem.Hours != null)
                    {
                        var hoursStr = fld.GetFixedField(fuelSystem.Hours.Value);
                        if (decimal.TryParse(hoursStr, out var newHours))
                            newRead.Hours = newHours;
                        else
                        {
                            FuelReadingErrors.Add(new MeterReadingErrorMsg { LineNbr = fld.RowNumber, ErrorMessage = $"Hours reading is not a valid number ({hoursStr})" });
                        }
                    }

                    // The finally below runs on every continue in this block, so any rejected row
                    // that already has a meter value is still listed.
                    try
                    {
                        // The DFE account is resolved per equipment code at the system equipment
                        // level; a missing one rejects the row.
                        newRead.DfeAcct = _glAcctData.GetAccountFromContent("DFE", fuelEqu.Code, AppSettings.SysEquipmentLevel);
                        if (newRead.DfeAcct is null)
                        {
                            FuelReadingErrors.Add(new MeterReadingErrorMsg { LineNbr = fld.RowNumber, ErrorMessage = $"No DFE account is set up for equipment {fuelEqu.Code}" });
                            continue;
                        }

                        var qtyStr = fld.GetFixedField(fuelSystem.Qty);
                        if (!decimal.TryParse(qtyStr, out var newQty))
                        {
                            FuelReadingErrors.Add(new MeterReadingErrorMsg { LineNbr = fld.RowNumber, ErrorMessage = $"Quantity is not a valid number ({qtyStr})" });
                            continue;
                        }
                        // A null QtyDecimals makes this comparison false, so the quantity is used
                        // as read.
                        if (fuelSystem.QtyDecimals > 0) newQty /= qtyDivisor;
                        // Rounds to cents away from zero, for example 12.345 becomes 12.35.
                        if (fuelSystem.QtyShouldRound) newQty = decimal.Round(newQty, 2, MidpointRounding.AwayFromZero);
                        newRead.Qty = newQty;

                        // When the layout has no price field, the price stays unset here and the
                        // second pass fills it from the inventory data.
                        if (fuelSystem.Price != null)
                        {
                            var priceStr = fld.GetFixedField(fuelSystem.Price.Value);
                            if (!decimal.TryParse(priceStr, out var newPrice))
                            {
                                FuelReadingErrors.Add(new MeterReadingErrorMsg { LineNbr = fld.RowNumber, ErrorMessage = $"Price from file is not a valid number ({priceStr})" });
                                continue;
                            }
                            if (fuelSystem.PriceShouldRound) newPrice = decimal.Round(newPrice, 2, MidpointRounding.AwayFromZero);
                            newRead.Price = newPrice;
                        }

                        // Site, driver and merchant are kept as read, untrimmed; site feeds
                        // inventory code types 1 and 6.
                        if (fuelSystem.Site != null) newRead.Site = fld.GetFixedField(fuelSystem.Site.Value);
                        if (fuelSystem.Driver != null) newRead.Driver = fld.GetFixedField(fuelSystem.Driver.Value);
                        if (fuelSystem.Merchant != null) newRead.Merchant = fld.GetFixedField(fuelSystem.Merchant.Value);
                        // Amount is parsed with the invariant culture, and a failed parse is
                        // ignored without an error, leaving the amount to be computed from
                        // quantity and price later.
                        if (fuelSystem.Amount != null && decimal.TryParse(fld.GetFixedField(fuelSystem.Amount.Value), System.Globalization.NumberFormatInfo.InvariantInfo, out var amount))
                            newRead.Amount = amount;

                        // Types 5 and 6 find the inventory record directly; every other path
                        // leaves this null for the lookup by code after the switch.
                        Inventor? fuelInv = null;
                        // A specific inventory code overrides InvCodeType entirely, so the switch,
                        // including type 4, runs only without one.
                        if (!string.IsNullOrEmpty(fuelSystem.SpecificInvCode))
                            newRead.InvCode = fuelSystem.SpecificInvCode;
                        else
                        {
                            var invCodeToFind = fld.GetFixedField(fuelSystem.InvCode);
                            switch (fuelSystem.InvCodeType)
                            {
                                case 1:
                                case 2:
                                case 3:
                                    // With field AB9 and site 1234, type 1 looks up PVAB12, type 2
                                    // looks up PVAB and type 3 looks up PVAB9.
                                    if (fuelSystem.InvCodeType == 1)
                                        invCodeToFind = invCodeToFind.SafeSubstring(0, 2) + newRead.Site.SafeSubstring(0, 2);
                                    if(fuelSystem.InvCodeType == 2)
                                        invCodeToFind = invCodeToFind.SafeSubstring(0, 2);
                                    invCodeToFind = "PV" + invCodeToFind;
                                    // In the matching address row, the Name column holds the
                                    // inventory code to use.
                                    var addrMatch = _addressTable.Rows.FirstOrDefault(fd => fd.AddressCode.Equals(invCodeToFind, StringComparison.OrdinalIgnoreCase));
                                    if (addrMatch is null)
                                    {
                                        FuelReadingErrors.Add(new MeterReadingErrorMsg { LineNbr = fld.RowNumber, ErrorMessage = $"Fuel code {invCodeToFind} not in Address table" });
                                        continue;
                                    }
                                    if (string.IsNullOrEmpty(addrMatch.Name))
                                    {
                                        FuelReadingErrors.Add(new MeterReadingErrorMsg { LineNbr = fld.RowNumber, ErrorMessage = $"Inventory code in Address table for fuel code {invCodeToFind} is empty" });
                                        continue;
                                    }
                                    newRead.InvCode = addrMatch.Name;
                                    break;
                                case 4:
                                    // Unlike the per-row errors, this and the unknown-type case
                                    // throw, which ends the whole import through the outer catch.
                                    throw new Exception("Inventory code type 4 requires a specific inventory code");
                                case 5:
                                case 6:
                                    // Type 6 appends the raw site to the field; the result is
                                    // matched against ManufactureNbr of inventory rows of type F.
                                    if (fuelSystem.InvCodeType == 6)
                                        invCodeToFind += newRead.Site;
                                    fuelInv = _invTable.Rows.FirstOrDefault(fd => string.Equals(fd.Type, "F", StringComparison.OrdinalIgnoreCase)
                                        && invCodeToFind.Equals(fd.ManufactureNbr, StringComparison.OrdinalIgnoreCase));
                                    if (fuelInv is null)
                                    {
                                        FuelReadingErrors.Add(new MeterReadingErrorMsg { LineNbr = fld.RowNumber, ErrorMessage = $"MPN {invCodeToFind} not found for type F in Inventory table" });
                                        continue;
                                    }
                                    newRead.InvCode = fuelInv.Code;
                                    break;
                                case 7:
                                    // Type 7 uses the trimmed field itself as the inventory code.
                                    newRead.InvCode = invCodeToFind.Trim();
                                    break;
                                default:
                                    throw new Exception($"Unknown inventory code type: {fuelSystem.InvCodeType}");
                            }
                        }

                        // Confirms that the inventory code from any path exists; the match ignores
                        // case.
                        if (fuelInv is null)
                            fuelInv = _invTable.Rows.FirstOrDefault(fd => fd.Code.Equals(newRead.InvCode, StringComparison.OrdinalIgnoreCase));
                        if (fuelInv is null)
                        {
                            FuelReadingErrors.Add(new MeterReadingErrorMsg { LineNbr = fld.RowNumber, ErrorMessage = $"Fuel inventory code {newRead.InvCode} not found" });
                            continue;
                        }

                        // Only rows marked valid here go to the second pass, where they can still
                        // be turned invalid.
                        newRead.IsValidPost = true;
                        validFuelReads.Add((newRead, fuelInv));
                    }
                    finally
                    {
                        // Valid rows are not added here because the second pass adds them; this
                        // adds only rejected rows that have a meter value.
                        if (!newRead.IsValidPost && (newRead.Mileage != null || newRead.Hours != null))
                            FuelReadingsToImport.Add(newRead);
                    }
                }

                // Caches the average on-hand price per InventorId so each item is queried at most
                // once per import.
                var invPriceLookup = new Dictionary<int, decimal>();
                if (validFuelReads.Count > 0)
                {
                    using WahooTable<GLTrans> previousFuelTable = new();
                    WahooTableConfiguration(previousFuelTable);
                    // The duplicate search covers the span of the readings' own dates, or just
                    // EffDate when all readings post on that date.
                    var minDate = UseDatesFromData ? validFuelReads.Min(fr => fr.FuelRead.Date) : EffDate.Date;
                    var maxDate = UseDatesFromData ? validFuelReads.Max(fr => fr.FuelRead.Date) : EffDate.Date;
                    // Loads earlier CHG postings of type F inventory in that range to detect
                    // readings that were already posted.
                    await previousFuelTable.PrepareWahooQueryAndReadResults(
                        $"SELECT EffDate, EquNbr, InvCode, Qty FROM {nameof(GLTrans)} WHERE SOE = 'INV' " +
                        $"AND InvenType = 'F' AND SOEType = 'CHG' AND EffDate BETWEEN '{minDate:yyyyMMdd}' AND '{maxDate:yyyyMMdd}'");
                    foreach (var (fuelRead, fuelInv) in validFuelReads)
                    {
                        try
                        {
                            // A reading counts as already posted when an earlier row has the same
                            // effective date, equipment, inventory code and quantity; price and
                            // amount are not compared.
                            if (previousFuelTable.Rows.Any(t => t.EffDate == (UseDatesFromData ? fuelRead.Date : EffDate.Date) && string.Equals(fuelRead.Equ?.Code, t.EquNbr, StringComparison.OrdinalIgnoreCase)
                                && fuelRead.InvCode.Equals(t.InvCode, StringComparison.OrdinalIgnoreCase) && fuelRead.Qty == t.Qty))
                            {
                                FuelReadingErrors.Add(new MeterReadingErrorMsg { LineNbr = fuelRead.RowNbr, ErrorMessage = "Already posted" });
                                // Marked invalid so it will not post; the finally still lists it
                                // if it has a meter value.
                                fuelRead.IsValidPost = false;
                                continue;
                            }

                            // The inventory item's credit account becomes the offset account of
                            // the reading's CR row.
                            var acct = _glAcctData.GetGlAcctsFromId(fuelInv.CreditAcctId);
                            if (acct is null)
                            {
                                FuelReadingErrors.Add(new MeterReadingErrorMsg { LineNbr = fuelRead.RowNbr, ErrorMessage = $"Fuel inventory code does not have a valid credit account" });
                                fuelRead.IsValidPost = false;
                                continue;
                            }
                            fuelRead.InvAcct = acct;

                            // A zero price comes from a layout without a price field, or from a
                            // file price of zero.
                            if (fuelRead.Price == 0)
                            {
                                // A positive fixed sell price wins over the on-hand average.
                                if (fuelInv.FixedSellPrice > 0)
                                    fuelRead.Price = fuelInv.FixedSellPrice.Value;
                                else
                                {
                                    if (invPriceLookup.TryGetValue(fuelInv.InventorId, out var onHandPrice))
                                        fuelRead.Price = onHandPrice;
                                    else
                                    {
                                        // The on-hand price is BaseAmt divided by BaseQty, rounded
                                        // to cents, for example 1000 over 400 gives 2.50.
                                        var onHandRecord = await CogMsdbHelpers.GetInventoryOnHand(WahooConnection, null, fuelInv.InventorId, true);
                                        if (onHandRecord is not null)
                                        {
                                            if (onHandRecord.BaseQty is > 0)
                                            {
                                                onHandPrice = decimal.Round(onHandRecord.BaseAmt.GetValueOrDefault() / onHandRecord.BaseQty!.Value, 2, MidpointRounding.AwayFromZero);
                                                fuelRead.Price = onHandPrice;
                                            }
                                        }
                                        // Also cached when there is no record or no positive
                                        // quantity; onHandPrice is then 0, so later rows for that
                                        // item skip the query and keep a zero price.
                                        invPriceLookup[fuelInv.InventorId] = onHandPrice;
                                    }
                                }
                            }

                            // Applies only to layouts without a price field; with one, a zero
                            // price passes here, the amount becomes 0, and the posting loop skips
                            // it.
                            if (fuelSystem.Price == null && fuelRead.Price <= 0)
                            {
                                FuelReadingErrors.Add(new MeterReadingErrorMsg { LineNbr = fuelRead.RowNbr, ErrorMessage = $"Price for inventory code {fuelInv.Code} is ≤ 0" });
                                fuelRead.IsValidPost = false;
                                continue;
                            }

                            // The amount is computed only when the file gave none, for example
                            // 25.5 times 3.199 is 81.5745, rounded to 81.57.
                            if (fuelRead.Amount == 0)
                                fuelRead.Amount = decimal.Round(fuelRead.Qty * fuelRead.Price, 2, MidpointRounding.AwayFromZero);
                        }
                        finally
                        {
                            // Adds valid rows, plus rejected ones that carry a meter value, so the
                            // list shows what posting will use.
                            if (fuelRead.IsValidPost || fuelRead.Mileage != null || fuelRead.Hours != null)
                                FuelReadingsToImport.Add(fuelRead);
                        }
                    }
                }

                // Errors from both passes are put in file line order, since second-pass errors are
                // added after all first-pass ones.
                FuelReadingErrors.Sort(err => err.LineNbr, Comparer<int>.Default);
            }
            catch (Exception ex)
            {
                // Any exception ends the import; readings and errors already added stay in the
                // lists.
                _logger?.LogError(ex, "There was an issue importing the fuel readings.");
                CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, "There was an issue importing the fuel readings.", "Import Fuel Readings Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, System.Windows.MessageBoxResult.None, System.Windows.MessageBoxOptions.None, 0, ex);
            }
            finally
            {
                // CanPost is raised after the readings list notifies again, so the view reads the
                // final count.
                HideBusy();
                FuelReadingsToImport.SuppressChangeNotifications = false;
                OnPropertyChanged(nameof(CanPost));
                FuelReadingErrors.SuppressChangeNotifications = false;
            }
        }

        /// <summary>
        /// The generated command has no CanExecute, so the method guards itself against a missing
        /// import or an empty list.
        /// </summary>
        [RelayCommand]
        private async Task PostReadingsAsync()
        {
            if (_importedFuelSystem is null || !CanPost) return;

            // Stays false when there is nothing to post to the journal; the journal is then not
            // loaded or described, and only meter readings can be saved.
            var allRead = false;
            if (UseDatesFromData)
            {
                // Only rows marked for posting are counted; meter-only rows are never
                // date-checked.
                int totalEntries = 0, validEntries = 0;
                foreach (var fr in FuelReadingsToImport)
                {
                    if (fr.IsValidPost)
                    {
                        totalEntries++;
                        if (StaticCode.ValidateEffDate(fr.Date) == StaticCode.DateCheckResult.InRange)
                            validEntries++;
                    }
                }
                // All dates out of range stops the post; some out of range asks the user, and the
                // out-of-range rows are skipped later in the loop.
                if (validEntries < totalEntries)
                {
                    if (validEntries == 0)
                    {
                        CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, "The dates of the imported fuel readings are outside of the current fiscal year." + Environment.NewLine +
                            $"Cannot post data to a previous fiscal year." + Environment.NewLine + $"The current fiscal year start date is {StaticData.SysFiscalYearStartDate:MM/dd/yyyy}.",
                        "Effective Dates Out of Range", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        return;
                    }
                    else
                    {
                        var beforeCnt = totalEntries - validEntries;
                        // For 1 out-of-range row and 3 valid ones this reads: The date of 1 of the
                        // imported fuel readings is outside ... post 3 entries with effective
                        // dates ...
                        if (CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, $"The date{(beforeCnt != 1 ? "s" : null)} of {beforeCnt} of the imported fuel readings {(beforeCnt == 1 ? "is" : "are")} outside of the current fiscal year." +
                            Environment.NewLine + $"Do you want to post {validEntries} entr{(validEntries == 1 ? "y" : "ies")} with {(validEntries == 1 ? "its " : null)}effective date{(validEntries != 1 ? "s" : null)} in the current fiscal year?",
                            "Effective Dates Out of Range", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Error) != System.Windows.MessageBoxResult.Yes)
                            return;

                    }
                }

                // Set even when no row is marked for posting, so the journal is loaded whenever
                // per-reading dates are used.
                allRead = true;
            }
            else if (FuelReadingsToImport.Any(r => r.IsValidPost))
            {
                // With a single EffDate, one check covers every posting.
                switch (StaticCode.ValidateEffDate(EffDate))
                {
                    case StaticCode.DateCheckResult.BeforeFiscalYear:
                        CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, $"Cannot post with an effective date in a previous fiscal year." + Environment.NewLine +
                        $"The current fiscal year start date is {StaticData.SysFiscalYearStartDate:MM/dd/yyyy}.",
                        "Effective Date Out of Range", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        return;
                    case StaticCode.DateCheckResult.Error:
                    // Both results show the same fiscal year start message.
                    case StaticCode.DateCheckResult.BeforeLastReconciliation:
                        CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, "The fiscal year start date is not set up." + Environment.NewLine +
                         "Cannot post.",
                         "Date Validation Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        return;
                    default:
                        allRead = true;
                        break;
                }
            }

            try
            {
                ShowBusy("Posting fuel readings");
                string resultMessage, resultCaption;

                // One INV journal holds every row posted in this run.
                using (GlTransJournal glTransJournal = new GlTransJournal("INV", WahooConnection, StaticData.GaltezaUserId))
                {
                    if (allRead)
                    {
                        await glTransJournal.LoadAsync(-1, "INV");
                        // Credit card layouts get a description that says so.
                        glTransJournal.Description = $"Imported {(_importedFuelSystem.TotalsToIca ? "Credit Card " : null)}Fuel";
                    }
                    // Keys ignore case, so inventory codes differing only in case add into one
                    // total.
                    Dictionary<string, IcaTotal> icaGlLookup = new(StringComparer.OrdinalIgnoreCase);
                    // Keeps the reading with the latest date per equipment; on equal dates the
                    // first one listed is kept, for example readings of 1200 on May 2 and 1250 on
                    // May 2 keep 1200.
                    Dictionary<int, (DateTime Date, decimal Mileage)> maxMileageLookup = new();
                    Dictionary<int, (DateTime Date, decimal Hours)> maxHoursLookup = new();
                    // One post timestamp is shared by every row in this run.
                    DateTime postDateParam = DateTime.Now;

                    foreach (var fr in FuelReadingsToImport)
                    {

                        string? equNbr = null;
                        if (fr.Equ is not null)
                        {
                            equNbr = fr.Equ.Code;
                            // Meters come from every listed row with equipment, including those
                            // not posted to the journal.
                            if (PostMeterReadings)
                            {
                                // A null or zero reading is not a meter value and is not
                                // collected.
                                if (fr.Mileage > 0)
                                {
                                    if (!maxMileageLookup.TryGetValue(fr.Equ.EquipmenId, out var mileage) || fr.Date > mileage.Date)
                                        maxMileageLookup[fr.Equ.EquipmenId] = (fr.Date, fr.Mileage.Value);
                                }
                                if (fr.Hours > 0)
                                {
                                    if (!maxHoursLookup.TryGetValue(fr.Equ.EquipmenId, out var hours) || fr.Date > hours.Date)
                                        maxHoursLookup[fr.Equ.EquipmenId] = (fr.Date, fr.Hours.Value);
                                }
                            }
                        }
                        // Journal rows need a valid reading, a nonzero amount and, with
                        // per-reading dates, a date in the current fiscal year.
                        if (fr.IsValidPost && fr.Amount != 0 && (!UseDatesFromData || StaticCode.ValidateEffDate(fr.Date) == StaticCode.DateCheckResult.InRange))
                        {
                            // CHG row charging the reading's amount to its equipment's DFE
                            // account.
                            GLTrans debit = glTransJournal.NewTransaction();
                            debit.PostBy = "FuelImport";
                            debit.PostDate = postDateParam;
                            debit.EffDate = UseDatesFromData ? fr.Date : EffDate;
                            debit.SOEType = "CHG";
                            debit.Qty = fr.Qty;
                            debit.Rate = fr.Price;
                            debit.Amount = fr.Amount;
                            debit.InvCode = fr.InvCode;
                            debit.InvenType = "F";
                            debit.EquNbr = equNbr;
                            if (_importedFuelSystem.TotalsToIca)
                                debit.Description = $"{fr.Driver} {fr.Merchant}".Trim();
                            CogMsdbHelpers.SetAccount(debit, fr.DfeAcct);

                            // CR row mirrors the CHG row with negative quantity and amount on the
                            // inventory credit account, so each pair nets to zero: 20 at 60.00
                            // becomes -20 and -60.00.
                            var icaOff = glTransJournal.NewTransaction();
                            icaOff.PostBy = "FuelImport";
                            icaOff.PostDate = postDateParam;
                            icaOff.EffDate = debit.EffDate;
                            icaOff.SOEType = "CR";
                            icaOff.Qty = -debit.Qty;
                            icaOff.Rate = debit.Rate;
                            icaOff.Amount = -debit.Amount;
                            icaOff.InvCode = debit.InvCode;
                            icaOff.InvenType = "F";
                            icaOff.EquNbr = debit.EquNbr;
                            icaOff.Description = debit.Description;
                            CogMsdbHelpers.SetAccount(icaOff, fr.InvAcct);

                            // Credit card readings also add into a per-inventory-code total, which
                            // produces the clearing rows below.
                            if (_importedFuelSystem.TotalsToIca)
                            {
                                if (!icaGlLookup.TryGetValue(fr.InvCode!, out var icaTotal))
                                {
                                    // Each total takes the inventory account of the first reading
                                    // seen for that code.
                                    icaTotal = new IcaTotal { InvAcct = fr.InvAcct };
                                    icaGlLookup[fr.InvCode!] = icaTotal;
                                }
                                icaTotal.Amount += fr.Amount;
                                icaTotal.Qty += fr.Qty;
                            }
                        }
                    }

                    // Each inventory code gets a positive RCV row on its inventory account and a
                    // matching negative CIC row on the layout's ICA account, always dated EffDate.
                    if (_importedFuelSystem.TotalsToIca)
                    {
                        foreach (var (invCode, icaTotal) in icaGlLookup)
                        {
                            GLTrans icaInvReceive = glTransJournal.NewTransaction();
                            icaInvReceive.PostBy = "FuelImport";
                            icaInvReceive.PostDate = postDateParam;
                            icaInvReceive.EffDate = EffDate;
                            icaInvReceive.SOEType = "RCV";
                            icaInvReceive.Qty = icaTotal.Qty;
                            icaInvReceive.Amount = icaTotal.Amount;
                            icaInvReceive.InvCode = invCode;
                            icaInvReceive.InvenType = "F";
                            CogMsdbHelpers.SetAccount(icaInvReceive, icaTotal.InvAcct);

                            GLTrans icaCreditCardCredit = glTransJournal.NewTransaction();
                            icaCreditCardCredit.PostBy = "FuelImport";
                            icaCreditCardCredit.PostDate = postDateParam;
                            icaCreditCardCredit.EffDate = EffDate;
                            icaCreditCardCredit.SOEType = "CIC";
                            icaCreditCardCredit.Qty = -icaTotal.Qty;
                            icaCreditCardCredit.Amount = -icaTotal.Amount;
                            icaCreditCardCredit.InvCode = invCode;
                            icaCreditCardCredit.InvenType = "F";
                            CogMsdbHelpers.SetAccount(icaCreditCardCredit, _importedFuelSystem.IcaAcct);
                        }
                    }

                    // The table is created even with no meters so its row count can be checked
                    // below.
                    using (WahooTable<EquMeter> equMeterTable = new())
                    {
                        if (maxMileageLookup.Count > 0 || maxHoursLookup.Count > 0)
                        {
                            WahooTableConfiguration(equMeterTable);
                            // Reads the existing meter rows for every equipment id in either
                            // lookup, so each id appears once in the IN list.
                            await equMeterTable.PrepareWahooQueryAndReadResults(
                                $"SELECT * FROM {nameof(EquMeter)} WHERE EquId IN ({string.Join(',', maxMileageLookup.Keys.Union(maxHoursLookup.Keys))})");
                            // One create-or-update call per equipment for mileage and one for
                            // hours, each with the latest reading found.
                            foreach (var (equId, (date, mileage)) in maxMileageLookup)
                                MetersViewModel.CreateOrUpdateMeter(equMeterTable, equId, MeterTypes.Miles, date, mileage, MeterSources.FuelOilChange, false);
                            foreach (var (equId, (date, hours)) in maxHoursLookup)
                                MetersViewModel.CreateOrUpdateMeter(equMeterTable, equId, MeterTypes.Hours, date, hours, MeterSources.FuelOilChange, false);
                        }

                        // The database is written only when there are journal rows or meter rows;
                        // otherwise the result says nothing was posted.
                        if (glTransJournal._journalTable.Rows.Count > 0 || equMeterTable.Rows.Count > 0)
                        {
                            // Journal and meters are saved in one database transaction, so a
                            // failure in either rolls both back.
                            var transactionId = await WahooConnection.TransactionMaintAsync();
                            try
                            {
                                if (glTransJournal._journalTable.Rows.Count > 0) await glTransJournal.Save(transactionId);
                                if (equMeterTable.Rows.Count > 0) await equMeterTable.UpdateAsync(transactionId);
                                await WahooConnection.TransactionMaintAsync(transactionId, SharedCode.TransactionActionEnum.Commit);
                            }
                            catch (Exception ex)
                            {
                                await WahooConnection.TransactionMaintAsync(transactionId, SharedCode.TransactionActionEnum.Rollback);
                                // Rethrows with the original stack after the rollback, reaching
                                // the outer catch and its error message.
                                ExceptionDispatchInfo.Capture(ex).Throw();
                            }
                            // The journal number is shown only when the save gave a positive
                            // number.
                            resultMessage = $"Successfully posted fuel readings{(glTransJournal._jrnlnbr > 0 ? $" to journal INV:{glTransJournal._jrnlnbr}" : null)}.";
                            resultCaption = "Success";
                        }
                        else
                        {
                            resultMessage = "No data was posted.";
                            resultCaption = "Nothing to Post";
                        }
                    }
                }

                // Stored as Id, then flags: layout 4 with both options on is saved as 4,3. It is
                // written after any completed post, including one with nothing to post.
                await NamedPairController.SetValue("FuelImport", "Settings", $"{_importedFuelSystem.Id},{((UseDatesFromData ? 1 : 0) + (PostMeterReadings ? 2 : 0))}", WahooConnection);

                CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, resultMessage, resultCaption,
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                // Clears file name, readings and errors only after a completed post; on failure
                // they stay so the user can retry.
                FileName = null;
                FuelReadingsToImport.Clear();
                OnPropertyChanged(nameof(CanPost));
                FuelReadingErrors.Clear();
                HideBusy();
            }
            catch (Exception ex)
            {
                HideBusy(true);
                _logger?.LogError(ex, "There was an issue posting the fuel readings.");
                CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, "There was an issue posting the fuel readings.", "Post Fuel Readings Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, System.Windows.MessageBoxResult.None, System.Windows.MessageBoxOptions.None, 0, ex);
            }
        }

        /// <summary>
        /// Lazy reader returning one row per data line: whole lines for fixed-width layouts, split
        /// fields for delimited ones, with the first SkipRowCount lines skipped.
        /// </summary>
        private static IEnumerable<FuelDataRow> ReadFuelDataFile(Stream fs, FuelSystem fuelSystem)
        {
            if (string.IsNullOrEmpty(fuelSystem.Delimiter))
            {
                using StreamReader sr = new StreamReader(fs);
                // Skipped lines are still counted, so row numbers match file lines: with
                // SkipRowCount 2 the first row returned is numbered 3.
                int rowNumber = 1;
                while (!sr.EndOfStream)
                {
                    var data = sr.ReadLine();
                    if (data is null) break;
                    if (rowNumber > fuelSystem.SkipRowCount)
                        yield return new FuelDataRow(rowNumber, null, data);
                    rowNumber++;
                }
            }
            else
            {
                using TextFieldParser fieldParser = new TextFieldParser(fs);
                fieldParser.SetDelimiters(fuelSystem.Delimiter);
                while (!(fieldParser.EndOfData))
                {
                    // The raw line is captured before ReadFields consumes it, so the row keeps
                    // both its text and its fields.
                    var rawText = fieldParser.PeekChars(int.MaxValue) ?? string.Empty;
                    // Read before ReadFields, so it is the number of the line being parsed.
                    var lineNbr = (int)fieldParser.LineNumber;
                    var fields = fieldParser.ReadFields();
                    if (lineNbr > fuelSystem.SkipRowCount && fields is not null)
                    {
                        // Each IgnoreChars character is removed from every field, for example $
                        // and comma turn $1,234.50 into 1234.50; the raw text keeps them.
                        if (!string.IsNullOrEmpty(fuelSystem.IgnoreChars))
                        {
                            for (int i = 0; i < fields.Length; i++)
                                fields[i] = new string(fields[i].Where(wh => !fuelSystem.IgnoreChars.Contains(wh)).ToArray());
                        }
                        yield return new FuelDataRow(lineNbr, fields, rawText);
                    }
                }
            }
        }

        /// <summary>
        /// The casts throw when Start or Length is missing, and OnLoadedAsync's catch turns that
        /// into a load error.
        /// </summary>
        private static (int Start, int Length) DataRowToFixedField(DataRow row) => ((int)row["Start"], (int)row["Length"]);

        /// <summary>
        /// Loads the layouts and lookup tables that ImportReadingsAsync needs and restores the last
        /// settings; any failure closes the window.
        /// </summary>
        public override async Task OnLoadedAsync(object? passed)
        {
            try
            {
                ShowBusy("Loading " + WpfWindow.Title);
                await base.OnLoadedAsync(passed);
                RefreshUserSecurityRights(MenuId.ImportFuelReadings);
                using var ds = new DataSet();
                // The file is read with its embedded schema, which supplies the column types and
                // the child relations used below.
                ds.ReadXml(Path.Combine(GaltezaLocalFilePaths.CommonAppDataPath, "FuelSystems.xml"), XmlReadMode.ReadSchema);
                var fuelSystemTable = ds.Tables["FuelSystem"] ?? throw new Exception("FuelSystem table not found in FuelSystems XML.");
                foreach (DataRow row in fuelSystemTable.Rows)
                {
                    // Name, Length and ID are cast directly, so a missing value fails the whole
                    // load.
                    FuelSystem fuelSystem = new FuelSystem { Name = (string)row["Name"], Length = (int)row["Length"], Id = (int)row["ID"] };
                    // A delimiter makes the layout delimited; IgnoreChars is read only for
                    // delimited layouts.
                    if (row["Delimiter"] is string delim)
                    {
                        fuelSystem.Delimiter = delim;
                        fuelSystem.IgnoreChars = row["IgnoreChars"] as string;
                    }
                    if (row["Skip"] is int skipRow) fuelSystem.SkipRowCount = skipRow;
                    if (row["SkipEnd"] is int skipEndRow) fuelSystem.SkipEndRowCount = skipEndRow;
                    // Each child relation is read in a loop, so when a layout has several children
                    // of one kind the last one wins.
                    foreach (var childRecId in row.GetChildRows("FuelSystem_RecordID"))
                    {
                        fuelSystem.RecordIdStart = (int)childRecId["Start"];
                        fuelSystem.RecordIdValue = (string)childRecId["Value"];
                    }
                    foreach (var childDate in row.GetChildRows("FuelSystem_EffDate"))
                    {
                        fuelSystem.EffDateFormat = (string)childDate["Format"];
                        fuelSystem.EffDateStart = (int)childDate["Start"];
                        // A missing IsYearDay is treated as false.
                        fuelSystem.EffDateIsYearDay = childDate["IsYearDay"] is bool isYearDay && isYearDay;
                    }
                    foreach (var childEquCode in row.GetChildRows("FuelSystem_EquCode"))
                    {
                        fuelSystem.EquCode = DataRowToFixedField(childEquCode);
                        fuelSystem.EquCodeIsFuelSystemCode = (bool)childEquCode["IsFuelSystemCode"];
                    }
                    foreach (var childSite in row.GetChildRows("FuelSystem_Site")) fuelSystem.Site = DataRowToFixedField(childSite);
                    foreach (var childInvCode in row.GetChildRows("FuelSystem_InvCode"))
                    {
                        fuelSystem.InvCode = DataRowToFixedField(childInvCode);
                        fuelSystem.InvCodeType = (int)childInvCode["Type"];
                        fuelSystem.SpecificInvCode = childInvCode["Specific"] as string;
                    }
                    foreach (var childQty in row.GetChildRows("FuelSystem_Qty"))
                    {
                        fuelSystem.Qty = DataRowToFixedField(childQty);
                        // A missing Decimals value gives null, so quantities are not divided.
                        fuelSystem.QtyDecimals = childQty["Decimals"] as int?;
                        fuelSystem.QtyShouldRound = childQty["ShouldRound"] is bool qsr && qsr;
                    }
                    foreach (var childMileage in row.GetChildRows("FuelSystem_Mileage")) fuelSystem.Mileage = DataRowToFixedField(childMileage);
                    foreach (var childHours in row.GetChildRows("FuelSystem_Hours")) fuelSystem.Hours = DataRowToFixedField(childHours);
                    foreach (var childPrice in row.GetChildRows("FuelSystem_Price"))
                    {
                        fuelSystem.Price = DataRowToFixedField(childPrice);
                        fuelSystem.PriceShouldRound = childPrice["ShouldRound"] is bool qsr && qsr;
                    }
                    foreach (var childDriver in row.GetChildRows("FuelSystem_Driver")) fuelSystem.Driver = DataRowToFixedField(childDriver);
                    foreach (var childMerchant in row.GetChildRows("FuelSystem_Merchant")) fuelSystem.Merchant = DataRowToFixedField(childMerchant);
                    foreach (var childAmount in row.GetChildRows("FuelSystem_Amount")) fuelSystem.Amount = DataRowToFixedField(childAmount);
                    foreach (var childIca in row.GetChildRows("FuelSystem_ICA"))
                    {
                        // Having an ICA child at all marks the layout as a credit card import; the
                        // segments may be empty and then fall back to the default ICA account.
                        fuelSystem.TotalsToIca = true;
                        fuelSystem.IcaAcct1 = childIca["Acct1"] as string;
                        fuelSystem.IcaAcct2 = childIca["Acct2"] as string;
                        fuelSystem.IcaAcct3 = childIca["Acct3"] as string;
                        fuelSystem.IcaAcct4 = childIca["Acct4"] as string;
                        fuelSystem.IcaAcct5 = childIca["Acct5"] as string;
                        fuelSystem.IcaAcct6 = childIca["Acct6"] as string;
                        fuelSystem.IcaAcct7 = childIca["Acct7"] as string;
                        fuelSystem.IcaAcct8 = childIca["Acct8"] as string;
                    }
                    FuelSystems.Add(fuelSystem);
                }

                // The equipment and inventory tables are loaded once here and reused by every
                // import.
                WahooTableConfiguration(_equCodeTable);
                WahooTableConfiguration(_invTable);
                await _equCodeTable.PrepareWahooQueryAndReadResults("SELECT EquipmenId, Code, FuelSystemCode FROM Equipmen");
                await _invTable.PrepareWahooQueryAndReadResults(
                    "SELECT InventorId, Code, Type, ManufactureNbr, OrigStartDate, CreditAcctId, FixedSellPrice, OrigQty, OrigValue FROM Inventor");
                if (_glAcctData is not null) await _glAcctData.LoadDataAsync(WahooConnection!);
                // Settings are the Id,flags string written after each post; a missing or malformed
                // value leaves the defaults.
                var lastSettings = await NamedPairController.GetValue<string>("FuelImport", "Settings", WahooConnection);
                if (!string.IsNullOrEmpty(lastSettings))
                {
                    var settingsParts = lastSettings.Split(',');
                    if (settingsParts.Length > 0)
                    {
                        if (int.TryParse(settingsParts[0], out var parsedSystemType))
                            SelectedFuelSystem = FuelSystems.FirstOrDefault(fd => fd.Id == parsedSystemType);
                        if (settingsParts.Length > 1 && int.TryParse(settingsParts[1], out var bitFlags))
                        {
                            // Bit value 1 sets UseDatesFromData and bit value 2 sets
                            // PostMeterReadings, so 3 turns both on.
                            UseDatesFromData = (bitFlags & 0x01) == 0x1;
                            PostMeterReadings = (bitFlags & 0x2) == 0x2;
                        }
                    }
                }
                HideBusy();
            }
            catch (Exception ex)
            {
                HideBusy(true);
                _logger?.LogError(ex, "Unable to load Import Fuel Readings.");
                CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, "Unable to load Import Fuel Readings.", "Load Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, System.Windows.MessageBoxResult.None, System.Windows.MessageBoxOptions.None, 0, ex);
                // A failed load closes the window instead of leaving it half set up.
                IsLoadedCompleted = true;
                WpfWindow.Close();
            }
        }

        /// <summary>
        /// Asks before closing only when the base allows closing and unposted readings remain;
        /// answering No keeps the window open.
        /// </summary>
        public override async Task<bool> OnClosingAsync()
        {
            var baseClose = await base.OnClosingAsync();
            if (baseClose && CanPost && CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, "You have imported fuel readings that are not yet posted." + Environment.NewLine +
                "Are you sure you want to close the window?", "Import Fuel Readings", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning) != System.Windows.MessageBoxResult.Yes)
                return false;
            return baseClose;
        }
    }
}
