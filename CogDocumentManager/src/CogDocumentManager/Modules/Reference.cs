/*
 * Observable id, code and name, with both strings starting empty rather than null.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace CogDocumentManager.Modules;

public partial class Reference : ObservableObject
{
    [ObservableProperty]
    private int id;

    [ObservableProperty]
    private string code = string.Empty;

    [ObservableProperty]
    private string name = string.Empty;
}
