using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CogUiFramework.CogUiBase.CogWindow;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using WelraBex.Common;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.CustomData;
using Galteza.Data.Converters;
using Galteza.Data.Tables;
using WahooORM;

namespace WelraBex.Modules.HumanResources
{
    public partial class HealthcareCorrectionsViewModel : GaltezaBaseViewModel
    {
        #region Calculated Properties

        /// <summary>
        /// Closed by Cancel and, after a successful LoadAcaFiles, given a true DialogResult and
        /// closed. When it is null those steps are skipped and only the main window is affected.
        /// </summary>
        public CogBaseWindow? MyWindow { get; set; }
        /// <summary>
        /// Offer and safe harbor code lists used by the view's pickers.
        /// </summary>
        public List<AcaOfferCode> IrsOfferCodes { get; set; } = AcaCodes.AcaOfferCodes;
        /// <summary>
        /// Both lists start from AcaCodes when the view model is created. The setters let the view
        /// replace them.
        /// </summary>
        public List<SafeHarborCodeDefinition> IrsSafeHarborCodes { get; set; } = AcaCodes.SafeHarborCodes;
        #endregion


        /// <summary>
        /// Observable properties
        /// </summary>
        #region Observable Properties
        [ObservableProperty]
        private ObservableCollection<Form1095Record>? _form1095List;
        /// <summary>
        /// Set by GetAcaFileName with parameter "1". Both load commands stop with a message while
        /// it is empty. Its form type code decides whether the data file is read as a B or a C
        /// transmittal.
        /// </summary>
        [ObservableProperty]
        private string? _manifestFileName;
        /// <summary>
        /// Set by GetAcaFileName with parameter "2". It must hold the transmittal type that matches
        /// the manifest, because a root element of the other type makes XmlSerializer throw, and
        /// the load command then reports a load error.
        /// </summary>
        [ObservableProperty]
        private string? _dataFileName;
        /// <summary>
        /// Set by GetAcaFileName with parameter "3". It is optional when OriginalReceiptId is typed
        /// in. When present, it overwrites that id, and in LoadAcaFiles it also supplies the
        /// per-record errors for LoadErrors.
        /// </summary>
        [ObservableProperty]
        private string? _errorFileName;
        /// <summary>
        /// First part of every corrected record id and of the corrected submission id. It is either
        /// typed by the user or read from the error file, where only the text before the first "|"
        /// of the first submission detail is kept.
        /// </summary>
        [ObservableProperty]
        private string? _originalReceiptId;
        [ObservableProperty]
        private bool _isCorrect1094C;
        /// <summary>
        /// Target of SubmitCorrection, ClearEmployee and AddCoveredIndividual. With no selection,
        /// SubmitCorrection warns, while the other two return without a change.
        /// </summary>
        [ObservableProperty]
        private Form1095Record? _selected1095Record;
        #endregion

        /// <summary>
        /// Loaded ACA information
        /// </summary>
        #region Loaded ACA Information
        private TransmitterACAUIBusinessHeaderType? _originalManifest;
        /// <summary>
        /// Set only when the manifest form type is the 1094/1095-B code. Create10945BCorrection
        /// copies header fields from its first 1094-B submission. For test scenario files it also
        /// takes the employer address from there.
        /// </summary>
        private Form109495BTrnsmtUpstreamType? _originalBForm;
        /// <summary>
        /// Set by both load commands for C manifests. The 1095-C and 1094-C builders read the tax
        /// year, test scenario id and any government entity block from its first 1094-C submission.
        /// The 1094-C path also reads the tax year from it to look up the stored counts.
        /// </summary>
        private Form109495CTransmittalUpstreamType? _originalCForm;
        /// <summary>
        /// Detail 0 supplies the receipt id, and the later details feed LoadErrors. It stays null
        /// when no error file is chosen, and LoadErrors then returns at once.
        /// </summary>
        private FormBCTrnsmtSubmissionDtlType? _originalErrorFile;

        /// <summary>
        /// The three flags choose the builder in GenerateAcaCorrection, tested in the order B,
        /// 1095-C, 1094-C, so if more than one were set the B form would win. LoadAcaFiles clears
        /// all three and sets at most one.
        /// </summary>
        private bool isBForm = false;
        /// <summary>
        /// Set only by LoadAndCreate1094CorrectionAsync, right before it calls
        /// GenerateAcaCorrection with an employer.
        /// </summary>
        private bool is1094CForm = false;
        /// <summary>
        /// Besides choosing the 1095-C builder, this flag lets ClearEmployee reset the all-year
        /// offer slot and the self-insured flag.
        /// </summary>
        private bool is1095CForm = false;
        #endregion

        /// <summary>
        /// Null when the parameterless constructor is used, so every log call goes through ?.
        /// </summary>
        protected readonly ILogger<HealthcareCorrectionsViewModel>? _logger;
        /// <summary>
        /// Chains to the parameterless constructor, then stores the logger; this is the only
        /// constructor that sets _logger.
        /// </summary>
        public HealthcareCorrectionsViewModel(ILogger<HealthcareCorrectionsViewModel> logger)
            : this()
        {
            _logger = logger;
        }

        /// <summary>
        /// Leaves _logger null. Form1095List also stays null here, since it has no initializer,
        /// until OnLoadedAsync creates it.
        /// </summary>
        public HealthcareCorrectionsViewModel()
        {
        }

        #region Commands
        /// <summary>
        /// The toolkit source generator exposes this as CancelCommand for the view's bindings.
        /// </summary>
        [RelayCommand]
        private void Cancel()
        {
            // Closes the load dialog when it is open, then the main window.
            MyWindow?.Close();
            WpfWindow.Close();
        }


