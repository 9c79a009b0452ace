using CommunityToolkit.Mvvm.ComponentModel;
using Galteza.Data;
using System;

namespace WelraBex.Modules.HumanResources
{
    /// <summary>
    /// Employee Master Import.
    /// </summary>
    public partial class TsEmployeeReporting : ObservableObject
    {
        /// <summary>
        /// Gets or sets the organization id code.
        /// <remarks>Max length 60.</remarks>
        /// </summary>
        /// <value>VelleNor Accounting is constructed acrosss mulitple organizations. This value is pulled from the page AppSettings table.</value>
        public string OrganizationIdCode { get; set; }

        /// <summary>
        /// Display only field to enhance org id code.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string SubOrgText { get; set; }

        /// <summary>
        /// Gets or sets the social security number.
        /// <remarks>Max length 500.</remarks>
        /// </summary>
        public string SocialSecurityNumber { get; set; }

        /// <summary>
        /// Gets or sets the employee identifier.
        /// <remarks>Max length 60.</remarks>
        /// </summary>
        public string EmployeeId { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string NamePrefix { get; set; }

        /// <summary>
        /// Gets or sets the first name.
        /// <remarks>Max length 60.</remarks>
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        /// Gets or sets the middle name.
        /// <remarks>Max length 60.</remarks>
        /// </summary>
        public string MiddleName { get; set; }

        /// <summary>
        /// Gets or sets the last name.
        /// <remarks>Max length 60.</remarks>
        /// </summary>
        public string LastName { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string NameSuffix { get; set; }

        /// <summary>
        /// Gets or sets the date of birth.
        /// </summary>
        public DateTime? DateOfBirth { get; set; }

        /// <summary>
        /// Gets or sets the date of death.
        /// </summary>
        public DateTime? DateOfDeath { get; set; }

        /// <summary>
        /// Gets or sets the gender.
        /// <remarks>Max length 30.</remarks>
        /// </summary>
        public string Gender { get; set; }

        /// <summary>
        /// Gets or sets the marital status.
        /// <remarks>Max length 30.</remarks>
        /// </summary>
        public string MaritalStatus { get; set; }

        /// <summary>
        /// Gets or sets the address line1.
        /// <remarks>Max length 90.</remarks>
        /// </summary>
        public string AddressLine1 { get; set; }

        /// <summary>
        /// Gets or sets the address line2.
        /// <remarks>Max length 90.</remarks>
        /// </summary>
        public string AddressLine2 { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string AddressLine3 { get; set; }

        /// <summary>
        /// Gets or sets the city.
        /// <remarks>Max length 30.</remarks>
        /// </summary>
        public string City { get; set; }

        /// <summary>
        /// Gets or sets the state.
        /// <remarks>Max length 30.</remarks>
        /// </summary>
        public string State { get; set; }

        /// <summary>
        /// Gets or sets the postal code.
        /// <remarks>Max length 30.</remarks>
        /// </summary>
        public string PostalCode { get; set; }

        /// <summary>
        /// Gets or sets the country.
        /// <remarks>Max length 30.</remarks>
        /// </summary>
        public string Country { get; set; }

        /// <summary>
        /// Gets or sets the non work phone.
        /// <remarks>Max length 120.</remarks>
        /// </summary>
        public string NonWorkPhone { get; set; }

        /// <summary>
        /// Gets or sets the current hire date.
        /// </summary>
        public DateTime? CurrentHireDate { get; set; }

        /// <summary>
        /// Gets or sets the original hire date.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public DateTime? OriginalHireDate { get; set; }

        /// <summary>
        /// Gets or sets the adjusted hire date.
        /// </summary>
        public DateTime? AdjustedHireDate { get; set; }

        /// <summary>
        /// Gets or sets the employment termination date.
        /// </summary>
        public DateTime? EmploymentTerminationDate { get; set; }

        /// <summary>
        /// Gets or sets the work state.
        /// <remarks>Max length 30.</remarks>
        /// </summary>
        public string WorkState { get; set; }

        /// <summary>
        /// Gets or sets the job title.
        /// <remarks>Max length 60.</remarks>
        /// </summary>
        public string JobTitle { get; set; }

        /// <summary>
        /// Gets or sets the employment status.
        /// <remarks>Max length 30.</remarks>
        /// </summary>
        public string EmploymentStatus { get; set; }

        /// <summary>
        /// Gets or sets the scheduled work hours.
        /// <remarks>Max length 53, 4.</remarks>
        /// </summary>
        public decimal? ScheduledWorkHours { get; set; }

        /// <summary>
        /// Gets or sets the scheduled work hours frequency.
        /// <remarks>Max length 30.</remarks>
        /// </summary>
        public string ScheduledWorkHoursFrequency { get; set; }

        /// <summary>
        /// Gets or sets the employee pay type.
        /// <remarks>Max length 30.</remarks>
        /// </summary>
        public string EmployeePayType { get; set; }

        /// <summary>
        /// Gets or sets the full part time.
        /// <remarks>Max length 30.</remarks>
        /// </summary>
        public string FullPartTime { get; set; }

        /// <summary>
        /// Gets or sets the type of the employment.
        /// <remarks>Max length 30.</remarks>
        /// </summary>
        public string EmploymentType { get; set; }

        /// <summary>
        /// Gets or sets the work email address.
        /// <remarks>Max length 180.</remarks>
        /// </summary>
        public string WorkEmailAddress { get; set; }

        /// <summary>
        /// Gets or sets the exempt status.
        /// <remarks>Max length 15.</remarks>
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string ExemptStatus { get; set; }

        /// <summary>
        /// Gets or sets the union flag.
        /// <remarks>Max length 4.</remarks>
        /// </summary>
        public string UnionFlag { get; set; }

        /// <summary>
        /// Gets or sets the name of the union.
        /// <remarks>Max length 40.</remarks>
        /// </summary>
        public string UnionName { get; set; }

        /// <summary>
        /// Gets or sets the employer affiliate.
        /// <remarks>Max length 15.</remarks>
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string EmployerAffiliate { get; set; }

        /// <summary>
        /// Gets or sets the employer location code.
        /// <remarks>Max length 18.</remarks>
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string EmployerLocationCode { get; set; }

        /// <summary>
        /// Gets or sets the name of the employer location.
        /// <remarks>Max length 40.</remarks>
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string EmployerLocationName { get; set; }

        /// <summary>
        /// Gets or sets the department code.
        /// <remarks>Max length 30.</remarks>
        /// </summary>
        public string DepartmentCode { get; set; }

        /// <summary>
        /// Gets or sets the name of the department.
        /// <remarks>Max length 90.</remarks>
        /// </summary>
        public string DepartmentName { get; set; }

        /// <summary>
        /// Gets or sets the occupation code.
        /// <remarks>Max length 30.</remarks>
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string OccupationCode { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string UserSpecific1 { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string UserSpecific2 { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string UserSpecific3 { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string UserSpecific4 { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string UserSpecific5 { get; set; }

        /// <summary>
        /// Gets or sets the earnings category1.
        /// <remarks>Max length 30.</remarks>
        /// </summary>
        public string EarningsCategory1 { get; set; }

        /// <summary>
        /// Gets or sets the earnings type1.
        /// <remarks>Max length 30.</remarks>
        /// </summary>
        public string EarningsType1 { get; set; }

        /// <summary>
        /// Gets or sets the earnings amount1.
        /// </summary>
        [ObservableProperty]
        private decimal? _earningsAmount1;

        /// <summary>
        /// Gets or sets the earnings amount expression1.
        /// <remarks>Max length 30.</remarks>
        /// </summary>
        public string EarningsAmountExpression1 { get; set; }

        /// <summary>
        /// Gets or sets the earnings effective date1.
        /// </summary>
        [ObservableProperty]
        private DateTime? _earningsEffectiveDate1;

        /// <summary>
        /// Gets or sets the pay frequency1.
        /// <remarks>Max length 30.</remarks>
        /// </summary>
        public string PayFrequency1 { get; set; }

        /// <summary>
        /// Gets or sets the pay start date1.
        /// </summary>
        [ObservableProperty]
        private DateTime? _payStartDate1;

        /// <summary>
        /// Gets or sets the pay end date1.
        /// </summary>
        [ObservableProperty]
        private DateTime? _payEndDate1;

        /// <summary>
        /// Gets or sets the pay period hours1.
        /// <remarks>Max length 53, 4.</remarks>
        /// </summary>
        public decimal? PayPeriodHours1 { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string EarningsCategory2 { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string EarningsType2 { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public decimal? EarningsAmount2 { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string EarningsAmountExpression2 { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public DateTime? EarningsEffectiveDate2 { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string PayFrequency2 { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public DateTime? PayStartDate2 { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public DateTime? PayEndDate2 { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public decimal? PayPeriodHours2 { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string EarningsCategory3 { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string EarningsType3 { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public decimal? EarningsAmount3 { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string EarningsAmountExpression3 { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public DateTime? EarningsEffectiveDate3 { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string PayFrequency3 { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public DateTime? PayStartDate3 { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public DateTime? PayEndDate3 { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public decimal? PayPeriodHours3 { get; set; }

        /// <summary>
        /// Gets or sets the hours worked in the last12 months.
        /// </summary>
        [ObservableProperty]
        private decimal? _hoursWorkedInTheLast12Months;

        /// <summary>
        /// Gets or sets the hours worked in the last12 months thru date.
        /// </summary>
        public DateTime HoursWorkedInTheLast12MonthsThruDate { get; set; }

        /// <summary>
        /// Gets or sets the supervisor employee identifier.
        /// <remarks>Max length 60.</remarks>
        /// </summary>
        public string SupervisorEmployeeId { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string FutureUseField { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string AmsReportingGroup1 { get; set; }

        /// <summary>
        /// Gets or sets the ams reporting group2.
        /// <remarks>Max length 30.</remarks>
        /// </summary>
        public string AmsReportingGroup2 { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string AmsReportingGroup3 { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string AmsReportingGroup4 { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string AmsReportingGroup5 { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string AmsReportingGroup6 { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string AmsReportingGroup7 { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string AmsReportingGroup8 { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string AmsReportingGroup9 { get; set; }

        /// <summary>
        /// Gets or sets the hr contact recipient.
        /// <remarks>Max length 30.</remarks>
        /// </summary>
        public string HrContactRecipient { get; set; }

        /// <summary>
        /// Gets or sets the hr contact email address.
        /// <remarks>Max length 30.</remarks>
        /// </summary>
        public string HrContactEmailAddress { get; set; }

        /// <summary>
        /// Gets or sets the hr contact work phone.
        /// <remarks>Max length 30.</remarks>
        /// </summary>
        public string HrContactWorkPhone { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string ReportingCategory1 { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string ReportingCategory2 { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string ReportingCategory3 { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string ReportingCategory4 { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string ReportingCategory5 { get; set; }

        /// <summary>
        /// Gets or sets the std policy.
        /// </summary>
        public int? StdPolicy { get; set; }

        /// <summary>
        /// Gets or sets the standard plan.
        /// <remarks>Max length 30.</remarks>
        /// </summary>
        public string StdPlan { get; set; }

        /// <summary>
        /// Gets or sets the standard product.
        /// <remarks>Max length 30.</remarks>
        /// </summary>
        public string StdProduct { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string StdEmployerPlanCode { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int? StdBenefitWaitingPeriod { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int? StdBenefitPercent { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public decimal? StdSelectedAmount { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int? StdAmClass { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string StdClassName { get; set; }

        /// <summary>
        /// Gets or sets the standard effective date.
        /// </summary>
        public DateTime? StdEffectiveDate { get; set; }

        /// <summary>
        /// Gets or sets the standard termination date.
        /// </summary>
        public DateTime? StdTerminationDate { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int? BuyUpStdPolicy { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string BuyUpStdPlan { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string BuyUpStdProduct { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string BuyUpStdEmployerPlanCode { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public double? BuyUpStdBenefitWaitingPeriod { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public double? BuyUpStdBenefitPercent { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public decimal? BuyUpStdSelectedAmount { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int? BuytUpStdAmClass { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string BuyUpStdClassName { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public DateTime? BuyUpStdEffectiveDate { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public DateTime? BuyUpStdTerminationDate { get; set; }

        /// <summary>
        /// Gets or sets the LTD policy.
        /// </summary>
        public int? LtdPolicy { get; set; }

        /// <summary>
        /// Gets or sets the ltd plan.
        /// <remarks>Max length 30.</remarks>
        /// </summary>
        public string LtdPlan { get; set; }

        /// <summary>
        /// Gets or sets the ltd product.
        /// <remarks>Max length 30.</remarks>
        /// </summary>
        public string LtdProduct { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string LtdEmployerPlanCode { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string LtdBenefitWaitingPeriod { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public decimal? LtdBenefitPercent { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public decimal? LtdSelectedAmount { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string LtdClassName { get; set; }

        /// <summary>
        /// Gets or sets the LTD effective date.
        /// </summary>
        public DateTime? LtdEffectiveDate { get; set; }

        /// <summary>
        /// Gets or sets the LTD termination date.
        /// </summary>
        public DateTime? LtdTerminationDate { get; set; }

        /// <summary>
        /// Display only
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int? BuyUpLtdPolicy { get; set; }

        /// <summary>
        /// Display only
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string BuyUpLtdPlan { get; set; }

        /// <summary>
        /// Display only
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string BuyUpLtdProduct { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string BuyUpLtdEmployerPlanCode { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public double? BuyUpLtdBenefitWaitingPeriod { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public double? BuyUpLtdBenefitPercent { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public decimal? BuyUpLtdSelectedAmount { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string BuyUpLtdClassName { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public DateTime? BuyUpLtdEffectiveDate { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public DateTime? BuyUpLtdTerminationDate { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int? OtherDisabilityPolicy { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string OtherDisabilityPlan { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string OtherDisabilityProduct { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string OtherDisabilityEmployerPlanCode { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public double? OtherDisabilityBenefitWaitingPeriod { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public double? OtherDisabilityBenefitPercent { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public decimal? OtherDisabilitySelectedAmount { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int? OtherDisabilityAmClass { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string OtherDisabilityClassName { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public DateTime? OtherDisabilityEffectiveDate { get; set; }

        /// <summary>
        /// Display only field
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public DateTime? OtherDisabilityTerminationDate { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TsEmployeeReporting"/> class.
        /// </summary>
        /// <param name="prFile">The pr File.</param>
        public TsEmployeeReporting(Galteza.Data.Tables.PrFile prFile)
        {
            // Organization-wide settings are read at construction. Later changes to AppSettings do
            // not reach an instance that already exists.
            this.OrganizationIdCode = Galteza.Data.AppSettings.TsOrgIdCode;
            this.HrContactEmailAddress = Galteza.Data.AppSettings.TsHrContactEmail;
            this.HrContactRecipient = Galteza.Data.AppSettings.TsHrContact;
            this.HrContactWorkPhone = Galteza.Data.AppSettings.TsHrContactPhone;

            this.UnionName = prFile.UnionName;

            // Only an explicit true fills the STD fields. When the flag is false or null, all five
            // stay null.
            if (prFile.HasStdPolicy == true)
            {
                // Policy, plan and product are organization-wide settings shared by every covered
                // employee. Only the dates come from the employee record.
                this.StdPolicy = Galteza.Data.AppSettings.TsStdPolicyNumber;
                this.StdPlan = Galteza.Data.AppSettings.TsStdPlan;
                this.StdProduct = Galteza.Data.AppSettings.TsStdProduct;
                this.StdEffectiveDate = prFile.StdEffectiveDate;
                this.StdTerminationDate = prFile.StdTerminationDate;
            }
            // The LTD block follows the same rule as STD: false or null leaves the policy, plan,
            // product and both dates null.
            if (prFile.HasLtdPolicy == true)
            {
                this.LtdPolicy = Galteza.Data.AppSettings.TsLtdPolicy;
                this.LtdPlan = Galteza.Data.AppSettings.TsLtdPlan;
                this.LtdProduct = Galteza.Data.AppSettings.TsLtdProduct;
                this.LtdEffectiveDate = prFile.LtdEffectiveDate;
                this.LtdTerminationDate = prFile.LtdTerminationDate;
            }
            this.EmployeeId = prFile.EmpNbr;
            this.FirstName = prFile.FirstName;
            this.MiddleName = prFile.MI;
            this.LastName = prFile.LastName;
            // Only hyphens are removed, so "123-45-6789" becomes "123456789". A null SSN stays
            // null because of the null-conditional operator.
            this.SocialSecurityNumber = prFile.SSN?.Replace("-", string.Empty);
            // Country is taken from the foreign country code, so it stays whatever that field
            // holds for domestic addresses.
            this.Country = prFile.ForeignCountryCode;
            this.AddressLine1 = prFile.Address1;
            this.AddressLine2 = prFile.Address2;
            this.City = prFile.City;
            this.State = prFile.State;
            this.PostalCode = prFile.ZipCode;
            this.DateOfBirth = prFile.DateOfBirth;
            this.Gender = prFile.Sex;
            // Parentheses and hyphens are removed, but spaces are kept. For example, "(555)
            // 123-4567" becomes "555 1234567". A null phone stays null.
            this.NonWorkPhone = prFile.CellPhone?.Replace("(", string.Empty).Replace(")", string.Empty).Replace("-", string.Empty);
            this.CurrentHireDate = prFile.DateOfHire;
            this.AdjustedHireDate = prFile.SeniorityDate;
            this.EmploymentTerminationDate = prFile.TerminationDate;
            // Every record gets this fixed work state regardless of the employee's address State.
            this.WorkState = "MI";
            this.JobTitle = prFile.JobDesc;

            this.EmploymentStatus = prFile.ActiveStatus;
            // This assignment replaces the raw code stored on the line above, so the record always
            // ends up holding "Active" for code "A" and "Inactive" for every other value,
            // including null.
            this.EmploymentStatus = prFile.ActiveStatus == "A" ? "Active" : "Inactive";
            // Scheduled hours are HoursPerDay multiplied by AnnualNbrPays. For example, 8 × 26 =
            // 208.00 and 7.5 × 26 = 195.00. If either input is null, the product is null and
            // becomes 0. decimal.Round with no mode uses banker's rounding, so 2.345 becomes 2.34.
            this.ScheduledWorkHours = decimal.Round((prFile.HoursPerDay * prFile.AnnualNbrPays).GetValueOrDefault(), 2);
            // Null or any count outside 26, 52, 12, 24 and 1 falls to the default "Irregular".
            switch ((int?)prFile.AnnualNbrPays)
            {
                case 26:
                    // A chained assignment evaluates right to left, so all three fields get the
                    // same text. The same holds for each case below.
                    this.ScheduledWorkHoursFrequency =
                    this.EarningsAmountExpression1 =
                    this.PayFrequency1 = "Bi-Weekly";
                    break;

                case 52:
                    this.ScheduledWorkHoursFrequency =
                    this.EarningsAmountExpression1 =
                    this.PayFrequency1 = "Weekly";
                    break;

                case 12:
                    this.ScheduledWorkHoursFrequency =
                    this.EarningsAmountExpression1 =
                    this.PayFrequency1 = "Monthly";
                    break;

                case 24:
                    this.ScheduledWorkHoursFrequency =
                    this.EarningsAmountExpression1 =
                    this.PayFrequency1 = "Semi-Monthly";
                    break;

                case 1:
                    this.ScheduledWorkHoursFrequency =
                    this.EarningsAmountExpression1 =
                    this.PayFrequency1 = "Annual";
                    break;

                default:
                    this.ScheduledWorkHoursFrequency =
                    this.EarningsAmountExpression1 =
                    this.PayFrequency1 = "Irregular";
                    break;
            }
            // A null or unrecognised PayCode reaches the default and yields an empty string rather
            // than null.
            switch (prFile.PayCode)
            {
                case "H":
                    this.EmployeePayType = "Hourly";
                    break;

                case "S":
                    this.EmployeePayType = "Salary";
                    break;

                default:
                    this.EmployeePayType = string.Empty;
                    break;
            }
            // Only an explicit true gives "Full Time". False or null both give "Part Time".
            this.FullPartTime = prFile.IsFullTime == true ? "Full Time" : "Part Time";

            // Codes other than "M", "S" and "H", including null, leave MaritalStatus unset (null),
            // because this switch has no default.
            switch (prFile.MaritalStatus)
            {
                case "M":
                    this.MaritalStatus = "Married";
                    break;

                case "S":
                    this.MaritalStatus = "Single";
                    break;

                case "H":
                    this.MaritalStatus = "Unknown";
                    break;
            }

            // A null seasonal flag counts as false, so it gives "Regular".
            this.EmploymentType = (prFile.SeasonalFlag ?? false) ? "Seasonal" : "Regular";
            this.WorkEmailAddress = prFile.Email;

            // A non-empty global department code overrides the employee's own department for every
            // record. Otherwise the number is used, and a null DeptNbr gives "0".
            this.DepartmentCode =  string.IsNullOrEmpty(Galteza.Data.AppSettings.TsGlobalDepartmentCode) ? prFile.DeptNbr.GetValueOrDefault(0).ToString() : Galteza.Data.AppSettings.TsGlobalDepartmentCode;
            // The name follows the same precedence as the code, with the global setting first. The
            // two checks are independent, so a global name can pair with the employee's own
            // number, and the reverse.
            this.DepartmentName =  !string.IsNullOrEmpty(Galteza.Data.AppSettings.TsGlobalDepartmentName) ? Galteza.Data.AppSettings.TsGlobalDepartmentName : prFile.DeptName;
            this.SupervisorEmployeeId = prFile.SupervisorNbr;

            // This is the local time at construction, so records built in one run can differ by
            // the time the loop takes.
            this.HoursWorkedInTheLast12MonthsThruDate = DateTime.Now;
            // This depends on UnionName already being copied from prFile. A null or empty name
            // gives "N" and anything else gives "Y", so it must stay after that copy.
            this.UnionFlag = string.IsNullOrEmpty(this.UnionName) ? "N" : "Y";
            // This overwrites the AdjustedHireDate set from SeniorityDate earlier, so
            // LongevityDate is the value the record keeps. Moving either line changes which source
            // wins.
            this.AdjustedHireDate = prFile.LongevityDate;
            // These two values are fixed for every employee and describe the single earnings set
            // filled here.
            this.EarningsCategory1 = "Actual";
            this.EarningsType1 = "Base Rate";
            // All nine reporting groups come from settings, so every employee in one export shares
            // them.
            this.AmsReportingGroup1 = Galteza.Data.AppSettings.TsReportingGroupOne;
            this.AmsReportingGroup2 = Galteza.Data.AppSettings.TsReportingGroupTwo;
            this.AmsReportingGroup3 = Galteza.Data.AppSettings.TsReportingGroupThree;
            this.AmsReportingGroup4 = Galteza.Data.AppSettings.TsReportingGroupFour;
            this.AmsReportingGroup5 = Galteza.Data.AppSettings.TsReportingGroupFive;
            this.AmsReportingGroup6 = Galteza.Data.AppSettings.TsReportingGroupSix;
            this.AmsReportingGroup7 = Galteza.Data.AppSettings.TsReportingGroupSeven;
            this.AmsReportingGroup8 = Galteza.Data.AppSettings.TsReportingGroupEight;
            this.AmsReportingGroup9 = Galteza.Data.AppSettings.TsReportingGroupNine;
        }
    }
}
