/*
 * Record linking a bank account info id to an optional account id and fund id under a generated
 * key; being partial lets the MVVM toolkit generate change-notifying properties from the
 * underscore fields.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Galteza.Data.Common;
using WahooORM;

namespace Galteza.Data.Tables
{
	public partial class BankToAccountMap : WahooRecord
	{
		[PrimaryKey]
		[AutoGen]
		public int MapId { get; set; }

		[ObservableProperty]
		private int _BankAccountInfoId;

		[ObservableProperty]
		private int? _AccountId;

		[ObservableProperty]
		private int? _FundId;

		[property: WahooIgnore]
		[ObservableProperty]
		private GLAccts _GlAccount;

		[property: WahooIgnore]
		[ObservableProperty]
		private Funds _LinkedFund;

		[property: WahooIgnore]
		[ObservableProperty]
		private SynchronizedObservableCollection<GLAccts> _AccountsList;

		[property: WahooIgnore]
		[ObservableProperty]
		private FilterSettings _Filters;
	}
}
