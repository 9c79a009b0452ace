using System;
using WahooORM;

namespace WelraBex.Common;

/// <summary>
/// Notes with a null ReleaseDate are never listed; CategoryId picks the group.
/// </summary>
public class ReleaseNotes : WahooRecord
{
	[PrimaryKeyAttribute, AutoGenAttribute]
	public int ReleaseNoteId { get; set; }
	public int? ProductId { get; set; }
	public int? CategoryId { get; set; }
	public DateTime? EnterDate { get; set; }
	public string EnterBy { get; set; }
	public DateTime? ReleaseDate { get; set; }
	public string Note { get; set; }
}
