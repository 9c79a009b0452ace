/*
 * Holds one transaction row as a record whose properties are generated from the private fields by
 * the toolkit's ObservableProperty source generator. Two computed properties sit on top of the
 * stored values. DisplayAccount joins the eight account segments using the user's delimiter
 * settings, and Payee picks one code field based on SOE. Each Acct field and the SOE field declare
 * NotifyPropertyChangedFor, so setting them raises change notifications for the computed property
 * that reads them. ToString returns DisplayAccount, so the record's text form is the formatted
 * account.
 */
using System;
using System.ComponentModel.DataAnnotations;
using WahooORM;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Galteza.Data.Tables
{
    public partial class TransData : WahooRecord
    {
        #region Observable Properties

        /// <summary>
        /// Acct1 through Acct8 are the ordered account segments. Each one notifies DisplayAccount,
        /// so bound views refresh the combined account when any single segment is set. Acct1 alone
        /// starts as an empty string, and the other seven start as null until assigned.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(DisplayAccount))]
        private string _acct1 = string.Empty;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(DisplayAccount))]
        private string _acct2;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(DisplayAccount))]
        private string _acct3;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(DisplayAccount))]
        private string _acct4;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(DisplayAccount))]
        private string _acct5;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(DisplayAccount))]
        private string _acct6;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(DisplayAccount))]
        private string _acct7;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(DisplayAccount))]
        private string _acct8;

        [ObservableProperty] private int? _acctId;

        /// <summary>
        /// SOE notifies Payee because Payee switches on its value. Its empty default falls to
        /// Payee's default case, so a new record reports an empty Payee.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(Payee))]
        private string _sOE = string.Empty;

        [ObservableProperty] private string _sOEType;
        [ObservableProperty] private int _jrnlNbr;
        [ObservableProperty] private int _jrnlLine;
        [ObservableProperty] private int? _sOEControlNbr;
        [ObservableProperty] private decimal? _qty;
        [ObservableProperty] private decimal? _amount;
        [ObservableProperty] private string _invoiceNbr;
        [ObservableProperty] private DateTime? _invoiceDate;
        [ObservableProperty] private DateTime _effDate;
        [ObservableProperty] private DateTime? _postDate;
        [ObservableProperty] private string _postBy;
        [ObservableProperty] private DateTime? _changedDate;
        [ObservableProperty] private string _changedBy;
        [ObservableProperty] private decimal? _rate;
        [ObservableProperty] private decimal? _annualPlan;
        [ObservableProperty] private decimal? _budget;
        [ObservableProperty] private decimal? _stateAmount;
        [ObservableProperty] private string _acctType;
        [ObservableProperty] private string _description;
        [ObservableProperty] private string _activity;
        [ObservableProperty] private int? _empId;
        [ObservableProperty] private string _empNbr;
        [ObservableProperty] private string _hrsType;
        [ObservableProperty] private string _equNbr;
        [ObservableProperty] private string _stateCode;
        [ObservableProperty] private string _stateLicenseNbr;
        [ObservableProperty] private int? _invId;
        [ObservableProperty] private int? _invId2;
        [ObservableProperty] private string _invCode;
        [ObservableProperty] private string _invCode2;
        [ObservableProperty] private string _units;
        [ObservableProperty] private string _vendorCode;
        [ObservableProperty] private int? _vendorId;
        [ObservableProperty] private DateTime? _discountDate;
        [ObservableProperty] private DateTime? _netDate;
        [ObservableProperty] private decimal? _discAmount;
        [ObservableProperty] private string _customerCode;
        [ObservableProperty] private string _costCenter;
        [ObservableProperty] private string _ticketNbr;
        [ObservableProperty] private string _pONbr;
        [ObservableProperty] private DateTime? _pODate;
        [ObservableProperty] private int? _pOId;
        [ObservableProperty] private decimal? _priceEach;
        [ObservableProperty] private decimal? _handlingCharge;
        [ObservableProperty] private string _checkNbr;
        [ObservableProperty] private string _voucherNbr;
        [ObservableProperty] private int? _flag1;
        [ObservableProperty] private int? _flag2;
        [ObservableProperty] private int? _flag3;
        [ObservableProperty] private int? _flag4;
        [ObservableProperty] private int? _flag5;
        [ObservableProperty] private int? _flag6;
        [ObservableProperty] private bool? _opStk;
        [ObservableProperty] private string _filler1;
        [ObservableProperty] private int? _wONbr;
        [ObservableProperty] private int? _wOLineNbr;
        [ObservableProperty] private string _invenType;
        [ObservableProperty] private decimal? _qty2;
        [ObservableProperty] private decimal? _miscQty;
        [ObservableProperty] private decimal? _misc2Qty;
        [ObservableProperty] private string _extraString1;
        [ObservableProperty] private string _extraString2;
        [ObservableProperty] private decimal? _extraCurrency1;
        [ObservableProperty] private DateTime? _extraDate1;
        [ObservableProperty] private decimal? _extraPRRate;
        [ObservableProperty] private string _invenType2;
        [ObservableProperty] private decimal? _encumbrance;
        [ObservableProperty] private string _fACode;
        [ObservableProperty] private int? _fAId;
        [ObservableProperty] private bool? _mersExempt;
        [ObservableProperty] private decimal? _bankHours;
        [ObservableProperty] private bool? _taxable;
        [ObservableProperty] private string _nullField;
        [ObservableProperty] private int? _jobId;
        [ObservableProperty] private string _jobTypeCode;
        [ObservableProperty] private decimal? _jobTypeQty;
        [ObservableProperty] private int? _imageID;
        [ObservableProperty] private DateTime? _checkCleared;
        [ObservableProperty] private int? _referenceId;
        [ObservableProperty] private int? _timecardTransId;
        [ObservableProperty] private string _memo;
        [ObservableProperty] private int? _documentLink;

        [ObservableProperty] private bool _isSelected;
        [ObservableProperty] private bool _isDeposited;
        [ObservableProperty] private string _jrnlDescription;
        #endregion
        #region Not Mapped properties
        /// <summary>
        /// Payee matches SOE exactly and case-sensitively. "PR" returns EmpNbr, "AP" returns
        /// VendorCode, and "DEP" returns CustomerCode. Any other value, such as "pr", "GL" or an
        /// empty string, returns an empty string. When the chosen code field has never been set,
        /// the result is null rather than empty, because none of those three fields has an
        /// initializer.
        /// </summary>
        public string Payee
        {
            get
            {
                switch (SOE)
                {
                    case "PR":
                        return EmpNbr;
                    case "AP":
                        return VendorCode;
                    case "DEP":
                         return CustomerCode;
                    default:
                        return string.Empty;
                }
            }
        }
        #endregion
        #region Display Properties
        /// <summary>
        /// DisplayAccount appends the non-empty segments in order, from Acct1 to Acct8. AppSettings
        /// is read on every get, so the current delimiter choice applies each time the value is
        /// read.
        /// </summary>
        public string DisplayAccount
        {
            get
            {
                // Starting from an empty string means a record whose eight segments are all null
                // or empty displays "" rather than null.
                var displayAccount = string.Empty;
                // Acct1 is assigned, not appended, and never gets a delimiter in front of it
                // because nothing comes before it.
                if (!string.IsNullOrEmpty(Acct1))
                {
                    displayAccount = Acct1;
                }
                // Each later segment is appended only when it is non-empty, so a missing middle
                // segment adds no delimiter. For example, Acct1 "10", Acct2 "200", Acct3 empty,
                // Acct4 "5" and a delimiter of "-" give "10-200-5", or "102005" when the delimiter
                // is off. The delimiter test looks only at this segment, so an empty Acct1 with
                // Acct2 "200" gives "-200".
                if (!string.IsNullOrEmpty(Acct2))
                    displayAccount += AppSettings.UsrUseAccountDelimiter
                        ? AppSettings.UsrAccountDelimiterChar + Acct2
                        : Acct2;
                // This block and the five that follow repeat the Acct2 rule for Acct3 to Acct8,
                // keeping the segment order fixed.
                if (!string.IsNullOrEmpty(Acct3))
                    displayAccount += AppSettings.UsrUseAccountDelimiter
                        ? AppSettings.UsrAccountDelimiterChar + Acct3
                        : Acct3;
                if (!string.IsNullOrEmpty(Acct4))
                    displayAccount += AppSettings.UsrUseAccountDelimiter
                        ? AppSettings.UsrAccountDelimiterChar + Acct4
                        : Acct4;
                if (!string.IsNullOrEmpty(Acct5))
                    displayAccount += AppSettings.UsrUseAccountDelimiter
                        ? AppSettings.UsrAccountDelimiterChar + Acct5
                        : Acct5;
                if (!string.IsNullOrEmpty(Acct6))
                    displayAccount += AppSettings.UsrUseAccountDelimiter
                        ? AppSettings.UsrAccountDelimiterChar + Acct6
                        : Acct6;
                if (!string.IsNullOrEmpty(Acct7))
                    displayAccount += AppSettings.UsrUseAccountDelimiter
                        ? AppSettings.UsrAccountDelimiterChar + Acct7
                        : Acct7;
                if (!string.IsNullOrEmpty(Acct8))
                    displayAccount += AppSettings.UsrUseAccountDelimiter
                        ? AppSettings.UsrAccountDelimiterChar + Acct8
                        : Acct8;
                // With the delimiter on, the result holds one delimiter per non-empty segment
                // after Acct1.
                return displayAccount;
            }
        }
        #endregion

        /// <summary>
        /// Returning DisplayAccount means any place that turns the record into text, such as a
        /// control with no template or string interpolation, shows the formatted account.
        /// </summary>
        public override string ToString()
        {
            return DisplayAccount;
        }
    }
}
