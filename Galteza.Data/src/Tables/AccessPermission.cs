namespace Galteza.Data.Tables
{
	using System;

	/// <summary>
	/// Stored as a byte, so all eight bits are used and no more flags fit.
	/// </summary>
	[Flags]
	public enum AccessPermission : byte
    {
		/// <summary>
		/// Each grant flag has a matching negating flag, for example View with NotView.
		/// </summary>
		None = 0,
        View = 1 << 0,
        Update = 1 << 1,
        Deny = 1 << 2,
        Delete = 1 << 3,
		NotView = 1 << 4,
		NotUpdate = 1 << 5,
		Allow = 1 << 6,
		NotDelete = 1 << 7,

		/// <summary>
		/// Names other code uses for the members above; each has the value of the member it means.
		/// </summary>
		NONE = None,
		Read = View,
		VIEW = View,
		Modify = Update,
		Change = Update,
		EDIT = Update,
		DELETE = Delete,
		Deny_Read = NotView,
		Deny_Modify = NotUpdate,
		Deny_Delete = NotDelete,
	}
}
