/*
 * Flat read-only record for WahooORM that repeats the ServiceCall columns except CurrentState and
 * WorkerEmailAddress, all as plain auto-properties. Beside them it adds name columns for the
 * assigned and completing workers, code and name columns for each category slot, a service contact
 * and address block, and the creator's name. It has no change notification and no key attribute.
 */
using WahooORM;

namespace Galteza.Data.Tables;

public class ServiceCallsView : WahooRecord
{
	/// <summary>
	/// This is a plain int here, with no PrimaryKey or AutoGen marker as on ServiceCall.
	/// </summary>
	public int ServiceCallId { get; set; }
	public int? AssignedToWorkerId { get; set; }
	public int? Catagory1Id { get; set; }
	public int? Catagory2Id { get; set; }
	public int? Catagory3Id { get; set; }
	public string? AccountNumber { get; set; }
	public int? Status { get; set; }
	public DateTime? CreateDate { get; set; }
	public int? CreateBy { get; set; }
	public int? Source { get; set; }
	public bool? ReplyRequested { get; set; }
	public string? ContactPhone { get; set; }
	public string? ContactEmail { get; set; }
	public string? Description { get; set; }
	public int? Priority { get; set; }
	public string? Notes { get; set; }
	public bool? ProblemResolved { get; set; }
	public int? CompletedBy { get; set; }
	public DateTime? CompletedDate { get; set; }
	public string? ContactName { get; set; }
	/// <summary>
	/// These worker names pair with AssignedToWorkerId and CompletedBy and are split into last and
	/// first parts.
	/// </summary>
	public string? AssignedToWorkersLastName { get; set; }
	public string? AssignedToWorkersFirstName { get; set; }
	public string? CompletedByWorkersLastName { get; set; }
	public string? CompletedByWorkersFirstName { get; set; }
	/// <summary>
	/// The category ids keep the Catagory spelling, while these code and name columns use Category.
	/// </summary>
	public string? Category1CategoriesCode { get; set; }
	public string? Category1CategoriesName { get; set; }
	public string? Category2CategoriesCode { get; set; }
	public string? Category2CategoriesName { get; set; }
	public string? Category3CategoriesCode { get; set; }
	public string? Category3CategoriesName { get; set; }
	/// <summary>
	/// These service contact and address fields have no counterpart on ServiceCall.
	/// </summary>
	public string? ServiceLastName { get; set; }
	public string? ServiceFirstName { get; set; }
	public string? ServiceAddressLine1 { get; set; }
	public string? ServiceAddressLine2 { get; set; }
	public string? ServiceCity { get; set; }
	public string? ServiceState { get; set; }
	public string? ServiceZipCode { get; set; }
	public string? ServicePhoneNumber { get; set; }
	public string? ServiceFaxNumber { get; set; }
	public string? ServiceEmailAddress { get; set; }
	public string? CreateByName { get; set; }
}
