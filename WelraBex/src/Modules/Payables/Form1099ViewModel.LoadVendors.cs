/*
 * Builds the 1099 vendor lists for the selected year. It reads that year's tax table into an ini
 * file and queries vendors flagged for 1099 together with their summed accounts-payable payments.
 * Vendors are grouped by tax identification number, so duplicates with matching 1099 names count
 * as one payee with a combined total, and each group is checked against a per-box minimum amount.
 * Qualifying vendors go to the NEC or the MISC list, marked with whether a 1099 entry already
 * exists for that year, and earlier selections are restored by vendor file id. A missing tax ID, a
 * mismatched duplicate or a failed vendor validation stops the load and closes the window.
 */
using System.Collections.ObjectModel;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.Services;
using Microsoft.Extensions.Logging;
using Galteza.Data.Converters;
using Galteza.Data.Tables;
using WelraBex.Common;
using Syncfusion.Xls;

namespace WelraBex.Modules.Payables;

public partial class Form1099ViewModel : GaltezaBaseViewModel
{
    /// <summary>
        /// Creates a list of vendors with yearly totals above the minimum required amount
        /// </summary>
        public async Task LoadVendorsAsync()
        {
            try
            {
                // Both message-box branches return before the grid is reset, so the current lists
                // stay as they were.
                if (SelectedYear == null)
                {
                    WpfMessageBox.Show(WpfWindow, "No year selected.", "No Year Selected",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                string taxTableFile;
                // The tax table is looked up by the last day of the selected year, and an empty
                // file name stops the load.
                if (string.IsNullOrEmpty(taxTableFile = StaticCode.GetTaxTableFileName(new DateTime(SelectedYear ?? DateTime.Now.Year, 12, 31))))
                {
                    WpfMessageBox.Show(WpfWindow, "Unable to load tax table for the selected year.",
                        "Cannot Load Tax Table",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // The ini file is kept in a field and read below for each vendor's minimum
                // reporting amount.
                _iniFile = new IniFile(taxTableFile);

                // Selected ids are captured before the grid reset so the same vendors can be
                // reselected once the lists are rebuilt; a null selection yields an empty set.
                var selectedMiscIds = SelectedMiscVendors?.Cast<VendorWithTotal>().Select(v => v.VendFileId).ToHashSet()
                                      ?? new HashSet<int>();
                var selectedNecIds  = SelectedNecVendors?.Cast<VendorWithTotal>().Select(v => v.VendFileId).ToHashSet()
                                      ?? new HashSet<int>();

                ResetVendorGrid();
                ShowBusy("Loading Vendors For Year");

                if (WpfWindow is Form1099Window win)
                {
                    win.MiscDataGrid.ClearFilters();
                }

                //Clears vendors for payer year setup which queries the gltrans table to get the totals for vendors instead
                VendTable.Rows.Clear();
                // Change notifications are suppressed only for the bulk read and are turned back
                // on right after it.
                VendTable.Rows.SuppressChangeNotifications = true;

                // The inner join keeps only vendors with AP payment (PAY) postings dated within
                // the selected year, and YearTotal is the sum of those amounts, with null amounts
                // counted as zero.
                await VendTable.PrepareWahooQueryAndReadResults
                ($"SELECT vnd.*, vyt.YearTotal " +
                      $"FROM (SELECT * FROM {nameof(VendFileRepository.VendFile)} WHERE {nameof(VendFileCols.Vnd1099Flag)} = 1 AND {nameof(VendFileCols.Use1099Nec)} = 0 OR {nameof(VendFileCols.Use1099Nec)} = 1) AS vnd " +
                      $"INNER JOIN (SELECT {nameof(GLTransCols.VendorCode)}, SUM(COALESCE({nameof(GLTransCols.Amount)}, 0)) AS YearTotal " +
                      $"FROM {nameof(GLTransRepository.GLTrans)} WHERE {nameof(GLTransCols.SOE)} = 'AP' AND {nameof(GLTransCols.SOEType)} = 'PAY' " +
                      $"AND {nameof(GLTransCols.EffDate)} BETWEEN '01/01/{SelectedYear}' AND '12/31/{SelectedYear}' GROUP BY {nameof(GLTransCols.VendorCode)}) AS vyt " +
                      $"ON vnd.{nameof(VendFileCols.VndCode)} = vyt.{nameof(GLTransCols.VendorCode)} " +
                      $"ORDER BY vnd.{nameof(VendFileCols.VndCode)}");
                VendTable.Rows.SuppressChangeNotifications = false;

                // With no paying vendors the lists stay empty after the reset, and no 1099 entries
                // are read.
                if (VendTable.Rows.Count == 0)
                    return;

                // Loads the year's existing 1099 records, which are used below to flag vendors
                // that already have an entry.
                var query1099 = $"SELECT * FROM {nameof(Irs1099Repository.Irs1099)} WHERE {nameof(Irs1099Cols.Year)} = {SelectedYear}";
                await _1099Entries.PrepareWahooQueryAndReadResults(query1099);

                // Every vendor needs a tax ID before any grouping; a single missing ID closes the
                // window without building either list.
                foreach (var vend in VendTable.Rows)
                {
                    if (string.IsNullOrEmpty(vend.VndFederalIDNbr))
                    {
                        HideBusy(true);
                        WpfMessageBox.Show(WpfWindow,
                            $"Tax identification number is missing for vendor {vend.VndCode}.",
                            "Payer Error",
                            MessageBoxButton.OK, MessageBoxImage.Error);
                        WpfWindow.Close();
                        return;
                    }
                }

                // Grouping by tax ID merges several vendor records that share one payee.
                var groups = VendTable.Rows.GroupBy(gb => gb.VndFederalIDNbr).ToList();

                foreach (var key in groups)
                {
                    decimal runningTotal     = 0;
                    // The group's representative is its first vendor with a positive total, and a
                    // group with no positive total is skipped entirely.
                    var     vendor           = key.FirstOrDefault(fd => fd is { YearTotal: > 0 });

                    if (vendor == null)
                        continue;

                    // For duplicates, every record's total, the representative's included, is
                    // summed into the representative; totals of 400 and 300 under matching 1099
                    // names give 700, while a blank or differing name closes the window.
                    if (key.Count() > 1)
                    {
                        var vendorName = vendor.Vnd1099Name;
                        foreach (var dupVend in key)
                        {
                            if (vendor.VendFileId != dupVend.VendFileId)
                            {
                                var duplicateVendorName = dupVend.Vnd1099Name;

                                if (string.IsNullOrEmpty(vendorName) || string.IsNullOrEmpty(duplicateVendorName) || !vendorName.Equals(duplicateVendorName))
                                {
                                    HideBusy(true);
                                    WpfMessageBox.Show(WpfWindow,
                                        $"Vendor {dupVend.VndCode} has the same tax identification number as vendor {vendor.VndCode}. Duplicate vendors must have matching 1099 names.",
                                        "Duplicate Vendor Error",
                                        MessageBoxButton.OK, MessageBoxImage.Error);
                                    WpfWindow.Close();
                                    return;
                                }
                            }

                            runningTotal += dupVend.YearTotal ?? 0;
                        }

                        // The representative's YearTotal is overwritten in place, so the grid
                        // shows the combined amount.
                        vendor.YearTotal = runningTotal;
                    }

                    int boxMinAmount;

                    // NEC box 7 has its own threshold key, and every other NEC box uses the
                    // general NEC key.
                    if (vendor.Use1099Nec)
                    {
                        boxMinAmount = vendor.Vnd1099BoxNbr == 7
                            ? _iniFile.IniReadValue("GLOBAL", "1099 NEC Direct Sales").SafeConvertStringToInt()
                            : _iniFile.IniReadValue("GLOBAL", "1099 NEC").SafeConvertStringToInt();
                    }
                    else
                    {
                        // MISC thresholds are keyed by box number, and unlisted boxes fall back to
                        // the general MISC key.
                        boxMinAmount = vendor.Vnd1099BoxNbr switch
                        {
                            2 => _iniFile.IniReadValue("GLOBAL", "1099 MISC Royalties").SafeConvertStringToInt(),
                            3 => _iniFile.IniReadValue("GLOBAL", "1099 MISC Other Amount").SafeConvertStringToInt(),
                            5 => _iniFile.IniReadValue("GLOBAL", "1099 MISC Fishing Boat Proceeds")
                                         .SafeConvertStringToInt(),
                            6 => _iniFile.IniReadValue("GLOBAL", "1099 MISC Medical And Health Care Payments")
                                         .SafeConvertStringToInt(),
                            8 => _iniFile.IniReadValue("GLOBAL", "1099 MISC Payments In Lieu")
                                         .SafeConvertStringToInt(),
                            9 => _iniFile.IniReadValue("GLOBAL", "1099 MISC Crop Insurance Proceeds")
                                         .SafeConvertStringToInt(),
                            10 => _iniFile.IniReadValue("GLOBAL", "1099 MISC Attorney Payments").SafeConvertStringToInt(),
                            12 => _iniFile.IniReadValue("GLOBAL", "1099 MISC Section 409A").SafeConvertStringToInt(),
                            15 => _iniFile.IniReadValue("GLOBAL", "1099 MISC Nonqualified Deferred Comp")
                                          .SafeConvertStringToInt(),
                            _ => _iniFile.IniReadValue("GLOBAL", "1099 MISC").SafeConvertStringToInt()
                        };
                    }

                    // A threshold that converts to zero falls back to 600, so a 599.99 total is
                    // left out and 600.00 is included.
                    if (boxMinAmount == 0)
                    {
                        boxMinAmount = 600;
                    }

                    if (vendor.YearTotal >= boxMinAmount)
                    {
                        // A true result from ValidateVendor stops the load and closes the window
                        // without restoring selections.
                        if (ValidateVendor(vendor))
                        {
                            HideBusy(true);
                            WpfWindow.Close();

                            return;
                        }

                        if (vendor.Use1099Nec)
                        {
                            // An NEC entry is matched by vendor file id and an AmountBox of
                            // exactly "NEC".
                            vendor.HasNecEntry = _1099Entries.Rows.FirstOrDefault(f => f.VendFileId == vendor.VendFileId && f.AmountBox == "NEC") != null;

                            NecVendorList?.Add(vendor);
                        }
                        else
                        {
                            // A MISC entry is any AmountBox starting with "MISC"; rows with a null
                            // box never match.
                            vendor.HasMiscEntry = _1099Entries.Rows.FirstOrDefault(f =>
                                f.VendFileId == vendor.VendFileId &&
                                f.AmountBox != null &&
                                f.AmountBox.StartsWith("MISC")) != null;

                            MiscVendorList?.Add(vendor);
                        }
                    }
                }
                
                if (MiscVendorList != null)
                {
                    // Only previously selected vendors that still qualify are reselected, and the
                    // rest drop out of the selection.
                    SelectedMiscVendors = new ObservableCollection<object>(MiscVendorList.Where(v => selectedMiscIds.Contains(v.VendFileId)));
                }

                if (NecVendorList != null)
                {
                    SelectedNecVendors = new ObservableCollection<object>(NecVendorList.Where(v => selectedNecIds.Contains(v.VendFileId)));
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and also passed to the message box for display.
                HideBusy(true);
                _logger?.LogError(ex, "There was an issue loading vendors.");
                WpfMessageBox.Show(WpfWindow, "There was an issue loading vendors.", "Unable to load Vendors",
                    MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None,
                    MessageBoxOptions.None, 0, ex);
            }
            finally
            {
                HideBusy(true);
            }
        }
}

public partial class VendorWithTotal : VendFile
{
    /// <summary>
    /// The toolkit generates an observable YearTotal property from this field, which the loader
    /// sets from the query and from duplicate sums.
    /// </summary>
    [ObservableProperty]
    private decimal? _yearTotal;

    /// <summary>
    /// Set when the year's 1099 records already hold a MISC entry for this vendor.
    /// </summary>
    [ObservableProperty]
    private bool _hasMiscEntry;

    /// <summary>
    /// Set when the year's 1099 records already hold an NEC entry for this vendor.
    /// </summary>
    [ObservableProperty]
    private bool _hasNecEntry;
}
