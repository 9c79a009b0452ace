using WahooORM;
namespace Galteza.Data.Tables
{
  
  public partial class NamedPair : WahooRecord
  {
    #region ********  PROPERTIES
    [PrimaryKey,AutoGen]
    public int NamedPairID { get; set; }
    public string SectionName { get; set; } = string.Empty;
    public string KeyName { get; set; } = string.Empty;
    /// <summary>
    /// Unlike SectionName and KeyName, NPValue has no initializer and starts as null.
    /// </summary>
    public string NPValue { get; set; }
    #endregion ********  PROPERTIES
  
  } // eof named pair
} // eof namespace
