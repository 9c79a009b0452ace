/*
 * Writes the selected vendors' 1099-MISC or 1099-NEC data as CSV e-files of at most 100 records
 * each into a folder the user picks. The command first checks that the chosen form type has a
 * selection, then checks the folder choice and write access. It then writes each batch file as a
 * header line followed by one line per vendor, built from that vendor's matching row in
 * _1099Entries. Vendor names go out either whole as a business name or split on spaces into first,
 * middle and last parts. Failures are logged and shown in a dialog, and the finally block clears
 * the busy indicator on every exit.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.CustomData;
using Galteza.Data.Enums;
using Galteza.Data.Extensions;
using WelraBex.Common;

namespace WelraBex.Modules.Payables;

public partial class Form1099ViewModel : GaltezaBaseViewModel
{
	/// <summary>
	/// The toolkit generates an async command, GenerateIrsFileCommand, from this method, and the
	/// form type arrives as its command parameter.
	/// </summary>
	[RelayCommand]
	private async Task GenerateIrsFile(string formType)
	{
		try
		{
			// The count is taken once here and drives both the number of files and the loop
			// bounds. Any form type other than MISC or NEC gives 0, so no file is opened later.
			int vendors = formType == "MISC"
				? SelectedMiscVendors?.Count ?? 0
				: formType == "NEC" ? SelectedNecVendors?.Count ?? 0 : 0;
			if (formType == "MISC" && (SelectedMiscVendors == null || SelectedMiscVendors.Count == 0))
			{
				WpfMessageBox.Show(WpfWindow, "No MISC vendors selected.", "No MISC Vendors Selected",
					MessageBoxButton.OK, MessageBoxImage.Error);
				return;
			}
			if (formType == "NEC" && (SelectedNecVendors == null || SelectedNecVendors.Count == 0))
			{
				WpfMessageBox.Show(WpfWindow, "No NEC vendors selected.", "No NEC Vendors Selected",
					MessageBoxButton.OK, MessageBoxImage.Error);
				return;
			}
			// OutputPath is checked after the folder step as well, so an empty path still stops
			// the export even when the folder step did not return false.
			if (SelectFolder() == false)
			{
				return;
			}

			if (string.IsNullOrEmpty(OutputPath))
			{
				return;
			}

			if (!IsDirectoryWritable(OutputPath))
			{
				WpfMessageBox.Show(WpfWindow,
					"Your user account does not have permission to write to the selected output folder. " +
					"Choose a different folder or contact your IT support and try again.",
					"1099 Export", MessageBoxButton.OK, MessageBoxImage.Error);
				return;
			}

			// From here on, the busy indicator is cleared by the success path, the catch block or
			// the finally block.
			ShowBusy("Generating E-file");
			// This is ceiling division into batches of 100. For example, 250 vendors gives
			// (250+99)/100 = 3 files, 100 vendors gives 1 file, and 101 vendors gives 2 files.
			int numFiles = (vendors + 99) / 100;
			for (int fileCount = 1; fileCount <= numFiles; fileCount++)
			{
				// The second of three NEC files is named like 1099-NEC_{SelectedYear}(2 of 3).csv.
				// An existing file with the same name is overwritten.
				var fileName = $"1099-{formType}_{SelectedYear}({fileCount} of {numFiles}).csv";
				var filePath = Path.Combine(OutputPath, fileName);
				// Because of await using, each writer is flushed and disposed at the end of its
				// loop iteration, before the next batch file is opened.
				await using var sw = new StreamWriter(filePath);
				if (formType == "NEC")
				{
					await sw.WriteLineAsync(NecHeader);
				}
				else if (formType == "MISC")
				{
					await sw.WriteLineAsync(MiscHeader);
				}

				// File n covers selection indexes (n-1)*100 up to n*100-1, cut off at the vendor
				// count. For example, file 2 of 250 vendors covers indexes 100 to 199, and file 3
				// covers 200 to 249.
				for (int cnt = (fileCount - 1) * 100; cnt < fileCount * 100 && cnt < vendors; cnt++)
				{
					if (formType == "MISC")
					{
						// This stops the batch if the selection now holds fewer items than the
						// count taken at the start, which keeps the indexer in range.
						if (SelectedMiscVendors != null && cnt == SelectedMiscVendors.Count)
						{
							break;
						}

						// Items that are not VendorWithTotal are skipped, and so is every item
						// when the selection is null.
						if (SelectedMiscVendors?[cnt] is VendorWithTotal vend == false)
						{
							continue;
						}

						// The first MISC row for the vendor is used. A vendor with no such row
						// writes no line, so a file can hold fewer than 100 records.
						var miscEntry = _1099Entries.Rows.FirstOrDefault(fd => fd.VendFileId == vend.VendFileId && fd.FormType == (int)Irs1099Type.Misc);
						if (miscEntry is null)
						{
							continue;
						}

						// The result of TryParse is ignored. A state text that does not parse
						// leaves the default StateType value in the record.
						Enum.TryParse(miscEntry.PayerState, out Form1099MISCEFile.StateType payerState);
						Enum.TryParse(miscEntry.RecipientState, out Form1099MISCEFile.StateType recipientState);
						var nameParts = new string[] { };
						// Since && binds tighter than ||, the 1099 name's business flag is used
						// when a 1099 name is present, and the ordinary name's flag is used
						// otherwise. A null flag counts as false.
						var isBusinessName = !string.IsNullOrEmpty(vend.Vnd1099Name) && vend.IsBusiness1099Name.GetValueOrDefault(false) ||
						                     string.IsNullOrEmpty(vend.Vnd1099Name) && vend.IsBusinessName.GetValueOrDefault(false);
						if (!isBusinessName)
						{
							// Individual names are split on single spaces. "Ana Maria Ruiz" gives
							// first Ana, middle Maria and last Ruiz. "Ana Ruiz" gives first Ana
							// and last Ruiz. Words after the third are dropped, and a double space
							// yields an empty part.
							nameParts = (!string.IsNullOrEmpty(vend.Vnd1099Name)
								? vend.Vnd1099Name
								: vend.VndName)?.Split(' ');
						}

						// The state fields are filled only when the organisation has a state ID
						// number. Otherwise they are null, or empty for the payer numbers.
						var isStateNumber = !string.IsNullOrEmpty(AppSettings.OrgStateIdNumber);
						// The payer is always written as a US business with an EIN. Payer street,
						// suite and city pass through RemoveDecimal and have commas removed, while
						// recipient address fields are copied as stored. TaxIdType is cast
						// straight to the TIN request enum, and Box7 is written as a Y/N flag.
						var entry = new Form1099MISCEFile
						{
							Form = $"1099-{formType}",
							TaxYear = $"{SelectedYear}",
							PayerTINRequestTypeCd = Form1099MISCEFile.TINRequestTypeCodeType.EIN,
							PayerEin = miscEntry.PayerTIN,
							PayerType = Form1099MISCEFile.NameType.B,
							PayerBusinessNameLine1 = miscEntry.PayerName,
							PayerBusinessNameLine2 = string.Empty,
							PayerFirstNmField = string.Empty,
							PayerMiddleNmField = string.Empty,
							PayerLastNmField = string.Empty,
							SuffixNmField = string.Empty,
							PayerCountry = Form1099MISCEFile.CountryType.US,
							PayerAddressLine1 = miscEntry.PayerStreetAddr?.RemoveDecimal()?.Replace(",", string.Empty),
							PayerAddressLine2 = miscEntry.PayerSuiteNo?.RemoveDecimal()?.Replace(",", string.Empty),
							PayerCity = miscEntry.PayerCity?.RemoveDecimal()?.Replace(",", string.Empty),
							USStateCd = payerState,
							ZIPCode = miscEntry.PayerZip,
							PhoneTypeCode = Form1099MISCEFile.PhoneType.D,
							PayerPhone = miscEntry.PayerPhone,
							RecipientTINRequestTypeCd = (Form1099MISCEFile.TINRequestTypeCodeType)vend.TaxIdType,
							RecipientEin = miscEntry.RecipientTIN,
							RecipientNameType = isBusinessName ? Form1099MISCEFile.NameType.B : Form1099MISCEFile.NameType.I,
							RecipientBusinessNameLine1 = isBusinessName
								? (!string.IsNullOrEmpty(vend.Vnd1099Name)
									? vend.Vnd1099Name
									: vend.VndName)
								: string.Empty,
							RecipientBusinessNameLine2 = string.Empty,
							RecipientFirstNmField = nameParts?.Length > 0
								? nameParts[0]
								: string.Empty,
							RecipientMiddleNmField = nameParts?.Length > 2
								? nameParts[1]
								: string.Empty,
							RecipientLastNmField = nameParts?.Length > 2
								? nameParts[2]
								: nameParts?.Length > 1 ? nameParts[1] : string.Empty,
							RecipientSuffixNmField = string.Empty,
							RecipientCountry = Form1099MISCEFile.CountryType.US,
							RecipientAddressLine1 = miscEntry.RecipientStreetAddr,
							RecipientAddressLine2 = miscEntry.RecipientAptNo,
							RecipientCity = miscEntry.RecipientCity,
							RecipientUSStateCd = recipientState,
							RecipientZIPCode = miscEntry.RecipientZip,
							OfficeCode = string.Empty,
							FormAccountNumber = miscEntry.AccountNumber,
							FatcaFilingRequirement = "N",
							SecondTINNotice = "N",
							// money boxes
							Box1 = miscEntry.Rents,
							Box2 = miscEntry.Royalties,
							Box3 = miscEntry.OtherIncome,
							Box4 = miscEntry.FedIncomeTax,
							Box5 = miscEntry.FishingBoatProceeds,
							Box6 = miscEntry.MedicalAndHealthCarePayments,
							Box7 = miscEntry.DirectSalesOverLimit.GetValueOrDefault() ? "Y" : "N",
							Box8 = miscEntry.PaymentsInLieu,
							Box9 = miscEntry.CropInsurance,
							Box10 = miscEntry.AttorneyPayments,
							Box11 = miscEntry.FishResale,
							Box12 = miscEntry.Section409Deferrals,
							Box13a = miscEntry.CashTips,
							Box13b = miscEntry.Ttoc != null ? (decimal)miscEntry.Ttoc : null,
							Box14 = miscEntry.OvertimeComp,
							Box15 = miscEntry.DeferredComp,
							CombinedFederalState = null,
							State1 = isStateNumber ? payerState : null,
							StateIncome1 = isStateNumber ? miscEntry.StateIncome : null,
							StateLocalIncome1 = null,
							StatePayerNumber1 = isStateNumber ? miscEntry.StateNumber : string.Empty,
							StateTaxWithheld1 = isStateNumber ? miscEntry.StateTaxWithheld : null,
							State2 = null,
							StateIncome2 = isStateNumber ? miscEntry.StateIncome2 : null,
							StateLocalIncome2 = null,
							StatePayerNumber2 = isStateNumber ? miscEntry.StateNumber2 : string.Empty,
							StateTaxWithheld2 = isStateNumber ? miscEntry.StateTaxWithheld2 : null
						};
						// Each vendor becomes one CSV line through the record's ToString, written
						// after the header.
						await sw.WriteLineAsync(entry.ToString());
					}
					else if (formType == "NEC")
					{
						// This is the same guard as in the MISC branch, for a NEC selection that
						// has shrunk since the count was taken.
						if (SelectedNecVendors != null && cnt == SelectedNecVendors.Count)
						{
							break;
						}

						if (SelectedNecVendors?[cnt] is VendorWithTotal vend == false)
						{
							continue;
						}

						// Only the first NEC row for the vendor is used. A vendor without one is
						// skipped.
						var necEntry = _1099Entries.Rows.FirstOrDefault(fd => fd.VendFileId == vend.VendFileId && fd.FormType == (int)Irs1099Type.Nec);
						if (necEntry == null)
						{
							continue;
						}

						// NEC records reuse the MISC file's state enum, so an unparsed state again
						// falls back to its default value.
						Enum.TryParse(necEntry.PayerState, out Form1099MISCEFile.StateType payerState);
						Enum.TryParse(necEntry.RecipientState, out Form1099MISCEFile.StateType recipientState);
						var nameParts = new string[] { };
						var isBusinessName = !string.IsNullOrEmpty(vend.Vnd1099Name) &&
						                     vend.IsBusiness1099Name.GetValueOrDefault(false)
						                     || string.IsNullOrEmpty(vend.Vnd1099Name) &&
						                     vend.IsBusinessName.GetValueOrDefault(false);
						if (!isBusinessName)
						{
							// This splits on the string " " rather than a char, with the same
							// first, middle and last mapping as the MISC branch. The 1099 name is
							// known to be non-empty here, so no null check is needed.
							nameParts = !string.IsNullOrEmpty(vend.Vnd1099Name)
								? vend.Vnd1099Name.Split(" ")
								: vend.VndName?.Split(" ");
						}

						var isStateNumber = !string.IsNullOrEmpty(AppSettings.OrgStateIdNumber);
						// This differs from MISC in several ways. The payer and recipient ZIPs
						// pass through FixSsn, the phone passes through FixPhone, and the
						// recipient city is cleaned like the payer fields. Only the first state's
						// code, income and payer number depend on the state ID setting. State tax
						// withheld 1 and all of the second state's values are written regardless.
						var entry = new Form1099NECEFile
						{
							Form = $"1099-{formType}",
							TaxYear = $"{SelectedYear}",
							PayerTINType = Form1099MISCEFile.TINRequestTypeCodeType.EIN,
							PayerEin = necEntry.PayerTIN,
							PayerType = Form1099MISCEFile.NameType.B,
							PayerBusinessNameLine1 = necEntry.PayerName,
							PayerBusinessNameLine2 = string.Empty,
							PayerFirstNmField = string.Empty,
							PayerMiddleNmField = string.Empty,
							PayerLastNmField = string.Empty,
							SuffixNmField = string.Empty,
							PayerCountry = Form1099MISCEFile.CountryType.US,
							PayerAddressLine1 = necEntry.PayerStreetAddr?.RemoveDecimal()?.Replace(",", string.Empty),
							PayerAddressLine2 = necEntry.PayerSuiteNo?.RemoveDecimal()?.Replace(",", string.Empty),
							PayerCity = necEntry.PayerCity?.RemoveDecimal()?.Replace(",", string.Empty),
							PayerState = payerState,
							PayerZIPCode = necEntry.PayerZip.FixSsn(),
							PayerPhoneType = Form1099MISCEFile.PhoneType.D,
							PayerPhone = necEntry.PayerPhone.FixPhone(),
							RecipientTINRequestTypeCd = (Form1099MISCEFile.TINRequestTypeCodeType)vend.TaxIdType,
							RecipientTIN = necEntry.RecipientTIN,
							RecipientNameType = isBusinessName ? Form1099MISCEFile.NameType.B : Form1099MISCEFile.NameType.I,
							RecipientBusinessNameLine1 = isBusinessName
								? (!string.IsNullOrEmpty(vend.Vnd1099Name)
									? vend.Vnd1099Name
									: vend.VndName)
								: string.Empty,
							RecipientBusinessNameLine2 = string.Empty,
							RecipientFirstNameField = nameParts?.Length > 0
								? nameParts[0]
								: string.Empty,
							RecipientMiddleNameField = nameParts?.Length > 2
								? nameParts[1]
								: string.Empty,
							RecipientLastNameField = nameParts?.Length > 2
								? nameParts[2]
								: nameParts?.Length > 1 ? nameParts[1] : string.Empty,
							RecipientSuffixNameField = string.Empty,
							RecipientCountry = Form1099MISCEFile.CountryType.US,
							RecipientAddressLine1 = necEntry.RecipientStreetAddr,
							RecipientAddressLine2 = necEntry.RecipientAptNo,
							RecipientCity = necEntry.RecipientCity?.RemoveDecimal()?.Replace(",", string.Empty),
							RecipientUSState = recipientState,
							RecipientZIPCode = necEntry.RecipientZip.FixSsn(),
							OfficeCode = string.Empty,
							FormAccountNumber = necEntry.AccountNumber,
							SecondTINNotice = "N",
							// money boxes
							Box1a = necEntry.NonEmployeeComp,
							Box1b = necEntry.CashTips,
							Box1cttoc1 = necEntry.Ttoc != null ? (decimal)necEntry.Ttoc : null,
							Box1cttoc2 = necEntry.Ttoc2 != null ? (decimal)necEntry.Ttoc2 : null,
							Box1d = necEntry.OvertimeComp,
							Box2 = necEntry.DirectSalesOverLimit.GetValueOrDefault() ? "Y" : "N",
							Box3 = necEntry.ExcessGoldenParachutePayments,
							Box4 = necEntry.FedIncomeTax,
							CombinedFederalState = null,
							State1 = isStateNumber ? payerState : null,
							StateIncome1 = isStateNumber ? necEntry.StateIncome : null,
							StateLocalIncome1 = null,
							StatePayerNumber1 = isStateNumber ? necEntry.StateNumber : string.Empty,
							StateTaxWithheld1 = necEntry.StateTaxWithheld,
							State2 = null,
							StateIncome2 = necEntry.StateIncome2,
							StateLocalIncome2 = null,
							StatePayerNumber2 = necEntry.StateNumber2,
							StateTaxWithheld2 = necEntry.StateTaxWithheld2
						};
						// One NEC line is written per matched vendor.
						await sw.WriteLineAsync(entry.ToString());
					}
				}
			}
			// The indicator is cleared before the modal success dialog. The finally block then
			// calls HideBusy again.
			HideBusy();
			WpfMessageBox.Show(WpfWindow, "IRS 1099 E-file generated", "Export Complete",
				MessageBoxButton.OK, MessageBoxImage.Information);
			await Task.Delay(1);
		}
		catch (Exception ex)
		{
			// The indicator is cleared before the error dialog is shown.
			HideBusy();
			// If no logger is present, only the logging is skipped and the dialog still appears.
			_logger?.LogError(ex, "There was an issue generating IRS 1099 E-file.");
			// The exception object is passed on to the message box along with the message.
			WpfMessageBox.Show(WpfWindow, "There was an issue generating IRS 1099 E-file.",
				"Unable to generate IRS 1099 E-file", MessageBoxButton.OK, MessageBoxImage.Error,
				MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
		}
		finally
		{
			// This also runs after the early returns that happen before ShowBusy, so HideBusy can
			// be called without the indicator ever having been shown.
			HideBusy();
		}
	}
}
