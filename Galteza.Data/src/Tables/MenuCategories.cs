/*
 * Three categories numbered from 1, so the default value 0 matches no member.
 */
namespace Galteza.Data.Tables
{
    public enum MenuCategories
    {
        Post = 1,
        Setup = 2,
        Utilities = 3
    }
}
