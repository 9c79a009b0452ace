using System.ComponentModel;

using Galteza.Data.Converters;

namespace Galteza.Data.Enums
{
    /// <summary>
    /// Employee Equal Employment Opportunity (EEO) job category. File 4 must be submitted if
    /// num employees is greater than or equal to 100
    /// </summary>
    public enum EeoJobCategoryEnum
    {
        /// <summary>
        /// None = 0 is the default value and means no category chosen.
        /// </summary>
        None = 0,
        OfficalsAdministrators = 1,
        Professionals = 2,
        Technicians = 3,
        ProtectiveService = 4,
        Paraprofessionals = 5,
        AdministrativeSupport = 6,
        Skilledcraft = 7,
        ServiceMaintenance = 8,

        /// <summary>
        /// Names other code uses for the members above; each has the value of the member it means.
        /// </summary>
        Skipped = None,
    }

    /// <summary>
    /// No explicit numbers are given, so the values follow declaration order from 0 and inserting a
    /// member would shift stored values.
    /// </summary>
    public enum AddressType
    {
        Payroll,

        /// <summary>
        /// This type is used for both Inventory AND Purchase orders
        /// </summary>
        Inventory,

        Payables,
        Customers,        
    }

    /// <summary>
    /// Numbering starts at 1 and each later member takes the next number, so members may only be
    /// added at the end.
    /// </summary>
    public enum DataTypesToVerify
    {
        BankTypes = 1,
        JobTypes,
        PayrollTypes,
        DeductionTypes,
        Customers,
        Vendors,
        BillCodes,
        PayrollDepartments,
        PayrollAddresses,
        BankAccounts,
        Funds,
        PayrollInformation,
        Devices,
        Drains,
        Employees,
        CallLogContacts,
        RoadNames,
        RoadSegments,
        PickListsCallCategories,
        PickListsEquSpecs,
        PickListsGarageLocations,
        PickListsMechanicClass,
        PickListsMeterTypes,
        PickListsOrdinanceDescrs,
        PickListsPMCategory,
        PickListsPMSystem,
        PickListsTownships,
        PickListsWorkOrderReason,
        InventoryCodes,
        FixedAssetCodes,
        EquipmentCodes,
        EmployeeNumber,
        PickLists,

        /// <summary>
        /// Names other code uses for the members above; each has the value of the member it means.
        /// </summary>
        None = 0,
        BankType = BankTypes,
        JobTypeCode = JobTypes,
        PayTypesCode = PayrollTypes,
        DedTypes = DeductionTypes,
        BillCode = BillCodes,
        Department = PayrollDepartments,
        Address = PayrollAddresses,
        BankAccountInfoId = BankAccounts,
        PayrollInfo = PayrollInformation,
        RoadName = RoadNames,
        CallCategories = PickListsCallCategories,
        Equspecs = PickListsEquSpecs,
        Garagelocations = PickListsGarageLocations,
        Ordinancedescrs = PickListsOrdinanceDescrs,
        Townships = PickListsTownships,
        WorkOrderReasons = PickListsWorkOrderReason,
        Inventory = InventoryCodes,
        FixedAssets = FixedAssetCodes,
        Equipment = EquipmentCodes,
    }

    public enum BankRecTransactionTypes
    {
        Unknown = 0,
        Paycheck = 1,
        DirectDeposit = 2,
        DeductionCheck = 3,
        EftpsCheck = 4,
        DirectDepositDeductionCheck = 5,
        VendorCheck = 6,
        Deposit = 7,
        Other = 8,

        /// <summary>
        /// Names the bank reconciliation uses. The six payment names take the six check types,
        /// which it totals together as payments; an undefined type is shown as Check.
        /// </summary>
        Check = Unknown,
        DisbursementJournal = Paycheck,
        PurchaseJournal = DirectDeposit,
        CashDisbursementJournal = DeductionCheck,
        InterOfficeDisbursementJournal = EftpsCheck,
        PennyLine = DirectDepositDeductionCheck,
        CreditCard = VendorCheck,
        DepositEntry = Deposit,
        GeneralJournal = Other,
    }

    /// <summary>
    /// Numbering starts at 1 and the rest follow in order, so a default value of 0 matches no type;
    /// values are stored as a byte.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum DocumentRefTypes : byte
    {
        [Description("Transaction Item")]
        Transaction = 1,
        [Description("Vendor Item")]
        Vendor,
        [Description("Payroll Item")]
        Payroll,
        [Description("Equipment Item")]
        Equipment,
        [Description("Inventory Item")]
        Inventory,
        [Description("Fixed Assets Item")]
        FixedAssets,
        [Description("Purchase Order Item")]
        PoHeader,        
        [Description("Work Order Item")]
        WorkOrder,
        [Description("Customer Item")]
        Customer,
        [Description("Human Resources Item")]
        HumanResources,
        [Description("General Ledger Item")]
        GeneralLedger,
        [Description("Journal Item")]
        Journal,
        [Description("Payroll Info Item")]
        PayrollInfo,

        /// <summary>
        /// Names other code uses for the members above; each has the value of the member it means.
        /// </summary>
        Unknown = 0,
        [Description("Transaction Item")]
        GLTransactions = Transaction,
        [Description("Vendor Item")]
        VendorId = Vendor,
        [Description("Payroll Item")]
        Employee = Payroll,
        [Description("Payroll Item")]
        PrFile = Payroll,
        [Description("Equipment Item")]
        PrimaryKey = Equipment,
        [Description("Inventory Item")]
        DocumentRefTypeInventor = Inventory,
        [Description("Fixed Assets Item")]
        FixedAsset = FixedAssets,
        [Description("Purchase Order Item")]
        PurchaseOrder = PoHeader,
        [Description("Customer Item")]
        Customers = Customer,
        [Description("Journal Item")]
        CRJ = Journal,
        [Description("Journal Item")]
        Soe = Journal,
        [Description("Transaction Item")]
        Receipts = Transaction,

        /// <summary>
        /// A driver (an employee linked to equipment): a reference type of its own.
        /// </summary>
        Driver = 14,
    }

