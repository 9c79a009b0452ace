namespace WelraBex.Modules.Inventory;

/// <summary>
/// The maintenance window states (CogMaintBaseViewModel.State): "New" while a record is being
/// added, "Search" otherwise.
/// </summary>
public static class BaseWindowValues
{
    public const string New = "New";
    public const string Search = "Search";
}
