/*
 * Seven template kinds numbered 1 to 7, plus many extra names that alias the first six, each alias
 * repeating the Description of the member it equals. Unlike the other described enums here, this
 * one carries no TypeConverter attribute. No member is 0, so default(TemplateTypes) matches no
 * named member.
 */
namespace Galteza.Data.Enums
{
	using System.ComponentModel;

	public enum TemplateTypes
    {
		[Description("Account")]
        Account = 1,
		[Description("Work Order")]
		WorkOrder = 2,
		[Description("Direct Equipment")]
		DirectEquipment = 3,
		[Description("Personal")]
		Personal = 4,
		[Description("Direct Inventory")]
		DirectInventory = 5,
		[Description("Equ Capital Outlay")]
		EquipmentCapitalOutlay = 6,

        /// <summary>
        /// Names other code uses for the members above; each has the value of the member it means.
        /// </summary>
        [Description("Account")]
        Items = Account,
        /// <summary>
        /// Enum.ToString and Enum.GetName may return any one of the names that share a value.
        /// Copying the Description onto each alias keeps the text for value 1 the same whichever
        /// name is picked.
        /// </summary>
        [Description("Account")]
        Template = Account,
        [Description("Account")]
        Pay = Account,
        [Description("Work Order")]
        Work = WorkOrder,
        [Description("Work Order")]
        Job = WorkOrder,
        [Description("Work Order")]
        Expense = WorkOrder,
        [Description("Direct Equipment")]
        Direct = DirectEquipment,
        [Description("Direct Equipment")]
        Equipment = DirectEquipment,
        [Description("Direct Equipment")]
        PurchaseEquipment = DirectEquipment,
        [Description("Personal")]
        Training = Personal,
        [Description("Personal")]
        Reimbursement = Personal,
        [Description("Direct Inventory")]
        Inventory = DirectInventory,
        [Description("Direct Inventory")]
        OtherInventory = DirectInventory,
        [Description("Direct Inventory")]
        InventoryPart = DirectInventory,
        [Description("Equ Capital Outlay")]
        Capital = EquipmentCapitalOutlay,
        [Description("Equ Capital Outlay")]
        CapitalOutlay = EquipmentCapitalOutlay,
        [Description("Equ Capital Outlay")]
        Ecocash = EquipmentCapitalOutlay,
        /// <summary>
        /// This is the last alias; MechanicTime below takes 7 explicitly, one past
        /// EquipmentCapitalOutlay.
        /// </summary>
        [Description("Equ Capital Outlay")]
        MaterialEquipment = EquipmentCapitalOutlay,

        /// <summary>
        /// Mechanic time: equipment time with a type of its own.
        /// </summary>
        [Description("Mechanic Time")]
        MechanicTime = 7,
	}
}
