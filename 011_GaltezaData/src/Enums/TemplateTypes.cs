namespace Galteza.Data.Enums
{
	using System.ComponentModel;

	/// <summary>
	/// Numbering starts at 1, so zero matches no template type.
	/// </summary>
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
		/// <summary>
		/// Display text shortens "Equipment" to "Equ".
		/// </summary>
		[Description("Equ Capital Outlay")]
		EquipmentCapitalOutlay = 6
	}
}
