/*
 * Maps a category row whose Name labels notes sharing its CategoryId.
 */
using WahooORM;

namespace WelraBex.Common;

public class ReleaseNotesCategories : WahooRecord
{
	[PrimaryKeyAttribute, AutoGenAttribute]
	public int CategoryId { get; set; }
	public string Name { get; set; }
}
