/*
 * Holds two observable row models for 1095 correction editing: one for a covered individual, with
 * name, SSN, birth date and thirteen coverage flags (one annual plus one per month), and one for
 * an employee's offer of coverage. The offer model keeps its code, contribution and safe-harbor
 * code as change-notifying properties, and SetFlags derives four plain properties from them. Those
 * derived values do not update on their own, so SetFlags must be called again after OfferCode or
 * SafeHarborCode changes, with the employee and organization ZIP codes passed in.
 */
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.CogWindow;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using WelraBex.Common;
using Syncfusion.XlsIO;
using Syncfusion.UI.Xaml.TreeView;
using Syncfusion.UI.Xaml.Grid;
using System;
using System.Dynamic;
using System.Windows;
using Syncfusion.Windows.Shared;
using Galteza.Data;
using System.Windows.Controls;
using static System.Net.Mime.MediaTypeNames;


namespace WelraBex.Modules.HumanResources 
{
    public partial class Form1095CoveredIndividual : ObservableObject
    {
        /// <summary>
        /// Each [ObservableProperty] field generates a public property, such as FirstName, Ssn or
        /// IsJan, that raises PropertyChanged when it is set.
        /// </summary>
        [ObservableProperty] private string _firstName;
        [ObservableProperty] private string _lastName;
        [ObservableProperty] private string _ssn;
        [ObservableProperty] private DateTime? _dob;
        /// <summary>
        /// IsAnnual and the twelve month flags are independent, and nothing here keeps them
        /// consistent with each other.
        /// </summary>
        [ObservableProperty] private bool _isAnnual;
        [ObservableProperty] private bool _isJan;
        [ObservableProperty] private bool _isFeb;
        [ObservableProperty] private bool _isMar;
        [ObservableProperty] private bool _isApr;
        [ObservableProperty] private bool _isMay;
        [ObservableProperty] private bool _isJun;
        [ObservableProperty] private bool _isJul;
        [ObservableProperty] private bool _isAug;
        [ObservableProperty] private bool _isSep;
        [ObservableProperty] private bool _isOct;
        [ObservableProperty] private bool _isNov;
        [ObservableProperty] private bool _isDec;
    }

    public partial class EmployeeOfferOfCoverageCorrection : ObservableObject
    {
        /// <summary>
        /// OfferCode, Contribution and SafeHarborCode are nullable, so a row can exist with none of
        /// them chosen.
        /// </summary>
        [ObservableProperty] private OfferCoverageType? _offerCode;
        [ObservableProperty] private decimal? _contribution;
        [ObservableProperty] private SafeHarborCdType? _safeHarborCode;
        /// <summary>
        /// These four are plain auto-properties with no change notification, and within this file
        /// only SetFlags writes them.
        /// </summary>
        public bool IsSafeHarborCodeSpecified { get; set; } = false;
        public string Zipcode { get; set; }
        public bool IsOfferHra { get; set; } = false;
        public bool IsShowEmployeeContribution { get; set; } = false;

        /// <summary>
        /// Derives the flags and the ZIP from the current codes. When OfferCode is null every
        /// comparison fails, so IsOfferHra and IsShowEmployeeContribution become false and Zipcode
        /// keeps its earlier value.
        /// </summary>
        public void SetFlags(string empZip, string orgZip)
        {
            // This depends only on whether a safe-harbor code is chosen, so setting SafeHarborCode
            // back to null resets the flag on the next call.
            if(SafeHarborCode != null)
            {
                IsSafeHarborCodeSpecified = true;
            }
            else
            {
                IsSafeHarborCodeSpecified = false;
            }

            // L, M, N and T take the employee ZIP, while O, P, Q and U take the organization ZIP.
            // Any other code leaves Zipcode unchanged, so switching from 1L to 1A keeps the
            // employee ZIP that 1L set.
            if (OfferCode == OfferCoverageType.Item1L ||
                OfferCode == OfferCoverageType.Item1M ||
                OfferCode == OfferCoverageType.Item1N ||
                OfferCode == OfferCoverageType.Item1T)
            {
                Zipcode = empZip;
            }
            else if (OfferCode == OfferCoverageType.Item1O ||
                OfferCode == OfferCoverageType.Item1P ||
                OfferCode == OfferCoverageType.Item1Q ||
                OfferCode == OfferCoverageType.Item1U)
            {
                Zipcode = orgZip;
            }

            // The flag is set for the HRA codes and cleared for any other code.
            if (OfferCode == OfferCoverageType.Item1L ||
                OfferCode == OfferCoverageType.Item1M ||
                OfferCode == OfferCoverageType.Item1N ||
                OfferCode == OfferCoverageType.Item1O ||
                OfferCode == OfferCoverageType.Item1P ||
                OfferCode == OfferCoverageType.Item1Q ||
                OfferCode == OfferCoverageType.Item1T ||
                OfferCode == OfferCoverageType.Item1U)
            {
                IsOfferHra = true;
            }
            else
            {
                IsOfferHra = false;
            }

            // This covers the eight HRA codes plus B, C, D, E, J and K. Like IsOfferHra, it is
            // cleared for any other code.
            if (OfferCode == OfferCoverageType.Item1B ||
                OfferCode == OfferCoverageType.Item1C ||
                OfferCode == OfferCoverageType.Item1D ||
                OfferCode == OfferCoverageType.Item1E ||
                OfferCode == OfferCoverageType.Item1J ||
                OfferCode == OfferCoverageType.Item1K ||
                OfferCode == OfferCoverageType.Item1L ||
                OfferCode == OfferCoverageType.Item1M ||
                OfferCode == OfferCoverageType.Item1N ||
                OfferCode == OfferCoverageType.Item1O ||
                OfferCode == OfferCoverageType.Item1P ||
                OfferCode == OfferCoverageType.Item1Q ||
                OfferCode == OfferCoverageType.Item1T ||
                OfferCode == OfferCoverageType.Item1U)
            {
                // For example, 1B sets this true while IsOfferHra stays false, and 1L sets both
                // true.
                IsShowEmployeeContribution = true;
            }
            else
            {
                IsShowEmployeeContribution = false;
            }
        }
    }
}
