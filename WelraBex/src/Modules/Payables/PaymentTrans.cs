/*
 * WahooORM record for one vendor payment transaction: it holds payment, invoice and voucher
 * details plus vendor address and contact fields, with no behaviour beyond settable properties.
 */
using System;
using WahooORM;

namespace WelraBex.Modules.Payables;

/// <summary>
/// WahooORM class to export vendor payment transactions
/// </summary>
public class PaymentTrans : WahooRecord
{
	public decimal? Amount { get; set; }
	public string? CheckNbr { get; set; }
	public string? Description { get; set; }
	public int? SOEControlNbr { get; set; }
    public decimal? DscAmount { get; set; }
    public decimal? InvAmount { get; set; }
	public string? InvoiceNbr { get; set; }
	public DateTime? InvoiceDate { get; set; }
	/// <summary>
	/// EffDate and JrnlNbr are non-nullable, so an unset value reads as DateTime.MinValue and zero
	/// rather than null.
	/// </summary>
	public DateTime EffDate { get; set; }
	public int JrnlNbr { get; set; }
	public string? PaymentType { get; set; }
	public string? VndCode { get; set; }
	public string? VndEmail { get; set; }
	public string? VndName { get; set; }
	public string? VndAddr1 { get; set; }
	public string? VndAddr2 { get; set; }
	public string? VndCity { get; set; }
	public string? VndFax { get; set; }
	public string? VndPhone { get; set; }
	public string? VndState { get; set; }
	public string? VndZip { get; set; }
	public string? VoucherNbr { get; set; }
	public int? VendFileId { get; set; }
	public int? VendHistID { get; set; }

	/// <summary>
	/// Public parameterless constructor, so an empty record can be created first and its properties
	/// set afterwards.
	/// </summary>
	public PaymentTrans() {
	}
}