        /// <summary>
        /// Reads the manifest, a C data file and, if one was chosen, the error file, then builds an
        /// employer and generates a 1094-C-only correction in one step. Unlike LoadAcaFiles, it
        /// does not clear or fill Form1095List, close the load dialog or attach per-record errors.
        /// </summary>
        [RelayCommand]
        private async Task LoadAndCreate1094CorrectionAsync()
        {
            // Make sure .xml files were selected
            if (string.IsNullOrEmpty(ManifestFileName))
            {
                WpfMessageBox.Show(WpfWindow, "Please select an ACA manifest file to upload.", "Missing Manifest", MessageBoxButton.OK, MessageBoxImage.Information);
                // Each missing input ends the command with a message before any file is opened.
                return;
            }
            if (string.IsNullOrEmpty(DataFileName))
            {
                WpfMessageBox.Show(WpfWindow, "Please select an ACA data file to upload.", "Missing Data File", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            // One of the two is required: an error file supplies the receipt id, or the user
            // enters it directly.
            if (string.IsNullOrEmpty(ErrorFileName) && string.IsNullOrEmpty(OriginalReceiptId))
            {
                WpfMessageBox.Show(WpfWindow, "Please either select an ACA Error file to upload, or enter the Receipt ID you received from the IRS", "Missing Error File or Receipt ID", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            // Exceptions from opening or deserializing any of the three files end the command in
            // the catch below, so no correction is generated from a partial load.
            try
            {
                // Read the manifest file
                XmlSerializer manifestSerializer = new XmlSerializer(typeof(TransmitterACAUIBusinessHeaderType));
                // XmlReader.Create with a path opens the file itself. The using block disposes the
                // reader, so the file is not held open after reading.
                using (XmlReader reader = XmlReader.Create(ManifestFileName))
                {
                    // Deserialize throws InvalidOperationException when the XML does not match the
                    // type, and the catch below reports it. The pattern test assigns the field
                    // only when the root object has the expected type.
                    if (manifestSerializer.Deserialize(reader) is TransmitterACAUIBusinessHeaderType manifest)
                    {
                        _originalManifest = manifest;
                    }
                }
                // A manifest that yields no object is reported as unreadable, and nothing else is
                // loaded.
                if (_originalManifest == null)
                {
                    WpfMessageBox.Show(WpfWindow, "Unable to open the selected Manifest file. Please make sure the correct file was selected and try again.", "Unable to Open Manifest", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                else if (_originalManifest.ACATransmitterManifestReqDtl.FormTypeCd != FormNameType.Item10941095C)
                {
                    // Only a combined 1094/1095-C manifest is accepted here, because the steps
                    // below read a C transmittal and build a 1094-C.
                    WpfMessageBox.Show(WpfWindow, "The selected Manifest file is not for a 1094 C. Please make sure the correct file was selected and try again.", "Incorrect Manifest File", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // Read the 1095 file
                XmlSerializer formSerializer = new XmlSerializer(typeof(Form109495CTransmittalUpstreamType));
                // Read as a C transmittal, to match the manifest check above.
                using (XmlReader reader = XmlReader.Create(DataFileName))
                {
                    if (formSerializer.Deserialize(reader) is Form109495CTransmittalUpstreamType form)
                    {
                        _originalCForm = form;
                    }
                    // This check sits inside the using block, so the early return still disposes
                    // the reader.
                    if (_originalCForm == null)
                    {
                        WpfMessageBox.Show(WpfWindow, "Unable to open the selected data file. Please make sure the correct file was selected and try again.", "Unable to Open Data File", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                }

                // Without an error file, the receipt id typed into OriginalReceiptId is used as it
                // is.
                if (!string.IsNullOrEmpty(ErrorFileName))
                {
                    // Read the error file
                    XmlSerializer errorSerializer = new XmlSerializer(typeof(FormBCTrnsmtSubmissionDtlType));
                    using (XmlReader reader = XmlReader.Create(ErrorFileName))
                    {
                        if (errorSerializer.Deserialize(reader) is FormBCTrnsmtSubmissionDtlType errorFile)
                        {
                            _originalErrorFile = errorFile;
                        }
                    }
                    // The command stops before the receipt id is read, so OriginalReceiptId keeps
                    // whatever value it had before.
                    if (_originalErrorFile == null)
                    {
                        WpfMessageBox.Show(WpfWindow, "Unable to open the selected error file. Please make sure the correct file was selected and try again.", "Unable to Open Error File", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    // Grab the Original Receipt Id
                    OriginalReceiptId = _originalErrorFile.ACATransmitterSubmissionDetail[0].Item.Split("|")[0];
                }             
            }
            catch (Exception ex)
            {
                // The logger may be null; the message box shows the exception either way.
                _logger?.LogError(ex, "There was an issue loading the xml documents.");
                WpfMessageBox.Show(WpfWindow, "There was an issue loading the xml documents.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
                return;
            }
            
            // Grab the employer from the settings if we are just filing the 1094
            Enum.TryParse(AppSettings.OrgState, out StateType state);
            // The contact name is split on single spaces and only the first two words are used.
            // Example: "Mary Ann Smith" gives first "Mary" and last "Ann".
            string[] splitContactName = (AppSettings.OrgContactName ?? string.Empty).Split(" ");
            // Split always returns at least one element. An empty or missing contact name
            // therefore gives an empty first name, and a one-word name gives an empty last name.
            string contactFirstName = splitContactName.Length > 0 ? splitContactName[0] : string.Empty;
            string contactLastName = splitContactName.Length > 1 ? splitContactName[1] : string.Empty;
            // Employer built from the saved organization settings. It is replaced below when the
            // data file carries a test scenario id.
            var employer = new AcaOrganization(
                AppSettings.OrgLegalName,
                AppSettings.OrgEmployerIdNumber,
                AppSettings.OrgAddressLine1,
                AppSettings.OrgAddressLine2,
                AppSettings.OrgCity,
                state,
                AppSettings.OrgZip,
                contactFirstName,
                contactLastName,
                AppSettings.OrgMainPhone);

            // If we are loading data from a test file that has the Issuer info, ignore the selection of the Issuer and set the dialog as such
            if (!string.IsNullOrEmpty(_originalCForm?.Form1094CUpstreamDetail[0].TestScenarioId))
            {
                // Only the first 1094-C submission of the file is read for the employer details.
                EmployerInformationGrpType employerGrp = _originalCForm.Form1094CUpstreamDetail[0].EmployerInformationGrp;
                // A mailing address of any other type gives null here. The address fields then
                // become null and the state falls back to StateType.MI.
                USAddressGrpType? employerAddress = employerGrp.MailingAddressGrp.Item as USAddressGrpType;
                // For test files, the contact name and phone also come from the file rather than
                // from settings.
                employer = new AcaOrganization(
                    employerGrp.BusinessName.BusinessNameLine1Txt,
                    employerGrp.EmployerEIN,
                    employerAddress?.AddressLine1Txt,
                    employerAddress?.AddressLine2Txt,
                    employerAddress?.CityNm,
                    employerAddress?.USStateCd ?? StateType.MI,
                    employerAddress?.USZIPCd,
                    employerGrp.ContactNameGrp.PersonFirstNm,
                    employerGrp.ContactNameGrp.PersonLastNm,
                    employerGrp.ContactPhoneNum);
            }
            // The 1094-C built from this path is flagged as the authoritative transmittal, which
            // enables the ALE count and offer-method blocks.
            employer.IsAuthoritativeTransmit = true;

            try
            {
                // The table exists only for this read. WahooConnection! asserts that the base
                // connection is set.
                WahooTable<Healthcare1094CData> aca1094CTable = new(WahooConnection!) { UserId = StaticData.GaltezaUserId };
                // Change notifications are suppressed while rows are read and turned back on
                // before the first row is used.
                aca1094CTable.Rows.SuppressChangeNotifications = true;
                // TaxYr goes through a string so that a null gives 0. A year of 0 matches no row,
                // and the employer then keeps its constructor defaults for counts and MEC flags.
                int.TryParse(Convert.ToString(_originalCForm?.Form1094CUpstreamDetail[0].TaxYr), out int taxYear);
                // The query inserts the parsed integer year, so only a whole number can reach the
                // SQL text.
                await aca1094CTable.PrepareWahooQueryAndReadResults($"select * from Healthcare1094CData where Year={taxYear}");
                aca1094CTable.Rows.SuppressChangeNotifications = false;
                // Only the first row for the year is used; any further rows are ignored.
                Healthcare1094CData? data = aca1094CTable.Rows.FirstOrDefault();
                // GetValueOrDefault turns each null column into 0 or false, so a row with blank
                // months still yields full twelve-entry arrays.
                if (data != null)
                {
                    // Twelve monthly values, January first. Create1094CCorrection indexes them 0
                    // to 11 as months.
                    employer.NumFulltimeEmployees = [
                        data.FulltimeEmpCountJan.GetValueOrDefault(),
                        data.FulltimeEmpCountFeb.GetValueOrDefault(),
                        data.FulltimeEmpCountMar.GetValueOrDefault(),
                        data.FulltimeEmpCountApr.GetValueOrDefault(),
                        data.FulltimeEmpCountMay.GetValueOrDefault(),
                        data.FulltimeEmpCountJun.GetValueOrDefault(),
                        data.FulltimeEmpCountJul.GetValueOrDefault(),
                        data.FulltimeEmpCountAug.GetValueOrDefault(),
                        data.FulltimeEmpCountSep.GetValueOrDefault(),
                        data.FulltimeEmpCountOct.GetValueOrDefault(),
                        data.FulltimeEmpCountNov.GetValueOrDefault(),
                        data.FulltimeEmpCountDec.GetValueOrDefault()];
                    // Total employee counts, in the same January-first order.
                    // Create1094CCorrection compares every entry with January to choose between
                    // yearly and monthly output.
                    employer.NumEmployees = [
                        data.EmpCountJan.GetValueOrDefault(),
                        data.EmpCountFeb.GetValueOrDefault(),
                        data.EmpCountMar.GetValueOrDefault(),
                        data.EmpCountApr.GetValueOrDefault(),
                        data.EmpCountMay.GetValueOrDefault(),
                        data.EmpCountJun.GetValueOrDefault(),
                        data.EmpCountJul.GetValueOrDefault(),
                        data.EmpCountAug.GetValueOrDefault(),
                        data.EmpCountSep.GetValueOrDefault(),
                        data.EmpCountOct.GetValueOrDefault(),
                        data.EmpCountNov.GetValueOrDefault(),
                        data.EmpCountDec.GetValueOrDefault()];
                    // Written as the ALE member's 1095-C total, because this path always sets
                    // IsAuthoritativeTransmit before the builder runs.
                    employer.TotalNum1095C = data.NumFormsFiled.GetValueOrDefault();
                    // Create1094CCorrection writes a single yearly MEC value only when all twelve
                    // of these are true.
                    employer.IsMonthlyMecOffer = [
                        data.MinEssentialCoverageJan.GetValueOrDefault(),
                        data.MinEssentialCoverageFeb.GetValueOrDefault(),
                        data.MinEssentialCoverageMar.GetValueOrDefault(),
                        data.MinEssentialCoverageApr.GetValueOrDefault(),
                        data.MinEssentialCoverageMay.GetValueOrDefault(),
                        data.MinEssentialCoverageJun.GetValueOrDefault(),
                        data.MinEssentialCoverageJul.GetValueOrDefault(),
                        data.MinEssentialCoverageAug.GetValueOrDefault(),
                        data.MinEssentialCoverageSep.GetValueOrDefault(),
                        data.MinEssentialCoverageOct.GetValueOrDefault(),
                        data.MinEssentialCoverageNov.GetValueOrDefault(),
                        data.MinEssentialCoverageDec.GetValueOrDefault()];
                    employer.IsQualifyingOfferMethod = data.IsQualifying.GetValueOrDefault();
                    employer.Is98OfferMethod = data.IsNinetyEight.GetValueOrDefault();
                }
            }
            catch (Exception ex)
            {
                // The correction below is still generated after a failed read, using whatever
                // employer values were already set.
                _logger?.LogError(ex, "There was an issue loading the 1094 C Data.");
                WpfMessageBox.Show(WpfWindow, "There was an issue loading the 1094 C Data.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
            }

            // Always filed as a non-aggregated ALE member, so the other-ALE-members list is never
            // written from this path.
            employer.IsAggregatedAleMember = false;
            // The B and 1095-C flags are cleared so that GenerateAcaCorrection builds only the
            // 1094-C.
            isBForm = false;
            is1095CForm = false;
            is1094CForm = true;
            // The employer is passed directly, and only the 1094-C builder uses it.
            // GenerateAcaCorrection then asks for the output folder before building anything.
            GenerateAcaCorrection(employer);
        }

        /// <summary>
        /// Reads the three files, turns every 1095-B or 1095-C record into a Form1095Record for
        /// editing, attaches any errors, and closes the load dialog with a true result. The
        /// form-type flag it sets is what GenerateAcaCorrection later uses to pick a builder.
        /// </summary>
        [RelayCommand]
        private void LoadAcaFiles()
        {
            // Make sure .xml files were selected
            if (string.IsNullOrEmpty(ManifestFileName))
            {
                WpfMessageBox.Show(WpfWindow, "Please select an ACA manifest file to upload.", "Missing Manifest", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            if (string.IsNullOrEmpty(DataFileName))
            {
                WpfMessageBox.Show(WpfWindow, "Please select an ACA data file to upload.", "Missing Data File", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            // The same one-of-two rule as in LoadAndCreate1094CorrectionAsync: either an error
            // file or a typed receipt id.
            if (string.IsNullOrEmpty(ErrorFileName) && string.IsNullOrEmpty(OriginalReceiptId))
            {
                WpfMessageBox.Show(WpfWindow, "Please either select an ACA Error file to upload, or enter the Receipt ID you received from the IRS", "Missing Error File or Receipt ID", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // Clears rows and form flags before parsing, so records and form flags from an earlier
            // load do not carry over into this one.
            Form1095List?.Clear();
            isBForm = false;
            is1095CForm = false;
            is1094CForm = false;
            // Any exception while reading or mapping the files lands in the catch at the end. That
            // path never sets the dialog result or closes MyWindow, so the load dialog stays open.
            try
            {
                // Read the manifest file
                XmlSerializer manifestSerializer = new XmlSerializer(typeof(TransmitterACAUIBusinessHeaderType));
                using (XmlReader reader = XmlReader.Create(ManifestFileName))
                {
                    if (manifestSerializer.Deserialize(reader) is TransmitterACAUIBusinessHeaderType manifest)
                    {
                        _originalManifest = manifest;
                    }
                }
                // An unreadable manifest stops the load before the data file is opened, leaving
                // the list empty and every form flag cleared.
                if (_originalManifest == null)
                {
                    WpfMessageBox.Show(WpfWindow, "Unable to open the selected Manifest file. Please make sure the correct file was selected and try again.", "Unable to Open Manifest", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // Read the 1095 file
                if (_originalManifest.ACATransmitterManifestReqDtl.FormTypeCd == FormNameType.Item10941095B)
                {
                    // Only the exact B form type code uses the B serializer; every other code goes
                    // to the C branch.
                    XmlSerializer formSerializer = new XmlSerializer(typeof(Form109495BTrnsmtUpstreamType));
                    using (XmlReader reader = XmlReader.Create(DataFileName))
                    {
                        if (formSerializer.Deserialize(reader) is Form109495BTrnsmtUpstreamType form)
                        {
                            _originalBForm = form;
                        }
                        if (_originalBForm == null)
                        {
                            WpfMessageBox.Show(WpfWindow, "Unable to open the selected data file. Please make sure the correct file was selected and try again.", "Unable to Open Data File", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }

                        // Start creating the records to view
                        for (int i = 0; i < _originalBForm.Form1094BUpstreamDetail.Length; i++)
                        {
                            // Records from every 1094-B submission go into one list. The index i
                            // is kept so each record can remember its own submission id.
                            foreach (Form1095BUpstreamDetailType record in _originalBForm.Form1094BUpstreamDetail[i].Form1095BUpstreamDetail)
                            {
                                Form1095Record recordModel = new Form1095Record();
                                // Kept so LoadErrors can match error details to this row by record
                                // id.
                                recordModel.RecordId = record.RecordId;
                                // The responsible individual is either a business or a person.
                                // Only the matching name fields on the record are filled.
                                if (record.ResponsibleIndividualGrp.Item.GetType() == typeof(BusinessNameType))
                                {
                                    var business = record.ResponsibleIndividualGrp.Item as BusinessNameType;
                                    recordModel.BusinessName = business?.BusinessNameLine1Txt;
                                }
                                else
                                {
                                    // Any Item that is not a business name is read as a person
                                    // name. The as cast gives null for any other type, leaving
                                    // both names null.
                                    var person = record.ResponsibleIndividualGrp.Item as OtherCompletePersonNameType1;
                                    recordModel.FirstName = person?.PersonFirstNm;
                                    recordModel.LastName = person?.PersonLastNm;
                                }
                                // Item2 holds the SSN as a string, or else a date of birth. Any
                                // other type makes the DateTime cast throw, and the outer catch
                                // reports it as a load error.
                                if(record.ResponsibleIndividualGrp.Item2 is string ssn)
                                {
                                    recordModel.Ssn = record.ResponsibleIndividualGrp.Item2.ToString()!;
                                }
                                else
                                {
                                    recordModel.Dob = (DateTime)record.ResponsibleIndividualGrp.Item2;
                                }
                                // A non-US address gives null here, so every address field on the
                                // row becomes null.
                                USAddressGrpType? address = record.ResponsibleIndividualGrp.MailingAddressGrp.Item as USAddressGrpType;
                                recordModel.Address1 = address?.AddressLine1Txt;
                                recordModel.Address2 = address?.AddressLine2Txt;
                                recordModel.City = address?.CityNm;
                                recordModel.State = address?.USStateCd;
                                recordModel.ZipCode = address?.USZIPCd;
                                // Kept so the B builder writes the same coverage origin code
                                // unless the user changes it.
                                recordModel.HealthPlanOrigin = record.ResponsibleIndividualGrp.HealthCoverageOriginCd;

                                // Each record gets its own collection, so edits to one row's
                                // covered people never affect another row.
                                recordModel.CoveredIndividuals = new ObservableCollection<Form1095CoveredIndividual>();
                                // A record with no covered individuals keeps the empty collection,
                                // and SubmitCorrection has nothing to check for it.
                                if (record.CoveredIndividualGrp != null)
                                {
                                    foreach (EmployerCoveredIndividualType individual in record.CoveredIndividualGrp)
                                    {
                                        Form1095CoveredIndividual covered = new Form1095CoveredIndividual();
                                        covered.FirstName = individual.CoveredIndividualName.PersonFirstNm;
                                        covered.LastName = individual.CoveredIndividualName.PersonLastNm;
                                        if (individual.Item is string)
                                        {
                                            covered.Ssn = individual.Item.ToString()!;
                                        }
                                        else
                                        {
                                            covered.Dob = (DateTime)individual.Item;
                                        }
                                        // Item1 is either per-month indicators or one all-year
                                        // indicator. Only the shape found in the file is copied;
                                        // the other flags stay false.
                                        if (individual.Item1.GetType() == typeof(MonthIndGrpType))
                                        {
                                            MonthIndGrpType? months = individual.Item1 as MonthIndGrpType;
                                            covered.IsJan = months?.JanuaryInd == DigitBooleanType.Item1;
                                            covered.IsFeb = months?.FebruaryInd == DigitBooleanType.Item1;
                                            covered.IsMar = months?.MarchInd == DigitBooleanType.Item1;
                                            covered.IsApr = months?.AprilInd == DigitBooleanType.Item1;
                                            covered.IsMay = months?.MayInd == DigitBooleanType.Item1;
                                            covered.IsJun = months?.JuneInd == DigitBooleanType.Item1;
                                            covered.IsJul = months?.JulyInd == DigitBooleanType.Item1;
                                            covered.IsAug = months?.AugustInd == DigitBooleanType.Item1;
                                            covered.IsSep = months?.SeptemberInd == DigitBooleanType.Item1;
                                            covered.IsOct = months?.OctoberInd == DigitBooleanType.Item1;
                                            covered.IsNov = months?.NovemberInd == DigitBooleanType.Item1;
                                            covered.IsDec = months?.DecemberInd == DigitBooleanType.Item1;
                                        }
                                        else
                                        {
                                            // An all-year indicator of 1 sets IsAnnual; any other
                                            // value leaves it false.
                                            covered.IsAnnual = (DigitBooleanType)individual.Item1 == DigitBooleanType.Item1;
                                        }
                                        recordModel.CoveredIndividuals.Add(covered);
                                    }
                                }
                                // Unmodified rows are left out of the correction. LoadErrors may
                                // still raise them to InitialError.
                                recordModel.RecordState = RecordState.Unmodified;
                                // Each record remembers which submission it came from. The
                                // correction's record id is built from it.
                                recordModel.OriginalSubmissionId = _originalBForm.Form1094BUpstreamDetail[i].SubmissionId;
                                // The original record is kept for the builder. The builder reads
                                // its test id, record id, responsible-individual group, issuer
                                // block and sponsoring employer block.
                                recordModel.Original1095B = record;
                                // The row is dropped without notice when Form1095List is null;
                                // OnLoadedAsync is where the list is created.
                                Form1095List?.Add(recordModel);
                            }
                        }
                        // Set only after every record was read, so a parse failure leaves no form
                        // flag set and GenerateAcaCorrection writes no form body.
                        isBForm = true;
                    }
                }
                else
                {
                    // Handles the 1094/1095-C code and, as the else branch, any other form type
                    // code.
                    XmlSerializer formSerializer = new XmlSerializer(typeof(Form109495CTransmittalUpstreamType));
                    using (XmlReader reader = XmlReader.Create(DataFileName))
                    {
                        if (formSerializer.Deserialize(reader) is Form109495CTransmittalUpstreamType form)
                        {
                            _originalCForm = form;
                        }
                        if (_originalCForm == null)
                        {
                            WpfMessageBox.Show(WpfWindow, "Unable to open the selected data file. Please make sure the correct file was selected and try again.", "Unable to Open Data File", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }

                        // Start creating the records to view
                        for (int i = 0; i < _originalCForm.Form1094CUpstreamDetail.Length; i++)
                        {
                            // Same layout as the B loop: records from all submissions go into one
                            // list, and each is tagged with its submission id below.
                            foreach (Form1095CUpstreamDetailType record in _originalCForm.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail)
                            {
                                Form1095Record recordModel = new Form1095Record();
                                recordModel.RecordId = record.RecordId;
                                recordModel.FirstName = record.EmployeeInfoGrp.OtherCompletePersonName.PersonFirstNm;
                                recordModel.LastName = record.EmployeeInfoGrp.OtherCompletePersonName.PersonLastNm;
                                // The employee's SSN is copied as found in the file; the builder
                                // reformats it with FixSsn when writing.
                                recordModel.Ssn = record.EmployeeInfoGrp.SSN;
                                USAddressGrpType? address = record.EmployeeInfoGrp.MailingAddressGrp.Item as USAddressGrpType;
                                recordModel.Address1 = address?.AddressLine1Txt;
                                recordModel.Address2 = address?.AddressLine2Txt;
                                recordModel.City = address?.CityNm;
                                recordModel.State = address?.USStateCd;
                                recordModel.ZipCode = address?.USZIPCd;
                                recordModel.PlanStartMonth = record.StartMonthNumberCd;
                                // The file's covered-individual indicator is shown as the
                                // self-insured flag. The builder writes the indicator back from
                                // this flag and the count of covered people.
                                recordModel.IsPlanSelfInsured = record.CoveredIndividualInd == DigitBooleanType.Item1;
                                // Slots 0 to 11 hold January to December and slot 12 holds the
                                // all-year values. Every later read and write relies on this
                                // 13-entry layout.
                                recordModel.OffersOfCoverage = [new(), new(), new(), new(), new(), new(), new(), new(), new(), new(), new(), new(), new()];
                                // The original offer block holds either a per-month object or one
                                // all-year code. The all-year code is stored in slot 12 and the
                                // monthly slots are left empty.
                                if (record.EmployeeOfferAndCoverageGrp.Item.GetType() == typeof(OfferCoverageByMonthType))
                                {
                                    OfferCoverageByMonthType? normalOffers = record.EmployeeOfferAndCoverageGrp.Item as OfferCoverageByMonthType;
                                    // A month missing from the per-month object is shown as code
                                    // 1H.
                                    recordModel.OffersOfCoverage![0].OfferCode = normalOffers?.JanOfferCd ?? OfferCoverageType.Item1H;
                                    recordModel.OffersOfCoverage![1].OfferCode = normalOffers?.FebOfferCd ?? OfferCoverageType.Item1H;
                                    recordModel.OffersOfCoverage![2].OfferCode = normalOffers?.MarOfferCd ?? OfferCoverageType.Item1H;
                                    recordModel.OffersOfCoverage![3].OfferCode = normalOffers?.AprOfferCd ?? OfferCoverageType.Item1H;
                                    recordModel.OffersOfCoverage![4].OfferCode = normalOffers?.MayOfferCd ?? OfferCoverageType.Item1H;
                                    recordModel.OffersOfCoverage![5].OfferCode = normalOffers?.JunOfferCd ?? OfferCoverageType.Item1H;
                                    recordModel.OffersOfCoverage![6].OfferCode = normalOffers?.JulOfferCd ?? OfferCoverageType.Item1H;
                                    recordModel.OffersOfCoverage![7].OfferCode = normalOffers?.AugOfferCd ?? OfferCoverageType.Item1H;
                                    recordModel.OffersOfCoverage![8].OfferCode = normalOffers?.SepOfferCd ?? OfferCoverageType.Item1H;
                                    recordModel.OffersOfCoverage![9].OfferCode = normalOffers?.OctOfferCd ?? OfferCoverageType.Item1H;
                                    recordModel.OffersOfCoverage![10].OfferCode = normalOffers?.NovOfferCd ?? OfferCoverageType.Item1H;
                                    recordModel.OffersOfCoverage![11].OfferCode = normalOffers?.DecOfferCd ?? OfferCoverageType.Item1H;
                                }
                                else
                                {
                                    // The all-year code is stored as the enum value itself. A code
                                    // in slot 12 later overrides every month in the builder.
                                    recordModel.OffersOfCoverage![12].OfferCode = (OfferCoverageType)record.EmployeeOfferAndCoverageGrp.Item;
                                }

                                // Item1 is either a per-month amounts object or one all-year
                                // amount string. A missing or unparsable amount becomes 0.
                                if (record.EmployeeOfferAndCoverageGrp.Item1 != null && record.EmployeeOfferAndCoverageGrp.Item1.GetType() == typeof(AmountByMonthDetailType))
                                {
                                    AmountByMonthDetailType? amounts = record.EmployeeOfferAndCoverageGrp.Item1 as AmountByMonthDetailType;
                                    recordModel.OffersOfCoverage![0].Contribution = SafeConverters.SafeConvertStringToDecimal(amounts?.JanuaryAmt) ?? 0;
                                    recordModel.OffersOfCoverage![1].Contribution = SafeConverters.SafeConvertStringToDecimal(amounts?.FebruaryAmt) ?? 0;
                                    recordModel.OffersOfCoverage![2].Contribution = SafeConverters.SafeConvertStringToDecimal(amounts?.MarchAmt) ?? 0;
                                    recordModel.OffersOfCoverage![3].Contribution = SafeConverters.SafeConvertStringToDecimal(amounts?.AprilAmt) ?? 0;
                                    recordModel.OffersOfCoverage![4].Contribution = SafeConverters.SafeConvertStringToDecimal(amounts?.MayAmt) ?? 0;
                                    recordModel.OffersOfCoverage![5].Contribution = SafeConverters.SafeConvertStringToDecimal(amounts?.JuneAmt) ?? 0;
                                    recordModel.OffersOfCoverage![6].Contribution = SafeConverters.SafeConvertStringToDecimal(amounts?.JulyAmt) ?? 0;
                                    recordModel.OffersOfCoverage![7].Contribution = SafeConverters.SafeConvertStringToDecimal(amounts?.AugustAmt) ?? 0;
                                    recordModel.OffersOfCoverage![8].Contribution = SafeConverters.SafeConvertStringToDecimal(amounts?.SeptemberAmt) ?? 0;
                                    recordModel.OffersOfCoverage![9].Contribution = SafeConverters.SafeConvertStringToDecimal(amounts?.OctoberAmt) ?? 0;
                                    recordModel.OffersOfCoverage![10].Contribution = SafeConverters.SafeConvertStringToDecimal(amounts?.NovemberAmt) ?? 0;
                                    recordModel.OffersOfCoverage![11].Contribution = SafeConverters.SafeConvertStringToDecimal(amounts?.DecemberAmt) ?? 0;
                                }
                                else if(record.EmployeeOfferAndCoverageGrp.Item1 != null)
                                {
                                    // The all-year amount is held as text in Item1, so ToString
                                    // gives the original amount string for conversion.
                                    recordModel.OffersOfCoverage![12].Contribution = SafeConverters.SafeConvertStringToDecimal(record.EmployeeOfferAndCoverageGrp.Item1.ToString()) ?? 0;
                                }

                                // Item2 is either per-month safe harbor codes or one all-year
                                // code. For a month whose code was absent, the Specified flag
                                // records that, and a default code only fills the value.
                                if (record.EmployeeOfferAndCoverageGrp.Item2 != null && record.EmployeeOfferAndCoverageGrp.Item2.GetType() == typeof(MonthlySafeHarborCdType))
                                {
                                    MonthlySafeHarborCdType? codes = record.EmployeeOfferAndCoverageGrp.Item2 as MonthlySafeHarborCdType;
                                    recordModel.OffersOfCoverage![0].IsSafeHarborCodeSpecified = codes?.JanSafeHarborCdSpecified ?? false;
                                    recordModel.OffersOfCoverage![0].SafeHarborCode = codes?.JanSafeHarborCd ?? SafeHarborCdType.Item2b;
                                    recordModel.OffersOfCoverage![1].IsSafeHarborCodeSpecified = codes?.FebSafeHarborCdSpecified ?? false;
                                    recordModel.OffersOfCoverage![1].SafeHarborCode = codes?.FebSafeHarborCd ?? SafeHarborCdType.Item2b;
                                    recordModel.OffersOfCoverage![2].IsSafeHarborCodeSpecified = codes?.MarSafeHarborCdSpecified ?? false;
                                    recordModel.OffersOfCoverage![2].SafeHarborCode = codes?.MarSafeHarborCd ?? SafeHarborCdType.Item2b;
                                    recordModel.OffersOfCoverage![3].IsSafeHarborCodeSpecified = codes?.AprSafeHarborCdSpecified ?? false;
                                    recordModel.OffersOfCoverage![3].SafeHarborCode = codes?.AprSafeHarborCd ?? SafeHarborCdType.Item2b;
                                    recordModel.OffersOfCoverage![4].IsSafeHarborCodeSpecified = codes?.MaySafeHarborCdSpecified ?? false;
                                    recordModel.OffersOfCoverage![4].SafeHarborCode = codes?.MaySafeHarborCd ?? SafeHarborCdType.Item2b;
                                    recordModel.OffersOfCoverage![5].IsSafeHarborCodeSpecified = codes?.JunSafeHarborCdSpecified ?? false;
                                    recordModel.OffersOfCoverage![5].SafeHarborCode = codes?.JunSafeHarborCd ?? SafeHarborCdType.Item2b;
                                    recordModel.OffersOfCoverage![6].IsSafeHarborCodeSpecified = codes?.JulSafeHarborCdSpecified ?? false;
                                    recordModel.OffersOfCoverage![6].SafeHarborCode = codes?.JulSafeHarborCd ?? SafeHarborCdType.Item2b;
                                    recordModel.OffersOfCoverage![7].IsSafeHarborCodeSpecified = codes?.AugSafeHarborCdSpecified ?? false;
                                    recordModel.OffersOfCoverage![7].SafeHarborCode = codes?.AugSafeHarborCd ?? SafeHarborCdType.Item2b;
                                    recordModel.OffersOfCoverage![8].IsSafeHarborCodeSpecified = codes?.SepSafeHarborCdSpecified ?? false;
                                    recordModel.OffersOfCoverage![8].SafeHarborCode = codes?.SepSafeHarborCd ?? SafeHarborCdType.Item2b;
                                    recordModel.OffersOfCoverage![9].IsSafeHarborCodeSpecified = codes?.OctSafeHarborCdSpecified ?? false;
                                    recordModel.OffersOfCoverage![9].SafeHarborCode = codes?.OctSafeHarborCd ?? SafeHarborCdType.Item2b;
                                    recordModel.OffersOfCoverage![10].IsSafeHarborCodeSpecified = codes?.NovSafeHarborCdSpecified ?? false;
                                    recordModel.OffersOfCoverage![10].SafeHarborCode = codes?.NovSafeHarborCd ?? SafeHarborCdType.Item2b;
                                    recordModel.OffersOfCoverage![11].IsSafeHarborCodeSpecified = codes?.DecSafeHarborCdSpecified ?? false;
                                    recordModel.OffersOfCoverage![11].SafeHarborCode = codes?.DecSafeHarborCd ?? SafeHarborCdType.Item2b;
                                }
                                else if(record.EmployeeOfferAndCoverageGrp.Item2 != null)
                                {
                                    // Only the code is set here; slot 12's
                                    // IsSafeHarborCodeSpecified is not touched. The builder writes
                                    // this code only when that flag is true.
                                    recordModel.OffersOfCoverage![12].SafeHarborCode = (SafeHarborCdType)record.EmployeeOfferAndCoverageGrp.Item2;
                                }
                                
                                // Rebuilt for each record, for the same reason as in the B branch.
                                recordModel.CoveredIndividuals = new ObservableCollection<Form1095CoveredIndividual>();
                                if (record.CoveredIndividualGrp != null)
                                {
                                    foreach (EmployerCoveredIndividualType individual in record.CoveredIndividualGrp)
                                    {
                                        Form1095CoveredIndividual covered = new Form1095CoveredIndividual();
                                        covered.FirstName = individual.CoveredIndividualName.PersonFirstNm;
                                        covered.LastName = individual.CoveredIndividualName.PersonLastNm;
                                        if (individual.Item is string)
                                        {
                                            covered.Ssn = individual.Item.ToString()!;
                                        }
                                        else
                                        {
                                            covered.Dob = (DateTime)individual.Item;
                                        }
                                        // Same covered-month handling as in the B form: the
                                        // per-month shape fills the month flags, and the all-year
                                        // shape fills only IsAnnual.
                                        if (individual.Item1.GetType() == typeof(MonthIndGrpType))
                                        {
                                            MonthIndGrpType? months = individual.Item1 as MonthIndGrpType;
                                            covered.IsJan = months?.JanuaryInd == DigitBooleanType.Item1;
                                            covered.IsFeb = months?.FebruaryInd == DigitBooleanType.Item1;
                                            covered.IsMar = months?.MarchInd == DigitBooleanType.Item1;
                                            covered.IsApr = months?.AprilInd == DigitBooleanType.Item1;
                                            covered.IsMay = months?.MayInd == DigitBooleanType.Item1;
                                            covered.IsJun = months?.JuneInd == DigitBooleanType.Item1;
                                            covered.IsJul = months?.JulyInd == DigitBooleanType.Item1;
                                            covered.IsAug = months?.AugustInd == DigitBooleanType.Item1;
                                            covered.IsSep = months?.SeptemberInd == DigitBooleanType.Item1;
                                            covered.IsOct = months?.OctoberInd == DigitBooleanType.Item1;
                                            covered.IsNov = months?.NovemberInd == DigitBooleanType.Item1;
                                            covered.IsDec = months?.DecemberInd == DigitBooleanType.Item1;
                                        }
                                        else
                                        {
                                            covered.IsAnnual = (DigitBooleanType)individual.Item1 == DigitBooleanType.Item1;
                                        }
                                        recordModel.CoveredIndividuals.Add(covered);
                                    }
                                }
                                recordModel.RecordState = RecordState.Unmodified;
                                // The builder reads this original for the record id, the
                                // first-filed SSN and name in the corrected-record group, and the
                                // test scenario id.
                                recordModel.Original1095C = record;
                                recordModel.OriginalSubmissionId = _originalCForm.Form1094CUpstreamDetail[i].SubmissionId;
                                Form1095List?.Add(recordModel);
                            }
                        }
                        // Set only after all C records are read, for the same reason as the B flag
                        // above.
                        is1095CForm = true;
                    }
                }

                // Grab the errors if there are any
                if (!string.IsNullOrEmpty(ErrorFileName))
                {
                    // Read the error file
                    XmlSerializer errorSerializer = new XmlSerializer(typeof(FormBCTrnsmtSubmissionDtlType));
                    using (XmlReader reader = XmlReader.Create(ErrorFileName))
                    {
                        if (errorSerializer.Deserialize(reader) is FormBCTrnsmtSubmissionDtlType errorFile)
                        {
                            _originalErrorFile = errorFile;
                        }
                    }
                    // An unreadable error file stops the load after the records are listed. The
                    // dialog then stays open and every row stays Unmodified.
                    if (_originalErrorFile == null)
                    {
                        WpfMessageBox.Show(WpfWindow, "Unable to open the selected error file. Please make sure the correct file was selected and try again.", "Unable to Open Error File", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    // Grab the Original Receipt Id
                    OriginalReceiptId = _originalErrorFile.ACATransmitterSubmissionDetail[0].Item.Split("|")[0];
                    // Must run after the list is filled, because it marks rows already in
                    // Form1095List by RecordId.
                    LoadErrors();
                }

                // A true DialogResult is what lets OnLoadedAsync keep the main window open. Every
                // early return or exception leaves the load dialog without it.
                if(MyWindow != null)
                {
                    MyWindow.DialogResult = true;
                    MyWindow.Close();
                }
                
            }
            catch (Exception ex)
            {
                // Clears the busy indicator even when loading fails partway.
                HideBusy(true);
                _logger?.LogError(ex, "There was an issue loading the xml documents.");
                WpfMessageBox.Show(WpfWindow, "There was an issue loading the xml documents.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
            }
        }

        /// <summary>
        /// Takes a string command parameter; the toolkit generates GetAcaFileNameCommand, which
        /// passes that string in.
        /// </summary>
        [RelayCommand]
        private void GetAcaFileName(string fileType)
        {
            try
            {
                // The shared ClientGuid makes the file and folder dialogs on this screen remember
                // the same last location.
                OpenFileDialog openFileDialog = new()
                {
                    FileName = "Document",
                    DefaultExt = ".xml",
                    Filter = "XML documents (.xml)|*.xml",
                    ClientGuid = FileDialogGuids.HealthcareCorrections
                };
                // The command parameter must be "1" (manifest), "2" (data) or "3" (error file).
                // Any other value opens the dialog untitled and discards the choice.
                openFileDialog.Title = fileType switch
                {
                    "1" => "Select manifest file",
                    "2" => "Select data file",
                    "3" => "Select error file",
                    _ => null,
                };
                // ShowDialog returns false or null when the user cancels, so the stored path
                // changes only when a file is confirmed.
                if(openFileDialog.ShowDialog() == true)
                {
                    switch (fileType)
                    {
                        case "1":
                            ManifestFileName = openFileDialog.FileName;
                            break;
                        case "2":
                            DataFileName = openFileDialog.FileName;
                            break;
                        case "3":
                            ErrorFileName = openFileDialog.FileName;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                HideBusy(true);
                _logger?.LogError(ex, "There was an issue getting the xml document path.");
                WpfMessageBox.Show(WpfWindow, "There was an issue getting the xml document path", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
            }
        }

        /// <summary>
        /// Checks the selected record's covered individuals and, if they pass, marks the record
        /// Modified. It copies no values; it only decides whether the record goes into the next
        /// correction.
        /// </summary>
        [RelayCommand]
        private void SubmitCorrection()
        {
            // The checks cover only covered individuals. The employee's own fields are not checked
            // here.
            if (Selected1095Record == null)
            {
                WpfMessageBox.Show(WpfWindow, "No record is selected to submit. Please select a record and try again.", "No Record Selected", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            
            // A record with no covered-individual collection passes without any checks.
            if(Selected1095Record.CoveredIndividuals != null)
            {
                foreach (Form1095CoveredIndividual covered in Selected1095Record.CoveredIndividuals)
                {
                    if (string.IsNullOrEmpty(covered.LastName))
                    {
                        WpfMessageBox.Show(WpfWindow, "A covered individual is missing a last name. Please enter a last name and try again.", "No Last Name", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                    if (string.IsNullOrEmpty(covered.FirstName))
                    {
                        WpfMessageBox.Show(WpfWindow, "A covered individual is missing a first name. Please enter a first name and try again.", "No First Name", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                    // Either an SSN or a date of birth is required; the correction builders fall
                    // back to the date of birth when the SSN is empty.
                    if (string.IsNullOrEmpty(covered.Ssn))
                    {
                        if(!covered.Dob.HasValue)
                        {
                            WpfMessageBox.Show(WpfWindow, "A covered individual is missing both an SSN and a date of birth. Please enter one of these items and try again.", "Missing Information", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                    }
                }
            }
            // Marking the record Modified is what puts it into the next generated correction.
            Selected1095Record.RecordState = RecordState.Modified;
        }

        /// <summary>
        /// Turns the selected record into a deletion: it empties the covered people, resets the
        /// 1095-C all-year values and marks the record Deleted. A later SubmitCorrection sets the
        /// state back to Modified, but it does not restore the cleared covered people.
        /// </summary>
        [RelayCommand]
        private void ClearEmployee()
        {
            if (Selected1095Record?.OffersOfCoverage == null)
            {
                return;
            }
            // Only the 1095-C form has the all-year offer slot and self-insured flag to reset. B
            // records are cleared of covered people only.
            if (is1095CForm)
            {
                Selected1095Record.OffersOfCoverage![12].OfferCode = OfferCoverageType.Item1H;
                Selected1095Record.OffersOfCoverage![12].Contribution = 0;
                // The cleared all-year slot holds code 1H with no contribution or ZIP. Because
                // slot 12 has a code, the builder applies 1H to every month.
                Selected1095Record.OffersOfCoverage![12].SafeHarborCode = SafeHarborCdType.Item2A;
                Selected1095Record.OffersOfCoverage![12].Zipcode = null;
                Selected1095Record.IsPlanSelfInsured = false;
            }
            Selected1095Record.CoveredIndividuals?.Clear();
            // Deleted records are included in the correction but written with no covered
            // individuals.
            Selected1095Record.RecordState = RecordState.Deleted;
        }

        /// <summary>
        /// SubmitCorrection checks every row, including this new one, so it needs names and an SSN
        /// or birth date before the record can be submitted.
        /// </summary>
        [RelayCommand]
        private void AddCoveredIndividual()
        {
            // Inserts at the top so the new blank row is first in the list.
            Selected1095Record?.CoveredIndividuals?.Insert(0, new Form1095CoveredIndividual());
        }

        /// <summary>
        /// Asks for an output folder and builds the correction from the Modified and Deleted rows,
        /// using the builder picked by the form flags. It then writes the data file, hashes it into
        /// a new manifest and writes the manifest. When it runs as a command without a parameter,
        /// employer is null, which matters only on the 1094-C path.
        /// </summary>
        [RelayCommand]
        private void GenerateAcaCorrection(AcaOrganization? employer = null)
        {
            string destinationFolderName = string.Empty;

            OpenFolderDialog folderBrowserDialog = new OpenFolderDialog
            {
                ClientGuid = FileDialogGuids.HealthcareCorrections,
            };

            try
            {
                if (folderBrowserDialog.ShowDialog() == true)
                {
                    destinationFolderName = folderBrowserDialog.FolderName;
                }
                else
                {
                    return;// Get out if they cancel
                }
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "There was an issue opening the save folder.");
                WpfMessageBox.Show(WpfWindow, "There was an issue opening the save folder.", "Unable to Open Save Folder", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
            }
            // Only records the user submitted or cleared go into the correction. Unmodified and
            // InitialError records are left out.
            List<Form1095Record>? correctedRecords = Form1095List?.Where(wh => wh.RecordState == RecordState.Modified || wh.RecordState == RecordState.Deleted).ToList();

            // Both containers start as empty objects, and the chosen builder replaces one of them.
            // The serializer below writes whichever one matches the flag.
            Form109495BTrnsmtUpstreamType? formB = new Form109495BTrnsmtUpstreamType();
            Form109495CTransmittalUpstreamType? form1095C = new Form109495CTransmittalUpstreamType();

            // Create the Header
            string? originalUniqueTransmissionId = _originalManifest?.ACABusinessHeader.UniqueTransmissionId?.Split(":")[2];
            // A new GUID for every run, so each correction gets its own UniqueTransmissionId even
            // when the same original is corrected twice.
            var transmissionId = Guid.NewGuid().ToString();
            // UTC is used because the file name and the manifest timestamp are both marked with Z.
            DateTime now = DateTime.UtcNow;
            // Drops sub-second ticks so the manifest timestamp and the file name agree to the
            // second. Example: 12:30:45.678 becomes 12:30:45.000, so the "fff" part of the file
            // name is always "000".
            now = now.AddTicks(-(now.Ticks % TimeSpan.TicksPerSecond)); // remove anything smaller than a second
            // Stays 0 on the 1094-C-only path, and becomes the manifest's payee count.
            int recordCount = 0;
            string fileName = string.Empty;

            // Split up the zip code
            Enum.TryParse(AppSettings.OrgState, out StateType state);
            // Example: "49503-1234" gives "49503" and "1234"; "49503" gives a single part, so no
            // extension is written.
            string[] splitZip = (AppSettings.OrgZip ?? string.Empty).Split("-");

            if (isBForm)
            {
                try
                {
                    formB = Create10945BCorrection(correctedRecords);
                }
                catch (Exception ex)
                {
                    _logger?.LogError(ex, "There was an issue creating the 1094/1095 B correction file.");
                    WpfMessageBox.Show(WpfWindow, "There was an issue creating the 1094/1095 B correction file.", "Unable to Create Correction File", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
                    // Setting null sends the failure into the same early return as a null result
                    // from the builder.
                    formB = null;
                }

                fileName = $"1094B";

                // Get out if there was an issue
                if (formB == null)
                {
                    // Returns before anything is written, so a failed B build leaves no partial
                    // files.
                    return;
                }

                // Counts the 1095-B records in the single submission for TotalPayeeRecordCnt.
                foreach (Form1094BUpstreamDetailType record in formB.Form1094BUpstreamDetail)
                {
                    foreach (Form1095BUpstreamDetailType individual in record.Form1095BUpstreamDetail)
                    {
                        // Counts only filled entries. The array is sized to the corrected records,
                        // so entries stay empty only when building stopped partway.
                        if (individual != null)
                        {
                            recordCount++;
                        }
                    }
                }
            }
            else if (is1095CForm)
            {
                try
                {
                    // Returns null when an offer code is missing. Both that case and an exception
                    // stop below, before any file is written.
                    form1095C = Create1095CCorrection(correctedRecords);
                }
                catch (Exception ex)
                {
                    _logger?.LogError(ex, "There was an issue creating the 1095 C correction file.");
                    WpfMessageBox.Show(WpfWindow, "There was an issue creating the 1095 C correction file.", "Unable to Create Correction File", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
                    form1095C = null;
                }
                // Null means the offer-code check failed and the user was already told, so no
                // files are written.
                if (form1095C == null)
                {
                    return;
                }

                fileName = $"1094C";

                // The same count, taken over the 1095-C records.
                foreach (Form1094CUpstreamDetailType record in form1095C.Form1094CUpstreamDetail)
                {
                    foreach (Form1095CUpstreamDetailType individual in record.Form1095CUpstreamDetail)
                    {
                        if (individual != null)
                        {
                            recordCount++;
                        }
                    }
                }
            }
            else if (is1094CForm)
            {
                try
                {
                    // The employer normally comes from LoadAndCreate1094CorrectionAsync. With
                    // none, the builder returns null and the method stops below without a message.
                    form1095C = Create1094CCorrection(employer);
                }
                catch (Exception ex)
                {
                    _logger?.LogError(ex, "There was an issue creating the 1094 C correction file.");
                    WpfMessageBox.Show(WpfWindow, "There was an issue creating the 1094 C correction file.", "Unable to Create Correction File", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
                    form1095C = null;
                }
                if (form1095C == null)
                {
                    return;
                }

                // A 1094-only transmittal has no 1095 records, so TotalPayeeRecordCnt is written
                // as "0".
                fileName = $"1094C";
            }

            // Example: a 1094C correction made at 2024-03-05 14:07:09 UTC for original id "ABC" is
            // named "1094C_Request_ABC_20240305T140709000Z.xml". The manifest is later saved under
            // the same name with a "manifest_" prefix.
            fileName += $"_Request_{originalUniqueTransmissionId}_{now.ToString("yyyyMMdd")}T{now.ToString("HHmmssfff")}Z.xml";
            // Create the manifest
            TransmitterACAUIBusinessHeaderType manifest = new TransmitterACAUIBusinessHeaderType()
            {
                ACABusinessHeader = new ACABulkBusinessHeaderRequestType()
                {
                    UniqueTransmissionId = $"{transmissionId}:SYS12:{originalUniqueTransmissionId}::T",
                    Timestamp = now
                },
                ACATransmitterManifestReqDtl = new ACATrnsmtManifestReqDtlType()
                {
                    VendorInformationGrp = new VendorInformationGrpType()
                    {
                        ContactNameGrp = new OtherCompletePersonNameType1()
                    },
                    TransmitterNameGrp = new BusinessNameType(),
                    CompanyInformationGrp = new CompanyInformationGrpType()
                }
            };
            // The payment year is copied from the original manifest, or left null if none was
            // loaded.
            manifest.ACATransmitterManifestReqDtl.PaymentYr = _originalManifest?.ACATransmitterManifestReqDtl.PaymentYr;
            // A correction is always marked as current-year data, whatever the original manifest
            // said.
            manifest.ACATransmitterManifestReqDtl.PriorYearDataInd = DigitBooleanType.Item0;
            // The EIN goes through the same FixSsn helper that the forms use for every tax id.
            manifest.ACATransmitterManifestReqDtl.EIN = AppSettings.OrgEmployerIdNumber?.FixSsn();
            // Type C marks the whole transmission as a correction.
            manifest.ACATransmitterManifestReqDtl.TransmissionTypeCd = TransmissionTypeCdType.C;
            // Keeps the original test/production code so a test transmission is corrected as a
            // test. It falls back to "P" when no manifest was loaded.
            manifest.ACATransmitterManifestReqDtl.TestFileCd = _originalManifest?.ACATransmitterManifestReqDtl.TestFileCd ?? "P";
            // Names use the 75-character business-name symbol set; address lines use 35 characters
            // with "-/ " only.
            manifest.ACATransmitterManifestReqDtl.TransmitterNameGrp.BusinessNameLine1Txt = FormatString(AppSettings.OrgLegalName ?? string.Empty, "#-()&' ", 75);
            // The company name uses the same formatting as the transmitter name, so the two hold
            // the same text.
            manifest.ACATransmitterManifestReqDtl.CompanyInformationGrp.CompanyNm = FormatString(AppSettings.OrgLegalName ?? string.Empty, "#-()&' ", 75);
            // The address object is created and then read back through a cast so its fields can be
            // set. The later assignment puts the same object back.
            manifest.ACATransmitterManifestReqDtl.CompanyInformationGrp.MailingAddressGrp = new BusinessAddressGrpType();
            manifest.ACATransmitterManifestReqDtl.CompanyInformationGrp.MailingAddressGrp.Item = new USAddressGrpType();
            USAddressGrpType address = (USAddressGrpType)manifest.ACATransmitterManifestReqDtl.CompanyInformationGrp.MailingAddressGrp.Item;
            address.AddressLine1Txt = FormatString(AppSettings.OrgAddressLine1 ?? string.Empty, "-/ ", 35);
            // An empty second line is left null rather than formatted to an empty string.
            address.AddressLine2Txt = string.IsNullOrEmpty(AppSettings.OrgAddressLine2) ? null : FormatString(AppSettings.OrgAddressLine2, "-/ ", 35);
            // City keeps letters and spaces only, with digits dropped, up to 22 characters.
            address.CityNm = FormatString(AppSettings.OrgCity ?? string.Empty, " ", 22, false);
            // If OrgState does not parse, the state is the default StateType value.
            address.USStateCd = state;
            // ZIP is cut to 5 characters and the extension to 4.
            address.USZIPCd = FormatString(splitZip[0], "", 5);
            address.USZIPExtensionCd = splitZip.Length > 1 ? FormatString(splitZip[1], "", 4) : null;
            manifest.ACATransmitterManifestReqDtl.CompanyInformationGrp.MailingAddressGrp.Item = address;
            manifest.ACATransmitterManifestReqDtl.CompanyInformationGrp.ContactNameGrp = new OtherCompletePersonNameType1();
            string[] splitContactName = (AppSettings.OrgContactName ?? string.Empty).Split(" ");
            // Only the first two space-separated words of the contact name are used. Each keeps
            // only letters, hyphens and spaces, up to 20 characters.
            manifest.ACATransmitterManifestReqDtl.CompanyInformationGrp.ContactNameGrp.PersonFirstNm = splitContactName.Length > 0 ? FormatString(splitContactName![0], "- ", 20, false) : string.Empty;
            manifest.ACATransmitterManifestReqDtl.CompanyInformationGrp.ContactNameGrp.PersonLastNm = splitContactName.Length > 1 ? FormatString(splitContactName![1], "- ", 20, false) : string.Empty;
            // FixPhone formats the settings phone; a null phone stays null through ?.
            manifest.ACATransmitterManifestReqDtl.CompanyInformationGrp.ContactPhoneNum = AppSettings.OrgMainPhone?.FixPhone();
            manifest.ACATransmitterManifestReqDtl.VendorInformationGrp.VendorCd = "V";
            // The vendor contact is a fixed name run through the same 20-character name formatting
            // as other names.
            manifest.ACATransmitterManifestReqDtl.VendorInformationGrp.ContactNameGrp.PersonFirstNm = FormatString("Jamie", "- ", 20, false);
            manifest.ACATransmitterManifestReqDtl.VendorInformationGrp.ContactNameGrp.PersonLastNm = FormatString("Sample", "- ", 20, false);
            // The vendor phone is a fixed value formatted by FixPhone.
            manifest.ACATransmitterManifestReqDtl.VendorInformationGrp.ContactPhoneNum = "5555550100".FixPhone();
            // The 1095 record total counted above; it is "0" for a 1094-only file.
            manifest.ACATransmitterManifestReqDtl.TotalPayeeRecordCnt = recordCount.ToString();
            // Each correction holds exactly one 1094 submission, so the payer count is fixed at 1.
            manifest.ACATransmitterManifestReqDtl.TotalPayerRecordCnt = "1";
            // Declares the attached data file as XML.
            manifest.ACATransmitterManifestReqDtl.BinaryFormatCd = BinaryFormatCodeType.applicationxml;
            // Must equal the data file's name on disk, which is why the same fileName is used to
            // write that file below.
            manifest.ACATransmitterManifestReqDtl.DocumentSystemFileNm = fileName;

            // Save the data file
            try
            {
                // The data file is written under the same name the manifest records in
                // DocumentSystemFileNm, so the two stay matched.
                TextWriter textWriter = new StreamWriter(Path.Combine(destinationFolderName, fileName));
                // The manifest form type and software id are set inside the save block, so they
                // follow the same flag that chose the serializer.
                if (isBForm)
                {
                    manifest.ACATransmitterManifestReqDtl.FormTypeCd = FormNameType.Item10941095B;
                    manifest.ACATransmitterManifestReqDtl.SoftwareId = "YOUR_1095B_SOFTWARE_ID";
                    XmlSerializer fileSerializer = new XmlSerializer(formB.GetType());
                    fileSerializer.Serialize(textWriter, formB);
                }
                else if (is1095CForm || is1094CForm)
                {
                    // The 1094-C-only correction uses the same C form type as a 1095-C correction.
                    manifest.ACATransmitterManifestReqDtl.FormTypeCd = FormNameType.Item10941095C;
                    manifest.ACATransmitterManifestReqDtl.SoftwareId = "YOUR_1095C_SOFTWARE_ID";
                    XmlSerializer fileSerializer = new XmlSerializer(form1095C.GetType());
                    fileSerializer.Serialize(textWriter, form1095C);
                }

                // The writer must be closed before the checksum step reopens the file. An unclosed
                // writer leaves bytes unflushed and the file locked.
                textWriter.Close();
            }
            catch (Exception ex)
            {
                // After this message the method still goes on to the checksum and manifest steps.
                _logger?.LogError(ex, "There was an issue saving the data file xml document.");
                WpfMessageBox.Show(WpfWindow, "There was an issue saving the data file xml document.", "Save Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
            }

            // Check sum
            using (SHA256 checksum = SHA256.Create())
            {
                try
                {
                    // FileMode.Open needs the file to exist. A missing file throws
                    // FileNotFoundException, which is an IOException and is caught below.
                    using (var stream = File.Open(Path.Combine(destinationFolderName, fileName), FileMode.Open))
                    {
                        // Hash from the first byte, so the whole file is covered.
                        stream.Position = 0;

                        // ComputeHash reads the stream from its current position to the end.
                        byte[] checksumHash = checksum.ComputeHash(stream);
                        // Each hash byte becomes two uppercase hex digits, so the 32-byte SHA-256
                        // hash becomes a 64-character string. Example: byte 0x0A gives "0A".
                        string[] strHashData = Array.ConvertAll(checksumHash, t => t.ToString("X2"));

                        manifest.ACATransmitterManifestReqDtl.ChecksumAugmentationNum = string.Join("", strHashData);
                        // Size in bytes of the whole data file, read from the open stream, so it
                        // matches the bytes that were hashed.
                        manifest.ACATransmitterManifestReqDtl.AttachmentByteSizeNum = stream.Length.ToString();

                        stream.Close();
                    }
                }
                catch (IOException ex)
                {
                    // Only IO and access errors are caught here. When the file cannot be opened,
                    // the manifest is written without a checksum or byte size.
                    _logger?.LogError(ex, "There was an issue calculating the checksum of the data file.");
                    WpfMessageBox.Show(WpfWindow, "There was an issue calculating the checksum of the data file.", "IO Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
                }
                catch (UnauthorizedAccessException ex)
                {
                    _logger?.LogError(ex, "There was an issue calculating the checksum of the data file.");
                    WpfMessageBox.Show(WpfWindow, "There was an issue calculating the checksum of the data file.", "Unauthorized Access Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
                }
            }


            // Save Manifest
            try
            {
                // The manifest is saved last so it includes the checksum and byte size set above.
                TextWriter textWriter = new StreamWriter(Path.Combine(destinationFolderName, $"manifest_{fileName}"));
                XmlSerializer fileSerializer = new XmlSerializer(manifest.GetType());
                fileSerializer.Serialize(textWriter, manifest);
                textWriter.Close();
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "There was an issue saving the manifest file xml document.");
                WpfMessageBox.Show(WpfWindow, "There was an issue saving the manifest file xml document.", "Save Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
            }

            // This completion message is shown even when one of the earlier steps reported an
            // error.
            WpfMessageBox.Show(WpfWindow, "Efile correction creation complete", "efile correction created", MessageBoxButton.OK, MessageBoxImage.Information);
        }
        #endregion

        #region Supporting Members
        /// <summary>
        /// Builds a B transmittal with one 1094-B submission and one corrected 1095-B per record.
        /// It returns null if a corrected record is null.
        /// </summary>
        private Form109495BTrnsmtUpstreamType? Create10945BCorrection(List<Form1095Record>? correctedRecords)
        {
            // Grab the employer from the settings
            Enum.TryParse(AppSettings.OrgState, out StateType state);
            // The same settings-based employer as in the other paths. Here it fills the issuer
            // block of every 1095-B and the 1094-B mailing address.
            string[] splitContactName = (AppSettings.OrgContactName ?? string.Empty).Split(" ");
            string contactFirstName = splitContactName.Length > 0 ? splitContactName[0] : string.Empty;
            string contactLastName = splitContactName.Length > 1 ? splitContactName[1] : string.Empty;
            var employer = new AcaOrganization(
                AppSettings.OrgLegalName,
                AppSettings.OrgEmployerIdNumber,
                AppSettings.OrgAddressLine1,
                AppSettings.OrgAddressLine2,
                AppSettings.OrgCity,
                state,
                AppSettings.OrgZip,
                contactFirstName,
                contactLastName,
                AppSettings.OrgMainPhone);

            // Create the models
            Form109495BTrnsmtUpstreamType correction1095B = new Form109495BTrnsmtUpstreamType()
            {
                Form1094BUpstreamDetail = new Form1094BUpstreamDetailType[1],
            };

            // A single submission, so i is always 0. The original form's data is also read at
            // index 0 only.
            for (int i = 0; i < 1; i++)
            {
                // Create the 1094 B
                int recordCount = 0;
                // Test scenario ids are split on '-' so that "C" can be added to the first part,
                // which marks the correction scenario. Example: "3-1" gives "3C-1".
                string[]? splitTestId = (!string.IsNullOrEmpty(_originalBForm?.Form1094BUpstreamDetail[i].TestScenarioId)) ? _originalBForm.Form1094BUpstreamDetail[i].TestScenarioId.Split("-") : null;
                correction1095B.Form1094BUpstreamDetail[i] = new Form1094BUpstreamDetailType();
                // recordType and lineNum get the same fixed values in every builder.
                correction1095B.Form1094BUpstreamDetail[i].recordType = "";
                correction1095B.Form1094BUpstreamDetail[i].lineNum = "0";
                // Submission ids restart at "1" in every correction file.
                correction1095B.Form1094BUpstreamDetail[i].SubmissionId = (i + 1).ToString() ?? "";
                correction1095B.Form1094BUpstreamDetail[i].TestScenarioId = !string.IsNullOrEmpty(_originalBForm?.Form1094BUpstreamDetail[i].TestScenarioId) ? $"{splitTestId?[0]}C-{splitTestId?[1]}" : null;
                // Tax year, name, name control, EIN and contact come from the original 1094-B, not
                // from settings.
                correction1095B.Form1094BUpstreamDetail[i].TaxYr = _originalBForm?.Form1094BUpstreamDetail[i].TaxYr;
                correction1095B.Form1094BUpstreamDetail[i].BusinessName = new BusinessNameType();
                correction1095B.Form1094BUpstreamDetail[i].BusinessName.BusinessNameLine1Txt = _originalBForm?.Form1094BUpstreamDetail[i].BusinessName.BusinessNameLine1Txt;
                correction1095B.Form1094BUpstreamDetail[i].BusinessNameControlTxt = _originalBForm?.Form1094BUpstreamDetail[i].BusinessNameControlTxt;
                correction1095B.Form1094BUpstreamDetail[i].TINRequestTypeCdSpecified = true;
                correction1095B.Form1094BUpstreamDetail[i].TINRequestTypeCd = TINRequestTypeCodeType.BUSINESS_TIN;
                correction1095B.Form1094BUpstreamDetail[i].EmployerEIN = _originalBForm?.Form1094BUpstreamDetail[i].EmployerEIN;
                correction1095B.Form1094BUpstreamDetail[i].ContactNameGrp = new OtherCompletePersonNameType1();
                correction1095B.Form1094BUpstreamDetail[i].ContactNameGrp.PersonFirstNm = _originalBForm?.Form1094BUpstreamDetail[i].ContactNameGrp.PersonFirstNm; 
                correction1095B.Form1094BUpstreamDetail[i].ContactNameGrp.PersonLastNm = _originalBForm?.Form1094BUpstreamDetail[i].ContactNameGrp.PersonLastNm;
                correction1095B.Form1094BUpstreamDetail[i].ContactPhoneNum = _originalBForm?.Form1094BUpstreamDetail[i].ContactPhoneNum;
                // The original mailing group object is reused, not copied, and its Item is
                // replaced below with the settings address.
                correction1095B.Form1094BUpstreamDetail[i].MailingAddressGrp = _originalBForm?.Form1094BUpstreamDetail[i].MailingAddressGrp;
                USAddressGrpType employerAddress = (USAddressGrpType)correction1095B.Form1094BUpstreamDetail[i].MailingAddressGrp.Item;
                // Each field is cut to the same lengths used for the manifest address: 35 for
                // lines, 22 for the city, 5 for the ZIP and 4 for the extension.
                employerAddress = new USAddressGrpType()
                {
                    AddressLine1Txt = FormatString(employer.AddressLine1 ?? string.Empty, "-/ ", 35),
                    AddressLine2Txt = string.IsNullOrEmpty(employer.AddressLine2) ? null : FormatString(employer.AddressLine2, "-/ ", 35),
                    CityNm = FormatString(employer.City, " ", 22, false),
                    USStateCd = employer.State,
                    USZIPCd = FormatString(employer.ZipCode, "", 5),
                    USZIPExtensionCd = string.IsNullOrEmpty(employer.ZipExt) ? null : FormatString(employer.ZipExt, "", 4),
                };
                // Test scenarios keep the employer address from the original file instead of the
                // one from settings.
                if(splitTestId != null && _originalBForm != null)
                {
                    employerAddress = (USAddressGrpType)_originalBForm.Form1094BUpstreamDetail[i].MailingAddressGrp.Item;
                }
                // MailingAddressGrp is the original object, so this assignment also changes the
                // address held in _originalBForm.
                correction1095B.Form1094BUpstreamDetail[i].MailingAddressGrp.Item = employerAddress;

                // One slot per corrected record, so slot j matches correctedRecords[j].
                correction1095B.Form1094BUpstreamDetail[i].Form1095BUpstreamDetail = new Form1095BUpstreamDetailType[correctedRecords?.Count ?? 0];

                if (correctedRecords != null)
                {
                    for (int j = 0; j < correctedRecords.Count; j++)
                    {
                        Form1095Record? record = correctedRecords[j];
                        if (record == null)
                        {
                            WpfMessageBox.Show(WpfWindow, "An error occured while adding a corrected record to the data file.", "Adding Corrected Record Error", MessageBoxButton.OK, MessageBoxImage.Error);
                            return null;
                        }

                        // Every covered person is written, with no filter on covered months,
                        // unlike the 1095-C builder. A person with no months checked gets twelve 0
                        // indicators.
                        int coveredIndividualsCount = record.CoveredIndividuals?.Count ?? 0;



                        // Create the 1095 B record
                        recordCount++;
                        string[]? splitTestIdRecord = (!string.IsNullOrEmpty(record.Original1095B?.TestScenarioId)) ? record.Original1095B.TestScenarioId.Split("-") : null;
                        // A ZIP with a hyphen supplies an extension. Example: "60601-0042" gives
                        // "60601" and "0042"; a null ZIP leaves splitZip null and both fields
                        // empty.
                        string[]? splitZip = record.ZipCode?.Split("-");
                        // The original's name-control element decides whether this is a business
                        // or a person. The new name control and the TIN type follow it.
                        bool isBusiness = record.Original1095B?.ResponsibleIndividualGrp.Item1ElementName == Item1ChoiceType.BusinessNameControlTxt;
                        // Record ids restart at 1 and count up in correctedRecords order. The link
                        // to the filed record is kept in CorrectedUniqueRecordId instead.
                        correction1095B.Form1094BUpstreamDetail[i].Form1095BUpstreamDetail[j] = new Form1095BUpstreamDetailType()
                        {
                            recordType = "",
                            lineNum = "0",
                            RecordId = recordCount.ToString(),
                            TestScenarioId = !string.IsNullOrEmpty(record.Original1095B?.TestScenarioId) ? $"{splitTestIdRecord?[0]}C-{splitTestIdRecord?[1]}" : null,
                            CorrectedInd = DigitBooleanType.Item1,
                            CorrectedRecordRecipientGrp = new CorrectedRecordRecipientGrpType(),
                        };
                        CorrectedRecordRecipientGrpType correctedGroup = correction1095B.Form1094BUpstreamDetail[i].Form1095BUpstreamDetail[j].CorrectedRecordRecipientGrp;
                        // Points the corrected record back at the filed one as
                        // "receipt|submission|record". Example: receipt "1095B-24-00001234",
                        // submission "1", record "7" gives "1095B-24-00001234|1|7".
                        correctedGroup.CorrectedUniqueRecordId = $"{OriginalReceiptId}|{record.OriginalSubmissionId}|{record.Original1095B?.RecordId}";
                        // The recipient TIN is copied only when the original held an SSN string;
                        // an original with a birth date leaves it unset.
                        if (record.Original1095B?.ResponsibleIndividualGrp.Item2 is string)
                        {
                            correction1095B.Form1094BUpstreamDetail[i].Form1095BUpstreamDetail[j].CorrectedRecordRecipientGrp.CorrectedRecRecipientTIN = record.Original1095B.ResponsibleIndividualGrp.Item2.ToString();
                        }
                        // The corrected-recipient name is the name object from the original
                        // record, not the edited one.
                        correction1095B.Form1094BUpstreamDetail[i].Form1095BUpstreamDetail[j].CorrectedRecordRecipientGrp.Item = record.Original1095B?.ResponsibleIndividualGrp.Item;
                        correction1095B.Form1094BUpstreamDetail[i].Form1095BUpstreamDetail[j].TaxYr = record.Original1095B?.TaxYr;
                        // Without the original record, no responsible-individual group is written
                        // for this row.
                        if (record.Original1095B != null)
                        {
                            // The name control comes from the business name, or from the last
                            // name, falling back to the first name only when the last name is
                            // null. Example: last name "Lopez" gives "LOPE".
                            correction1095B.Form1094BUpstreamDetail[i].Form1095BUpstreamDetail[j].ResponsibleIndividualGrp = new ResponsibleIndividualGrpType()
                            {
                                MailingAddressGrp = new BusinessAddressGrpType()
                                {
                                    Item = new USAddressGrpType()
                                    {
                                        AddressLine1Txt = FormatString(record.Address1, "-/ ", 35),
                                        AddressLine2Txt = string.IsNullOrEmpty(record.Address2) ? null : FormatString(record.Address2, "-/ ", 35),
                                        CityNm = FormatString(record.City, " ", 22, false),
                                        USStateCd = record.State ?? default,
                                        USZIPCd = FormatString(splitZip?[0], "", 5),
                                        USZIPExtensionCd = (splitZip?.Length > 1) ? FormatString(splitZip?[1], "", 4) : null,
                                    },
                                },
                                Item1ElementName = record.Original1095B.ResponsibleIndividualGrp.Item1ElementName,
                                Item1 = isBusiness ? GenerateNameControlString(record.BusinessName) : GenerateNameControlString(record.LastName ?? record.FirstName),
                                TINRequestTypeCdSpecified = !string.IsNullOrEmpty(record.Ssn),
                                TINRequestTypeCd = isBusiness ? TINRequestTypeCodeType.BUSINESS_TIN : TINRequestTypeCodeType.INDIVIDUAL_TIN,
                                Item2 = string.IsNullOrEmpty(record.Ssn) ? record.Dob : record.Ssn!.FixSsn(),
                            };
                            if (isBusiness)
                            {
                                // Business names are cut to 20 characters with digits dropped, the
                                // same rule used for person names.
                                correction1095B.Form1094BUpstreamDetail[i].Form1095BUpstreamDetail[j].ResponsibleIndividualGrp.Item = new BusinessNameType { BusinessNameLine1Txt = FormatString(record.BusinessName!, "- ", 20, false) };
                            }
                            else
                            {
                                correction1095B.Form1094BUpstreamDetail[i].Form1095BUpstreamDetail[j].ResponsibleIndividualGrp.Item = new OtherCompletePersonNameType1 { PersonFirstNm = FormatString(record.FirstName!, "- ", 20, false), PersonLastNm = FormatString(record.LastName!, "- ", 20, false) };
                            }
                            correction1095B.Form1094BUpstreamDetail[i].Form1095BUpstreamDetail[j].ResponsibleIndividualGrp.HealthCoverageOriginCd = record.HealthPlanOrigin;

                            if (record.Original1095B.SponsoringEmployerInfoGrp != null)
                            {
                                // The sponsoring employer block is reused from the original record
                                // as it is.
                                correction1095B.Form1094BUpstreamDetail[i].Form1095BUpstreamDetail[j].SponsoringEmployerInfoGrp = record.Original1095B.SponsoringEmployerInfoGrp;
                            }
                        }
                        // Issuer details come from the settings employer for every record, unless
                        // a test scenario replaces them below.
                        correction1095B.Form1094BUpstreamDetail[i].Form1095BUpstreamDetail[j].IssuerInfoGrp = new IssuerInfoGrpType()
                        {
                            BusinessName = new BusinessNameType()
                            {
                                BusinessNameLine1Txt = FormatString(employer.OrgName ?? string.Empty, "#-()&' ", 75)
                            },
                            BusinessNameControlTxt = GenerateNameControlString(employer.OrgName),
                            TINRequestTypeCdSpecified = true,
                            TINRequestTypeCd = TINRequestTypeCodeType.BUSINESS_TIN,
                            EIN = employer.EIN.FixSsn(),
                            ContactPhoneNum = employer.ContactPhone.FixPhone(),
                            MailingAddressGrp = new BusinessAddressGrpType()
                        };
                        correction1095B.Form1094BUpstreamDetail[i].Form1095BUpstreamDetail[j].IssuerInfoGrp.MailingAddressGrp.Item = new USAddressGrpType()
                        {
                            AddressLine1Txt = FormatString(employer.AddressLine1 ?? string.Empty, "-/ ", 35),
                            AddressLine2Txt = string.IsNullOrEmpty(employer.AddressLine2) ? null : FormatString(employer.AddressLine2, "-/ ", 35),
                            CityNm = FormatString(employer.City, " ", 22, false),
                            USStateCd = employer.State,
                            USZIPCd = FormatString(employer.ZipCode, "", 5),
                            USZIPExtensionCd = string.IsNullOrEmpty(employer.ZipExt) ? null : FormatString(employer.ZipExt, "", 4),
                        };

                        // Test scenarios reuse the original issuer block, replacing the one built
                        // from settings.
                        if(splitTestId != null && record.Original1095B != null)
                        {
                            correction1095B.Form1094BUpstreamDetail[i].Form1095BUpstreamDetail[j].IssuerInfoGrp = record.Original1095B.IssuerInfoGrp;
                        }

                        // Deleted records are sent with no covered individuals, which is how a
                        // deletion is expressed in the correction.
                        if (record.RecordState != RecordState.Deleted)
                        {
                            correction1095B.Form1094BUpstreamDetail[i].Form1095BUpstreamDetail[j].CoveredIndividualGrp = new EmployerCoveredIndividualType[coveredIndividualsCount];
                            for (int k = 0; k < coveredIndividualsCount; k++)
                            {
                                Form1095CoveredIndividual? covered = record.CoveredIndividuals?[k];
                                // The name control uses the last name or, if it is null, the first
                                // name, keeping up to four letters, hyphens or spaces. Example:
                                // "de la Cruz" gives "DE L".
                                correction1095B.Form1094BUpstreamDetail[i].Form1095BUpstreamDetail[j].CoveredIndividualGrp[k] = new EmployerCoveredIndividualType()
                                {
                                    CoveredIndividualName = new OtherCompletePersonNameType1
                                    {
                                        PersonFirstNm = FormatString(covered?.FirstName ?? string.Empty, "- ", 20, false),
                                        PersonLastNm = FormatString(covered?.LastName, "- ", 20, false),
                                    },
                                    PersonNameControlTxt = FormatString(covered?.LastName ?? covered?.FirstName, "- ", 4, false).ToUpper(),
                                };
                                EmployerCoveredIndividualType coveredGrp = correction1095B.Form1094BUpstreamDetail[i].Form1095BUpstreamDetail[j].CoveredIndividualGrp![k];
                                // The TIN type is always individual, but it is marked specified
                                // only when an SSN is present.
                                coveredGrp.TINRequestTypeCdSpecified = !string.IsNullOrEmpty(covered?.Ssn);
                                coveredGrp.TINRequestTypeCd = TINRequestTypeCodeType.INDIVIDUAL_TIN;
                                // SSN when entered; otherwise the date of birth fills the same
                                // choice element.
                                coveredGrp.Item = string.IsNullOrEmpty(covered?.Ssn) ? covered?.Dob : covered.Ssn!.FixSsn();
                                if (covered != null)
                                {
                                    // IsAnnual wins over the month flags, so an annual person gets
                                    // one all-year indicator whatever months are checked.
                                    if (covered.IsAnnual)
                                    {
                                        correction1095B.Form1094BUpstreamDetail[i].Form1095BUpstreamDetail[j].CoveredIndividualGrp[k].Item1 = DigitBooleanType.Item1;
                                    }
                                    else
                                    {
                                        // In the B form every month is sent, as 1 or 0. This
                                        // differs from the 1095-C path below, which omits
                                        // uncovered months.
                                        correction1095B.Form1094BUpstreamDetail[i].Form1095BUpstreamDetail[j].CoveredIndividualGrp[k].Item1 = new MonthIndGrpType
                                        {
                                            JanuaryIndSpecified = true,
                                            JanuaryInd = covered.IsJan ? DigitBooleanType.Item1 : DigitBooleanType.Item0,
                                            FebruaryIndSpecified = true,
                                            FebruaryInd = covered.IsFeb ? DigitBooleanType.Item1 : DigitBooleanType.Item0,
                                            MarchIndSpecified = true,
                                            MarchInd = covered.IsMar ? DigitBooleanType.Item1 : DigitBooleanType.Item0,
                                            AprilIndSpecified = true,
                                            AprilInd = covered.IsApr ? DigitBooleanType.Item1 : DigitBooleanType.Item0,
                                            MayIndSpecified = true,
                                            MayInd = covered.IsMay ? DigitBooleanType.Item1 : DigitBooleanType.Item0,
                                            JuneIndSpecified = true,
                                            JuneInd = covered.IsJun ? DigitBooleanType.Item1 : DigitBooleanType.Item0,
                                            JulyIndSpecified = true,
                                            JulyInd = covered.IsJul ? DigitBooleanType.Item1 : DigitBooleanType.Item0,
                                            AugustIndSpecified = true,
                                            AugustInd = covered.IsAug ? DigitBooleanType.Item1 : DigitBooleanType.Item0,
                                            SeptemberIndSpecified = true,
                                            SeptemberInd = covered.IsSep ? DigitBooleanType.Item1 : DigitBooleanType.Item0,
                                            OctoberIndSpecified = true,
                                            OctoberInd = covered.IsOct ? DigitBooleanType.Item1 : DigitBooleanType.Item0,
                                            NovemberIndSpecified = true,
                                            NovemberInd = covered.IsNov ? DigitBooleanType.Item1 : DigitBooleanType.Item0,
                                            DecemberIndSpecified = true,
                                            DecemberInd = covered.IsDec ? DigitBooleanType.Item1 : DigitBooleanType.Item0,
                                        };
                                    }
                                }
                            }
                        }
                    }
                }
                // Counts the records actually placed in this submission.
                correction1095B.Form1094BUpstreamDetail[i].Form1095BAttachedCnt = recordCount.ToString();
            }
            // Returned to GenerateAcaCorrection, which counts its records and serializes it.
            return correction1095B;
        }

        /// <summary>
        /// Builds a 1094-C-only correction from the employer data. It returns null when no employer
        /// is given.
        /// </summary>
        private Form109495CTransmittalUpstreamType? Create1094CCorrection(AcaOrganization? employer)
        {
            if (employer == null)
            {
                return null;
            }

            // Create the models
            Form109495CTransmittalUpstreamType correction1094C = new Form109495CTransmittalUpstreamType()
            {
                Form1094CUpstreamDetail = new Form1094CUpstreamDetailType[1]
            };

            for (int i = 0; i < 1; i++)
            {
                // Create the 1094 C
                int recordCount = 0;
                string[]? splitTestId = (!string.IsNullOrEmpty(_originalCForm?.Form1094CUpstreamDetail[i].TestScenarioId)) ? _originalCForm!.Form1094CUpstreamDetail![i].TestScenarioId.Split("-") : null;
                correction1094C.Form1094CUpstreamDetail[i] = new Form1094CUpstreamDetailType();
                correction1094C.Form1094CUpstreamDetail[i].recordType = "";
                correction1094C.Form1094CUpstreamDetail[i].lineNum = "0";
                // Same single-submission and test-id rules as the B builder. Example: "2-4" gives
                // "2C-4".
                correction1094C.Form1094CUpstreamDetail[i].SubmissionId = (i+1).ToString() ?? "";
                correction1094C.Form1094CUpstreamDetail[i].TestScenarioId = !string.IsNullOrEmpty(_originalCForm?.Form1094CUpstreamDetail[i].TestScenarioId) ? $"{splitTestId?[0]}C-{splitTestId?[1]}" : null;
                correction1094C.Form1094CUpstreamDetail[i].TaxYr = _originalCForm?.Form1094CUpstreamDetail[i].TaxYr;
                // The whole submission is marked as a correction here, while the 1095 builders
                // mark each record instead.
                correction1094C.Form1094CUpstreamDetail[i].CorrectedInd = DigitBooleanType.Item1;
                // Points at submission 1 of the original receipt. Example: receipt "R1" gives
                // "R1|1".
                correction1094C.Form1094CUpstreamDetail[i].CorrectedSubmissionInfoGrp = new CorrectedSubmissionInfoGrpType()
                {
                    CorrectedUniqueSubmissionId = $"{OriginalReceiptId}|1",
                    CorrectedSubmissionPayerName = new BusinessNameType
                    {
                        BusinessNameLine1Txt = FormatString(employer.OrgName ?? string.Empty, "#-()&' ", 75),
                    },
                    CorrectedSubmissionPayerTIN = employer.EIN.FixSsn(),
                };
                // The employer block comes entirely from the passed employer, which may hold
                // settings values or test-file values.
                correction1094C.Form1094CUpstreamDetail[i].EmployerInformationGrp = new EmployerInformationGrpType()
                {
                    BusinessName = new BusinessNameType
                    {
                        BusinessNameLine1Txt = FormatString(employer.OrgName ?? string.Empty, "#-()&' ", 75),
                    },
                    BusinessNameControlTxt = GenerateNameControlString(employer.OrgName),
                    TINRequestTypeCdSpecified = true,
                    TINRequestTypeCd = TINRequestTypeCodeType.BUSINESS_TIN,
                    EmployerEIN = employer.EIN.FixSsn(),
                    MailingAddressGrp = new BusinessAddressGrpType
                    {
                        Item = new USAddressGrpType
                        {
                            AddressLine1Txt = FormatString(employer.AddressLine1 ?? string.Empty, "-/ ", 35),
                            AddressLine2Txt = string.IsNullOrEmpty(employer.AddressLine2) ? null : FormatString(employer.AddressLine2, "-/ ", 35),
                            CityNm = FormatString(employer.City, " ", 22, false),
                            USStateCd = employer.State,
                            USZIPCd = FormatString(employer.ZipCode, "", 5),
                            USZIPExtensionCd = string.IsNullOrEmpty(employer.ZipExt) ? null : FormatString(employer.ZipExt, "", 4),
                        }
                    },
                    ContactNameGrp = new OtherCompletePersonNameType1
                    {
                        PersonFirstNm = FormatString(employer.ContactFirstName, "- ", 20, false),
                        PersonLastNm = FormatString(employer.ContactLastName, "- ", 20, false)
                    },
                    ContactPhoneNum = employer.ContactPhone.FixPhone()
                };
                // A government-entity block from the original filing is carried over unchanged.
                if(_originalCForm?.Form1094CUpstreamDetail[i].GovtEntityEmployerInfoGrp != null)
                {
                    correction1094C.Form1094CUpstreamDetail[i].GovtEntityEmployerInfoGrp = _originalCForm.Form1094CUpstreamDetail[i].GovtEntityEmployerInfoGrp;
                }
                // Marked as the authoritative transmittal, to match the employer flag set by the
                // caller.
                correction1094C.Form1094CUpstreamDetail[i].AuthoritativeTransmittalInd = DigitBooleanType.Item1;

                // Any month without an MEC offer turns off the single yearly MEC value.
                bool allMec = true;
                foreach (bool mec in employer.IsMonthlyMecOffer)
                {
                    if (!mec)
                    {
                        allMec = false;
                    }
                }
                bool allEmp = true;
                // Index 0 is January. The counts count as constant only when all twelve months
                // equal it.
                int emp = employer.NumEmployees[0];
                // Example: 50 employees in every month keeps allEmp true; 50 in January and 51 in
                // March makes it false.
                foreach (int test in employer.NumEmployees)
                {
                    if (emp != test)
                    {
                        allEmp = false;
                    }
                }
                bool allFte = true;
                int fte = employer.NumFulltimeEmployees[0];
                foreach (int test in employer.NumFulltimeEmployees)
                {
                    if (fte != test)
                    {
                        allFte = false;
                    }
                }

                // LoadAndCreate1094CorrectionAsync always sets this flag, so the blocks below are
                // always written on that path.
                if (employer.IsAuthoritativeTransmit)
                {
                    correction1094C.Form1094CUpstreamDetail[i].TotalForm1095CALEMemberCnt = employer.TotalNum1095C.ToString();
                    correction1094C.Form1094CUpstreamDetail[i].AggregatedGroupMemberCdSpecified = true;
                    // Code 1 means aggregated and code 2 means not.
                    correction1094C.Form1094CUpstreamDetail[i].AggregatedGroupMemberCd = employer.IsAggregatedAleMember ? DigitCodeType.Item1 : DigitCodeType.Item2;
                    // The offer-method indicators are written only when true.
                    correction1094C.Form1094CUpstreamDetail[i].QualifyingOfferMethodIndSpecified = employer.IsQualifyingOfferMethod;
                    correction1094C.Form1094CUpstreamDetail[i].QualifyingOfferMethodInd = employer.IsQualifyingOfferMethod ? DigitBooleanType.Item1 : DigitBooleanType.Item0;
                    correction1094C.Form1094CUpstreamDetail[i].NinetyEightPctOfferMethodIndSpecified = employer.Is98OfferMethod;
                    correction1094C.Form1094CUpstreamDetail[i].NinetyEightPctOfferMethodInd = employer.Is98OfferMethod ? DigitBooleanType.Item1 : DigitBooleanType.Item0;
                    // The monthly block is created only when some value varies by month. Otherwise
                    // it is left empty and only the yearly values are filled.
                    if (!allMec || !allFte || !allEmp)
                    {
                        // Each month's MEC code is marked specified only when MEC varies. When
                        // only the counts vary, the months carry counts but no MEC code. Example:
                        // MEC offered all year with full-time counts of 30 then 31 gives a yearly
                        // MEC value and twelve monthly full-time counts.
                        correction1094C.Form1094CUpstreamDetail[i].ALEMemberInformationGrp = new ALEMemberInformationGrpType()
                        {
                            JanALEMonthlyInfoGrp = new ALEMemberMonthlyInfoGrpType()
                            {
                                MinEssentialCvrOffrCdSpecified = !allMec,
                                MinEssentialCvrOffrCd = employer.IsMonthlyMecOffer[0] ? DigitCodeType.Item1 : DigitCodeType.Item0,
                                AggregatedGroupIndSpecified = !allMec,
                                AggregatedGroupInd = employer.IsAggregatedAleMember ? DigitBooleanType.Item1 : DigitBooleanType.Item0,
                            },
                            FebALEMonthlyInfoGrp = new ALEMemberMonthlyInfoGrpType()
                            {
                                MinEssentialCvrOffrCdSpecified = !allMec,
                                MinEssentialCvrOffrCd = employer.IsMonthlyMecOffer[1] ? DigitCodeType.Item1 : DigitCodeType.Item0,
                                AggregatedGroupIndSpecified = !allMec,
                                AggregatedGroupInd = employer.IsAggregatedAleMember ? DigitBooleanType.Item1 : DigitBooleanType.Item0,
                            },
                            MarALEMonthlyInfoGrp = new ALEMemberMonthlyInfoGrpType()
                            {
                                MinEssentialCvrOffrCdSpecified = !allMec,
                                MinEssentialCvrOffrCd = employer.IsMonthlyMecOffer[2] ? DigitCodeType.Item1 : DigitCodeType.Item0,
                                AggregatedGroupIndSpecified = !allMec,
                                AggregatedGroupInd = employer.IsAggregatedAleMember ? DigitBooleanType.Item1 : DigitBooleanType.Item0,
                            },
                            AprALEMonthlyInfoGrp = new ALEMemberMonthlyInfoGrpType()
                            {
                                MinEssentialCvrOffrCdSpecified = !allMec,
                                MinEssentialCvrOffrCd = employer.IsMonthlyMecOffer[3] ? DigitCodeType.Item1 : DigitCodeType.Item0,
                                AggregatedGroupIndSpecified = !allMec,
                                AggregatedGroupInd = employer.IsAggregatedAleMember ? DigitBooleanType.Item1 : DigitBooleanType.Item0,
                            },
                            MayALEMonthlyInfoGrp = new ALEMemberMonthlyInfoGrpType()
                            {
                                MinEssentialCvrOffrCdSpecified = !allMec,
                                MinEssentialCvrOffrCd = employer.IsMonthlyMecOffer[4] ? DigitCodeType.Item1 : DigitCodeType.Item0,
                                AggregatedGroupIndSpecified = !allMec,
                                AggregatedGroupInd = employer.IsAggregatedAleMember ? DigitBooleanType.Item1 : DigitBooleanType.Item0,
                            },
                            JunALEMonthlyInfoGrp = new ALEMemberMonthlyInfoGrpType()
                            {
                                MinEssentialCvrOffrCdSpecified = !allMec,
                                MinEssentialCvrOffrCd = employer.IsMonthlyMecOffer[5] ? DigitCodeType.Item1 : DigitCodeType.Item0,
                                AggregatedGroupIndSpecified = !allMec,
                                AggregatedGroupInd = employer.IsAggregatedAleMember ? DigitBooleanType.Item1 : DigitBooleanType.Item0,
                            },
                            JulALEMonthlyInfoGrp = new ALEMemberMonthlyInfoGrpType()
                            {
                                MinEssentialCvrOffrCdSpecified = !allMec,
                                MinEssentialCvrOffrCd = employer.IsMonthlyMecOffer[6] ? DigitCodeType.Item1 : DigitCodeType.Item0,
                                AggregatedGroupIndSpecified = !allMec,
                                AggregatedGroupInd = employer.IsAggregatedAleMember ? DigitBooleanType.Item1 : DigitBooleanType.Item0,
                            },
                            AugALEMonthlyInfoGrp = new ALEMemberMonthlyInfoGrpType()
                            {
                                MinEssentialCvrOffrCdSpecified = !allMec,
                                MinEssentialCvrOffrCd = employer.IsMonthlyMecOffer[7] ? DigitCodeType.Item1 : DigitCodeType.Item0,
                                AggregatedGroupIndSpecified = !allMec,
                                AggregatedGroupInd = employer.IsAggregatedAleMember ? DigitBooleanType.Item1 : DigitBooleanType.Item0,
                            },
                            SeptALEMonthlyInfoGrp = new ALEMemberMonthlyInfoGrpType()
                            {
                                MinEssentialCvrOffrCdSpecified = !allMec,
                                MinEssentialCvrOffrCd = employer.IsMonthlyMecOffer[8] ? DigitCodeType.Item1 : DigitCodeType.Item0,
                                AggregatedGroupIndSpecified = !allMec,
                                AggregatedGroupInd = employer.IsAggregatedAleMember ? DigitBooleanType.Item1 : DigitBooleanType.Item0,
                            },
                            OctALEMonthlyInfoGrp = new ALEMemberMonthlyInfoGrpType()
                            {
                                MinEssentialCvrOffrCdSpecified = !allMec,
                                MinEssentialCvrOffrCd = employer.IsMonthlyMecOffer[9] ? DigitCodeType.Item1 : DigitCodeType.Item0,
                                AggregatedGroupIndSpecified = !allMec,
                                AggregatedGroupInd = employer.IsAggregatedAleMember ? DigitBooleanType.Item1 : DigitBooleanType.Item0,
                            },
                            NovALEMonthlyInfoGrp = new ALEMemberMonthlyInfoGrpType()
                            {
                                MinEssentialCvrOffrCdSpecified = !allMec,
                                MinEssentialCvrOffrCd = employer.IsMonthlyMecOffer[10] ? DigitCodeType.Item1 : DigitCodeType.Item0,
                                AggregatedGroupIndSpecified = !allMec,
                                AggregatedGroupInd = employer.IsAggregatedAleMember ? DigitBooleanType.Item1 : DigitBooleanType.Item0,
                            },
                            DecALEMonthlyInfoGrp = new ALEMemberMonthlyInfoGrpType()
                            {
                                MinEssentialCvrOffrCdSpecified = !allMec,
                                MinEssentialCvrOffrCd = employer.IsMonthlyMecOffer[11] ? DigitCodeType.Item1 : DigitCodeType.Item0,
                                AggregatedGroupIndSpecified = !allMec,
                                AggregatedGroupInd = employer.IsAggregatedAleMember ? DigitBooleanType.Item1 : DigitBooleanType.Item0,
                            },
                        };
                    }
                    else
                    {
                        // With nothing varying, the group starts empty and gets only the yearly
                        // detail below, so no month is referenced later.
                        correction1094C.Form1094CUpstreamDetail[i].ALEMemberInformationGrp = new ALEMemberInformationGrpType();
                    }
                                        
                    // The yearly detail is used only when MEC was offered in all twelve months.
                    // Constant counts are placed there only in that case.
                    if (allMec)
                    {
                        correction1094C.Form1094CUpstreamDetail[i].ALEMemberInformationGrp!.YearlyALEMemberDetail = new ALEMemberAnnualInfoGrpType()
                        {
                            MinEssentialCvrOffrCdSpecified = true,
                            MinEssentialCvrOffrCd = DigitCodeType.Item1,
                            AggregatedGroupIndSpecified = true,
                            AggregatedGroupInd = employer.IsAggregatedAleMember ? DigitBooleanType.Item1 : DigitBooleanType.Item0
                        };
                        if (allFte)
                        {
                            correction1094C.Form1094CUpstreamDetail[i].ALEMemberInformationGrp!.YearlyALEMemberDetail.ALEMemberFTECnt = employer.NumFulltimeEmployees[0].ToString();
                        }
                        if (allEmp)
                        {
                            correction1094C.Form1094CUpstreamDetail[i].ALEMemberInformationGrp!.YearlyALEMemberDetail.TotalEmployeeCnt = employer.NumEmployees[0].ToString();
                        }
                    }
                    // Varying full-time counts go month by month, as do all counts when there is no
                    // yearly detail. Example: 40 in January and 42 in February means both values
                    // are written.
                    if (!allFte || !allMec)
                    {
                        correction1094C.Form1094CUpstreamDetail[i].ALEMemberInformationGrp!.JanALEMonthlyInfoGrp.ALEMemberFTECnt = employer.NumFulltimeEmployees[0].ToString();
                        correction1094C.Form1094CUpstreamDetail[i].ALEMemberInformationGrp!.FebALEMonthlyInfoGrp.ALEMemberFTECnt = employer.NumFulltimeEmployees[1].ToString();
                        correction1094C.Form1094CUpstreamDetail[i].ALEMemberInformationGrp!.MarALEMonthlyInfoGrp.ALEMemberFTECnt = employer.NumFulltimeEmployees[2].ToString();
                        correction1094C.Form1094CUpstreamDetail[i].ALEMemberInformationGrp!.AprALEMonthlyInfoGrp.ALEMemberFTECnt = employer.NumFulltimeEmployees[3].ToString();
                        correction1094C.Form1094CUpstreamDetail[i].ALEMemberInformationGrp!.MayALEMonthlyInfoGrp.ALEMemberFTECnt = employer.NumFulltimeEmployees[4].ToString();
                        correction1094C.Form1094CUpstreamDetail[i].ALEMemberInformationGrp!.JunALEMonthlyInfoGrp.ALEMemberFTECnt = employer.NumFulltimeEmployees[5].ToString();
                        correction1094C.Form1094CUpstreamDetail[i].ALEMemberInformationGrp!.JulALEMonthlyInfoGrp.ALEMemberFTECnt = employer.NumFulltimeEmployees[6].ToString();
                        correction1094C.Form1094CUpstreamDetail[i].ALEMemberInformationGrp!.AugALEMonthlyInfoGrp.ALEMemberFTECnt = employer.NumFulltimeEmployees[7].ToString();
                        correction1094C.Form1094CUpstreamDetail[i].ALEMemberInformationGrp!.SeptALEMonthlyInfoGrp.ALEMemberFTECnt = employer.NumFulltimeEmployees[8].ToString();
                        correction1094C.Form1094CUpstreamDetail[i].ALEMemberInformationGrp!.OctALEMonthlyInfoGrp.ALEMemberFTECnt = employer.NumFulltimeEmployees[9].ToString();
                        correction1094C.Form1094CUpstreamDetail[i].ALEMemberInformationGrp!.NovALEMonthlyInfoGrp.ALEMemberFTECnt = employer.NumFulltimeEmployees[10].ToString();
                        correction1094C.Form1094CUpstreamDetail[i].ALEMemberInformationGrp!.DecALEMonthlyInfoGrp.ALEMemberFTECnt = employer.NumFulltimeEmployees[11].ToString();
                    }
                    
                    // Total employee counts follow the same rule as the full-time counts above.
                    if (!allEmp || !allMec)
                    {
                        correction1094C.Form1094CUpstreamDetail[i].ALEMemberInformationGrp!.JanALEMonthlyInfoGrp.TotalEmployeeCnt = employer.NumEmployees[0].ToString();
                        correction1094C.Form1094CUpstreamDetail[i].ALEMemberInformationGrp!.FebALEMonthlyInfoGrp.TotalEmployeeCnt = employer.NumEmployees[1].ToString();
                        correction1094C.Form1094CUpstreamDetail[i].ALEMemberInformationGrp!.MarALEMonthlyInfoGrp.TotalEmployeeCnt = employer.NumEmployees[2].ToString();
                        correction1094C.Form1094CUpstreamDetail[i].ALEMemberInformationGrp!.AprALEMonthlyInfoGrp.TotalEmployeeCnt = employer.NumEmployees[3].ToString();
                        correction1094C.Form1094CUpstreamDetail[i].ALEMemberInformationGrp!.MayALEMonthlyInfoGrp.TotalEmployeeCnt = employer.NumEmployees[4].ToString();
                        correction1094C.Form1094CUpstreamDetail[i].ALEMemberInformationGrp!.JunALEMonthlyInfoGrp.TotalEmployeeCnt = employer.NumEmployees[5].ToString();
                        correction1094C.Form1094CUpstreamDetail[i].ALEMemberInformationGrp!.JulALEMonthlyInfoGrp.TotalEmployeeCnt = employer.NumEmployees[6].ToString();
                        correction1094C.Form1094CUpstreamDetail[i].ALEMemberInformationGrp!.AugALEMonthlyInfoGrp.TotalEmployeeCnt = employer.NumEmployees[7].ToString();
                        correction1094C.Form1094CUpstreamDetail[i].ALEMemberInformationGrp!.SeptALEMonthlyInfoGrp.TotalEmployeeCnt = employer.NumEmployees[8].ToString();
                        correction1094C.Form1094CUpstreamDetail[i].ALEMemberInformationGrp!.OctALEMonthlyInfoGrp.TotalEmployeeCnt = employer.NumEmployees[9].ToString();
                        correction1094C.Form1094CUpstreamDetail[i].ALEMemberInformationGrp!.NovALEMonthlyInfoGrp.TotalEmployeeCnt = employer.NumEmployees[10].ToString();
                        correction1094C.Form1094CUpstreamDetail[i].ALEMemberInformationGrp!.DecALEMonthlyInfoGrp.TotalEmployeeCnt = employer.NumEmployees[11].ToString();
                    }

                    // Never true on the LoadAndCreate1094CorrectionAsync path, which sets the flag
                    // to false.
                    if (employer.IsAggregatedAleMember)
                    {
                        // Written only for aggregated members: one entry per other member, with
                        // name (Item1) and EIN (Item2).
                        correction1094C.Form1094CUpstreamDetail[i].OtherALEMembersGrp = new OtherALEMembersType[employer.OtherAleMembersList.Count];
                        for (int memberIndex = 0; memberIndex < employer.OtherAleMembersList.Count; memberIndex++)
                        {
                            correction1094C.Form1094CUpstreamDetail[i].OtherALEMembersGrp[memberIndex] = new OtherALEMembersType
                            {
                                BusinessName = new BusinessNameType
                                {
                                    BusinessNameLine1Txt = FormatString(employer.OtherAleMembersList[memberIndex].Item1, "#-()&' ", 75)
                                },
                                BusinessNameControlTxt = GenerateNameControlString(employer.OtherAleMembersList[memberIndex].Item1),
                                TINRequestTypeCdSpecified = true,
                                TINRequestTypeCd = TINRequestTypeCodeType.BUSINESS_TIN,
                                EIN = employer.OtherAleMembersList[memberIndex].Item2.FixSsn()
                            };
                        }
                    }
                }
                // No 1095-C records are added here, so the attached count stays "0".
                correction1094C.Form1094CUpstreamDetail[i].Form1095CAttachedCnt = recordCount.ToString();
            }
            return correction1094C;
        }

        /// <summary>
        /// Builds a 1095-C correction for the corrected records, with the employer block from
        /// settings. It returns null when the records are null or an offer code is missing.
        /// </summary>
        private Form109495CTransmittalUpstreamType? Create1095CCorrection(List<Form1095Record>? correctedRecords)
        {
            if (correctedRecords == null)
            {
                return null;
            }

            // Validate offer codes
            foreach (Form1095Record record in correctedRecords)
            {
                // With no all-year code in slot 12, every month slot 0 to 11 needs its own code.
                // Length-1 excludes slot 12.
                if(record.OffersOfCoverage != null && !record.OffersOfCoverage[12].OfferCode.HasValue)
                {
                    for (int i = 0; i < (record.OffersOfCoverage.Length-1); i++)
                    {
                        if (!record.OffersOfCoverage[i].OfferCode.HasValue)
                        {
                            // The message names the record by last name, and the first failing
                            // record stops the whole build.
                            WpfMessageBox.Show(WpfWindow, $"{record.LastName}: If there is no yearly offer code selected, there must be an offer code for each month.", "Offer Code Needed", MessageBoxButton.OK, MessageBoxImage.Information);
                            return null;
                        }
                    }
                }
            }

            // Grab the employer from the settings
            Enum.TryParse(AppSettings.OrgState, out StateType state);
            string[] splitContactName = (AppSettings.OrgContactName ?? string.Empty).Split(" ");
            string contactFirstName = splitContactName.Length > 0 ? splitContactName[0] : string.Empty;
            string contactLastName = splitContactName.Length > 1 ? splitContactName[1] : string.Empty;
            // This settings employer fills the 1094-C header. It also supplies each record's
            // contact phone and the employer ZIP passed to SetFlags.
            var employer = new AcaOrganization(
                AppSettings.OrgLegalName,
                AppSettings.OrgEmployerIdNumber,
                AppSettings.OrgAddressLine1,
                AppSettings.OrgAddressLine2,
                AppSettings.OrgCity,
                state,
                AppSettings.OrgZip,
                contactFirstName,
                contactLastName,
                AppSettings.OrgMainPhone);

            // Create the models
            Form109495CTransmittalUpstreamType correction1095C = new Form109495CTransmittalUpstreamType()
            {
                Form1094CUpstreamDetail = new Form1094CUpstreamDetailType[1]
            };
            for (int i = 0; i < 1; i++)
            {
                // Create the 1094 C
                int recordCount = 0;
                string[]? splitTestId = (!string.IsNullOrEmpty(_originalCForm?.Form1094CUpstreamDetail[i].TestScenarioId)) ? _originalCForm!.Form1094CUpstreamDetail![i].TestScenarioId.Split("-") : null;
                correction1095C.Form1094CUpstreamDetail[i] = new Form1094CUpstreamDetailType();
                correction1095C.Form1094CUpstreamDetail[i].recordType = "";
                correction1095C.Form1094CUpstreamDetail[i].lineNum = "0";
                correction1095C.Form1094CUpstreamDetail[i].SubmissionId = (i+1).ToString() ?? "";
                correction1095C.Form1094CUpstreamDetail[i].TestScenarioId = !string.IsNullOrEmpty(_originalCForm?.Form1094CUpstreamDetail[i].TestScenarioId) ? $"{splitTestId?[0]}C-{splitTestId?[1]}" : null;
                // The tax year comes from the original 1094-C, or is null if no C form was loaded.
                correction1095C.Form1094CUpstreamDetail[i].TaxYr = _originalCForm?.Form1094CUpstreamDetail[i].TaxYr;
                correction1095C.Form1094CUpstreamDetail[i].EmployerInformationGrp = new EmployerInformationGrpType()
                {
                    BusinessName = new BusinessNameType
                    {
                        BusinessNameLine1Txt = FormatString(employer.OrgName ?? string.Empty, "#-()&' ", 75),
                    },
                    BusinessNameControlTxt = GenerateNameControlString(employer.OrgName),
                    TINRequestTypeCdSpecified = true,
                    TINRequestTypeCd = TINRequestTypeCodeType.BUSINESS_TIN,
                    EmployerEIN = employer.EIN.FixSsn(),
                    MailingAddressGrp = new BusinessAddressGrpType
                    {
                        Item = new USAddressGrpType
                        {
                            AddressLine1Txt = FormatString(employer.AddressLine1 ?? string.Empty, "-/ ", 35),
                            AddressLine2Txt = string.IsNullOrEmpty(employer.AddressLine2) ? null : FormatString(employer.AddressLine2, "-/ ", 35),
                            CityNm = FormatString(employer.City, " ", 22, false),
                            USStateCd = employer.State,
                            USZIPCd = FormatString(employer.ZipCode, "", 5),
                            USZIPExtensionCd = string.IsNullOrEmpty(employer.ZipExt) ? null : FormatString(employer.ZipExt, "", 4),
                        }
                    },
                    ContactNameGrp = new OtherCompletePersonNameType1
                    {
                        PersonFirstNm = FormatString(employer.ContactFirstName, "- ", 20, false),
                        PersonLastNm = FormatString(employer.ContactLastName, "- ", 20, false)
                    },
                    ContactPhoneNum = employer.ContactPhone.FixPhone()
                };
                if (_originalCForm?.Form1094CUpstreamDetail[i].GovtEntityEmployerInfoGrp != null)
                {
                    correction1095C.Form1094CUpstreamDetail[i].GovtEntityEmployerInfoGrp = _originalCForm.Form1094CUpstreamDetail[i].GovtEntityEmployerInfoGrp;
                }
                // This file is from the filer and not the authoritative transmittal, unlike the
                // 1094-only path.
                correction1095C.Form1094CUpstreamDetail[i].AuthoritativeTransmittalInd = DigitBooleanType.Item0; // Filer not transmitter

                // Create the 1095 C
                correction1095C.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail = new Form1095CUpstreamDetailType[correctedRecords.Count()];
                // Records are written in list order, so slot j stays aligned with
                // correctedRecords[j].
                for (int j = 0; j < correctedRecords.Count(); j++)
                {
                    Form1095Record record = correctedRecords[j];
                    List<Form1095CoveredIndividual> coveredIndividuals = new List<Form1095CoveredIndividual>();
                    if (record.CoveredIndividuals != null)
                    {
                        // Covered individuals with no covered months and no all-year flag are
                        // dropped before counting and writing.
                        coveredIndividuals = record.CoveredIndividuals.Where(wh => wh.IsAnnual || wh.IsJan || wh.IsFeb || wh.IsMar || wh.IsApr || wh.IsMay || wh.IsJun || wh.IsJul || wh.IsAug || wh.IsSep || wh.IsOct || wh.IsNov || wh.IsDec).ToList();
                    }
                    // The count after filtering sizes the covered group and decides the
                    // covered-individual indicator.
                    int coveredIndividualsCount = coveredIndividuals.Count();
                    string[]? splitTestIdRecord = (!string.IsNullOrEmpty(record.Original1095C?.TestScenarioId)) ? record.Original1095C.TestScenarioId.Split("-") : null;
                    // The employee's ZIP, split on '-', feeds both the address and SetFlags.
                    string[]? splitZip = record.ZipCode?.Split("-");

                    // If a yearly offer code is selected, apply it to every month
                    if (record.OffersOfCoverage?[12].OfferCode != null)
                    {
                        // The all-year code is written into every slot of the record itself, so
                        // the change stays on the record after generation.
                        foreach (EmployeeOfferOfCoverageCorrection off in record.OffersOfCoverage)
                        {
                            off.OfferCode = record.OffersOfCoverage[12].OfferCode;
                        }
                    }
                    if (record.OffersOfCoverage != null)
                    {
                        foreach (EmployeeOfferOfCoverageCorrection code in record.OffersOfCoverage)
                        {
                            if (code != null)
                            {
                                // SetFlags gets the employee's 5-digit ZIP and the employer's ZIP.
                                code.SetFlags(splitZip?[0], employer.ZipCode);
                            }
                        }
                    }

                    // Create the 1095 C record
                    recordCount++;
                    // Record ids restart at 1 in each correction, as in the B builder.
                    correction1095C.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail[j] = new Form1095CUpstreamDetailType()
                    {
                        recordType = "",
                        lineNum = "0",
                        RecordId = recordCount.ToString() ?? "",
                        TestScenarioId = !string.IsNullOrEmpty(record.Original1095C?.TestScenarioId) ? $"{splitTestIdRecord?[0]}C-{splitTestIdRecord?[1]}" : null,
                        CorrectedInd = DigitBooleanType.Item1,
                        TaxYr = record.Original1095C?.TaxYr,
                        EmployeeInfoGrp = new EmployeeInformationGrpType()
                        {
                            OtherCompletePersonName = new OtherCompletePersonNameType1()
                            {
                                PersonFirstNm = FormatString(record.FirstName ?? string.Empty, "- ", 20, false),
                                PersonLastNm = FormatString(record.LastName ?? string.Empty, "- ", 20, false),
                            },
                            PersonNameControlTxt = FormatString(record.LastName ?? record.FirstName, "- ", 4, false).ToUpper(),
                            TINRequestTypeCdSpecified = true,
                            TINRequestTypeCd = TINRequestTypeCodeType.INDIVIDUAL_TIN,
                            SSN = record.Ssn.FixSsn(),
                            MailingAddressGrp = new BusinessAddressGrpType()
                            {
                                Item = new USAddressGrpType()
                                {
                                    AddressLine1Txt = FormatString(record.Address1 ?? string.Empty, "-/ ", 35),
                                    AddressLine2Txt = string.IsNullOrEmpty(record.Address2) ? null : FormatString(record.Address2, "-/ ", 35),
                                    CityNm = FormatString(record.City ?? string.Empty, " ", 22, false),
                                    USStateCd = record.State ?? default,
                                    USZIPCd = FormatString(splitZip?[0], "", 5),
                                    USZIPExtensionCd = (splitZip?.Length > 1) ? FormatString(splitZip?[1], "", 4) : null,
                                }
                            }
                        },
                        ALEContactPhoneNum = employer.ContactPhone.FixPhone(),
                        StartMonthNumberCd = record.PlanStartMonth,
                        CoveredIndividualIndSpecified = true,
                    };
                    // The group object is always created, but it is filled only when the original
                    // record is present.
                    correction1095C.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail[j].CorrectedRecordRecipientGrp = new CorrectedRecordRecipientGrpType();
                    if (record.Original1095C != null)
                    {
                        // Same "receipt|submission|record" triple as the B path. It is only set
                        // when the original record was loaded, because the record id comes from
                        // it.
                        correction1095C.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail[j].CorrectedRecordRecipientGrp.CorrectedUniqueRecordId = $"{OriginalReceiptId}|{record.OriginalSubmissionId}|{record.Original1095C.RecordId}"; 
                        // The recipient TIN and name are the ones first filed, not the edited
                        // values.
                        correction1095C.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail[j].CorrectedRecordRecipientGrp.CorrectedRecRecipientTIN = record.Original1095C.EmployeeInfoGrp.SSN;
                        correction1095C.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail[j].CorrectedRecordRecipientGrp.Item = record.Original1095C.EmployeeInfoGrp.OtherCompletePersonName;
                    }

                    correction1095C.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail[j].EmployeeOfferAndCoverageGrp = new EmployeeOfferAndCoverageGrpType();
                    // Slot 12's code decides the shape of the output: one all-year code, or twelve
                    // monthly codes with 1H for any empty month.
                    if (record.OffersOfCoverage != null && record.OffersOfCoverage[12].OfferCode.HasValue)
                    {
                        correction1095C.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail[j].EmployeeOfferAndCoverageGrp.Item = record.OffersOfCoverage[12].OfferCode;
                    }
                    else
                    {
                        // Each month is marked specified whenever its slot exists. LoadAcaFiles
                        // creates all twelve monthly slots, so every month is written.
                        correction1095C.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail[j].EmployeeOfferAndCoverageGrp.Item = new OfferCoverageByMonthType()
                        {
                            JanOfferCdSpecified = record.OffersOfCoverage?[0] != null,
                            JanOfferCd = record.OffersOfCoverage?[0]?.OfferCode ?? OfferCoverageType.Item1H,
                            FebOfferCdSpecified = record.OffersOfCoverage?[1] != null,
                            FebOfferCd = record.OffersOfCoverage?[1]?.OfferCode ?? OfferCoverageType.Item1H,
                            MarOfferCdSpecified = record.OffersOfCoverage?[2] != null,
                            MarOfferCd = record.OffersOfCoverage?[2]?.OfferCode ?? OfferCoverageType.Item1H,
                            AprOfferCdSpecified = record.OffersOfCoverage?[3] != null,
                            AprOfferCd = record.OffersOfCoverage?[3]?.OfferCode ?? OfferCoverageType.Item1H,
                            MayOfferCdSpecified = record.OffersOfCoverage?[4] != null,
                            MayOfferCd = record.OffersOfCoverage?[4]?.OfferCode ?? OfferCoverageType.Item1H,
                            JunOfferCdSpecified = record.OffersOfCoverage?[5] != null,
                            JunOfferCd = record.OffersOfCoverage?[5]?.OfferCode ?? OfferCoverageType.Item1H,
                            JulOfferCdSpecified = record.OffersOfCoverage?[6] != null,
                            JulOfferCd = record.OffersOfCoverage?[6]?.OfferCode ?? OfferCoverageType.Item1H,
                            AugOfferCdSpecified = record.OffersOfCoverage?[7] != null,
                            AugOfferCd = record.OffersOfCoverage?[7]?.OfferCode ?? OfferCoverageType.Item1H,
                            SepOfferCdSpecified = record.OffersOfCoverage?[8] != null,
                            SepOfferCd = record.OffersOfCoverage?[8]?.OfferCode ?? OfferCoverageType.Item1H,
                            OctOfferCdSpecified = record.OffersOfCoverage?[9] != null,
                            OctOfferCd = record.OffersOfCoverage?[9]?.OfferCode ?? OfferCoverageType.Item1H,
                            NovOfferCdSpecified = record.OffersOfCoverage?[10] != null,
                            NovOfferCd = record.OffersOfCoverage?[10]?.OfferCode ?? OfferCoverageType.Item1H,
                            DecOfferCdSpecified = record.OffersOfCoverage?[11] != null,
                            DecOfferCd = record.OffersOfCoverage?[11]?.OfferCode ?? OfferCoverageType.Item1H,
                        };
                    }
                    if (record.OffersOfCoverage != null && record.OffersOfCoverage[12].Contribution != null)
                    {
                        // Amounts are written as "#0.00". Example: 102.5 gives "102.50". The value
                        // is written only when the slot's flag says to show a contribution, and is
                        // null otherwise.
                        correction1095C.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail[j].EmployeeOfferAndCoverageGrp.Item1 = record.OffersOfCoverage[12].IsShowEmployeeContribution ? record.OffersOfCoverage[12].Contribution?.ToString("#0.00") : null;
                    }
                    else
                    {
                        // With no all-year amount, each month writes its amount only when that
                        // slot's show flag is set. A null amount is written as "0.00".
                        correction1095C.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail[j].EmployeeOfferAndCoverageGrp.Item1 = new AmountByMonthDetailType()
                        {
                            JanuaryAmt = record.OffersOfCoverage?[0] != null && record.OffersOfCoverage[0].IsShowEmployeeContribution ? record.OffersOfCoverage[0].Contribution.GetValueOrDefault().ToString("#0.00") : null,
                            FebruaryAmt = record.OffersOfCoverage?[1] != null && record.OffersOfCoverage[1].IsShowEmployeeContribution ? record.OffersOfCoverage[1].Contribution.GetValueOrDefault().ToString("#0.00") : null,
                            MarchAmt = record.OffersOfCoverage?[2] != null && record.OffersOfCoverage[2].IsShowEmployeeContribution ? record.OffersOfCoverage[2].Contribution.GetValueOrDefault().ToString("#0.00") : null,
                            AprilAmt = record.OffersOfCoverage?[3] != null && record.OffersOfCoverage[3].IsShowEmployeeContribution ? record.OffersOfCoverage[3].Contribution.GetValueOrDefault().ToString("#0.00") : null,
                            MayAmt = record.OffersOfCoverage?[4] != null && record.OffersOfCoverage[4].IsShowEmployeeContribution ? record.OffersOfCoverage[4].Contribution.GetValueOrDefault().ToString("#0.00") : null,
                            JuneAmt = record.OffersOfCoverage?[5] != null && record.OffersOfCoverage[5].IsShowEmployeeContribution ? record.OffersOfCoverage[5].Contribution.GetValueOrDefault().ToString("#0.00") : null,
                            JulyAmt = record.OffersOfCoverage?[6] != null && record.OffersOfCoverage[6].IsShowEmployeeContribution ? record.OffersOfCoverage[6].Contribution.GetValueOrDefault().ToString("#0.00") : null,
                            AugustAmt = record.OffersOfCoverage?[7] != null && record.OffersOfCoverage[7].IsShowEmployeeContribution ? record.OffersOfCoverage[7].Contribution.GetValueOrDefault().ToString("#0.00") : null,
                            SeptemberAmt = record.OffersOfCoverage?[8] != null && record.OffersOfCoverage[8].IsShowEmployeeContribution ? record.OffersOfCoverage[8].Contribution.GetValueOrDefault().ToString("#0.00") : null,
                            OctoberAmt = record.OffersOfCoverage?[9] != null && record.OffersOfCoverage[9].IsShowEmployeeContribution ? record.OffersOfCoverage[9].Contribution.GetValueOrDefault().ToString("#0.00") : null,
                            NovemberAmt = record.OffersOfCoverage?[10] != null && record.OffersOfCoverage[10].IsShowEmployeeContribution ? record.OffersOfCoverage[10].Contribution.GetValueOrDefault().ToString("#0.00") : null,
                            DecemberAmt = record.OffersOfCoverage?[11] != null && record.OffersOfCoverage[11].IsShowEmployeeContribution ? record.OffersOfCoverage[11].Contribution.GetValueOrDefault().ToString("#0.00") : null,
                        };
                    }
                    // Slot 12's safe harbor code is written only when marked specified. Otherwise
                    // monthly codes are written if any slot has one, and each month's Specified
                    // flag decides whether it is emitted.
                    if (record.OffersOfCoverage != null && record.OffersOfCoverage[12].SafeHarborCode != null)
                    {
                        // An all-year code that is not marked specified writes nothing, and the
                        // monthly codes are then not considered.
                        correction1095C.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail[j].EmployeeOfferAndCoverageGrp.Item2 = record.OffersOfCoverage[12].IsSafeHarborCodeSpecified ? record.OffersOfCoverage[12].SafeHarborCode : null;
                    }
                    else if (record.OffersOfCoverage != null && record.OffersOfCoverage.Any(codes => codes.SafeHarborCode != null))
                    {
                        // A month without its own code gets 2B as the value; its Specified flag
                        // decides whether that month appears in the XML.
                        correction1095C.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail[j].EmployeeOfferAndCoverageGrp.Item2 = new MonthlySafeHarborCdType()
                        {
                            JanSafeHarborCdSpecified = record.OffersOfCoverage[0].IsSafeHarborCodeSpecified,
                            JanSafeHarborCd = record.OffersOfCoverage[0].SafeHarborCode ?? SafeHarborCdType.Item2B,
                            FebSafeHarborCdSpecified = record.OffersOfCoverage[1].IsSafeHarborCodeSpecified,
                            FebSafeHarborCd = record.OffersOfCoverage[1].SafeHarborCode ?? SafeHarborCdType.Item2B,
                            MarSafeHarborCdSpecified = record.OffersOfCoverage[2].IsSafeHarborCodeSpecified,
                            MarSafeHarborCd = record.OffersOfCoverage[2].SafeHarborCode ?? SafeHarborCdType.Item2B,
                            AprSafeHarborCdSpecified = record.OffersOfCoverage[3].IsSafeHarborCodeSpecified,
                            AprSafeHarborCd = record.OffersOfCoverage[3].SafeHarborCode ?? SafeHarborCdType.Item2B,
                            MaySafeHarborCdSpecified = record.OffersOfCoverage[4].IsSafeHarborCodeSpecified,
                            MaySafeHarborCd = record.OffersOfCoverage[4].SafeHarborCode ?? SafeHarborCdType.Item2B,
                            JunSafeHarborCdSpecified = record.OffersOfCoverage[5].IsSafeHarborCodeSpecified,
                            JunSafeHarborCd = record.OffersOfCoverage[5].SafeHarborCode ?? SafeHarborCdType.Item2B,
                            JulSafeHarborCdSpecified = record.OffersOfCoverage[6].IsSafeHarborCodeSpecified,
                            JulSafeHarborCd = record.OffersOfCoverage[6].SafeHarborCode ?? SafeHarborCdType.Item2B,
                            AugSafeHarborCdSpecified = record.OffersOfCoverage[7].IsSafeHarborCodeSpecified,
                            AugSafeHarborCd = record.OffersOfCoverage[7].SafeHarborCode ?? SafeHarborCdType.Item2B,
                            SepSafeHarborCdSpecified = record.OffersOfCoverage[8].IsSafeHarborCodeSpecified,
                            SepSafeHarborCd = record.OffersOfCoverage[8].SafeHarborCode ?? SafeHarborCdType.Item2B,
                            OctSafeHarborCdSpecified = record.OffersOfCoverage[9].IsSafeHarborCodeSpecified,
                            OctSafeHarborCd = record.OffersOfCoverage[9].SafeHarborCode ?? SafeHarborCdType.Item2B,
                            NovSafeHarborCdSpecified = record.OffersOfCoverage[10].IsSafeHarborCodeSpecified,
                            NovSafeHarborCd = record.OffersOfCoverage[10].SafeHarborCode ?? SafeHarborCdType.Item2B,
                            DecSafeHarborCdSpecified = record.OffersOfCoverage[11].IsSafeHarborCodeSpecified,
                            DecSafeHarborCd = record.OffersOfCoverage[11].SafeHarborCode ?? SafeHarborCdType.Item2B,
                        };
                    }

                    // An all-year ZIP takes priority; otherwise monthly ZIPs are written when any
                    // month has one. Each ZIP is cut to 5 characters.
                    if (record.OffersOfCoverage != null && !string.IsNullOrEmpty(record.OffersOfCoverage[12].Zipcode))
                    {
                        correction1095C.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail![j].EmployeeOfferAndCoverageGrp.Item3 = !string.IsNullOrEmpty(record.OffersOfCoverage[12].Zipcode) ? FormatString(record.OffersOfCoverage[12].Zipcode, "", 5) : null;
                    }
                    else if (record.OffersOfCoverage != null && record.OffersOfCoverage.Any(codes => !string.IsNullOrEmpty(codes.Zipcode)))
                    {
                        correction1095C.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail![j].EmployeeOfferAndCoverageGrp.Item3 = new MonthlyICHRAZipCdGrpType()
                        {
                            JanICHRAZipCd = !string.IsNullOrEmpty(record.OffersOfCoverage[0].Zipcode) ? FormatString(record.OffersOfCoverage[0].Zipcode, "", 5) : null,
                            FebICHRAZipCd = !string.IsNullOrEmpty(record.OffersOfCoverage[1].Zipcode) ? FormatString(record.OffersOfCoverage[1].Zipcode, "", 5) : null,
                            MarICHRAZipCd = !string.IsNullOrEmpty(record.OffersOfCoverage[2].Zipcode) ? FormatString(record.OffersOfCoverage[2].Zipcode, "", 5) : null,
                            AprICHRAZipCd = !string.IsNullOrEmpty(record.OffersOfCoverage[3].Zipcode) ? FormatString(record.OffersOfCoverage[3].Zipcode, "", 5) : null,
                            MayICHRAZipCd = !string.IsNullOrEmpty(record.OffersOfCoverage[4].Zipcode) ? FormatString(record.OffersOfCoverage[4].Zipcode, "", 5) : null,
                            JunICHRAZipCd = !string.IsNullOrEmpty(record.OffersOfCoverage[5].Zipcode) ? FormatString(record.OffersOfCoverage[5].Zipcode, "", 5) : null,
                            JulICHRAZipCd = !string.IsNullOrEmpty(record.OffersOfCoverage[6].Zipcode) ? FormatString(record.OffersOfCoverage[6].Zipcode, "", 5) : null,
                            AugICHRAZipCd = !string.IsNullOrEmpty(record.OffersOfCoverage[7].Zipcode) ? FormatString(record.OffersOfCoverage[7].Zipcode, "", 5) : null,
                            SepICHRAZipCd = !string.IsNullOrEmpty(record.OffersOfCoverage[8].Zipcode) ? FormatString(record.OffersOfCoverage[8].Zipcode, "", 5) : null,
                            OctICHRAZipCd = !string.IsNullOrEmpty(record.OffersOfCoverage[9].Zipcode) ? FormatString(record.OffersOfCoverage[9].Zipcode, "", 5) : null,
                            NovICHRAZipCd = !string.IsNullOrEmpty(record.OffersOfCoverage[10].Zipcode) ? FormatString(record.OffersOfCoverage[10].Zipcode, "", 5) : null,
                            DecICHRAZipCd = !string.IsNullOrEmpty(record.OffersOfCoverage[11].Zipcode) ? FormatString(record.OffersOfCoverage[11].Zipcode, "", 5) : null,
                        };
                    }

                    // Age is written only when some month offers an HRA and an age was entered.
                    if (record.OffersOfCoverage != null && record.OffersOfCoverage.Any(cover => cover != null && cover.IsOfferHra) && !string.IsNullOrEmpty(record.Age))
                    {
                        // The age text is copied as entered.
                        correction1095C.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail![j].AgeNum = record.Age;
                    }

                    // The covered-individual indicator is 1 only for a self-insured plan that has
                    // at least one covered person after filtering.
                    correction1095C.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail![j].CoveredIndividualInd = record.IsPlanSelfInsured && coveredIndividualsCount > 0 ? DigitBooleanType.Item1 : DigitBooleanType.Item0;

                    // Only create the individuals grp if the record is not marked for delete
                    if (record.RecordState != RecordState.Deleted)
                    {
                        correction1095C.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail![j].CoveredIndividualGrp = new EmployerCoveredIndividualType[coveredIndividualsCount];
                        for (int k = 0; k < coveredIndividualsCount; k++)
                        {
                            // Names are copied as entered, and the name control uses only the last
                            // name; a null last name gives an empty control.
                            correction1095C.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail![j].CoveredIndividualGrp[k] = new EmployerCoveredIndividualType()
                            {
                                CoveredIndividualName = new OtherCompletePersonNameType1
                                {
                                    PersonFirstNm = coveredIndividuals[k].FirstName,
                                    PersonLastNm = coveredIndividuals[k].LastName
                                },
                                PersonNameControlTxt = GenerateNameControlString(coveredIndividuals[k].LastName),
                            };
                            if (!string.IsNullOrEmpty(coveredIndividuals[k].Ssn))
                            {
                                correction1095C.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail![j].CoveredIndividualGrp[k].TINRequestTypeCdSpecified = true;
                                correction1095C.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail![j].CoveredIndividualGrp[k].TINRequestTypeCd = TINRequestTypeCodeType.INDIVIDUAL_TIN;
                                correction1095C.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail![j].CoveredIndividualGrp[k].Item = coveredIndividuals[k].Ssn!.FixSsn();
                            }
                            else
                            {
                                // With no SSN, the birth date fills the choice element and the TIN
                                // type is marked not specified.
                                correction1095C.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail![j].CoveredIndividualGrp[k].TINRequestTypeCdSpecified = false;
                                correction1095C.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail![j].CoveredIndividualGrp[k].Item = coveredIndividuals[k].Dob;
                            }
                            // All twelve months checked counts as all year, so a single all-year
                            // indicator is written.
                            if ((coveredIndividuals[k].IsJan && coveredIndividuals[k].IsFeb && coveredIndividuals[k].IsMar && coveredIndividuals[k].IsApr && coveredIndividuals[k].IsMay && coveredIndividuals[k].IsJun && coveredIndividuals[k].IsJul && coveredIndividuals[k].IsAug && coveredIndividuals[k].IsSep && coveredIndividuals[k].IsOct && coveredIndividuals[k].IsNov && coveredIndividuals[k].IsDec) || coveredIndividuals[k].IsAnnual)
                            {
                                correction1095C.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail![j].CoveredIndividualGrp[k].Item1 = DigitBooleanType.Item1;
                            }
                            else
                            {
                                // Every indicator holds 1 and only covered months are marked
                                // specified, so uncovered months are left out of the XML.
                                correction1095C.Form1094CUpstreamDetail[i].Form1095CUpstreamDetail![j].CoveredIndividualGrp[k].Item1 = new MonthIndGrpType
                                {
                                    JanuaryInd = DigitBooleanType.Item1,
                                    JanuaryIndSpecified = coveredIndividuals[k].IsJan,
                                    FebruaryInd = DigitBooleanType.Item1,
                                    FebruaryIndSpecified = coveredIndividuals[k].IsFeb,
                                    MarchInd = DigitBooleanType.Item1,
                                    MarchIndSpecified = coveredIndividuals[k].IsMar,
                                    AprilInd = DigitBooleanType.Item1,
                                    AprilIndSpecified = coveredIndividuals[k].IsApr,
                                    MayInd = DigitBooleanType.Item1,
                                    MayIndSpecified = coveredIndividuals[k].IsMay,
                                    JuneInd = DigitBooleanType.Item1,
                                    JuneIndSpecified = coveredIndividuals[k].IsJun,
                                    JulyInd = DigitBooleanType.Item1,
                                    JulyIndSpecified = coveredIndividuals[k].IsJul,
                                    AugustInd = DigitBooleanType.Item1,
                                    AugustIndSpecified = coveredIndividuals[k].IsAug,
                                    SeptemberInd = DigitBooleanType.Item1,
                                    SeptemberIndSpecified = coveredIndividuals[k].IsSep,
                                    OctoberInd = DigitBooleanType.Item1,
                                    OctoberIndSpecified = coveredIndividuals[k].IsOct,
                                    NovemberInd = DigitBooleanType.Item1,
                                    NovemberIndSpecified = coveredIndividuals[k].IsNov,
                                    DecemberInd = DigitBooleanType.Item1,
                                    DecemberIndSpecified = coveredIndividuals[k].IsDec,
                                };
                            }
                        }
                    }
                }
                // Equals the number of corrected records, because each one adds a 1095-C.
                correction1095C.Form1094CUpstreamDetail[i].Form1095CAttachedCnt = recordCount.ToString();
            }
            return correction1095C;
        }

        /// <summary>
        /// Reads the error file's per-record details into a map from record id to joined messages,
        /// then marks each loaded row whose RecordId is in the map. It does nothing when no error
        /// file was loaded.
        /// </summary>
        private void LoadErrors()
        {
            // Create the correction dictionary
            Dictionary<string, string> corrections = new Dictionary<string, string>();
            if (_originalErrorFile == null)
            {
                return;
            }
            foreach (TransmitterErrorDetailGrpType detail in _originalErrorFile.ACATransmitterSubmissionDetail)
            {
                // Detail 0 is compared by reference and skipped, so only per-record details add
                // errors.
                if(detail == _originalErrorFile.ACATransmitterSubmissionDetail[0])
                {
                    continue; // Skip the transmitter as there will never be an error record id.
                    // There should always be a ACATransmitterSubmissionDetail for the transmitter though.
                }

                // A record detail's Item has the form "receipt|submission|record". Only a
                // three-part value yields a record id. Any other shape files its errors under the
                // empty-string key, which no loaded record with an id will match.
                var splitRecordId = detail.Item.Split("|");
                string recordId = string.Empty;
                if(splitRecordId.Length == 3)
                {
                    // The third part is the original record id, the same value LoadAcaFiles stored
                    // as RecordId. Example: "R1|1|7" gives "7".
                    recordId = splitRecordId[2];
                }

                foreach(var error in detail.ErrorMessageDetail)
                {
                    string errorMessage = error.ErrorMessageTxt;
                    string existingErrors = string.Empty;
                    // Several messages for the same record are joined with a blank line between
                    // them. Example: "A" then "B" gives "A\n\nB".
                    bool exists = corrections.TryGetValue(recordId, out existingErrors);
                    if (string.IsNullOrEmpty(existingErrors))
                    {
                        existingErrors = errorMessage;
                    }
                    else
                    {
                        existingErrors = $"{existingErrors}\n\n{errorMessage}";
                    }
                    if (exists)
                    {
                        corrections[recordId] = existingErrors;
                    }
                    else
                    {
                        corrections.Add(recordId, existingErrors);
                    }
                }
            }

            // Go through each record and look up the error records to update those that have errors
            if (Form1095List == null)
            {
                // Without a list there is nothing to mark, and the collected errors are discarded.
                return;
            }
            // Matching is by RecordId alone, so rows from different submissions that share an id
            // get the same errors.
            foreach (Form1095Record record in Form1095List)
            {
                // A record with a null RecordId is looked up as the empty string, so it picks up
                // the errors that had no parsable record id.
                if(corrections.TryGetValue(record.RecordId ?? string.Empty, out string? error))
                {
                    // Records found in the error file are marked InitialError.
                    // GenerateAcaCorrection only takes Modified or Deleted records, so such a
                    // record is left out until it is submitted or cleared.
                    record.RecordState = RecordState.InitialError;
                    record.Errors = error ?? string.Empty;
                }
            }
        }

        /// <summary>
        /// Builds a name control: the first four letters, digits, '-' or '&amp;', uppercased.
        /// Example: "O'Brien &amp; Co" gives "OBRI"; "A&amp;B Ltd" gives "A&amp;BL". A null name
        /// gives an empty string.
        /// </summary>
        private string GenerateNameControlString(string? name)
        {
            if(name == null)
            {
                return string.Empty;
            }
            string result = string.Empty;
            for(int i = 0; i < name.Length; i++)
            {
                if (char.IsLetterOrDigit(name[i]) || (name[i] == '-') || (name[i] == '&'))
                {
                    result += name[i];
                }
                // Stops as soon as four characters are kept; skipped characters do not count
                // toward the four.
                if(result.Length == 4)
                {
                    break;
                }
            }
            return result.ToUpper();
        }

        /// <summary>
        /// Cleans free text for the XML fields. It trims the input, keeps letters, digits (when
        /// allowNum is true) and the listed symbols, collapses runs of whitespace or hyphens to one
        /// character, leaves entity escaping to the XML serializer, and stops once the result
        /// reaches maxLength. Example: "  12  Oak St.--N " with "-/ " and 35 gives "12 Oak St-N".
        /// Null or empty input gives an empty string.
        /// </summary>
        private string FormatString(string str, string allowedSymbols, int maxLength, bool allowNum = true)
        {
            if(string.IsNullOrEmpty(str))
            {
                return string.Empty;
            }
            if (allowedSymbols == null)
            {
                allowedSymbols = string.Empty;
            }
            // Trimming first means leading spaces never count toward maxLength.
            str = str.Trim();
            string fixedString = string.Empty;
            for(int i = 0; i < str.Length; i++)
            {
                // Characters that are not listed, such as '.' or ',', are dropped and do not count
                // toward maxLength. Example: "St. Louis" with " " gives "St Louis".
                if (char.IsLetter(str[i]) || (allowNum && char.IsDigit(str[i])) || allowedSymbols.Contains(str[i]))
                {
                    // Skips a whitespace character that would follow another kept whitespace
                    // character. Example: "Oak   St" gives "Oak St".
                    if(!char.IsWhiteSpace(str[i]) || (fixedString.Length > 0 && !char.IsWhiteSpace(fixedString[fixedString.Length - 1])))
                    {
                        // Skips a hyphen that would follow another kept hyphen. Example: "A--B"
                        // gives "A-B".
                        if(!(str[i] == '-') || fixedString.Length == 0 || !(fixedString[fixedString.Length - 1] == '-'))
                        {
                            if (str[i].Equals('&'))
                            {
                                fixedString += '&';
                            }
                            else if (str[i].Equals("'"))
                            {
                                fixedString += "&apos;";
                            }
                            else if (str[i].Equals('<'))
                            {
                                fixedString += '<';
                            }
                            else if (str[i].Equals('"'))
                            {
                                fixedString += '"';
                            }
                            else
                            {
                                fixedString += str[i];
                            }
                        }   
                    }
                }
                // The length test is an exact match, checked after each character is appended.
                if(fixedString.Length == maxLength)
                {
                    break;
                }
            }
            // The result can end in a space when the cut falls right after one. Example: "Ab cd"
            // with maxLength 3 gives "Ab ".
            return fixedString;
        }
        #endregion

        /// <summary>
        /// Loads the form data and any injected values into this viewmodel
        /// </summary>
        /// <param name="passed">The object passed to the PassedData field</param>
        /// <returns>Task</returns>
        public override async Task OnLoadedAsync(object passed)
        {
            try
            {
                await base.OnLoadedAsync(passed);
                ShowBusy("Loading ACA information");
                // A new list on every load, so the load commands always have a list to add to and
                // no rows from an earlier session remain.
                Form1095List = new ObservableCollection<Form1095Record>();

                // The load dialog shares this view model, so its commands fill the same fields and
                // list.
                if (App.GetIoC().GetService(typeof(HealthcareCorrectionsLoadWindow)) is HealthcareCorrectionsLoadWindow loadWindow)
                {
                    // This block runs only when the container returns a load window. Otherwise no
                    // dialog is shown and the screen opens with an empty list.
                    loadWindow.Tag = this;
                    loadWindow.DataContext = this;
                    // The dialog is owned by the main window and centered on it, so it stays in
                    // front of the correction screen.
                    loadWindow.Owner = WpfWindow!;
                    loadWindow.ShowMainWindowButton = Visibility.Collapsed;
                    loadWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                    loadWindow.SaveWindowPosition = false;
                    loadWindow.ShowMinimizeButton = false;
                    // Anything but a confirmed load closes the main window; IsLoadedCompleted is
                    // set first so the close goes ahead.
                    if (loadWindow.ShowDialog() != true)
                    {
                        IsLoadedCompleted = true;

                        // Close the window
                        await WpfWindow!.Dispatcher.InvokeAsync(WpfWindow.Close);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "Unable to load ACA Corrections Load.");
                WpfMessageBox.Show(WpfWindow, "Unable to load ACA Corrections Load.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
            }
            finally
            {
                // Runs on every path, including the early return after a cancelled load.
                HideBusy();
            }
    
        }        
    }
}
