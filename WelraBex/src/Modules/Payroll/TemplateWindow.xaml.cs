/*
 * Window code-behind that passes two kinds of user action to its TemplatesViewModel. Clearing the
 * editable text box removes the selected account from the current item. Selecting the Active or
 * Inactive tree node first awaits a modification check and then rebuilds the template tree,
 * passing 1 or 0. The parameterless constructor leaves the view model null, so both handlers then
 * do nothing.
 */
using System.Windows.Controls;
using CogUiFramework.CogUiBase.CogWindow;
using Syncfusion.Windows.Tools.Controls;

namespace WelraBex.Modules.Payroll;

/// <summary>
/// Interaction logic for TemplateWindow.xaml
/// </summary>
public partial class TemplateWindow : CogBaseWindow
{
	#region Declarations

	protected readonly TemplatesViewModel TemplateViewModel;

	#endregion

	#region Public Constructor

	public TemplateWindow(TemplatesViewModel vm) : base(vm)
	{
		DataContext = vm;
		TemplateViewModel = vm;
		InitializeComponent();
	}

	public TemplateWindow()
	{
		InitializeComponent();
	}

	#endregion

	#region Private Methods

	private void PART_EditableTextBox_TextChanged(object sender, TextChangedEventArgs e)
	{
		//  is this object empty
		if (string.IsNullOrEmpty((sender as TextBox)?.Text))
		{
			TemplateViewModel?.RemoveSelectedAccountFromItem();
		}
	}

	/// <summary>
	/// is invoked whenever the tree selection changes
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
	private void TreeTab_SelectedItemChangedEvent(object sender, SelectedItemChangedEventArgs e)
	{
		if (TemplateViewModel is null)
			return;

		// Active reacts only when something was selected before, so an initial selection does not
		// trigger it. The task is discarded, so the handler returns before the check and rebuild
		// finish.
		if (string.Equals((e.NewSelectedItem as System.Windows.FrameworkElement)?.Name, "Active") && (e.OldSelectedItem is not null))
			_ = TreeTab_SelectedItemInternalAsync(1);
		else if (string.Equals((e.NewSelectedItem as System.Windows.FrameworkElement)?.Name, "Inactive"))
			_ = TreeTab_SelectedItemInternalAsync(0);
	}

	/// <summary>
	/// The rebuild runs only after CheckForModifications completes. Any exception from either step
	/// is caught here, because the discarded task has no caller to observe it.
	/// </summary>
	private async Task TreeTab_SelectedItemInternalAsync(int value)
	{
		try
		{
			if (TemplateViewModel is null)
				return;

			await TemplateViewModel.CheckForModifications(value);

			TemplateViewModel.RebuildTemplateTree(value);
		}
		catch
		{
			// ignored
		}
	}

	#endregion
}
