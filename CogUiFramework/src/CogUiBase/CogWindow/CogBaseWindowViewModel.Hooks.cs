namespace CogUiFramework.CogUiBase.CogWindow;

/// <summary>
/// LoadWindow and CanCloseWindow are the older names of the load and close hooks; by default they
/// run OnLoadedAsync and OnClosingAsync.
/// </summary>
public partial class CogBaseWindowViewModel
{
    public virtual Task LoadWindow(object? passed)
    {
        return OnLoadedAsync(passed);
    }

    public virtual Task<bool> CanCloseWindow()
    {
        return OnClosingAsync();
    }
}