    /// <summary>
    /// Description gives the short label users see; the explicit numbers are the stored values.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum DocumentCategoryTypes
    {
        [Description("Other")]
        Other = 0,
        [Description("Invoice")]
        Invoice = 1,
        [Description("1099")]
        Irs1099 = 2,
        [Description("W9")]
        W9 = 3, 
        [Description("Insurance")]
        Insurance = 4,
        [Description("I9")]
        IrsI9 = 5,
        [Description("W4")]
        IrsW4 = 6,
        [Description("Paystub")]
        Paystub = 7,
        [Description("Reviews")]
        Reviews = 8,
        [Description("Incidents")]
        Incidents =9,
        [Description("Drivers")]
        DriverLicense = 10,
        [Description("Physical")]
        Physical = 11,
        [Description("Warranty")]
        Warranty = 12,
        [Description("Manuals")]
        Manuals = 13,
        [Description("Receipt")]
        Receipt = 14,
        [Description("Photo")]
        Photo = 15,
        [Description("Pur Order")]
        Po = 16,
        [Description("W2")]
        IrsW2 = 17,
        [Description("Statement")]
        Statement = 18,
        [Description("Payment")]
        VendorPayment = 19,
        [Description("Request")]
        Request = 20,

        /// <summary>
        /// Names other code uses for the members above; each has the value of the member it means.
        /// </summary>
        [Description("1099")]
        Form1099 = Irs1099,
        [Description("1099")]
        Application1099 = Irs1099,
        [Description("W9")]
        W9Form = W9,
        [Description("Insurance")]
        InsurancePolicy = Insurance,
        [Description("I9")]
        I9 = IrsI9,
        [Description("I9")]
        I9Form = IrsI9,
        [Description("W4")]
        W4 = IrsW4,
        [Description("W4")]
        W4Form = IrsW4,
        [Description("Reviews")]
        Review = Reviews,
        [Description("Incidents")]
        Incident = Incidents,
        [Description("Incidents")]
        IncidentReport = Incidents,
        [Description("Drivers")]
        Driver = DriverLicense,
        [Description("Drivers")]
        DriversLicense = DriverLicense,
        [Description("Physical")]
        PhysicalExam = Physical,
        [Description("Manuals")]
        ManualOrder = Manuals,
        [Description("Manuals")]
        Manual = Manuals,
        [Description("Pur Order")]
        PurchaseOrder = Po,
        [Description("W2")]
        W2 = IrsW2,
        [Description("Statement")]
        FinancialStatement = Statement,
        [Description("Request")]
        FormalRequest = Request,

        /// <summary>
        /// Categories the document links screen offers per area that the list above lacks.
        /// </summary>
        [Description("Carry Forward Totals")]
        CarryForwardTotals = 21,
        [Description("Operation")]
        Operation = 22,
        [Description("Ownership/Lease")]
        OwnershipLease = 23,
        [Description("Appraisal")]
        Appraisal = 24,
        [Description("Employee")]
        Employee = 25,
        [Description("Application")]
        Application = 26,
        [Description("Assessments")]
        Assessments = 27,
        [Description("Background Check")]
        BackgroundCheck = 28,
        [Description("Certification")]
        Certification = 29,
        [Description("Contract")]
        Contract = 30,
        [Description("Termination")]
        Termination = 31,
        [Description("Quote")]
        Quote = 32,
        [Description("Tax Form")]
        TaxForm = 33,
    }

    /// <summary>
    /// Values follow declaration order after None = 0, so new products must be added at the end.
    /// </summary>
    public enum DravelorProducts
    {
        None = 0,
        GaltezaMunicipal,
        GaltezaHighway,
        GaltezaStateTrunkline,
        UtilAbility,

        /// <summary>
        /// Names other code uses for the members above; each has the value of the member it means.
        /// </summary>
        Unknown = None,
        Municipal = GaltezaMunicipal,
        CogMunis = GaltezaMunicipal,
        GALTEZA = GaltezaMunicipal,
        Highway = GaltezaHighway,
        CogHighway = GaltezaHighway,
        POW = GaltezaHighway,
        StateTruckline = GaltezaStateTrunkline,
        CogState = GaltezaStateTrunkline,
        KOTG = GaltezaStateTrunkline,

        /// <summary>
        /// Product codes other code tests for that no license here carries.
        /// </summary>
        CogSpare = 5,
        VelleNorV2 = 6,
    }

    public enum ContactTypes
    {
        /// <summary>
        /// Null = 0 marks no contact type, so a default value is not mistaken for Vendor or
        /// Customer.
        /// </summary>
        Null = 0,
        Vendor,
        Customer
    }
}
