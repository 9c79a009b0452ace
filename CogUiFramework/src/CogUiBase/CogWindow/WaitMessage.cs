namespace CogUiFramework.CogUiBase.CogWindow;

public class WaitMessage
{
    /// <summary>
    /// True pushes Message onto the wait stack. False pops the top message.
    /// </summary>
    public bool AddWait { get; set; }

    /// <summary>
    /// The message to display while the indicator is displayed.
    /// </summary>
    public string Message { get; set; } = string.Empty;
}
