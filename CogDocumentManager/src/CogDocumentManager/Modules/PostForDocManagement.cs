/*
 * Wraps a Post row with observable Id, Code, Name and RefDate for binding; Name starts as an empty
 * string, not null.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Galteza.Data.Tables;

namespace CogDocumentManager.Modules
{
    public partial class PostForDocManagement : Post
    {
        [ObservableProperty]
        int? _id;

        [ObservableProperty]
        string _code;

        [ObservableProperty]
        string _name = string.Empty;

        [ObservableProperty]
        DateTime _refDate;
    }
}
