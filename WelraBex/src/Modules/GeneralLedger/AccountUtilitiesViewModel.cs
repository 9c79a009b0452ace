/*
 * Backs the account utilities screen. Loading fetches the ledger account data and publishes its
 * account control settings. Choosing an original account id fills NewAccountNumbers with that
 * account's eight segment values, or blanks them when no account matches. Both commands open
 * AccountDuplicateWindow as a modal dialog, passing a tuple of the current OriginalAccountId and a
 * mode number.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using WelraBex.Common;
using CogUiFramework.Services;
using Syncfusion.Windows.Controls.Input;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;

namespace WelraBex.Modules.GeneralLedger
{
    public partial class AccountUtilitiesViewModel : GaltezaBaseViewModel
    {
        private readonly ILogger<AccountUtilitiesViewModel> _logger;

        /// <summary>
        /// Assigned only in OnLoadedAsync, so it stays null before loading or when no data service
        /// was supplied.
        /// </summary>
        [ObservableProperty] private AccountControlSettings? _accountControlSet;
        /// <summary>
        /// Each change re-reads the segments through OnOriginalAccountIdChanged; assigning the id
        /// it already holds does not, because the generated setter skips equal values.
        /// </summary>
        [ObservableProperty] private int _originalAccountId= 0;
        private readonly GlAcctData glAcctData;

        [ObservableProperty]
        private FilterSettings? _filteredSettings;


        // Mirrors the old boxes
       [ObservableProperty]
        private ObservableCollection<string> _newAccountNumbers =
        [
            string.Empty, string.Empty, string.Empty, string.Empty,
            string.Empty, string.Empty, string.Empty, string.Empty
        ];

        /// <summary>
        /// Only its fixed length of eight is used, to bound the loop that clears NewAccountNumbers.
        /// </summary>
        private SfTextBoxExt[] acctBoxes = new SfTextBoxExt[8];

         public AccountUtilitiesViewModel(ILogger<AccountUtilitiesViewModel> logger, GlAcctData pglAcctData)
             : this()
         {
             _logger = logger;

             glAcctData = pglAcctData;

          }


        /// <summary>
        /// Leaves glAcctData and _logger null, which is why loading and the account lookup both
        /// check for null.
        /// </summary>
        public AccountUtilitiesViewModel()
        {

        }

        /// <summary>
        /// The account picker needs the chart of accounts and its segment settings.
        /// </summary>
        public override async Task OnLoadedAsync(object passed)
        {
            await base.OnLoadedAsync(passed);
            if (glAcctData != null)
            {
                await glAcctData.LoadDataAsync(WahooConnection);
                AccountControlSet = glAcctData.AccountCtrlSettings;
            }
        }

        /// <summary>
        /// Opens the account dialog in mode 1: the chosen account (and a branch's children) is
        /// duplicated under a new number.
        /// </summary>
        [RelayCommand]
        private void OpenDuplicateAccountWindow()
        {
            GaltezaWindowService.CogShowDialog<AccountDuplicateWindow>(WpfWindow, (OriginalAccountId, 1));
        }

        /// <summary>
        /// Opens the account dialog in mode 2: the chosen account's number is changed everywhere
        /// it is referenced.
        /// </summary>
        [RelayCommand]
        private void OpenUpdateAccountWindow()
        {
            GaltezaWindowService.CogShowDialog<AccountDuplicateWindow>(WpfWindow, (OriginalAccountId, 2));
        }


        /// <summary>
        /// Slots are assigned by index, so the collection always keeps exactly eight entries, and a
        /// null segment becomes an empty string. For example, an account with Acct1 "100" and Acct2
        /// null puts "100" and "" in the first two slots.
        /// </summary>
        partial void OnOriginalAccountIdChanged(int oldValue, int newValue)
        {
            var glAcct = glAcctData?.GetGlAcctsFromId(newValue);

            if (glAcct != null)

            {
            NewAccountNumbers[0] = glAcct.Acct1 ?? string.Empty;
            NewAccountNumbers[1] = glAcct.Acct2 ?? string.Empty;
            NewAccountNumbers[2] = glAcct.Acct3 ?? string.Empty;
            NewAccountNumbers[3] = glAcct.Acct4 ?? string.Empty;
            NewAccountNumbers[4] = glAcct.Acct5 ?? string.Empty;
            NewAccountNumbers[5] = glAcct.Acct6 ?? string.Empty;
            NewAccountNumbers[6] = glAcct.Acct7 ?? string.Empty;
            NewAccountNumbers[7] = glAcct.Acct8 ?? string.Empty;
            }
            else
            {
                // clear out the account numbers
                if (acctBoxes != null)
                {
                    // acctBoxes always has eight slots, matching NewAccountNumbers, so every
                    // segment is reset.
                    for (int i = 0; i < acctBoxes.Length; i++)
                    {
                        NewAccountNumbers[i] = string.Empty;
                    }
                }
            }
        }
    }
}
