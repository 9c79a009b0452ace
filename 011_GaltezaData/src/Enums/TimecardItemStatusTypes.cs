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
        Rejected = 4 
    }
}
