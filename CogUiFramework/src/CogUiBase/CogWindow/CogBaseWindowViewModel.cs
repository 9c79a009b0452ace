/*
 * Carries state shared with a CogBaseWindow: the window, its wait token, a load-complete flag and
 * a cancellation source the window cancels on close. ShowBusy and HideBusy send wait messages on
 * that token, and the default OnClosingAsync allows closing only after loading finishes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;

using System.Windows;

namespace CogUiFramework.CogUiBase.CogWindow;

public partial class CogBaseWindowViewModel : ObservableObject
{
    #region Public Properties

    public Window? WpfWindow { get; set; }

    public string WaitToken { get; set; } = string.Empty;

    public bool IsLoadedCompleted { get; set; }

    public int BindingDelay { get; set; } = 250;

    public int WindowMenuId { get; set; } = -1;

    /// <summary>
    /// Cancelled by the window when it closes.
    /// </summary>
    public CancellationTokenSource WindowCancelTokenSource { get; set; }

    public CancellationToken WindowCancelToken { get; set; }

    #endregion Public Properties

    #region Constructor

    public CogBaseWindowViewModel()
    {
        WindowCancelTokenSource = new();
        WindowCancelToken = WindowCancelTokenSource.Token;
    }

    #endregion Constructor

    #region Public Methods

    public void ShowBusy(string message)
    {
        // Invoke runs the send on the UI thread, so background work can call this.
        Application.Current.Dispatcher.Invoke(()=>
        {
            WaitMessage waitMessage = new WaitMessage() { AddWait = true, Message = message };
            WeakReferenceMessenger.Default.Send(waitMessage, WaitToken);
        });
    }

    public void HideBusy(bool All = false)
    {
        Application.Current.Dispatcher.Invoke(()=>
        {
            WaitMessage waitMessage = new WaitMessage() { AddWait = false};
            // "1" makes the window clear every stacked message.
            if(All) waitMessage.Message = "1";
            WeakReferenceMessenger.Default.Send(waitMessage, WaitToken);
        });
    }

    public virtual Task OnLoadedAsync(object? passed)
    {
        return Task.CompletedTask;
    }

    public virtual Task<bool> OnClosingAsync()
    {
        return Task.FromResult(IsLoadedCompleted);
    }

    #endregion Public Methods
}
