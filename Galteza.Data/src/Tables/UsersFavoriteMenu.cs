/*
 * Holds one favorite menu entry per user. The key and identifier properties are plain, and only
 * the sort order raises change notifications.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Galteza.Data.Tables;
using WahooORM;

namespace Galteza.Data.Tables
{
    public partial class UsersFavoriteMenu : WahooRecord
    {
        [PrimaryKey]
        [AutoGen]
        public int FavMenuItemPk { get; set; }

        public int FavMenuItemIdentifier { get; set; }

        public int UserIdentifier { get; set; }

        [ObservableProperty]
        private int _userSortOrder;
    }
}
