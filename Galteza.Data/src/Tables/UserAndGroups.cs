/*
 * Stores one user-to-group link per row: a user id, a group id and its own generated key.
 */
using WahooORM;

namespace Galteza.Data.Tables;

public partial class UserAndGroups : WahooRecord
{
    /// <summary>
    /// Primary key
    /// </summary>
    [PrimaryKey, AutoGen]
    public int UserAndGroupsId { get; set; }

    public int FKUserId { get; set; }

    public int FKUserGroupId { get; set; }

}
