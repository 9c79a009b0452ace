/*
 * Code-behind that passes date-picker changes and window closing to the view model given to the
 * constructor. A date change clears the loaded timecards, but only after the page has loaded, so
 * values set while the window is being built clear nothing. With the parameterless constructor the
 * view model stays null, so both handlers do nothing.
 */
using System.Windows;
using System.Windows.Controls;
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.CogWindow;
using WelraBex.Common;
using Syncfusion.Windows.Controls.Layout;

namespace WelraBex.Modules.Payroll;

public partial class UnimportTimecardWindow : CogBaseWindow
{
	protected readonly UnimportTimecardViewModel UnimportTimecardViewModel;
	private bool _isLoaded;

	public UnimportTimecardWindow(UnimportTimecardViewModel vm) : base(vm)
	{
		DataContext = vm;
		this.UnimportTimecardViewModel = vm;
		InitializeComponent();
	}

	public UnimportTimecardWindow()
	{
		InitializeComponent();
	}

	private void Page_Loaded(object sender, RoutedEventArgs e)
	{
		_isLoaded = true;
	}

	private void dtedit_DateTimeChanged(DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
	{
		// Changes that arrive before Page_Loaded are ignored, and so is a null new date, which
		// leaves the timecards in place.
		if (!_isLoaded || e.NewValue == null) return;
		this.UnimportTimecardViewModel?.ClearTimecards();
	}

	private void pageRoot_Closing(object sender, System.ComponentModel.CancelEventArgs e)
	{
		UnimportTimecardViewModel?.WindowClosing();
	}
}
