/*
 * Holds one form record for data binding: each [ObservableProperty] field generates a public
 * property that raises change notifications. RecordState also notifies the computed Status, while
 * the original submission properties at the end are plain and never notify.
 */
using System;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using WelraBex.Common;

namespace WelraBex.Modules.HumanResources;

public partial class Form1095Record : ObservableObject
{
    [ObservableProperty]
    private string _recordId;
    [ObservableProperty]
    private string _businessName;
    [ObservableProperty]
    private string _firstName;
    [ObservableProperty]
    private string _lastName;
    [ObservableProperty]
    private string _ssn;
    [ObservableProperty]
    private DateTime _dob;
    [ObservableProperty]
    private string _age;
    [ObservableProperty]
    private string _address1;
    [ObservableProperty]
    private string _address2;
    [ObservableProperty]
    private string _city;
    [ObservableProperty]
    private StateType? _state;
    [ObservableProperty]
    private string _zipCode;
    /// <summary>
    /// Only reassigning the whole array notifies; changing an element in place does not, unlike the
    /// collection below.
    /// </summary>
    [ObservableProperty]
    private EmployeeOfferOfCoverageCorrection[] _offersOfCoverage;
    [ObservableProperty]
    private ObservableCollection<Form1095CoveredIndividual> _coveredIndividuals;
    [ObservableProperty]
    private string _healthPlanOrigin;
    [ObservableProperty]
    private string _planStartMonth;
    [ObservableProperty]
    private bool _isPlanSelfInsured;

    /// <summary>
    /// Status is computed and has no field, so this attribute is what makes a RecordState change
    /// refresh Status bindings.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Status))]
    private byte _recordState;

    public string Status
    {
        get
        {
            // Maps codes to labels, e.g. 2 gives "Corrected"; 0 or any value above 3 yields an
            // empty string.
            switch (RecordState)
            {
                case 1:   // Error
                    return "Error";
                case 2:   // Corrected
                    return "Corrected";
                case 3:   // Removed
                    return "Removed";
                default:
                    return string.Empty;
            }
        }
    }

    [ObservableProperty]
    private string _errors;

    public string OriginalSubmissionId { get; set; }
    public Form1095BUpstreamDetailType Original1095B { get; set; }
    public Form1095CUpstreamDetailType Original1095C { get; set; }
}
