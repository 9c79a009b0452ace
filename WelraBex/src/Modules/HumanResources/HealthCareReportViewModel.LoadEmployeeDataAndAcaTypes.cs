/*
 * Loads the employees for the chosen health-care reporting form into EmployeeTable and attaches to
 * each one its dependents, its IRS health detail rows and its matching plan from the main view
 * model. LoadEmployeeData runs one employee query and then two more queries per employee. When an
 * employee has no detail rows, it adds twelve blank monthly rows. EmployeeOfferOfCoverage holds
 * one coverage offer with change-notifying code, contribution and safe-harbor fields.
 * AcaOrganization holds an employer's filing details, with twelve-slot monthly arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Runtime.Intrinsics.X86;
using System.Threading.Tasks;
using System.Windows;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.Logging;
using MimeKit.Cryptography;
using WelraBex.Common;
using Galteza.Data.Tables;
using WahooORM;
using TextBlock = System.Windows.Controls.TextBlock;

namespace WelraBex.Modules.HumanResources
{
    public partial class HealthCareReportViewModel : GaltezaBaseViewModel
    {
        /// <summary>
        /// SelectedForm must be set first; the guard and the catch block each call HideBusy
        /// themselves, while the success path does not call it here.
        /// </summary>
        private async Task LoadEmployeeData()
        {
            if (SelectedForm == ReportingFormType.NotSelected)
            {
                WpfMessageBox.Show(WpfWindow, "Please select which form you wish to create before loading employees.", "No Form Selected", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.None);
                // HideBusy gets false on this early exit but true in the catch block below.
                HideBusy(false);
                return;
            }

            try
            {
                // Each form loads its own employees: the 1095-B print and e-file those flagged Is1095B;
                // the 1095-C and 1094-C ones those flagged Is1095C.
                string text = SelectedForm is ReportingFormType.Report1095B or ReportingFormType.Form1095B ? "and Is1095B = 1" : "and Is1095C = 1";
                // Rows of Type 'Z' are excluded for every form; the form filter is appended after
                // that condition, which is why it begins with "and".
                WahooTableConfiguration(EmployeeTable);
                // Change notifications are held off while each employee gets its child tables, and
                // turned back on after the loop.
                EmployeeTable.Rows.SuppressChangeNotifications = true;
                await EmployeeTable.PrepareWahooQueryAndReadResults("select * from PrFile where Type <> 'Z' " + text);

                foreach (PrFile element in EmployeeTable.Rows)
                {
                    // Single quotes are doubled so the number can sit inside the quoted SQL
                    // literal, for example 12'3 becomes 12''3.
                    string empNbr = Convert.ToString(element.EmpNbr)?.Replace("'", "''");

                    // Each employee gets a fresh table and its own query, so N employees cost 2N
                    // extra queries on top of the first.
                    WahooTable<Depend> dependents = new WahooTable<Depend>();
                    WahooTableConfiguration(dependents);
                    await dependents.PrepareWahooQueryAndReadResults("select SequenceNbr, FirstName, LastName, SSN, DOB, EmpNbr, CoveredMonths from Depend where EmpNbr = '" + empNbr + "'");
                    element.DependentsList = dependents;
                    if (element.DependentsList.Rows.Count != 0)
                    {
                        foreach (Depend dependent in element.DependentsList.Rows)
                        {
                            // Runs once per loaded dependent, after its row is read; employees
                            // with no dependents skip this loop.
                            dependent.SetCoveredMonths();
                        }
                    }

                    WahooTable<IrsHealthDetails> irsHealthInfo = new WahooTable<IrsHealthDetails>();
                    WahooTableConfiguration(irsHealthInfo);
                    await irsHealthInfo.PrepareWahooQueryAndReadResults("select * from IrsHealthDetails where EmpNbr = '" + empNbr + "'");
                    element.EmpIrsHealthInfoList = irsHealthInfo;
                    // The plan is null when MainViewModel is not set yet or no plan id matches.
                    element.EmpHealthcarePlan = MainViewModel?.HealthcarePlanList.Rows.FirstOrDefault((HealthcarePlans x) => x.PlanId == element.HealthcarePlanId);
                    // An employee with no saved IRS detail rows gets twelve new ones, indexes 0
                    // through 11, each stamped with the employee number and that index's month
                    // code, so the list holds one row per month.
                    if (element.EmpIrsHealthInfoList.Rows.Count == 0)
                    {
                        for (int i = 0; i < 12; i++)
                        {
                            IrsHealthDetails irsHealthDetails = element.EmpIrsHealthInfoList.NewRow(true);
                            irsHealthDetails.EmpNbr = element.EmpNbr;
                            irsHealthDetails.MonthCode = HealthcareTaxReportingViewModel.GetMonthCodeFromIndex(i);
                        }
                    }
                }

                // Reached only when no exception is thrown in the loop or the queries.
                EmployeeTable.Rows.SuppressChangeNotifications = false;
            }
            catch (Exception value)
            {
                // A failure in any query or while building child rows lands here; the exception is
                // both logged and passed to the message box.
                HideBusy(true);
                _logger?.LogError(value, "There was an issue loading employee information.");
                WpfMessageBox.Show(WpfWindow, "There was an issue loading employee information.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.None, MessageBoxOptions.None, 0, value);
            }
        }
	}

	public partial class EmployeeOfferOfCoverage : ObservableObject
	{
		/// <summary>
		/// [ObservableProperty] makes the toolkit generate OfferCode, Contribution and
		/// SafeHarborCode properties that raise change notifications; the plain auto-properties
		/// below raise none.
		/// </summary>
		[ObservableProperty]
		private OfferCoverageType _offerCode;

		[ObservableProperty]
		private decimal _contribution;

		[ObservableProperty]
		private SafeHarborCdType _safeHarborCode;

		public bool IsSafeHarborCodeSpecified { get; set; }

		public string Zipcode { get; set; }

		public bool IsOfferHra { get; set; }

		public bool IsShowEmployeeContribution { get; set; }
	}

	/// <summary>
	/// Employer-level filing data; the three arrays have one slot per month, index 0 to 11, and
	/// start all false or zero.
	/// </summary>
	public class AcaOrganization
	{
		public string OrgName { get; set; }

		public string EIN { get; set; }

		public string AddressLine1 { get; set; }

		public string AddressLine2 { get; set; }

		public string City { get; set; }

		public StateType State { get; set; }

		public string ZipCode { get; set; }

		public string ZipExt { get; set; }

		public string ContactFirstName { get; set; }

		public string ContactLastName { get; set; }

		public string ContactPhone { get; set; }

		public bool IsAuthoritativeTransmit { get; set; }

		public bool IsAggregatedAleMember { get; set; }

		public bool[] IsMonthlyMecOffer { get; set; } = new bool[12];

		public int[] NumFulltimeEmployees { get; set; } = new int[12];

		public int[] NumEmployees { get; set; } = new int[12];

		public bool IsQualifyingOfferMethod { get; set; }

		public bool Is98OfferMethod { get; set; }

		public int TotalNum1095C { get; set; }

		/// <summary>
		/// Each entry pairs another member's EIN with its transition relief method text.
		/// </summary>
		public List<(string PrimaryEin, string TransitionReliefMethod)> OtherAleMembersList { get; set; } = new List<(string, string)>();

		public AcaOrganization(string pOrgName, string pEIN, string pAddressLine1, string pAddressLine2, string pCity, StateType pState, string pZipCode, string pContactFirstName, string pContactLastName, string pContactPhone)
		{
			OrgName = pOrgName;
			EIN = pEIN;
			AddressLine1 = pAddressLine1;
			AddressLine2 = pAddressLine2;
			City = pCity;
			State = pState;
			ContactFirstName = pContactFirstName;
			ContactLastName = pContactLastName;
			ContactPhone = pContactPhone;
			// The ZIP is split on '-': 12345-6789 gives ZipCode 12345 and ZipExt 6789, plain 12345
			// leaves ZipExt null, a null input leaves both null, and anything after a second
			// hyphen is dropped.
			string[] array = pZipCode?.Split('-');
            ZipCode = (array != null) ? array[0] : null;
			if (array != null && array.Length > 1)
			{
				ZipExt = array[1];
			}
		}
	}
}
