using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using WahooORM;

namespace Galteza.Data.Tables
{
	public partial class Budget : WahooRecord
	{
		/// <summary>
		/// This is a plain property, not an observable field, so assigning it raises no change
		/// notification.
		/// </summary>
		[PrimaryKey, AutoGen]
		public int BudgetId { get; set; }
		/// <summary>
		/// The generator strips the leading underscore, so this field becomes the public property
		/// GlAcctId; the other fields are named the same way.
		/// </summary>
		[ObservableProperty]
		private int _GlAcctId;
		[ObservableProperty]
		private DateTime _EffDate;
		/// <summary>
		/// These amounts are nullable, so null (no value) stays distinct from zero; nothing in this
		/// class derives BudgetAmt from the separate amounts.
		/// </summary>
		[ObservableProperty]
		private decimal? _LaborAmt;
		[ObservableProperty]
		private decimal? _EquipAmt;
		[ObservableProperty]
		private decimal? _MatAmt;
		[ObservableProperty]
		private decimal? _VchAmt;
		[ObservableProperty]
		private decimal? _MiscAmt;
		[ObservableProperty]
		private decimal? _BudgetAmt;
		[ObservableProperty]
		private bool _IsOriginal;
		[ObservableProperty]
		private bool _IsExpense;
		[ObservableProperty]
		private int _FinancialId;
		/// <summary>
		/// Assigning a different value through the generated LineNum property calls
		/// OnLineNumChanged.
		/// </summary>
		[ObservableProperty]
		private int? _LineNum;
		/// <summary>
		/// A plain flag with no change notification; nothing in this class assigns it.
		/// </summary>
		public bool LineNumberToChange { get; set; }
		/// <summary>
		/// Holds the most recent positive LineNum that was replaced; it is never cleared here, so
		/// it can outlive several later changes.
		/// </summary>
		public int? OldLine { get; set; }

		[ObservableProperty]
		private decimal? _T1;
		[ObservableProperty]
		private decimal? _T2;
		[ObservableProperty]
		private decimal? _T3;
		[ObservableProperty]
		private decimal? _T4;
		[ObservableProperty]
		private decimal? _T5;
		[ObservableProperty]
		private decimal? _T6;
		[ObservableProperty]
		private decimal? _T7;
		[ObservableProperty]
		private decimal? _T8;
		[ObservableProperty]
		private decimal? _T9;
		[ObservableProperty]
		private decimal? _T10;
		[ObservableProperty]
		private decimal? _T11;
		[ObservableProperty]
		private decimal? _T12;
		[ObservableProperty]
		private decimal? _T13;
		[ObservableProperty]
		private decimal? _T14;
		[ObservableProperty]
		private decimal? _T15;
		[ObservableProperty]
		private decimal? _T16;
		[ObservableProperty]
		private decimal? _T17;
		[ObservableProperty]
		private decimal? _T18;
		[ObservableProperty]
		private decimal? _T19;
		[ObservableProperty]
		private decimal? _T20;
		[ObservableProperty]
		private decimal? _T21;
		[ObservableProperty]
		private decimal? _T22;
		[ObservableProperty]
		private decimal? _T23;
		[ObservableProperty]
		private decimal? _T24;
		[ObservableProperty]
		private decimal? _T25;
		[ObservableProperty]
		private decimal? _T26;
		[ObservableProperty]
		private decimal? _T27;
		[ObservableProperty]
		private decimal? _T28;
		[ObservableProperty]
		private decimal? _T29;
		[ObservableProperty]
		private decimal? _T30;
		[ObservableProperty]
		private decimal? _T31;
		[ObservableProperty]
		private decimal? _T32;
		[ObservableProperty]
		private decimal? _T33;
		[ObservableProperty]
		private decimal? _T34;
		[ObservableProperty]
		private decimal? _T35;
		[ObservableProperty]
		private decimal? _T36;
		[ObservableProperty]
		private decimal? _T37;
		[ObservableProperty]
		private decimal? _T38;
		[ObservableProperty]
		private decimal? _T39;
		[ObservableProperty]
		private decimal? _T40;
		[ObservableProperty]
		private decimal? _T41;
		[ObservableProperty]
		private decimal? _T42;
		[ObservableProperty]
		private decimal? _T43;
		[ObservableProperty]
		private decimal? _T44;
		[ObservableProperty]
		private decimal? _T45;
		[ObservableProperty]
		private decimal? _T46;
		[ObservableProperty]
		private decimal? _T47;
		[ObservableProperty]
		private decimal? _T48;
		[ObservableProperty]
		private decimal? _T49;
		[ObservableProperty]
		private decimal? _T50;
		[ObservableProperty]
		private decimal? _T51;
		[ObservableProperty]
		private decimal? _T52;
		[ObservableProperty]
		private decimal? _T53;
		[ObservableProperty]
		private decimal? _T54;
		[ObservableProperty]
		private decimal? _T55;
		[ObservableProperty]
		private decimal? _T56;
		[ObservableProperty]
		private decimal? _T57;
		[ObservableProperty]
		private decimal? _T58;
		[ObservableProperty]
		private decimal? _T59;
		[ObservableProperty]
		private decimal? _T60;
		[ObservableProperty]
		private decimal? _T61;
		[ObservableProperty]
		private decimal? _T62;
		[ObservableProperty]
		private decimal? _T63;
		[ObservableProperty]
		private decimal? _T64;
		[ObservableProperty]
		private decimal? _T65;
		[ObservableProperty]
		private decimal? _T66;
		[ObservableProperty]
		private decimal? _T67;
		[ObservableProperty]
		private decimal? _T68;
		[ObservableProperty]
		private decimal? _T69;
		[ObservableProperty]
		private decimal? _T70;
		[ObservableProperty]
		private decimal? _T71;
		[ObservableProperty]
		private decimal? _T72;

		/// <summary>
		/// Partial hook emitted by the generator and run after LineNum changes. Example: 3 to 5
		/// sets OldLine to 3; 5 to null sets it to 5; null to 7 leaves it at 5.
		/// </summary>
		partial void OnLineNumChanged(int? oldValue, int? newValue)
		{
			// A lifted comparison: a null or non-positive old value gives false, so OldLine keeps
			// its earlier value.
			if (oldValue > 0)
				OldLine = oldValue;
		}
    }
}
