namespace Galteza.Data.Enums
{
    /// <summary>
    /// Unknown = 0 is the default value of an unset field.
    /// </summary>
    public enum TimecardItemStatusTypes
    { 
        Unknown = 0, 
        Approved = 1, 
        Entered = 2,
        Imported = 3, 
        Rejected = 4,

        /// <summary>
        /// Names other code uses for the members above; each has the value of the member it means.
        /// </summary>
        None = Unknown,
        Accepted = Approved,
        Pending = Entered,
    }
}
