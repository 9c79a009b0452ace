namespace Galteza.Data.Tables
{
	/// <summary>
	/// Zero turns searching off; the other members pick which segment the search starts from.
	/// </summary>
	public enum AccountSearchMode
	{
		DoNotSearch = 0,
		StartWithFirstSegment = 1,
		StartWithLastSegment = 2,
		StartWithSpecificSegment = 3,
		UseFirstLastSegment = 4,

		/// <summary>
		/// Names other code uses for the members above; each has the value of the member it means.
		/// </summary>
		CustomSegment = StartWithSpecificSegment,
		SharedAcct1AutoComplete = StartWithSpecificSegment,
		Search = StartWithFirstSegment,
		Alpha = StartWithFirstSegment,
		Locator = StartWithFirstSegment,
		PickValidAccountNumber = StartWithFirstSegment,
		AllAccounts = StartWithFirstSegment,
	}
}
