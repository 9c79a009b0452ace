/*
 * Renumbers the journals of one source of entry (SOE) so that they run without gaps from a chosen
 * starting number. On load it checks security rights, configures both tables and fills SoeList
 * with GLSOE rows for a fixed set of SOE codes. The squeeze command reads the distinct journal
 * numbers at or above the start and renames each out-of-sequence one through the
 * ChangeJournalNumbers procedure. It then updates LastJrnlNbrUsed, all inside one transaction. If
 * anything changed, the program is shut down afterwards.
 */
using CogUiFramework.CogUiBase.WpfMessageBox;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using Microsoft.Extensions.Logging;

using Galteza.Data.Tables;

using WelraBex.Common;
using System.Windows;


using SharedCode;

using WahooORM;

namespace WelraBex.Modules.GeneralLedger;

public partial class SqueezeJournalNumbersViewModel:GaltezaBaseViewModel
{
	public WahooTable<GLSOE> SoeList { get; }=new();

	/// <summary>
	/// Reused by each squeeze run; one distinct JrnlNbr per row, in ascending order.
	/// </summary>
	private readonly WahooTable<JrnlList> _journalList=[];

	private readonly ILogger<SqueezeJournalNumbersViewModel>? _logger;

	[ObservableProperty]
	public partial GLSOE? SelectedSoe { get; set; }

	/// <summary>
	/// Lower bound of the renumbering; journals below it are left untouched.
	/// </summary>
	[ObservableProperty]
	public partial int? Startingjrnlnbr { get; set; }

	/// <summary>
	/// Constructor
	/// </summary>
	public SqueezeJournalNumbersViewModel():base()
	{ }

	public SqueezeJournalNumbersViewModel(ILogger<SqueezeJournalNumbersViewModel> logger):this()
	{
		_logger=logger;
	}

	[RelayCommand]
	private void Cancel()
	{
		WpfWindow!.Close();
	}

