/*
 * Tracks, for one employee row, whether the currently selected supervisor is linked to that
 * employee as primary (type 1) or secondary (type 2), using the link rows in the employee's own
 * SupervisorTable. Primary and Secondary read those rows through GetLink and write them through
 * SetLink, keyed by SelectedSuperId. Each write reruns Validate, which refreshes HasErrors,
 * HasWarnings and ErrorMessage. SelectedSuperId must be set before either flag means anything.
 */
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using Galteza.Data.Tables;

namespace WelraBex.Modules.Payroll;

public partial class SupervisorToEmployee : PrFile
{

	/// <summary>
	/// Changing the selected supervisor changes which link row both flags read, so both are
	/// re-announced.
	/// </summary>
	[ObservableProperty]
	[NotifyPropertyChangedFor(nameof(Primary), nameof(Secondary))]
	private int? _selectedSuperId;

	/// <summary>
	/// This starts true and stays true until Validate first runs and resets it.
	/// </summary>
	[ObservableProperty] private bool _hasErrors = true;
	[ObservableProperty] private bool _hasWarnings;
	[ObservableProperty] private string _errorMessage = string.Empty;



	public bool Primary
	{
		get => GetLink(1);
		set
		{
			SetLink(value, 1);
			OnPropertyChanged(nameof(Primary));
			// One link row holds one type, so setting either flag can flip the other; for example,
			// setting Secondary on a type 1 row makes it type 2, and Primary then reads false.
			OnPropertyChanged(nameof(Secondary));
			Validate();
		}
	}

	public bool Secondary
	{
		get => GetLink(2);
		set
		{
			SetLink(value, 2);
			OnPropertyChanged(nameof(Secondary));
			OnPropertyChanged(nameof(Primary));
			Validate();
		}
	}

	public void Validate()
	{
		HasErrors = false;
		HasWarnings = false;
		ErrorMessage = string.Empty;
		if (!SelectedSuperId.HasValue)
			return;
		if (SupervisorTable is null)
			return;
		// Primary links are counted across all of this employee's rows, whichever supervisor they
		// name.
		var count = SupervisorTable.Rows.Count(ct => ct.SupervisorType == 1);
        if (count > 1)
        {
            HasErrors = true;
            ErrorMessage = "More than one primary supervisor";
            return;
        }

		if (SupervisorTable.Rows.Count(ct => ct.SupervisorId == SelectedSuperId) > 1)
		{
			HasErrors = true;
			ErrorMessage = "Multiple supervisor records found";
			return;
		}

		if (SupervisorTable.Rows.Count == 0)
		{
			HasWarnings= true;
			ErrorMessage = "No supervisor selected at all";
			return;
		}
        if (count==0)
        {
	        HasWarnings = true;
            ErrorMessage = "No primary supervisor selected";
        }
        
    }

	/// <summary>
	/// Only the first row for the selected supervisor is considered: true overwrites its type, and
	/// false deletes it whatever its type.
	/// </summary>
	private void SetLink(bool value, int linkType)
	{
		if (!SelectedSuperId.HasValue)
			return;
		if (SupervisorTable is null)
			return;
		var link = SupervisorTable.Rows.FirstOrDefault(fd => fd.SupervisorId==SelectedSuperId);
		// When no row exists, false does nothing and true adds a new link for this employee.
		if (link is null)
		{
			if (!value)
				return;
			var newRow = SupervisorTable.NewRow(true);
			newRow!.SupervisorId = SelectedSuperId.GetValueOrDefault();
			newRow.EmployeeId = PrFileId;
			newRow.SupervisorType =  linkType;
		}
		else
			if (value)
				link.SupervisorType = linkType;
			else
				SupervisorTable.DeleteRow(link);
	}

	private bool GetLink(int linkType)
	{
		if (!SelectedSuperId.HasValue)
			return false;
        var link = SupervisorTable?.Rows.FirstOrDefault(fd => fd.SupervisorId== SelectedSuperId && fd.SupervisorType == linkType);
        return link is not null;
    }
}
