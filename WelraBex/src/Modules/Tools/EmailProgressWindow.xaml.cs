/*
 * Code-behind that hands the window to its view model through Initialize and, once the window has
 * loaded, passes its Tag to the view model's OnLoadedAsync.
 */
using System;
using System.Windows;
using CogUiFramework.CogUiBase.CogWindow;


namespace WelraBex.Modules.Tools;

/// <summary>
/// Interaction logic for EmailProgressWindow.xaml
/// </summary>
public partial class EmailProgressWindow
{
    protected EmailProgressViewModel? EmailProgViewModel;

    public EmailProgressWindow(EmailProgressViewModel vm): base(vm)
    {
        DataContext = vm;
        this.EmailProgViewModel = vm;
        InitializeComponent();
        EmailProgViewModel.Initialize(this);
    }

    public EmailProgressWindow()
    {
        InitializeComponent();
        EmailProgViewModel?.Initialize(this);
        
    }  


    /// <summary>
    /// Async void lets the load handler await. With the parameterless constructor no view model is
    /// set, so nothing runs.
    /// </summary>
    private async void Window_Loaded(object sender, RoutedEventArgs e)
    {
        if (EmailProgViewModel != null)
            await EmailProgViewModel.OnLoadedAsync(Tag);
    }
    
}
