/*
 * Builds a transmittal object from an employer record, an optional designated government entity,
 * the employee list and the healthcare report summaries. It fills one Form1094CUpstreamDetail with
 * the employer header, the ALE member counts and codes, and any other aggregated group members. It
 * then adds one Form1095CUpstreamDetail record for each employee who has a healthcare plan, with
 * that employee's covered dependents and monthly or whole-year offer data. The class members
 * IsTest and SelectedReportYear are read throughout, so they must be set before the call. A local
 * counter numbers the records and gives the final attached count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galteza.Data.CustomData;
using Galteza.Data.Tables;
using Syncfusion.Data.Extensions;
using WelraBex.Common;

namespace WelraBex.Modules.HumanResources
{
    public partial class HealthCareReportViewModel : GaltezaBaseViewModel
    {
        /// <summary>
        /// The order of employeeList sets the slot order of the records, and hrsRecords is searched
        /// by employee number for each employee. The employer supplies the header and all ALE data,
        /// and the government entity group is added only when a value is passed in. testScenario
        /// matters only when IsTest is true: it prefixes every TestScenarioId, and the value "4"
        /// forces the monthly ALE layout. An unparseable employee state throws
        /// InvalidOperationException, and then no transmittal is returned.
        /// </summary>
        private Form109495CTransmittalUpstreamType Create10945C(List<HealthcareReportSummary> hrsRecords,
            List<PrFile> employeeList, AcaOrganization employer, AcaOrganization? designatedGovtEntity = null,
            string testScenario = "")
        {
            // The detail array has exactly one slot, which the loop below fills at index 0.
            var transmittal = new Form109495CTransmittalUpstreamType
            {
                Form1094CUpstreamDetail = new Form1094CUpstreamDetailType[1]
            };
            // The loop body runs once with i = 0, so the transmittal holds a single submission
            // whose SubmissionId is "1". Every later write indexes through [i], so all of the data
            // lands in that one submission.
            for (var i = 0; i < 1; i++)
            {
                // count is incremented only for employees who have a healthcare plan. It supplies
                // each record's RecordId, the numeric suffix of each record's TestScenarioId, and
                // the final Form1095CAttachedCnt.
                var count = 0;
                // recordType is set to an empty string and lineNum to "0". SubmissionId comes from
                // i + 1, which gives "1" for the only submission.
                transmittal.Form1094CUpstreamDetail[i] = new Form1094CUpstreamDetailType
                    { recordType = "", lineNum = "0", SubmissionId = (i + 1).ToString() };
                // With IsTest true and testScenario "4", the header id is "4-0", and the records
                // below continue as "4-1", "4-2" and so on. Outside test mode the id is null. If
                // IsTest is true and the default empty scenario is used, the id becomes "-0".
                transmittal.Form1094CUpstreamDetail[i].TestScenarioId = IsTest ? testScenario + "-0" : null;
                // The tax year is read from SelectedReportYear here and again for every record, so
                // the header and its records always carry the same year.
                transmittal.Form1094CUpstreamDetail[i].TaxYr = SelectedReportYear.ToString();

                // The employer name is passed through FormatString with a 75 limit, and the name
                // control comes from GenerateNameControlString on that same raw name. The address
                // lines use a 35 limit, the city 22, the ZIP 5 and the extension 4. An empty or
                // null second address line or ZIP extension is set to null rather than formatted.
                // The state value is copied as it is, the EIN goes through FixSsn and the phone
                // through FixPhone.
                transmittal.Form1094CUpstreamDetail[i].EmployerInformationGrp = new EmployerInformationGrpType
                {
                    BusinessName = new BusinessNameType
                    {
                        BusinessNameLine1Txt = FormatString(employer.OrgName, "#-()&' ", 75, true)
                    },
                    BusinessNameControlTxt = GenerateNameControlString(employer.OrgName),
                    TINRequestTypeCdSpecified = true,
                    TINRequestTypeCd = TINRequestTypeCodeType.BUSINESS_TIN,
                    EmployerEIN = employer.EIN.FixSsn(),
                    MailingAddressGrp = new BusinessAddressGrpType
                    {
                        Item = new USAddressGrpType
                        {
                            AddressLine1Txt =
                                FormatString(employer.AddressLine1, "-/ ", 35, true),
                            AddressLine2Txt =
                                string.IsNullOrEmpty(employer.AddressLine2)
                                    ? null
                                    : FormatString(employer.AddressLine2, "-/ ", 35, true),
                            CityNm = FormatString(employer.City, " ", 22, false),
                            USStateCd = employer.State,
                            USZIPCd = FormatString(employer.ZipCode, "", 5, true),
                            USZIPExtensionCd = string.IsNullOrEmpty(employer.ZipExt)
                                ? null
                                : FormatString(employer.ZipExt, "", 4, true)
                        }
                    },
                    ContactNameGrp = new OtherCompletePersonNameType1
                    {
                        PersonFirstNm = FormatString(employer.ContactFirstName, "- ", 20, false),
                        PersonLastNm = FormatString(employer.ContactLastName, "- ", 20, false)
                    },
                    ContactPhoneNum = employer.ContactPhone.FixPhone()
                };

                // GovtEntityEmployerInfoGrp stays unset unless the caller passes a designated
                // government entity.
                if (designatedGovtEntity != null)
                {
                    // This group copies the employer group field for field, with the same
                    // characters and length limits, but reads from the government entity. A change
                    // to one mapping has to be repeated in the other to keep the two blocks
                    // consistent.
                    transmittal.Form1094CUpstreamDetail[i].GovtEntityEmployerInfoGrp = new GovtEntityEmployerInfoGrpType
                    {
                        BusinessName = new BusinessNameType
                        {
                            BusinessNameLine1Txt =
                                FormatString(designatedGovtEntity.OrgName, "#-()&' ", 75, true)
                        },
                        BusinessNameControlTxt = GenerateNameControlString(designatedGovtEntity.OrgName),
                        TINRequestTypeCdSpecified = true,
                        TINRequestTypeCd = TINRequestTypeCodeType.BUSINESS_TIN,
                        EmployerEIN = designatedGovtEntity.EIN.FixSsn(),
                        MailingAddressGrp = new BusinessAddressGrpType
                        {
                            Item = new USAddressGrpType
                            {
                                AddressLine1Txt =
                                    FormatString(designatedGovtEntity.AddressLine1, "-/ ", 35,
                                        true),
                                AddressLine2Txt =
                                    string.IsNullOrEmpty(designatedGovtEntity.AddressLine2)
                                        ? null
                                        : FormatString(designatedGovtEntity.AddressLine2, "-/ ",
                                            35, true),
                                CityNm = FormatString(designatedGovtEntity.City, " ", 22, false),
                                USStateCd = designatedGovtEntity.State,
                                USZIPCd = FormatString(designatedGovtEntity.ZipCode, "", 5, true),
                                USZIPExtensionCd = string.IsNullOrEmpty(designatedGovtEntity.ZipExt)
                                    ? null
                                    : FormatString(designatedGovtEntity.ZipExt, "", 4, true)
                            }
                        },
                        ContactNameGrp = new OtherCompletePersonNameType1
                        {
                            PersonFirstNm =
                                FormatString(designatedGovtEntity.ContactFirstName, "- ", 20, false),
                            PersonLastNm =
                                FormatString(designatedGovtEntity.ContactLastName, "- ", 20, false)
                        },
                        ContactPhoneNum = designatedGovtEntity.ContactPhone.FixPhone()
                    };
                }

                // The same IsAuthoritativeTransmit flag decides below whether any ALE member
                // counts, codes or other members are written at all.
                transmittal.Form1094CUpstreamDetail[i].AuthoritativeTransmittalInd =
                    employer.IsAuthoritativeTransmit
                        ? DigitBooleanType.Item1
                        : DigitBooleanType.Item0;


                // allMonthsMatch stays true only when no entry in IsMonthlyMecOffer is false. For
                // example, eleven true values and one false value leave it false. An empty list
                // also leaves it true.
                var allMonthsMatch = true;
                // Every entry is checked and there is no early exit, so the flag reflects the
                // whole list.
                foreach (var monthlyMecValue in employer.IsMonthlyMecOffer)
                {
                    if (monthlyMecValue == false) allMonthsMatch = false;
                }

                // Test scenario "4" is handled like a month mismatch in every condition below. It
                // forces the monthly groups, marks their offer codes as specified, and suppresses
                // the yearly detail.
                var isTestS4 = IsTest && testScenario == "4";
                var allEmployeesMatch = true;
                // Index 0 is read before the loop, so NumEmployees must hold at least one entry.
                // Each value is then compared with the first. For example, [40, 40, …, 45] sets
                // allEmployeesMatch to false.
                var num = employer.NumEmployees[0];
                foreach (var n in employer.NumEmployees)
                {
                    if (num != n)
                    {
                        allEmployeesMatch = false;
                    }
                }

                // This is the same first-value comparison for full-time counts, and it also needs
                // a non-empty NumFulltimeEmployees. For example, twelve values of 30 keep
                // allFteMatch true.
                var allFteMatch = true;
                var numFte = employer.NumFulltimeEmployees[0];
                foreach (var n in employer.NumFulltimeEmployees)
                {
                    if (numFte != n)
                    {
                        allFteMatch = false;
                    }
                }

                // For a non-authoritative transmittal this whole block is skipped. The member
                // count, the aggregated group code, the offer method indicators, the ALE member
                // group and the other-members list then stay unset.
                if (employer.IsAuthoritativeTransmit)
                {
                    // The member count comes from the employer's TotalNum1095C, not from count, so
                    // it does not depend on how many records are built below.
                    transmittal.Form1094CUpstreamDetail[i].TotalForm1095CALEMemberCnt = employer.TotalNum1095C.ToString();
                    transmittal.Form1094CUpstreamDetail[i].AggregatedGroupMemberCdSpecified = true;
                    // An aggregated member gets Item1, and any other employer gets Item2.
                    transmittal.Form1094CUpstreamDetail[i].AggregatedGroupMemberCd = employer.IsAggregatedAleMember
                        ? DigitCodeType.Item1
                        : DigitCodeType.Item2;
                    // The Specified flag equals the boolean itself, so only a true value is marked
                    // as specified. The Item0 assigned on the false branch is left unspecified.
                    transmittal.Form1094CUpstreamDetail[i].QualifyingOfferMethodIndSpecified =
                        employer.IsQualifyingOfferMethod;
                    transmittal.Form1094CUpstreamDetail[i].QualifyingOfferMethodInd = employer.IsQualifyingOfferMethod
                        ? DigitBooleanType.Item1
                        : DigitBooleanType.Item0;
                    // This repeats the Specified pattern above for the 98 percent offer method:
                    // Item0 is assigned when the flag is false but is never marked as specified.
                    transmittal.Form1094CUpstreamDetail[i].NinetyEightPctOfferMethodIndSpecified = employer.Is98OfferMethod;
                    transmittal.Form1094CUpstreamDetail[i].NinetyEightPctOfferMethodInd = employer.Is98OfferMethod
                        ? DigitBooleanType.Item1
                        : DigitBooleanType.Item0;
                    // The monthly groups are created when any count varies, any month is not
                    // offered, or scenario 4 runs. They must exist before the count loops below
                    // write into them. For example, all months offered, equal full-time counts and
                    // an employee count that changes in December still create the twelve groups,
                    // but each offer code stays unspecified.
                    if (!allMonthsMatch || isTestS4 || !allFteMatch || !allEmployeesMatch)
                    {
                        // Month k reads IsMonthlyMecOffer[k] for k from 0 to 11, so twelve entries
                        // are required. A true entry gives Item1, and a false entry gives
                        // default(DigitCodeType). AggregatedGroupInd repeats the employer flag in
                        // every month. Both Specified flags equal !allMonthsMatch || isTestS4, so
                        // offer codes are not marked when the months all match and only counts
                        // differ.
                        transmittal.Form1094CUpstreamDetail[i].ALEMemberInformationGrp = new ALEMemberInformationGrpType
                        {
                            JanALEMonthlyInfoGrp = new ALEMemberMonthlyInfoGrpType
                            {
                                MinEssentialCvrOffrCdSpecified = !allMonthsMatch || isTestS4,
                                MinEssentialCvrOffrCd = employer.IsMonthlyMecOffer[0]
                                    ? DigitCodeType.Item1
                                    : default(DigitCodeType),
                                AggregatedGroupIndSpecified = !allMonthsMatch || isTestS4,
                                AggregatedGroupInd = employer.IsAggregatedAleMember
                                    ? DigitBooleanType.Item1
                                    : DigitBooleanType.Item0
                            },
                            FebALEMonthlyInfoGrp = new ALEMemberMonthlyInfoGrpType
                            {
                                MinEssentialCvrOffrCdSpecified = !allMonthsMatch || isTestS4,
                                MinEssentialCvrOffrCd = employer.IsMonthlyMecOffer[1]
                                    ? DigitCodeType.Item1
                                    : default(DigitCodeType),
                                AggregatedGroupIndSpecified = !allMonthsMatch || isTestS4,
                                AggregatedGroupInd = employer.IsAggregatedAleMember
                                    ? DigitBooleanType.Item1
                                    : DigitBooleanType.Item0
                            },
                            MarALEMonthlyInfoGrp = new ALEMemberMonthlyInfoGrpType
                            {
                                MinEssentialCvrOffrCdSpecified = !allMonthsMatch || isTestS4,
                                MinEssentialCvrOffrCd = employer.IsMonthlyMecOffer[2]
                                    ? DigitCodeType.Item1
                                    : default(DigitCodeType),
                                AggregatedGroupIndSpecified = !allMonthsMatch || isTestS4,
                                AggregatedGroupInd = employer.IsAggregatedAleMember
                                    ? DigitBooleanType.Item1
                                    : DigitBooleanType.Item0
                            },
                            AprALEMonthlyInfoGrp = new ALEMemberMonthlyInfoGrpType
                            {
                                MinEssentialCvrOffrCdSpecified = !allMonthsMatch || isTestS4,
                                MinEssentialCvrOffrCd = employer.IsMonthlyMecOffer[3]
                                    ? DigitCodeType.Item1
                                    : default(DigitCodeType),
                                AggregatedGroupIndSpecified = !allMonthsMatch || isTestS4,
                                AggregatedGroupInd = employer.IsAggregatedAleMember
                                    ? DigitBooleanType.Item1
                                    : DigitBooleanType.Item0
                            },
                            MayALEMonthlyInfoGrp = new ALEMemberMonthlyInfoGrpType
                            {
                                MinEssentialCvrOffrCdSpecified = !allMonthsMatch || isTestS4,
                                MinEssentialCvrOffrCd = employer.IsMonthlyMecOffer[4]
                                    ? DigitCodeType.Item1
                                    : default(DigitCodeType),
                                AggregatedGroupIndSpecified = !allMonthsMatch || isTestS4,
                                AggregatedGroupInd = employer.IsAggregatedAleMember
                                    ? DigitBooleanType.Item1
                                    : DigitBooleanType.Item0
                            },
                            JunALEMonthlyInfoGrp = new ALEMemberMonthlyInfoGrpType
                            {
                                MinEssentialCvrOffrCdSpecified = !allMonthsMatch || isTestS4,
                                MinEssentialCvrOffrCd = employer.IsMonthlyMecOffer[5]
                                    ? DigitCodeType.Item1
                                    : default(DigitCodeType),
                                AggregatedGroupIndSpecified = !allMonthsMatch || isTestS4,
                                AggregatedGroupInd = employer.IsAggregatedAleMember
                                    ? DigitBooleanType.Item1
                                    : DigitBooleanType.Item0
                            },
                            JulALEMonthlyInfoGrp = new ALEMemberMonthlyInfoGrpType
                            {
                                MinEssentialCvrOffrCdSpecified = !allMonthsMatch || isTestS4,
                                MinEssentialCvrOffrCd = employer.IsMonthlyMecOffer[6]
                                    ? DigitCodeType.Item1
                                    : default(DigitCodeType),
                                AggregatedGroupIndSpecified = !allMonthsMatch || isTestS4,
                                AggregatedGroupInd = employer.IsAggregatedAleMember
                                    ? DigitBooleanType.Item1
                                    : DigitBooleanType.Item0
                            },
                            AugALEMonthlyInfoGrp = new ALEMemberMonthlyInfoGrpType
                            {
                                MinEssentialCvrOffrCdSpecified = !allMonthsMatch || isTestS4,
                                MinEssentialCvrOffrCd = employer.IsMonthlyMecOffer[7]
                                    ? DigitCodeType.Item1
                                    : default(DigitCodeType),
                                AggregatedGroupIndSpecified = !allMonthsMatch || isTestS4,
                                AggregatedGroupInd = employer.IsAggregatedAleMember
                                    ? DigitBooleanType.Item1
                                    : DigitBooleanType.Item0
                            },
                            SeptALEMonthlyInfoGrp = new ALEMemberMonthlyInfoGrpType
                            {
                                MinEssentialCvrOffrCdSpecified = !allMonthsMatch || isTestS4,
                                MinEssentialCvrOffrCd = employer.IsMonthlyMecOffer[8]
                                    ? DigitCodeType.Item1
                                    : default(DigitCodeType),
                                AggregatedGroupIndSpecified = !allMonthsMatch || isTestS4,
                                AggregatedGroupInd = employer.IsAggregatedAleMember
                                    ? DigitBooleanType.Item1
                                    : DigitBooleanType.Item0
                            },
                            OctALEMonthlyInfoGrp = new ALEMemberMonthlyInfoGrpType
                            {
                                MinEssentialCvrOffrCdSpecified = !allMonthsMatch || isTestS4,
                                MinEssentialCvrOffrCd = employer.IsMonthlyMecOffer[9]
                                    ? DigitCodeType.Item1
                                    : default(DigitCodeType),
                                AggregatedGroupIndSpecified = !allMonthsMatch || isTestS4,
                                AggregatedGroupInd = employer.IsAggregatedAleMember
                                    ? DigitBooleanType.Item1
                                    : DigitBooleanType.Item0
                            },
                            NovALEMonthlyInfoGrp = new ALEMemberMonthlyInfoGrpType
                            {
                                MinEssentialCvrOffrCdSpecified = !allMonthsMatch || isTestS4,
                                MinEssentialCvrOffrCd = employer.IsMonthlyMecOffer[10]
                                    ? DigitCodeType.Item1
                                    : default(DigitCodeType),
                                AggregatedGroupIndSpecified = !allMonthsMatch || isTestS4,
                                AggregatedGroupInd = employer.IsAggregatedAleMember
                                    ? DigitBooleanType.Item1
                                    : DigitBooleanType.Item0
                            },
                            DecALEMonthlyInfoGrp = new ALEMemberMonthlyInfoGrpType
                            {
                                MinEssentialCvrOffrCdSpecified = !allMonthsMatch || isTestS4,
                                MinEssentialCvrOffrCd = employer.IsMonthlyMecOffer[11]
                                    ? DigitCodeType.Item1
                                    : default(DigitCodeType),
                                AggregatedGroupIndSpecified = !allMonthsMatch || isTestS4,
                                AggregatedGroupInd = employer.IsAggregatedAleMember
                                    ? DigitBooleanType.Item1
                                    : DigitBooleanType.Item0
                            }
                        };
                    }
                    else
                    {
                        // When everything matches and scenario 4 is not running, an empty member
                        // group is still created so that the yearly detail below has an object to
                        // attach to.
                        transmittal.Form1094CUpstreamDetail[i].ALEMemberInformationGrp =
                            new ALEMemberInformationGrpType();
                    }

                    // The yearly detail is written only when every month is offered and scenario 4
                    // is not running. It can exist alongside the monthly groups when only the
                    // counts vary, and in that case the monthly groups carry only counts.
                    if (allMonthsMatch && !isTestS4)
                    {
                        // The offer code is fixed at Item1 because this branch is reached only
                        // when every month is offered. The aggregated indicator mirrors the
                        // employer flag, as it does in the monthly groups.
                        transmittal.Form1094CUpstreamDetail[i].ALEMemberInformationGrp.YearlyALEMemberDetail =
                            new ALEMemberAnnualInfoGrpType
                            {
                                MinEssentialCvrOffrCdSpecified = true,
                                MinEssentialCvrOffrCd = DigitCodeType.Item1,
                                AggregatedGroupIndSpecified = true,
                                AggregatedGroupInd = employer.IsAggregatedAleMember
                                    ? DigitBooleanType.Item1
                                    : DigitBooleanType.Item0
                            };

                        // A yearly full-time count is written only inside the yearly detail. If
                        // the offer months differ or scenario 4 runs, the monthly branch below
                        // writes the counts instead.
                        if (allFteMatch)
                        {
                            // When allFteMatch is true, entry 0 equals every month, so that single
                            // value stands for the whole year.
                            transmittal.Form1094CUpstreamDetail[i].ALEMemberInformationGrp.YearlyALEMemberDetail
                                    .ALEMemberFTECnt =
                                employer.NumFulltimeEmployees[0].ToString();
                        }

                        // The employee total follows the same rule. It is written in the yearly
                        // detail only when all twelve months share one value.
                        if (allEmployeesMatch)
                        {
                            // The value of index 0 is used for the year. For example, twelve
                            // entries of 50 give "50".
                            transmittal.Form1094CUpstreamDetail[i].ALEMemberInformationGrp.YearlyALEMemberDetail
                                    .TotalEmployeeCnt =
                                employer.NumEmployees[0].ToString();
                        }
                    }

                    // This writes into the monthly groups, which exist because a differing
                    // full-time count or a monthly offer forces them to be created above.
                    if (!allFteMatch || !allMonthsMatch || isTestS4)
                    {
                        // Index k goes to month k + 1, so NumFulltimeEmployees needs twelve
                        // entries here. For example, [30, 30, …, 32] writes "30" for January and
                        // "32" for December.
                        transmittal.Form1094CUpstreamDetail[i].ALEMemberInformationGrp.JanALEMonthlyInfoGrp
                            .ALEMemberFTECnt = employer.NumFulltimeEmployees[0].ToString();
                        transmittal.Form1094CUpstreamDetail[i].ALEMemberInformationGrp.FebALEMonthlyInfoGrp
                            .ALEMemberFTECnt = employer.NumFulltimeEmployees[1].ToString();
                        transmittal.Form1094CUpstreamDetail[i].ALEMemberInformationGrp.MarALEMonthlyInfoGrp
                            .ALEMemberFTECnt = employer.NumFulltimeEmployees[2].ToString();
                        transmittal.Form1094CUpstreamDetail[i].ALEMemberInformationGrp.AprALEMonthlyInfoGrp
                            .ALEMemberFTECnt = employer.NumFulltimeEmployees[3].ToString();
                        transmittal.Form1094CUpstreamDetail[i].ALEMemberInformationGrp.MayALEMonthlyInfoGrp
                            .ALEMemberFTECnt = employer.NumFulltimeEmployees[4].ToString();
                        transmittal.Form1094CUpstreamDetail[i].ALEMemberInformationGrp.JunALEMonthlyInfoGrp
                            .ALEMemberFTECnt = employer.NumFulltimeEmployees[5].ToString();
                        transmittal.Form1094CUpstreamDetail[i].ALEMemberInformationGrp.JulALEMonthlyInfoGrp
                            .ALEMemberFTECnt = employer.NumFulltimeEmployees[6].ToString();
                        transmittal.Form1094CUpstreamDetail[i].ALEMemberInformationGrp.AugALEMonthlyInfoGrp
                            .ALEMemberFTECnt = employer.NumFulltimeEmployees[7].ToString();
                        transmittal.Form1094CUpstreamDetail[i].ALEMemberInformationGrp.SeptALEMonthlyInfoGrp
                            .ALEMemberFTECnt = employer.NumFulltimeEmployees[8].ToString();
                        transmittal.Form1094CUpstreamDetail[i].ALEMemberInformationGrp.OctALEMonthlyInfoGrp
                            .ALEMemberFTECnt = employer.NumFulltimeEmployees[9].ToString();
                        transmittal.Form1094CUpstreamDetail[i].ALEMemberInformationGrp.NovALEMonthlyInfoGrp
                            .ALEMemberFTECnt = employer.NumFulltimeEmployees[10].ToString();
                        transmittal.Form1094CUpstreamDetail[i].ALEMemberInformationGrp.DecALEMonthlyInfoGrp
                            .ALEMemberFTECnt = employer.NumFulltimeEmployees[11].ToString();
                    }

                    // This mirrors the full-time condition for total employees. When the months
                    // differ or scenario 4 runs, the yearly detail is not created, so the monthly
                    // totals are written even if all twelve values are equal.
                    if (!allEmployeesMatch || !allMonthsMatch || isTestS4)
                    {
                        // NumEmployees must hold twelve entries, and index k is written to month k
                        // + 1 in the same way as the full-time counts.
                        transmittal.Form1094CUpstreamDetail[i].ALEMemberInformationGrp.JanALEMonthlyInfoGrp.TotalEmployeeCnt =
                            employer.NumEmployees[0].ToString();
                        transmittal.Form1094CUpstreamDetail[i].ALEMemberInformationGrp.FebALEMonthlyInfoGrp.TotalEmployeeCnt =
                            employer.NumEmployees[1].ToString();
                        transmittal.Form1094CUpstreamDetail[i].ALEMemberInformationGrp.MarALEMonthlyInfoGrp.TotalEmployeeCnt =
                            employer.NumEmployees[2].ToString();
                        transmittal.Form1094CUpstreamDetail[i].ALEMemberInformationGrp.AprALEMonthlyInfoGrp.TotalEmployeeCnt =
                            employer.NumEmployees[3].ToString();
                        transmittal.Form1094CUpstreamDetail[i].ALEMemberInformationGrp.MayALEMonthlyInfoGrp.TotalEmployeeCnt =
                            employer.NumEmployees[4].ToString();
                        transmittal.Form1094CUpstreamDetail[i].ALEMemberInformationGrp.JunALEMonthlyInfoGrp.TotalEmployeeCnt =
                            employer.NumEmployees[5].ToString();
                        transmittal.Form1094CUpstreamDetail[i].ALEMemberInformationGrp.JulALEMonthlyInfoGrp.TotalEmployeeCnt =
                            employer.NumEmployees[6].ToString();
                        transmittal.Form1094CUpstreamDetail[i].ALEMemberInformationGrp.AugALEMonthlyInfoGrp.TotalEmployeeCnt =
                            employer.NumEmployees[7].ToString();
                        transmittal.Form1094CUpstreamDetail[i].ALEMemberInformationGrp.SeptALEMonthlyInfoGrp
                            .TotalEmployeeCnt =
                            employer.NumEmployees[8].ToString();
                        transmittal.Form1094CUpstreamDetail[i].ALEMemberInformationGrp.OctALEMonthlyInfoGrp.TotalEmployeeCnt =
                            employer.NumEmployees[9].ToString();
                        transmittal.Form1094CUpstreamDetail[i].ALEMemberInformationGrp.NovALEMonthlyInfoGrp.TotalEmployeeCnt =
                            employer.NumEmployees[10].ToString();
                        transmittal.Form1094CUpstreamDetail[i].ALEMemberInformationGrp.DecALEMonthlyInfoGrp.TotalEmployeeCnt =
                            employer.NumEmployees[11].ToString();
                    }


                    // Other group members are listed only for an aggregated ALE member, and only
                    // inside the authoritative block.
                    if (employer.IsAggregatedAleMember)
                    {
                        // The array is sized to OtherAleMembersList. An empty list yields an empty
                        // array rather than leaving the group null.
                        transmittal.Form1094CUpstreamDetail[i].OtherALEMembersGrp = new OtherALEMembersType[employer.OtherAleMembersList.Count];
                        for (int j = 0; j < employer.OtherAleMembersList.Count; j++)
                        {
                            // Each tuple supplies the name in Item1 and the EIN in Item2. The name
                            // gets the same 75-limit formatting and name control as the employer
                            // name.
                            transmittal.Form1094CUpstreamDetail[i].OtherALEMembersGrp[j] = new OtherALEMembersType
                            {
                                BusinessName = new BusinessNameType
                                {
                                    BusinessNameLine1Txt = FormatString(employer.OtherAleMembersList[j].Item1,
                                        "#-()&' ", 75, true)
                                },
                                BusinessNameControlTxt = GenerateNameControlString(
                                    employer.OtherAleMembersList[j].Item1),
                                TINRequestTypeCdSpecified = true,
                                TINRequestTypeCd = TINRequestTypeCodeType.BUSINESS_TIN,
                                EIN = employer.OtherAleMembersList[j].Item2.FixSsn(),
                            };
                        }
                    }
                }

                // One record slot is reserved for each employee in the list, whether or not that
                // employee has a plan.
                var maxEmpIndex = employeeList.Count();

                // An employee without a healthcare plan leaves its slot at index j null, so the
                // array length can exceed the number of records built.
                transmittal.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail =
                    new Form1095CUpstreamDetailType[maxEmpIndex];
                
                // j indexes both employeeList and the record array, so each record sits at the
                // same position as its employee.
                for (var j = 0; j < maxEmpIndex; j++)
                {
                    // The employee row supplies the name, SSN, address, state and plan, and its
                    // summary is found next.
                    var currentEmployee = employeeList[j];
                    // The first summary whose EmpNbr equals the employee's number, compared
                    // ordinally and ignoring case, is used. When no summary matches the result is
                    // null. Later reads go through ?., so that employee gets no dependents, and
                    // null monthly details are passed on.
                    var currentEmployeeSummary = hrsRecords.FirstOrDefault(fd =>
                        string.Equals(fd.EmpNbr, currentEmployee.EmpNbr, StringComparison.OrdinalIgnoreCase));
                    // Everything below, including the count increment, happens only for employees
                    // who have a plan.
                    if (currentEmployee.EmpHealthcarePlan != null)
                    {
                        // Sanitize the list of dependents: Only include dependents if they have at least one active month.
                        var dependentList = new List<HealthcareReportSummaryDepend>();
                        // A missing summary or a null dependent list leaves dependentList empty.
                        if (currentEmployeeSummary?.HealthcareReportSummaryDependentsList != null)
                        {
                            foreach (var dependent in currentEmployeeSummary
                                         .HealthcareReportSummaryDependentsList)
                            {
                                // The month flags tested next are read only after SetCoveredMonths
                                // has been called on the dependent.
                                dependent.SetCoveredMonths();
                                // One covered month is enough to keep a dependent. For example, a
                                // dependent covered only in November is kept, and a dependent with
                                // all twelve flags false is dropped.
                                if (dependent.Jan || dependent.Feb ||
                                    dependent.Mar || dependent.Apr ||
                                    dependent.May || dependent.Jun ||
                                    dependent.Jul || dependent.Aug ||
                                    dependent.Sep || dependent.Oct ||
                                    dependent.Nov || dependent.Dec)
                                {
                                    // The kept dependents later supply CoveredIndividualInd and
                                    // each entry of CoveredIndividualGrp.
                                    dependentList.Add(dependent);
                                }
                            }
                        }

                        // This filtered count sizes CoveredIndividualGrp and feeds the covered
                        // individual indicator.
                        var maxDependIndex = dependentList.Count;
                        // The offer list may be null. Indexes 0 to 11 are read as January to
                        // December, and index 12 is read as a whole-year entry.
                        var offerOfCoverage =
                            GetEmployeeOfferOfCoverage(
                                currentEmployeeSummary?.HealthcareReportSummaryMonthlyDetailList,
                                currentEmployee);
                        // The throw leaves the method, so one unrecognized state on any employee
                        // with a plan stops the whole transmittal. Employees without a plan never
                        // reach this parse.
                        StateType state;
                        // If the state does not parse, ignoring case, an error is raised rather than
                        // writing the enum's default value into the address.
                        if (!Enum.TryParse(currentEmployee.State, true, out state))
                            throw new InvalidOperationException("Employee " + currentEmployee.EmpNbr + " has an unrecognized state: " + currentEmployee.State);
                        // For example, "12345-6789" splits into "12345" and "6789", which fill the
                        // ZIP and the extension. "12345" yields one part and a null extension. A
                        // null ZipCode makes zip null, and FormatString then receives null.
                        var zip = currentEmployee.ZipCode?.Split('-');
                        // The increment comes before RecordId is assigned, so the first record
                        // gets "1".
                        count += 1;
                        // The record is stored at the employee's own index j, not at count - 1.
                        transmittal.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail[j] =
                            new Form1095CUpstreamDetailType { recordType = "", lineNum = "0" };
                        // For example, if employees 0 and 2 have plans and employee 1 does not,
                        // slots 0 and 2 hold RecordIds "1" and "2", and slot 1 stays null.
                        transmittal.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail[j].RecordId = count.ToString() ?? "";
                        // This id shares the header's scenario prefix. For example, scenario "4"
                        // gives "4-1" for the first record.
                        transmittal.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail[j].TestScenarioId =
                            IsTest ? testScenario + "-" + count.ToString() : null;
                        // CorrectedInd is always Item0 here.
                        transmittal.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail[j].CorrectedInd =
                            DigitBooleanType.Item0;
                        transmittal.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail[j].TaxYr =
                            SelectedReportYear.ToString();
                        // The person name control uses LastName, and falls back to FirstName only
                        // when LastName is null, not when it is empty. That value is passed
                        // through FormatString with a limit of 4 and then uppercased with the
                        // current culture. The address uses the parsed state and the split ZIP
                        // parts, with the same limits as the employer address.
                        transmittal.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail[j].EmployeeInfoGrp =
                            new EmployeeInformationGrpType
                            {
                                OtherCompletePersonName = new OtherCompletePersonNameType1
                                {
                                    PersonFirstNm = FormatString(currentEmployee.FirstName, "- ",
                                        20, false),
                                    PersonLastNm = FormatString(currentEmployee.LastName, "- ",
                                        20, false)
                                },
                                PersonNameControlTxt =
                                    FormatString(currentEmployee.LastName ?? currentEmployee.FirstName, "- ",
                                        4, false).ToUpper(),
                                TINRequestTypeCdSpecified = true,
                                TINRequestTypeCd = TINRequestTypeCodeType.INDIVIDUAL_TIN,
                                SSN = currentEmployee.SSN.FixSsn(),
                                MailingAddressGrp = new BusinessAddressGrpType
                                {
                                    Item = new USAddressGrpType
                                    {
                                        AddressLine1Txt = FormatString(currentEmployee.Address1, "-/ ",
                                            35, true),
                                        AddressLine2Txt =
                                            string.IsNullOrEmpty(currentEmployee.Address2)
                                                ? null
                                                : FormatString(currentEmployee.Address2, "-/ ", 35,
                                                    true),
                                        CityNm = FormatString(currentEmployee.City, " ", 22, false),
                                        USStateCd = state,
                                        USZIPCd = FormatString(zip?[0], "", 5, true),
                                        USZIPExtensionCd = zip is { Length: > 1 }
                                            ? FormatString(zip[1], "", 4, true)
                                            : null
                                    }
                                }
                            };

                        // Every record repeats the employer's contact phone, not the employee's.
                        transmittal.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail[j].ALEContactPhoneNum =
                            employer.ContactPhone.FixPhone();
                        // The start month comes straight from the employee's plan.
                        transmittal.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail[j].StartMonthNumberCd =
                            currentEmployee.EmpHealthcarePlan.PlanStartMonth;
                        transmittal.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail[j]
                            .CoveredIndividualIndSpecified = true;
                        // `is true` treats both false and null SelfInsured as not self-insured.
                        // For example, a self-insured plan with two kept dependents gives Item1,
                        // and the same plan with no dependents gives Item0.
                        transmittal.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail[j].CoveredIndividualInd =
                            currentEmployee.EmpHealthcarePlan.SelfInsured is true && maxDependIndex > 0
                                ? DigitBooleanType.Item1
                                : DigitBooleanType.Item0;
                        // CoveredIndividualGrp is filled from the kept dependents whatever the
                        // indicator above says. It is an empty array when no dependents were kept.
                        transmittal.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail[j].CoveredIndividualGrp =
                            new EmployerCoveredIndividualType[maxDependIndex];
                        for (var k = 0; k < maxDependIndex; k++)
                        {
                            // SetCoveredMonths runs again before the month flags are read for
                            // output.
                            dependentList[k].SetCoveredMonths();
                            // The dependent's names are copied without FormatString, unlike the
                            // employee's names. The name control is built from the dependent's
                            // last name.
                            transmittal.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail[j].CoveredIndividualGrp[k] =
                                new EmployerCoveredIndividualType
                                {
                                    CoveredIndividualName = new OtherCompletePersonNameType1
                                    {
                                        PersonFirstNm = dependentList[k].FirstName,
                                        PersonLastNm = dependentList[k].LastName
                                    },
                                    PersonNameControlTxt = GenerateNameControlString(dependentList[k].LastName),
                                };

                            // A dependent with an SSN is reported by TIN. A dependent without one
                            // is reported by date of birth.
                            if (!string.IsNullOrEmpty(dependentList[k].SSN))
                            {
                                transmittal.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail[j]
                                    .CoveredIndividualGrp[k].TINRequestTypeCdSpecified = true;
                                transmittal.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail[j]
                                    .CoveredIndividualGrp[k].TINRequestTypeCd =
                                    TINRequestTypeCodeType.INDIVIDUAL_TIN;

                                // Item holds the string returned by FixSsn in this branch.
                                transmittal.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail[j]
                                    .CoveredIndividualGrp[k].Item =
                                    dependentList[k].SSN.FixSsn(); //dependent's SSN, if reported
                            }
                            else
                            {
                                // With no SSN, the TIN type is left unspecified, and Item holds
                                // the dependent's DOB instead.
                                transmittal.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail[j]
                                    .CoveredIndividualGrp[k].TINRequestTypeCdSpecified = false;

                                transmittal.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail[j]
                                    .CoveredIndividualGrp[k].Item = dependentList[k].DOB;
                            }

                            // When all twelve flags are true, Item1 carries the single full-year
                            // indicator instead of a month group.
                            if (dependentList[k].Jan && dependentList[k].Feb &&
                                dependentList[k].Mar && dependentList[k].Apr &&
                                dependentList[k].May && dependentList[k].Jun &&
                                dependentList[k].Jul && dependentList[k].Aug &&
                                dependentList[k].Sep && dependentList[k].Oct &&
                                dependentList[k].Nov && dependentList[k].Dec)
                            {
                                // if the Full Year indicator is true for this individual, then none of the month level fields should be present.
                                transmittal.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail[j]
                                    .CoveredIndividualGrp[k].Item1 = DigitBooleanType.Item1;
                            }
                            else
                            {
                                // Each month indicator is always Item1, so the Specified flag
                                // alone records coverage. For example, a dependent covered January
                                // through June has the first six flags specified and the last six
                                // not.
                                transmittal.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail[j]
                                    .CoveredIndividualGrp[k].Item1 = new MonthIndGrpType
                                    {
                                        JanuaryInd = DigitBooleanType.Item1,
                                        JanuaryIndSpecified = dependentList[k].Jan,
                                        FebruaryInd = DigitBooleanType.Item1,
                                        FebruaryIndSpecified = dependentList[k].Feb,
                                        MarchInd = DigitBooleanType.Item1,
                                        MarchIndSpecified = dependentList[k].Mar,
                                        AprilInd = DigitBooleanType.Item1,
                                        AprilIndSpecified = dependentList[k].Apr,
                                        MayInd = DigitBooleanType.Item1,
                                        MayIndSpecified = dependentList[k].May,
                                        JuneInd = DigitBooleanType.Item1,
                                        JuneIndSpecified = dependentList[k].Jun,
                                        JulyInd = DigitBooleanType.Item1,
                                        JulyIndSpecified = dependentList[k].Jul,
                                        AugustInd = DigitBooleanType.Item1,
                                        AugustIndSpecified = dependentList[k].Aug,
                                        SeptemberInd = DigitBooleanType.Item1,
                                        SeptemberIndSpecified = dependentList[k].Sep,
                                        OctoberInd = DigitBooleanType.Item1,
                                        OctoberIndSpecified = dependentList[k].Oct,
                                        NovemberInd = DigitBooleanType.Item1,
                                        NovemberIndSpecified = dependentList[k].Nov,
                                        DecemberInd = DigitBooleanType.Item1,
                                        DecemberIndSpecified = dependentList[k].Dec
                                    };
                            }
                        }

                        // The whole-year path needs a non-null list with a non-null entry at index
                        // 12, so the list must hold at least thirteen entries. Otherwise the
                        // monthly path below is used.
                        if (offerOfCoverage != null && offerOfCoverage[12] != null)
                        {
                            // The contribution is written only when IsShowEmployeeContribution is
                            // true, formatted "#0.00" with the current culture. For example, 102.5
                            // becomes "102.50" and 0 becomes "0.00". A safe harbor code is written
                            // only when it is flagged as specified. A non-empty ZIP is formatted
                            // to a limit of 5, and any of these values is null otherwise.
                            transmittal.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail[j]
                                .EmployeeOfferAndCoverageGrp = new EmployeeOfferAndCoverageGrpType
                                {
                                    Item = offerOfCoverage[12]
                                        .OfferCode,
                                    Item1 = offerOfCoverage[12].IsShowEmployeeContribution
                                        ? offerOfCoverage[12].Contribution.ToString("#0.00")
                                        : null,
                                    Item2 =
                                        offerOfCoverage[12].IsSafeHarborCodeSpecified
                                            ? offerOfCoverage[12].SafeHarborCode
                                            : null,
                                    Item3 = !string.IsNullOrEmpty(offerOfCoverage[12].Zipcode)
                                        ? FormatString(offerOfCoverage[12].Zipcode, "", 5,
                                            true)
                                        : null
                                };
                        }
                        else
                        {
                            // Month k reads entry k. A null list or a null entry gives an
                            // unspecified offer code that falls back to OfferCoverageType.C, a
                            // null amount, an unspecified safe harbor that falls back to Item1F,
                            // and a null ZIP. For example, entries set for January to June only
                            // mark those six months as specified. Amounts use the same "#0.00"
                            // format as the whole-year path.
                            transmittal.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail[j]
                                .EmployeeOfferAndCoverageGrp = new EmployeeOfferAndCoverageGrpType
                                {
                                    Item = new OfferCoverageByMonthType
                                    {
                                        JanOfferCdSpecified = offerOfCoverage?[0] != null,
                                        JanOfferCd = offerOfCoverage?[0] != null
                                            ? offerOfCoverage[0].OfferCode
                                            : OfferCoverageType.C,
                                        FebOfferCdSpecified = offerOfCoverage?[1] != null,
                                        FebOfferCd = offerOfCoverage?[1] != null
                                            ? offerOfCoverage[1].OfferCode
                                            : OfferCoverageType.C,
                                        MarOfferCdSpecified = offerOfCoverage?[2] != null,
                                        MarOfferCd = offerOfCoverage?[2] != null
                                            ? offerOfCoverage[2].OfferCode
                                            : OfferCoverageType.C,
                                        AprOfferCdSpecified = offerOfCoverage?[3] != null,
                                        AprOfferCd = offerOfCoverage?[3] != null
                                            ? offerOfCoverage[3].OfferCode
                                            : OfferCoverageType.C,
                                        MayOfferCdSpecified = offerOfCoverage?[4] != null,
                                        MayOfferCd = offerOfCoverage?[4] != null
                                            ? offerOfCoverage[4].OfferCode
                                            : OfferCoverageType.C,
                                        JunOfferCdSpecified = offerOfCoverage?[5] != null,
                                        JunOfferCd = offerOfCoverage?[5] != null
                                            ? offerOfCoverage[5].OfferCode
                                            : OfferCoverageType.C,
                                        JulOfferCdSpecified = offerOfCoverage?[6] != null,
                                        JulOfferCd = offerOfCoverage?[6] != null
                                            ? offerOfCoverage[6].OfferCode
                                            : OfferCoverageType.C,
                                        AugOfferCdSpecified = offerOfCoverage?[7] != null,
                                        AugOfferCd = offerOfCoverage?[7] != null
                                            ? offerOfCoverage[7].OfferCode
                                            : OfferCoverageType.C,
                                        SepOfferCdSpecified = offerOfCoverage?[8] != null,
                                        SepOfferCd = offerOfCoverage?[8] != null
                                            ? offerOfCoverage[8].OfferCode
                                            : OfferCoverageType.C,
                                        OctOfferCdSpecified = offerOfCoverage?[9] != null,
                                        OctOfferCd = offerOfCoverage?[9] != null
                                            ? offerOfCoverage[9].OfferCode
                                            : OfferCoverageType.C,
                                        NovOfferCdSpecified = offerOfCoverage?[10] != null,
                                        NovOfferCd = offerOfCoverage?[10] != null
                                            ? offerOfCoverage[10].OfferCode
                                            : OfferCoverageType.C,
                                        DecOfferCdSpecified = offerOfCoverage?[11] != null,
                                        DecOfferCd = offerOfCoverage?[11] != null
                                            ? offerOfCoverage[11].OfferCode
                                            : OfferCoverageType.C
                                    },
                                    Item1 = new AmountByMonthDetailType
                                    {
                                        JanuaryAmt = offerOfCoverage?[0] != null &&
                                                     offerOfCoverage[0].IsShowEmployeeContribution
                                            ? offerOfCoverage[0].Contribution
                                                .ToString("#0.00")
                                            : null,
                                        FebruaryAmt = offerOfCoverage?[1] != null &&
                                                      offerOfCoverage[1].IsShowEmployeeContribution
                                            ? offerOfCoverage[1].Contribution
                                                .ToString("#0.00")
                                            : null,
                                        MarchAmt = offerOfCoverage?[2] != null &&
                                                   offerOfCoverage[2].IsShowEmployeeContribution
                                            ? offerOfCoverage[2].Contribution
                                                .ToString("#0.00")
                                            : null,
                                        AprilAmt = offerOfCoverage?[3] != null &&
                                                   offerOfCoverage[3].IsShowEmployeeContribution
                                            ? offerOfCoverage[3].Contribution
                                                .ToString("#0.00")
                                            : null,
                                        MayAmt = offerOfCoverage?[4] != null &&
                                                 offerOfCoverage[4].IsShowEmployeeContribution
                                            ? offerOfCoverage[4].Contribution
                                                .ToString("#0.00")
                                            : null,
                                        JuneAmt = offerOfCoverage?[5] != null &&
                                                  offerOfCoverage[5].IsShowEmployeeContribution
                                            ? offerOfCoverage[5].Contribution
                                                .ToString("#0.00")
                                            : null,
                                        JulyAmt = offerOfCoverage?[6] != null &&
                                                  offerOfCoverage[6].IsShowEmployeeContribution
                                            ? offerOfCoverage[6].Contribution
                                                .ToString("#0.00")
                                            : null,
                                        AugustAmt = offerOfCoverage?[7] != null &&
                                                    offerOfCoverage[7].IsShowEmployeeContribution
                                            ? offerOfCoverage[7].Contribution
                                                .ToString("#0.00")
                                            : null,
                                        SeptemberAmt = offerOfCoverage?[8] != null &&
                                                       offerOfCoverage[8].IsShowEmployeeContribution
                                            ? offerOfCoverage[8].Contribution
                                                .ToString("#0.00")
                                            : null,
                                        OctoberAmt = offerOfCoverage?[9] != null &&
                                                     offerOfCoverage[9].IsShowEmployeeContribution
                                            ? offerOfCoverage[9].Contribution
                                                .ToString("#0.00")
                                            : null,
                                        NovemberAmt = offerOfCoverage?[10] != null &&
                                                      offerOfCoverage[10].IsShowEmployeeContribution
                                            ? offerOfCoverage[10].Contribution
                                                .ToString("#0.00")
                                            : null,
                                        DecemberAmt = offerOfCoverage?[11] != null &&
                                                      offerOfCoverage[11].IsShowEmployeeContribution
                                            ? offerOfCoverage[11].Contribution
                                                .ToString("#0.00")
                                            : null
                                    },
                                    Item2 = new MonthlySafeHarborCdType
                                    {
                                        JanSafeHarborCdSpecified = offerOfCoverage?[0] != null &&
                                                                   offerOfCoverage[0]
                                                                       .IsSafeHarborCodeSpecified,
                                        JanSafeHarborCd = offerOfCoverage?[0] != null
                                            ? offerOfCoverage[0].SafeHarborCode
                                            : SafeHarborCdType.Item1F,
                                        FebSafeHarborCdSpecified = offerOfCoverage?[1] != null &&
                                                                   offerOfCoverage[1]
                                                                       .IsSafeHarborCodeSpecified,
                                        FebSafeHarborCd = offerOfCoverage?[1] != null
                                            ? offerOfCoverage[1].SafeHarborCode
                                            : SafeHarborCdType.Item1F,
                                        MarSafeHarborCdSpecified = offerOfCoverage?[2] != null &&
                                                                   offerOfCoverage[2]
                                                                       .IsSafeHarborCodeSpecified,
                                        MarSafeHarborCd = offerOfCoverage?[2] != null
                                            ? offerOfCoverage[2].SafeHarborCode
                                            : SafeHarborCdType.Item1F,
                                        AprSafeHarborCdSpecified = offerOfCoverage?[3] != null &&
                                                                   offerOfCoverage[3]
                                                                       .IsSafeHarborCodeSpecified,
                                        AprSafeHarborCd = offerOfCoverage?[3] != null
                                            ? offerOfCoverage[3].SafeHarborCode
                                            : SafeHarborCdType.Item1F,
                                        MaySafeHarborCdSpecified = offerOfCoverage?[4] != null &&
                                                                   offerOfCoverage[4]
                                                                       .IsSafeHarborCodeSpecified,
                                        MaySafeHarborCd = offerOfCoverage?[4] != null
                                            ? offerOfCoverage[4].SafeHarborCode
                                            : SafeHarborCdType.Item1F,
                                        JunSafeHarborCdSpecified = offerOfCoverage?[5] != null &&
                                                                   offerOfCoverage[5]
                                                                       .IsSafeHarborCodeSpecified,
                                        JunSafeHarborCd = offerOfCoverage?[5] != null
                                            ? offerOfCoverage[5].SafeHarborCode
                                            : SafeHarborCdType.Item1F,
                                        JulSafeHarborCdSpecified = offerOfCoverage?[6] != null &&
                                                                   offerOfCoverage[6]
                                                                       .IsSafeHarborCodeSpecified,
                                        JulSafeHarborCd = offerOfCoverage?[6] != null
                                            ? offerOfCoverage[6].SafeHarborCode
                                            : SafeHarborCdType.Item1F,
                                        AugSafeHarborCdSpecified = offerOfCoverage?[7] != null &&
                                                                   offerOfCoverage[7]
                                                                       .IsSafeHarborCodeSpecified,
                                        AugSafeHarborCd = offerOfCoverage?[7] != null
                                            ? offerOfCoverage[7].SafeHarborCode
                                            : SafeHarborCdType.Item1F,
                                        SepSafeHarborCdSpecified = offerOfCoverage?[8] != null &&
                                                                   offerOfCoverage[8]
                                                                       .IsSafeHarborCodeSpecified,
                                        SepSafeHarborCd = offerOfCoverage?[8] != null
                                            ? offerOfCoverage[8].SafeHarborCode
                                            : SafeHarborCdType.Item1F,
                                        OctSafeHarborCdSpecified = offerOfCoverage?[9] != null &&
                                                                   offerOfCoverage[9]
                                                                       .IsSafeHarborCodeSpecified,
                                        OctSafeHarborCd = offerOfCoverage?[9] != null
                                            ? offerOfCoverage[9].SafeHarborCode
                                            : SafeHarborCdType.Item1F,
                                        NovSafeHarborCdSpecified = offerOfCoverage?[10] != null &&
                                                                   offerOfCoverage[10]
                                                                       .IsSafeHarborCodeSpecified,
                                        NovSafeHarborCd = offerOfCoverage?[10] != null
                                            ? offerOfCoverage[10].SafeHarborCode
                                            : SafeHarborCdType.Item1F,
                                        DecSafeHarborCdSpecified = offerOfCoverage?[11] != null &&
                                                                   offerOfCoverage[11]
                                                                       .IsSafeHarborCodeSpecified,
                                        DecSafeHarborCd = offerOfCoverage?[11] != null
                                            ? offerOfCoverage[11].SafeHarborCode
                                            : SafeHarborCdType.Item1F
                                    },
                                    Item3 = new MonthlyICHRAZipCdGrpType
                                    {
                                        JanICHRAZipCd =
                                            !string.IsNullOrEmpty(offerOfCoverage?[0]?.Zipcode)
                                                ? FormatString(offerOfCoverage?[0].Zipcode, "", 5,
                                                    true)
                                                : null,
                                        FebICHRAZipCd =
                                            !string.IsNullOrEmpty(offerOfCoverage?[1]?.Zipcode)
                                                ? FormatString(offerOfCoverage?[1].Zipcode, "", 5,
                                                    true)
                                                : null,
                                        MarICHRAZipCd =
                                            !string.IsNullOrEmpty(offerOfCoverage?[2]?.Zipcode)
                                                ? FormatString(offerOfCoverage?[2].Zipcode, "", 5,
                                                    true)
                                                : null,
                                        AprICHRAZipCd =
                                            !string.IsNullOrEmpty(offerOfCoverage?[3]?.Zipcode)
                                                ? FormatString(offerOfCoverage?[3].Zipcode, "", 5,
                                                    true)
                                                : null,
                                        MayICHRAZipCd =
                                            !string.IsNullOrEmpty(offerOfCoverage?[4]?.Zipcode)
                                                ? FormatString(offerOfCoverage?[4].Zipcode, "", 5,
                                                    true)
                                                : null,
                                        JunICHRAZipCd =
                                            !string.IsNullOrEmpty(offerOfCoverage?[5]?.Zipcode)
                                                ? FormatString(offerOfCoverage?[5].Zipcode, "", 5,
                                                    true)
                                                : null,
                                        JulICHRAZipCd =
                                            !string.IsNullOrEmpty(offerOfCoverage?[6]?.Zipcode)
                                                ? FormatString(offerOfCoverage?[6].Zipcode, "", 5,
                                                    true)
                                                : null,
                                        AugICHRAZipCd =
                                            !string.IsNullOrEmpty(offerOfCoverage?[7]?.Zipcode)
                                                ? FormatString(offerOfCoverage?[7].Zipcode, "", 5,
                                                    true)
                                                : null,
                                        SepICHRAZipCd =
                                            !string.IsNullOrEmpty(offerOfCoverage?[8]?.Zipcode)
                                                ? FormatString(offerOfCoverage?[8].Zipcode, "", 5,
                                                    true)
                                                : null,
                                        OctICHRAZipCd =
                                            !string.IsNullOrEmpty(offerOfCoverage?[9]?.Zipcode)
                                                ? FormatString(offerOfCoverage?[9].Zipcode, "", 5,
                                                    true)
                                                : null,
                                        NovICHRAZipCd =
                                            !string.IsNullOrEmpty(offerOfCoverage?[10]?.Zipcode)
                                                ? FormatString(offerOfCoverage?[10].Zipcode, "",
                                                    5, true)
                                                : null,
                                        DecICHRAZipCd =
                                            !string.IsNullOrEmpty(offerOfCoverage?[11]?.Zipcode)
                                                ? FormatString(offerOfCoverage?[11].Zipcode, "",
                                                    5, true)
                                                : null
                                    },
                                };
                        }

                        // The age is considered for both the whole-year and the monthly path, and
                        // only when an offer list exists.
                        if (offerOfCoverage != null)
                        {
                            // The pattern skips null entries. The check covers every entry,
                            // including index 12, and a single true IsOfferHra is enough.
                            if (offerOfCoverage.Any(an => an is { IsOfferHra: true }))
                            {
                                // Without a date of birth, AgeNum is left unset. Otherwise the age
                                // is computed by CalculateAge with the selected report year.
                                if (currentEmployee.DateOfBirth != null)
                                    transmittal.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail[j].AgeNum =
                                        CalculateAge((DateTime)currentEmployee.DateOfBirth,
                                            SelectedReportYear);
                            }
                        }
                    }
                }

                // The attached count is the number of records actually built, not the array
                // length. For example, ten employees with seven plans give "7" and an array of
                // ten.
                transmittal.Form1094CUpstreamDetail[i].Form1095CAttachedCnt = count.ToString();
            }   

            // The method returns the fully built transmittal without serializing it.
            return transmittal;
        }
    }
}
