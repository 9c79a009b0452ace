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
        ServiceMaintenance = 8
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
        PickLists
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
        Other = 8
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
        PayrollInfo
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
        Request = 20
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
        UtilAbility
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
