/*
 * Builds the data object for a 1094-B transmittal with one attached 1095-B form per employee, for
 * later serialization. The provider organization fills the 1094-B filer header and the issuer
 * block of every 1095-B. Each employee is matched to a healthcare summary record, and that
 * record's dependents with at least one covered month become covered individuals. An optional
 * employer fills a sponsoring-employer block on each form. The view model's IsTest and
 * SelectedReportYear are read throughout, and the result is returned without further checks.
 */
using Microsoft.Extensions.Hosting;
using Galteza.Data;
using Galteza.Data.CustomData;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using WelraBex.Common;
using Syncfusion.XlsIO;
using System.Xml.Schema;

namespace WelraBex.Modules.HumanResources
{
    public partial class HealthCareReportViewModel : GaltezaBaseViewModel
    {
        /// <summary>
        /// Returns a root holding exactly one 1094-B detail whose 1095-B array has one entry per
        /// element of empList, in the same order. An employee with no matching summary record still
        /// gets a form, with an empty covered-individual array. Throws InvalidOperationException
        /// when an employee's State does not parse as a StateType. When employer is null, no
        /// sponsoring-employer block is set. When IsTest is true, testScenario is used to build
        /// scenario ids.
        /// </summary>
        private Form109495BTrnsmtUpstreamType Create10945B(List<HealthcareReportSummary> hrsRecords, List<Galteza.Data.Tables.PrFile> empList, AcaOrganization provider, AcaOrganization? employer = null, string testScenario = "")
        {
            var root = new Form109495BTrnsmtUpstreamType();
            // A single-element array, so the loop on k runs once and k is always 0.
            root.Form1094BUpstreamDetail = new Form1094BUpstreamDetailType[1];
            for (int k = 0; k < 1; k++)
            {
                // Counts the 1095-B forms added under this 1094-B. It feeds each form's RecordId
                // and test scenario id and, at the end, the attached count.
                int formCount = 0;
                root.Form1094BUpstreamDetail[k] = new Form1094BUpstreamDetailType();
                root.Form1094BUpstreamDetail[k].recordType = "";
                root.Form1094BUpstreamDetail[k].lineNum = "0";
                // With k at 0 this is always "1".
                root.Form1094BUpstreamDetail[k].SubmissionId = (k + 1).ToString() ?? "";
                // For example, testScenario "5" gives "5-0" on the header, while the forms below
                // get "5-1", "5-2" and so on.
                root.Form1094BUpstreamDetail[k].TestScenarioId = IsTest ? testScenario + "-0" : null;
                root.Form1094BUpstreamDetail[k].TaxYr = SelectedReportYear.ToString();
                root.Form1094BUpstreamDetail[k].BusinessName = new BusinessNameType();
                // Every FormatString call passes a field-specific character string and number: 75
                // for business names, 35 for address lines, 22 for cities, 20 for person names,
                // and 5 and 4 for ZIP parts.
                root.Form1094BUpstreamDetail[k].BusinessName.BusinessNameLine1Txt = FormatString(provider.OrgName, "#-()&' ", 75, true);
                root.Form1094BUpstreamDetail[k].BusinessNameControlTxt = GenerateNameControlString(provider.OrgName);
                // In the XmlSerializer pattern, a *Specified flag set to true makes the paired
                // optional value get written out.
                root.Form1094BUpstreamDetail[k].TINRequestTypeCdSpecified = true;
                root.Form1094BUpstreamDetail[k].TINRequestTypeCd = TINRequestTypeCodeType.BUSINESS_TIN;
                root.Form1094BUpstreamDetail[k].EmployerEIN = provider.EIN.FixSsn();
                root.Form1094BUpstreamDetail[k].ContactNameGrp = new OtherCompletePersonNameType1();
                root.Form1094BUpstreamDetail[k].ContactNameGrp.PersonFirstNm = FormatString(provider.ContactFirstName, "- ", 20);
                root.Form1094BUpstreamDetail[k].ContactNameGrp.PersonLastNm = FormatString(provider.ContactLastName, "- ", 20);
                root.Form1094BUpstreamDetail[k].ContactPhoneNum = provider.ContactPhone.FixPhone();
                root.Form1094BUpstreamDetail[k].MailingAddressGrp = new BusinessAddressGrpType();
                USAddressGrpType contactAddress = (USAddressGrpType)root.Form1094BUpstreamDetail[k].MailingAddressGrp.Item;
                contactAddress = new USAddressGrpType();
                contactAddress.AddressLine1Txt = FormatString(provider.AddressLine1, "-/ ", 35, true);
                contactAddress.AddressLine2Txt = string.IsNullOrEmpty(provider.AddressLine2) ? null : FormatString(provider.AddressLine2, "-/ ", 35, true);
                contactAddress.CityNm = FormatString(provider.City, " ", 22);
                contactAddress.USStateCd = provider.State;
                contactAddress.USZIPCd = FormatString(provider.ZipCode, "", 5, true);
                contactAddress.USZIPExtensionCd = string.IsNullOrEmpty(provider.ZipExt) ? null : FormatString(provider.ZipExt, "", 4, true);
                root.Form1094BUpstreamDetail[k].MailingAddressGrp.Item = contactAddress;
                // Sized to the full employee list before the loop, so every slot is filled and
                // none is left null.
                root.Form1094BUpstreamDetail[k].Form1095BUpstreamDetail = new Form1095BUpstreamDetailType[empList.Count];
                for (int i = 0; i < empList.Count; i++)
                {
                    var emp = empList[i];
                    // Matches the summary record by employee number, ignoring case. If several
                    // records match, only the first is used, and hrs is null when none match.
                    var hrs = hrsRecords.FirstOrDefault(fd => string.Equals(fd.EmpNbr, emp.EmpNbr, StringComparison.OrdinalIgnoreCase));
                    var depList = new List<HealthcareReportSummaryDepend>();
                    if (hrs?.HealthcareReportSummaryDependentsList != null)
                    {
                        foreach (var dep in hrs.HealthcareReportSummaryDependentsList)
                        {
                            // Called before the month flags are read, so that the Jan..Dec flags
                            // are set from the dependent's data.
                            dep.SetCoveredMonths();
                            // A dependent with no covered month in any of the twelve is left off
                            // the form completely.
                            if (dep.Jan || dep.Feb || dep.Mar || dep.Apr || dep.May || dep.Jun || dep.Jul || dep.Aug || dep.Sep || dep.Oct || dep.Nov || dep.Dec)
                            {
                                depList.Add(dep);
                            }
                        }
                    }
                    int depCount = depList.Count();
                    // Incremented before use, so RecordId starts at 1 and always equals i + 1.
                    formCount += 1;
                    // Splits a value such as "12345-6789" into ["12345", "6789"], or "12345" into
                    // ["12345"]. It is null when ZipCode is null.
                    var zipCode = emp.ZipCode?.Split("-");
                    bool isNameOrBirthDate = false;
                    root.Form1094BUpstreamDetail[k].Form1095BUpstreamDetail[i] = new Form1095BUpstreamDetailType();
                    root.Form1094BUpstreamDetail[k].Form1095BUpstreamDetail[i].recordType = "";
                    root.Form1094BUpstreamDetail[k].Form1095BUpstreamDetail[i].lineNum = "0";
                    // Uses the 1-based counter, so the first employee's form gets RecordId "1".
                    root.Form1094BUpstreamDetail[k].Form1095BUpstreamDetail[i].RecordId = formCount.ToString();
                    // With testScenario "5", the third employee's form gets "5-3".
                    root.Form1094BUpstreamDetail[k].Form1095BUpstreamDetail[i].TestScenarioId = IsTest ? testScenario + "-" + formCount.ToString() : null;
                    // Every form is marked as an original, not a correction.
                    root.Form1094BUpstreamDetail[k].Form1095BUpstreamDetail[i].CorrectedInd = DigitBooleanType.Item0;
                    root.Form1094BUpstreamDetail[k].Form1095BUpstreamDetail[i].TaxYr = SelectedReportYear.ToString();

                    // If emp.State does not parse, ignoring case, an error is raised rather than
                    // writing the enum's default value into the address.
                    StateType x;
                    if (!Enum.TryParse(emp.State, true, out x))
                        throw new InvalidOperationException("Employee " + emp.EmpNbr + " has an unrecognized state: " + emp.State);
                    // The responsible individual is the employee. It holds their mailing address,
                    // a name control, and either a formatted SSN or, when SSN is empty, the date
                    // of birth.
                    root.Form1094BUpstreamDetail[k].Form1095BUpstreamDetail[i].ResponsibleIndividualGrp = new ResponsibleIndividualGrpType()
                    {
                        MailingAddressGrp = new BusinessAddressGrpType()
                        {
                            Item = new USAddressGrpType()
                            {
                                AddressLine1Txt = FormatString(emp.Address1, "-/ ", 35, true),
                                AddressLine2Txt = string.IsNullOrEmpty(emp.Address2) ? null : FormatString(emp.Address2, "-/ ", 35, true),
                                CityNm = FormatString(emp.City, " ", 22),
                                USStateCd = x,
                                USZIPCd = FormatString(zipCode?[0], "", 5, true),
                                USZIPExtensionCd = (zipCode?.Length > 1 && zipCode[1]!= null) ? FormatString(zipCode[1], "", 4, true) : null
                            }
                        },
                        Item1ElementName = isNameOrBirthDate ? Item1ChoiceType.BusinessNameControlTxt : Item1ChoiceType.PersonNameControlTxt,
                        Item1 = isNameOrBirthDate ? GenerateNameControlString(emp.FirstName) : GenerateNameControlString(emp.LastName ?? emp.FirstName),
                        TINRequestTypeCdSpecified = !string.IsNullOrEmpty(emp.SSN),
                        TINRequestTypeCd = isNameOrBirthDate ? TINRequestTypeCodeType.TIN_NOT_AVAILABLE : TINRequestTypeCodeType.INDIVIDUAL_TIN,
                        Item2 = string.IsNullOrEmpty(emp.SSN) ? emp.DateOfBirth : emp.SSN.FixSsn()
                    };
                    if (isNameOrBirthDate)
                    {
                        root.Form1094BUpstreamDetail[k].Form1095BUpstreamDetail[i].ResponsibleIndividualGrp.Item = new BusinessNameType()
                        {
                            BusinessNameLine1Txt = FormatString(emp.FirstName, "- ", 20),
                        };
                    }
                    else
                    {
                        root.Form1094BUpstreamDetail[k].Form1095BUpstreamDetail[i].ResponsibleIndividualGrp.Item = new OtherCompletePersonNameType1()
                        {
                            PersonFirstNm = FormatString(emp.FirstName, "- ", 20),
                            PersonLastNm = FormatString(emp.LastName, "- ", 20),
                        };
                    }
                    // Null when the employee has no healthcare plan.
                    root.Form1094BUpstreamDetail[k].Form1095BUpstreamDetail[i].ResponsibleIndividualGrp.HealthCoverageOriginCd = emp.EmpHealthcarePlan?.HealthCoverageOrigin;

                    // Set Sponsoring Employer info if provided
                    if (employer != null)
                    {
                        // Same fields and formatting as the issuer block below, but taken from the
                        // employer, with the EIN placed in the EIN member.
                        root.Form1094BUpstreamDetail[k].Form1095BUpstreamDetail[i].SponsoringEmployerInfoGrp = new SponsoringEmployerInfoGrpType()
                        {
                            BusinessName = new BusinessNameType()
                            {
                                BusinessNameLine1Txt = FormatString(employer.OrgName, "#-()&' ", 75, true)
                            },
                            BusinessNameControlTxt = GenerateNameControlString(employer.OrgName),
                            TINRequestTypeCdSpecified = true,
                            TINRequestTypeCd = TINRequestTypeCodeType.BUSINESS_TIN,
                            EIN = employer.EIN.FixSsn(),
                            MailingAddressGrp = new BusinessAddressGrpType()
                            {
                                Item = new USAddressGrpType()
                                {
                                    AddressLine1Txt = FormatString(employer.AddressLine1, "-/ ", 35, true),
                                    AddressLine2Txt = string.IsNullOrEmpty(employer.AddressLine2) ? null : FormatString(employer.AddressLine2, "-/ ", 35, true),
                                    CityNm = FormatString(employer.City, " ", 22),
                                    USStateCd = employer.State,
                                    USZIPCd = FormatString(employer.ZipCode, "", 5, true),
                                    USZIPExtensionCd = string.IsNullOrEmpty(employer.ZipExt) ? null : FormatString(employer.ZipExt, "", 4, true)
                                }
                            }
                        };
                    }

                    // The issuer block repeats the provider's name, name control, EIN, phone and
                    // address on every form, formatted the same way as the 1094-B header.
                    root.Form1094BUpstreamDetail[k].Form1095BUpstreamDetail[i].IssuerInfoGrp = new IssuerInfoGrpType();
                    root.Form1094BUpstreamDetail[k].Form1095BUpstreamDetail[i].IssuerInfoGrp.BusinessName = new BusinessNameType()
                    {
                        BusinessNameLine1Txt = FormatString(provider.OrgName, "#-()&' ", 75, true)
                    };
                    root.Form1094BUpstreamDetail[k].Form1095BUpstreamDetail[i].IssuerInfoGrp.BusinessNameControlTxt = GenerateNameControlString(provider.OrgName);
                    root.Form1094BUpstreamDetail[k].Form1095BUpstreamDetail[i].IssuerInfoGrp.TINRequestTypeCdSpecified = true;
                    root.Form1094BUpstreamDetail[k].Form1095BUpstreamDetail[i].IssuerInfoGrp.TINRequestTypeCd = TINRequestTypeCodeType.BUSINESS_TIN;
                    root.Form1094BUpstreamDetail[k].Form1095BUpstreamDetail[i].IssuerInfoGrp.EIN = provider.EIN.FixSsn();
                    root.Form1094BUpstreamDetail[k].Form1095BUpstreamDetail[i].IssuerInfoGrp.ContactPhoneNum = provider.ContactPhone.FixPhone();
                    root.Form1094BUpstreamDetail[k].Form1095BUpstreamDetail[i].IssuerInfoGrp.MailingAddressGrp = new BusinessAddressGrpType();
                    root.Form1094BUpstreamDetail[k].Form1095BUpstreamDetail[i].IssuerInfoGrp.MailingAddressGrp.Item = new USAddressGrpType()
                    {
                        AddressLine1Txt = FormatString(provider.AddressLine1, "-/ ", 35, true),
                        AddressLine2Txt = string.IsNullOrEmpty(provider.AddressLine2) ? null : FormatString(provider.AddressLine2, "-/ ", 35, true),
                        CityNm = FormatString(provider.City, " ", 22),
                        USStateCd = provider.State,
                        USZIPCd = FormatString(provider.ZipCode, "", 5, true),
                        USZIPExtensionCd = string.IsNullOrEmpty(provider.ZipExt) ? null : FormatString(provider.ZipExt, "", 4, true)
                    };

                    // Sized from the filtered dependent list, so it is a zero-length array when
                    // the employee has no summary record or no covered dependents.
                    root.Form1094BUpstreamDetail[k].Form1095BUpstreamDetail[i].CoveredIndividualGrp = new EmployerCoveredIndividualType[depCount];
                    for (int j = 0; j < depCount; j++)
                    {
                        var dep = depList[j];
                        // SetCoveredMonths is called again on each kept dependent before its flags
                        // are copied into the month indicators.
                        dep.SetCoveredMonths();
                        root.Form1094BUpstreamDetail[k].Form1095BUpstreamDetail[i].CoveredIndividualGrp[j] = new EmployerCoveredIndividualType()
                        {
                            CoveredIndividualName = new OtherCompletePersonNameType1()
                            {
                                PersonFirstNm = FormatString(dep.FirstName, "- ", 20),
                                PersonLastNm = FormatString(dep.LastName, "- ", 20),
                            },
                            PersonNameControlTxt = FormatString(dep.LastName, "- ", 4).ToUpper(),
                            TINRequestTypeCdSpecified = !string.IsNullOrEmpty(dep.SSN),
                            TINRequestTypeCd = TINRequestTypeCodeType.INDIVIDUAL_TIN,
                            Item = string.IsNullOrEmpty(dep.SSN) ? dep.DOB : dep.SSN.FixSsn(),
                            Item1 = new MonthIndGrpType()
                            {
                                JanuaryIndSpecified = true,
                                JanuaryInd = dep.Jan ? DigitBooleanType.Item1 : DigitBooleanType.Item0,
                                FebruaryIndSpecified = true,
                                FebruaryInd = dep.Feb ? DigitBooleanType.Item1 : DigitBooleanType.Item0,
                                MarchIndSpecified = true,
                                MarchInd = dep.Mar ? DigitBooleanType.Item1 : DigitBooleanType.Item0,
                                AprilIndSpecified = true,
                                AprilInd = dep.Apr ? DigitBooleanType.Item1 : DigitBooleanType.Item0,
                                MayIndSpecified = true,
                                MayInd = dep.May ? DigitBooleanType.Item1 : DigitBooleanType.Item0,
                                JuneIndSpecified = true,
                                JuneInd = dep.Jun ? DigitBooleanType.Item1 : DigitBooleanType.Item0,
                                JulyIndSpecified = true,
                                JulyInd = dep.Jul ? DigitBooleanType.Item1 : DigitBooleanType.Item0,
                                AugustIndSpecified = true,
                                AugustInd = dep.Aug ? DigitBooleanType.Item1 : DigitBooleanType.Item0,
                                SeptemberIndSpecified = true,
                                SeptemberInd = dep.Sep ? DigitBooleanType.Item1 : DigitBooleanType.Item0,
                                OctoberIndSpecified = true,
                                OctoberInd = dep.Oct ? DigitBooleanType.Item1 : DigitBooleanType.Item0,
                                NovemberIndSpecified = true,
                                NovemberInd = dep.Nov ? DigitBooleanType.Item1 : DigitBooleanType.Item0,
                                DecemberIndSpecified = true,
                                DecemberInd = dep.Dec ? DigitBooleanType.Item1 : DigitBooleanType.Item0
                            }
                        };
                    }
                }
                // Because formCount grows once per employee, this always equals empList.Count as a
                // string.
                root.Form1094BUpstreamDetail[k].Form1095BAttachedCnt = formCount.ToString();
            }
            // Returns the object graph only. Nothing here validates it or writes it out.
            return root;
        }
    }
}
