/*
 * Carries one message about a time-card entry: its text, the entry's id and a numeric code. The
 * code enum numbers each condition and then adds second names that reuse those numbers. In that
 * second block only FuelNotAllowed (206) and InventoryPriceZeroOrNegative (404) bring new values.
 * The id and code are fixed by the constructor, while the text stays settable.
 */
namespace Galteza.Data.CustomData;

public class MessageInfo
{
    public enum MessageCode
    {
        /// <summary>
        /// Names that share a value are the same constant. A switch cannot list both
        /// TimecardRejected and TimecardIsRejected as cases, and ToString on such a value may print
        /// either name, so compare by value and not by the printed name.
        /// </summary>
        TemplateMismatchError = 101,
        TimecardHoursWarning = 102,
        EquipmentCodeNotFoundError = 201,
        EquipmentExpenseAccountNotFoundError = 202,
        EquipmentCapitalOutlayExpenseAccountNotFoundError = 203,
        EquipmentDisposed = 204,
        EquipmentFuelAccountNotFoundError = 205,
        InventoryCodeNotFoundError = 301,
        InventoryRateWarning = 401,
        InventoryPriceNotFound = 402,
        InvalidInventoryItem = 403,
        AccountNotFoundError = 501,
        AccountNumberNotSetError = 502,
        EmployeeNotFoundError = 601,
        ExtraRateNotSpecifiedError = 701,
        TimeCardTemplateMissingError = 801,
        PersonalAccountNumberNotFoundError = 901,
        PersonalCodeNotFoundError = 902,
        AccountPayCodeNotFoundError = 903,
        WorkOrderNumberNotFoundError = 1000,
        WorkOrderLineNumberNotFoundError = 1001,
        JobTypeIsRetired = 1100,
        TimecardNotApproved = 1200,
        TimecardRejected = 1300,
        // Names the MyWork import uses for the codes above (same values), and its own codes.
        MessageCode102 = TimecardHoursWarning,
        MessageCode601 = EmployeeNotFoundError,
        EquipmentCodeNotFound = EquipmentCodeNotFoundError,
        DFEAccountNotFound = EquipmentExpenseAccountNotFoundError,
        /// <summary>
        /// NoDFEFound and DFEAccountNotFound are both 202, so a test for either one also matches
        /// EquipmentExpenseAccountNotFoundError.
        /// </summary>
        NoDFEFound = EquipmentExpenseAccountNotFoundError,
        NoCapitalOutlayAccountFound = EquipmentCapitalOutlayExpenseAccountNotFoundError,
        FuelNotAllowed = 206,
        InventoryNotFound = InventoryCodeNotFoundError,
        InventoryCodeNotFound = InventoryCodeNotFoundError,
        InventoryPriceZeroOrNegative = 404,
        TimeCardTemplateNoAccount = AccountNotFoundError,
        TimeCardTemplateNoAccountNumber = AccountNumberNotSetError,
        ExtraRateAmountNotFound = ExtraRateNotSpecifiedError,
        TCTemplateNotFound = TimeCardTemplateMissingError,
        PersonalPayCodeAccountNotSet = PersonalAccountNumberNotFoundError,
        PersonalPayCodeNotFound = PersonalCodeNotFoundError,
        PayrollTypeNotFound = AccountPayCodeNotFoundError,
        WORefNotFound = WorkOrderNumberNotFoundError,
        WOLineMatchNotFound = WorkOrderLineNumberNotFoundError,
        JobCodeRetired = JobTypeIsRetired,
        TimecardIsRejected = TimecardRejected,
    }
    public string Message { get; set; }
    public int TimeCardEntryId { get; }
    public MessageCode MessageNumber { get; }

    public MessageInfo(string message, int timeCardEntryId, MessageCode messageNumber)
    {
        MessageNumber = messageNumber;
        Message = message;
        TimeCardEntryId = timeCardEntryId;
    }
}
