/*
 * Builds bulk TIN matching request files for 1099 vendors and reads the returned matching results
 * back. OnLoadedAsync loads vendors flagged for 1099 reporting, with their yearly AP payment
 * totals, into VendTable. It derives each vendor's business or individual type and 1099 name, and
 * flags TIN and name problems on the row. GenerateValidationFileAsync turns the vendors selected
 * in the window's vendor grid into semicolon-separated lines, skips flagged rows, and saves the
 * lines in sets of up to 10,000 per file. ReadITINResults parses a returned results file into
 * VendResults, using VendTable to recover vendor codes and VendExtended.DisplayResult to turn each
 * result code into text and an error flag.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using WahooORM;
using WelraBex.Common;

namespace WelraBex.Modules.Payables
{
    public partial class ITINMatchingViewModel : GaltezaBaseViewModel
    {
        /// <summary>
        /// Null when the parameterless constructor is used, so every logging call goes through the
        /// null-conditional operator.
        /// </summary>
        private readonly ILogger<ITINMatchingViewModel>? _logger;

        /// <summary>
        /// Filled only by ReadITINResults, which replaces the whole collection on each read instead
        /// of clearing it.
        /// </summary>
        [ObservableProperty]
        private SynchronizedObservableCollection<VendExtended> _vendResults;

        [ObservableProperty]
        private string _outputPath;

        /// <summary>
        /// Chains to the parameterless constructor first, then stores the logger.
        /// </summary>
        public ITINMatchingViewModel(ILogger<ITINMatchingViewModel> logger) : this()
        {
            _logger = logger;
        }

        /// <summary>
        /// Holds the 1099 vendors loaded in OnLoadedAsync. ReadITINResults searches it by
        /// VendFileId to recover vendor codes.
        /// </summary>
        public WahooTable<VendExtended> VendTable { get; } = new();

        public ITINMatchingViewModel()
        {
        }

        /// <summary>
        /// Opens the IRS TIN matching page through the shell, so it shows in the user's default
        /// browser.
        /// </summary>
        [RelayCommand]
        private void IRSWebsiteLogin()
        {
            Process.Start(new ProcessStartInfo
            {
                FileName = "https://la.www4.irs.gov/esrv/tinm/termsOfAgreementInsert.faces",
                UseShellExecute = true
            });
        }

        /// <summary>
        /// Each selected row becomes one line of the form
        /// TaxIdType;VndFederalIDNbr;name;VendFileId. Rows are grouped into sets of 10,000, and
        /// each set is saved to its own user-chosen file.
        /// </summary>
        [RelayCommand]
        private async Task GenerateValidationFileAsync()
        {
            // Reads the selection straight from the window's grid, so the command works only when
            // WpfWindow is an ITINMatchingWindow.
            var selectedVendors = (WpfWindow as ITINMatchingWindow)?.vendorgrid.SelectedItems;
            if (selectedVendors is null || selectedVendors.Count == 0)
            {
                WpfMessageBox.Show(WpfWindow, "No vendors selected. Please select at least one vendor.",
                    "No Vendor Selected",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            try
            {
                this.ShowBusy("Generating Bulk File");
                var validCounter = 0;
                var editedvendorList = new List<string>();
                var vendorCount = selectedVendors.Count;
                // Ceiling division by 10,000. For example, 25,000 vendors gives (24,999 / 10,000)
                // + 1 = 3 files, 10,000 gives 1, and 1 gives 1.
                var WriteFilesCount = ((vendorCount - 1) / 10000) + 1;
                for (int fileSetNum = 1; fileSetNum <= (WriteFilesCount); fileSetNum++)
                {
                    // Set 1 covers indexes 0 to 9,999, set 2 covers 10,000 to 19,999, and so on.
                    // The last set stops at vendorCount.
                    for (int vendornum = (fileSetNum - 1) * 10000; vendornum < (fileSetNum * 10000) && vendornum < vendorCount; vendornum++)
                    {
                        if (vendornum == selectedVendors.Count) break;
                        if (selectedVendors[vendornum] is VendExtended vendfile)
                        {
                            // Rows flagged in OnLoadedAsync (bad TIN, blank name) are left out of
                            // the file.
                            if (vendfile.HasError) continue;
                            // Any TaxIdType outside 1 to 3 is rewritten to 3 on the row itself
                            // before the line is built.
                            if (vendfile.TaxIdType > 3 || vendfile.TaxIdType < 1) vendfile.TaxIdType = 3;
                            var vendorname = Array.Empty<string>();
                            var business = false;
                            // A vendor counts as a business when its 1099 name is set and marked
                            // business, or when there is no 1099 name and the main name is marked
                            // business. This is the same rule OnLoadedAsync uses.
                            if (string.IsNullOrEmpty(vendfile.Vnd1099Name) is false && vendfile.IsBusiness1099Name is true)
                            {
                                business = true;
                            }
                            else if (string.IsNullOrEmpty(vendfile.Vnd1099Name) && vendfile.IsBusinessName is true)
                            {
                                business = true;
                            }

                            // Individual names are split on single spaces so that one token can be
                            // picked below.
                            if (business is false)
                            {
                                if (string.IsNullOrEmpty(vendfile.Vnd1099Name) is false)
                                {
                                    vendorname = vendfile.Vnd1099Name.Split(" ");
                                }
                                else
                                {
                                    vendorname = vendfile.VndName?.Split(" ");
                                }
                            }

                            var manualName = string.Empty;
                            // A business keeps its whole name. An individual uses the second
                            // token, or the only token, so "John Smith" gives "Smith" and "Cher"
                            // gives "Cher".
                            if (business)
                            {
                                manualName = string.IsNullOrEmpty(vendfile.Vnd1099Name) is false ? vendfile.Vnd1099Name : vendfile.VndName;
                            }
                            else if (vendorname is not null)
                            {
                                if (vendorname.Length > 1)
                                    manualName = vendorname[1];
                                else if (vendorname.Length == 1)
                                    manualName = vendorname[0];
                                else
                                {
                                    WpfMessageBox.Show(WpfWindow,
                                        "There was an issue generating bulk ITIN verification file.  Vendor " +
                                        vendfile.VndCode + " does not have a valid name.",
                                        "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                                    this.HideBusy(true);
                                    return;
                                }
                            }

                            // A business vendor whose chosen name is null is left out of the file.
                            if (manualName is null) continue;

                            // Keeps only letters, digits, '-', '&' and single inner spaces, and
                            // stops at 40 characters. For example, "  A.B  & Co" becomes "AB &
                            // Co".
                            var manualNameFormatted = string.Empty;
                            var Allowedchars = "-& ";
                            foreach (var ch in manualName)
                            {
                                if (char.IsLetter(ch) || char.IsDigit(ch) || Allowedchars.Contains(ch))
                                {
                                    // Letters, digits, '-' and '&' are always appended. A space is
                                    // appended only after a kept non-space character, so leading
                                    // and repeated spaces are dropped.
                                    if (char.IsWhiteSpace(ch) is false || (manualNameFormatted.Length > 0 && char.IsWhiteSpace(manualNameFormatted[^1]) is false))
                                        manualNameFormatted += ch;
                                }

                                if (manualNameFormatted.Length == 40) break;
                            }

                            // Removes a trailing space left when the 40-character cap or the end
                            // of the name falls right after a space.
                            manualNameFormatted = manualNameFormatted.Trim();
                            // The VendFileId field is what ReadITINResults later uses to look the
                            // vendor up again.
                            var textline = $"{vendfile.TaxIdType};{vendfile.VndFederalIDNbr};{manualNameFormatted};{vendfile.VendFileId}";
                            validCounter += 1;
                            editedvendorList.Add(textline);
                        }
                    }

                    // validCounter adds up across all sets, so this message appears only while no
                    // line has been produced yet.
                    if (validCounter == 0)
                    {
                        this.HideBusy(true);
                        WpfMessageBox.Show(WpfWindow, "No valid vendors selected.", "No Valid Vendors",
                            MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }

                    // Blank entries are skipped, and each kept line ends with the platform
                    // newline.
                    var fileContent = new System.Text.StringBuilder();
                    foreach (var itemcount in editedvendorList)
                    {
                        if (string.IsNullOrEmpty(itemcount)) continue;
                        {
                            fileContent.Append(itemcount);
                            fileContent.AppendLine();
                        }
                    }

                    // ClientGuid lets these dialogs remember their own folder separately from
                    // other file dialogs. The suggested name carries the set number, for example
                    // "2 of 3".
                    var dialog = new Microsoft.Win32.SaveFileDialog
                    {
                        Filter = "txt files (*.txt)|*.txt",
                        FileName = $"1099 Vender Bulk Validation {fileSetNum} of {WriteFilesCount}.txt",
                        ClientGuid = FileDialogGuids.ItinMatching
                    };

                    // Cancelling ends the whole run. Files saved for earlier sets stay on disk,
                    // and no completion message is shown.
                    var result = dialog.ShowDialog();
                    if (result is not true)
                    {
                        this.HideBusy(true);
                        return;
                    }

                    await File.WriteAllTextAsync(dialog.FileName, fileContent.ToString());
                    // Cleared after each write so that the next file holds only its own set.
                    editedvendorList.Clear();
                }

                WpfMessageBox.Show(WpfWindow, "Bulk ITIN verification file generated", "Generation Complete",
                    MessageBoxButton.OK, MessageBoxImage.Information);
                this.HideBusy(true);
            }
            catch (Exception e)
            {
                // Any exception, including a failed file write, ends the run with an error box and
                // clears the busy state.
                _logger?.LogError(e, "There was an issue generating the bulk transmission file.");
                WpfMessageBox.Show(WpfWindow,
                    "There was an issue generating bulk ITIN verification file. Please try again.", "Error",
                    MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, e);
                this.HideBusy(true);
            }
        }

        /// <summary>
        /// Expects lines of exactly five semicolon-separated fields, using field 1 as TIN, field 2
        /// as name, field 3 as VendFileId and field 4 as result code.
        /// </summary>
        [RelayCommand]
        private void ReadITINResults()
        {
            try
            {
                var dialog = new Microsoft.Win32.OpenFileDialog
                {
                    Filter = "txt files (*.txt)|*.txt",
                    FilterIndex = 2,
                    ClientGuid = FileDialogGuids.ItinMatching
                };

                // A null dialog result is treated the same as Cancel.
                var result = dialog.ShowDialog() ?? false;
                if (result is false) return;

                // The whole file is read before the busy indicator appears, so an unreadable file
                // goes straight to the catch block.
                var textlines = File.ReadAllLines(dialog.FileName);
                this.ShowBusy("Compiling Results");
                (WpfWindow as ITINMatchingWindow)?.resultsgrid.ClearFilters();
                // Replaces the previous results after the results grid's filters are cleared, so
                // no earlier filter hides the new rows.
                VendResults = new SynchronizedObservableCollection<VendExtended>();
                if (textlines.Length != 0)
                {
                    for (int I = 0; I < textlines.Length; I++)
                    {
                        var fileLine = textlines[I].Split(";");

                        // Lines with any other field count are skipped silently. If every line is
                        // skipped, the "Invalid Data" message below is shown.
                        if (fileLine.Length != 5) continue;
                        {
                            var vendFile = new VendExtended();
                            // A VendFileId that does not parse becomes 0, and when no loaded
                            // vendor matches, VndCode is left empty.
                            _ = int.TryParse(fileLine[3], out var convertedInt);
                            var originalfile = VendTable.Rows.FirstOrDefault(fd => fd.VendFileId == convertedInt);
                            vendFile.VndFederalIDNbr = fileLine[1];
                            vendFile.VndCode = originalfile?.VndCode ?? "";
                            vendFile.VndName = fileLine[2];
                            // An empty result field is shown as code 9, "No result code found".
                            if (string.IsNullOrEmpty(fileLine[4]))
                            {
                                vendFile.Result = vendFile.DisplayResult(9);
                            }
                            else
                            {
                                // The parsed code goes through DisplayResult, which also sets
                                // HasError on the result row.
                                int.TryParse(fileLine[4], out convertedInt);
                                vendFile.Result = vendFile.DisplayResult(convertedInt);
                            }

                            VendResults.Add(vendFile);
                        }
                    }
                }
                else
                {
                    this.HideBusy(true);
                    WpfMessageBox.Show(WpfWindow, "No data found in file",
                        "No Data",
                        MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                // A file that has lines but no five-field line ends here.
                if (VendResults.Count == 0)
                {
                    this.HideBusy(true);
                    WpfMessageBox.Show(WpfWindow, "Invalid file data format. Unable to read results",
                        "Invalid Data",
                        MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                this.HideBusy(false);
            }
            catch (Exception e)
            {
                _logger?.LogError(e, "There was an issue with reading the file.");
                this.HideBusy(true);
                WpfMessageBox.Show(WpfWindow, "There was an issue with reading the file.",
                    "File Reading Error",
                    MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, e);
            }
        }

        /// <summary>
        /// Shows busy, runs base loading, refreshes security rights for the ITIN matching menu and
        /// configures VendTable before querying. Any failure, or an empty result, closes the
        /// window.
        /// </summary>
        public override async Task OnLoadedAsync(object passed)
        {
            try
            {
                this.ShowBusy("Loading 1099 Vendor Information");
                await base.OnLoadedAsync(passed);
                this.RefreshUserSecurityRights(MenuId.ITINMatching);
                this.WahooTableConfiguration(VendTable);

                // Before April the prior calendar year is used, from April on the current one. For
                // example, a run in February totals last year's payments.
                var lookbackYear = DateTime.Now.Month < 4 ? DateTime.Now.Year - 1 : DateTime.Now.Year;
                // Notifications are switched off while the rows are loaded and annotated below,
                // and switched back on on both the empty path and the success path.
                VendTable.Rows.SuppressChangeNotifications = true;
                // The CTE sums AP payment amounts per vendor for the lookback year, treating a
                // null Amount as 0. The left join keeps vendors with no payments, whose YearTotal
                // is null.
                await this.VendTable.PrepareWahooQueryAndReadResults(
                    $"WITH VndYearTotals AS " +
                    $"(SELECT VendorCode, SUM(COALESCE(Amount, 0)) AS YearTotal FROM {nameof(GLTrans)} WHERE SOE = 'AP' AND SOEType = 'PAY' AND EffDate BETWEEN '01/01/{lookbackYear}' AND '12/31/{lookbackYear}' GROUP BY VendorCode) " +
                    $"SELECT vf.*, vyt.YearTotal FROM {nameof(VendFile)} AS vf LEFT JOIN VndYearTotals AS vyt ON vf.VndCode = vyt.VendorCode WHERE Vnd1099Flag = 1 OR Use1099Nec = 1 ORDER BY VndCode");
                if (VendTable.Rows.Count == 0)
                {
                    VendTable.Rows.SuppressChangeNotifications = false;
                    this.HideBusy(false);
                    WpfMessageBox.Show(WpfWindow, "No vendors that are marked to get a 1099 found.",
                        "No Eligible Vendors",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    // Set before Close so the window treats loading as finished when it closes.
                    IsLoadedCompleted = true;
                    WpfWindow.Close();
                    return;
                }

                // Annotates each row in place. Later checks overwrite ErrorMessage, so a vendor
                // with an invalid SSN and a blank name shows "1099 name is blank".
                foreach (var vendor in VendTable.Rows)
                {
                    var split = Array.Empty<string>();
                    var isBusiness = false;
                    if (string.IsNullOrEmpty(vendor.Vnd1099Name) is false && vendor.IsBusiness1099Name is true)
                    {
                        isBusiness = true;
                    }
                    else if (string.IsNullOrEmpty(vendor.Vnd1099Name) && vendor.IsBusinessName is true)
                    {
                        isBusiness = true;
                    }

                    // Individual names are split into tokens, while business names are kept whole.
                    // This matches the naming rule in GenerateValidationFileAsync.
                    if (isBusiness is false)
                    {
                        split = string.IsNullOrEmpty(vendor.Vnd1099Name) is false ? vendor.Vnd1099Name.Split(" ") : vendor.VndName?.Split(" ");
                    }

                    if (isBusiness)
                    {
                        vendor.BuisnessType = "Business";
                        vendor.Use1099Name = string.IsNullOrEmpty(vendor.Vnd1099Name) is false ? vendor.Vnd1099Name : vendor.VndName;
                    }
                    else if (split != null)
                    {
                        vendor.BuisnessType = "Individual";
                        if (split.Length > 1)
                        {
                            vendor.Use1099Name = split[1];
                        }

                        if (split.Length == 1)
                        {
                            vendor.Use1099Name = split[0];
                        }
                    }

                    // This TIN is rejected outright, and the continue skips the TIN type and name
                    // checks for the row.
                    if (vendor.VndFederalIDNbr == "123456789")
                    {
                        vendor.ErrorMessage = "TIN cannot be 123456789";
                        vendor.HasError = true;
                        continue;
                    }

                    // Only the SSN type is checked as an SSN. Every other TaxIdType, including
                    // unknown ones, is checked against the EIN format.
                    if (vendor.TaxIdType == (int)Galteza.Data.Enums.TaxIdTypes.Ssn)
                    {
                        vendor.TinType = "SSN";
                        if (Validators.IsValidSsn(vendor.VndFederalIDNbr ?? string.Empty) is false)
                        {
                            vendor.ErrorMessage = "Invalid SSN";
                            vendor.HasError = true;
                        }
                    }
                    else
                    {
                        vendor.TinType = vendor.TaxIdType == (int)Galteza.Data.Enums.TaxIdTypes.Ein ? "EIN" : "Unknown";
                        if (Validators.IsValidEin(vendor.VndFederalIDNbr ?? string.Empty) is false)
                        {
                            vendor.ErrorMessage = "Invalid EIN";
                            vendor.HasError = true;
                        }
                    }

                    // Catches individuals whose name tokens are empty as well as businesses with
                    // no name.
                    if (string.IsNullOrEmpty(vendor.Use1099Name))
                    {
                        vendor.ErrorMessage = "1099 name is blank";
                        vendor.HasError = true;
                    }
                }

                // Turned back on only after every row is annotated.
                VendTable.Rows.SuppressChangeNotifications = false;
                this.HideBusy(false);
            }
            catch (Exception e)
            {
                // Busy is cleared before the error box, and the window is then closed just as on
                // the empty-result path.
                this.HideBusy(true);
                _logger?.LogError(e, "Unable to load TIN Matching.");
                WpfMessageBox.Show(WpfWindow, "Unable to load TIN Matching.", "Load Error", MessageBoxButton.OK,
                    MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, e);
                IsLoadedCompleted = true;
                WpfWindow.Close();
            }
        }
    }

    public partial class VendExtended : VendFile
    {
        /// <summary>
        /// Set by OnLoadedAsync for rows that fail validation, which GenerateValidationFileAsync
        /// then skips, and by DisplayResult for rows that did not match.
        /// </summary>
        [ObservableProperty]
        private bool _hasError;

        [ObservableProperty]
        private decimal? _yearTotal;

        [ObservableProperty]
        private string _errorMessage = string.Empty;

        [ObservableProperty]
        private string _use1099Name = string.Empty;

        [ObservableProperty]
        private string _tinType = string.Empty;

        [ObservableProperty]
        private string _buisnessType = string.Empty;

        /// <summary>
        /// A plain auto-property, so it raises no change notification, unlike the generated
        /// properties above. Set once per row in ReadITINResults.
        /// </summary>
        public string Result { get; set; }

        /// <summary>
        /// Maps a matching result code to display text and sets HasError as a side effect. HasError
        /// starts as true and is cleared only for codes 0, 6, 7 and 8.
        /// </summary>
        public string DisplayResult(int resultcode)
        {
            HasError = true;
            // Successful // No Problems with matching
            switch (resultcode)
            {
                case 0:
                    HasError = false;
                    return "Name and TIN combination match IRS records";
                // Missing or not valid Tax ID
                case 1:
                    return "TIN is missing or not 9 numbers";
                // This Tin was not registered with SSA when first application
                case 2:
                    return "TIN not currently issued";
                // Name and Tin Combination does not match irs records code
                case 3:
                    return "Name and TIN combination do not match IRS records";
                // if name and or tin in blank code
                case 4:
                    return "Invalid Tin matching request";
                // if dup vendor in validations code
                case 5:
                    return "vendor already exists in verification list";
                // 6 and 7 codes mean that we used Unknown Tin which found match against either db
                case 6:
                    HasError = false;
                    return "Unknown TIN type has found a name and TIN match on SSN IRS database";
                case 7:
                    HasError = false;
                    return "Unknown TIN type has found a name and TIN match on EIN IRS database";
                // Code 8 is a match on both databases, and like 6 and 7 it clears the error flag.
                case 8:
                    HasError = false;
                    return "Unknown TIN type has found a name and TIN match on EIN and SSN IRS database";
                case 9:
                    return "No result code found";
                default:
                    return "Invalid Response";
            }
        }
    }
}