	[RelayCommand]
	private async Task SqueezeJournalNumbersAsync()
	{
		// Both an SOE and a start number are required before anything is queried.
		if(SelectedSoe is null||!Startingjrnlnbr.HasValue)
		{
			WpfMessageBox.Show(WpfWindow,"Select a source of entry and a starting journal number.","Squeeze Journal Numbers",MessageBoxButton.OK,MessageBoxImage.Warning);
			return;
		}
		if(WpfMessageBox.Show(WpfWindow,$"The journal numbers for SOE:{SelectedSoe.SOE} will be squeezed together starting with journal number {Startingjrnlnbr}. Do you wish to continue?","Squeeze Journal Numbers ",MessageBoxButton.YesNo,MessageBoxImage.Question)==
			MessageBoxResult.No)
		{
			return;
		}

		try
		{
			ShowBusy("Squeezing Journals");
			// Single quotes in the SOE are doubled so the value fits inside the quoted SQL
			// literal.
			await _journalList.PrepareWahooQueryAndReadResults($"select distinct(JrnlNbr) from gltrans where soe = '{SelectedSoe.SOE?.Replace("'","''")}' and jrnlnbr >= {Startingjrnlnbr} order by jrnlnbr","Gltrans");

			// Without rows there is nothing to renumber, so no transaction is begun.
			if(_journalList.Rows.Count<=0)
			{
				HideBusy();
				WpfMessageBox.Show(WpfWindow," We did not find any journals needing to be squeezed.",
					" Squeeze Journal Numbers", MessageBoxButton.OK,MessageBoxImage.Information);
				return;
			}
		}
		catch(Exception err)
		{
			HideBusy(true);
			WpfMessageBox.Show(WpfWindow,
				"There was an issue finding the journals. Please try again.",
				"Squeeze Journal Numbers Error",MessageBoxButton.OK,MessageBoxImage.Error,exception: err);
			return;
		}

		var totalchanged = 0;
		var transid = 0;
		try
		{
			// Each row in ascending order takes the next consecutive number. Example: start 100
			// and journals 100, 103, 107 give 100 unchanged, 103→101 and 107→102.
			var nextjrnlnbr = Startingjrnlnbr!.Value;
			//Start transaction
			transid=await WahooConnection.TransactionMaintAsync(0,TransactionActionEnum.Begin);
			foreach(var journal in _journalList.Rows)
			{
				// A journal already at its target number needs no procedure call.
				if(journal.JrnlNbr!=nextjrnlnbr)
				{
					var result=await WahooConnection.ExecuteScalerAsync<int>(
						$"[dbo].[ChangeJournalNumbers] '{SelectedSoe.SOE?.Replace("'","''")}',{journal.JrnlNbr},{nextjrnlnbr}",transid);
					totalchanged++;
					// A nonzero scalar from the procedure counts as failure and rolls back every
					// change made so far.
					if(result!=0)
					{
						await WahooConnection.TransactionMaintAsync(transid,TransactionActionEnum.Rollback);
						HideBusy(true);
						WpfMessageBox.Show(WpfWindow,$"There was a problem changing journal number {SelectedSoe.SOE}:{journal.JrnlNbr} to {nextjrnlnbr}",
							"Squeeze Journal Numbers Error",MessageBoxButton.OK,MessageBoxImage.Error);
						return;
					}
				}
				nextjrnlnbr++;
			}
			// The loop leaves the counter one past the last number assigned; in the example 103
			// becomes 102.
			nextjrnlnbr--;



			//Update GLSOE.LastJrnlNbrUsed
			if(totalchanged!=0)
			{

				// Runs only when at least one journal was renumbered, inside the same transaction
				// as the renames.
				await WahooConnection.ExecuteNonQueryAsync(
					$"UPDATE [GLSOE] SET [LastJrnlNbrUsed] = {nextjrnlnbr} WHERE SOE='{SelectedSoe.SOE?.Replace("'","''")}'",transid);

			}
			//Commit transactions
			await WahooConnection.TransactionMaintAsync(transid,TransactionActionEnum.Commit);
		}
		catch(Exception err)
		{
			//Rollback Transactions
			await WahooConnection.TransactionMaintAsync(transid,TransactionActionEnum.Rollback);
			HideBusy(true);
			WpfMessageBox.Show(WpfWindow,
				"There was an issue squeezing the journals. Please try again.",
				"Squeeze Journal Numbers Error",MessageBoxButton.OK,MessageBoxImage.Error,exception: err);
			return;
		}
		// The program closes only after a successful commit that changed at least one journal.
		if(totalchanged!=0)
		{
			ShutdownProgram(WpfWindow,"WelraBex needs to close in order to finish squeezing the journals.",
				"WelraBex",true);
		}
		else
		{
			WpfMessageBox.Show(WpfWindow,"No journals required squeezing.", "Squeeze Journal Numbers", MessageBoxButton.OK, MessageBoxImage.Information);

		}
		HideBusy();
	}

	public override async Task OnLoadedAsync(object? passed)
	{
		try
		{

			await base.OnLoadedAsync(passed);
			RefreshUserSecurityRights(MenuId.SqueezeJournalNumbers);

			WahooTableConfiguration(SoeList);
			WahooTableConfiguration(_journalList);


			// Only SOE codes from this fixed list are offered for selection.
			await SoeList.PrepareWahooQueryAndReadResults(
				"select * from GLSOE where soe IN ('AP', 'BF', 'CE', 'FB', 'INV', 'PR', 'TV','GLJ','GJ','LBR','MTL','FA1','VCH','RJ')");
		}
		catch(Exception err)
		{
			_logger?.LogError(err,"Unable to load Squeeze Journal Numbers.");
			WpfMessageBox.Show(WpfWindow, "Unable to load Squeeze Journal Numbers.", "Load Error",
				MessageBoxButton.OK, MessageBoxImage.Error, exception: err);
			// Load is marked complete before the window closes after a failed load.
			IsLoadedCompleted=true;
			WpfWindow!.Close();
		}
	}
}
