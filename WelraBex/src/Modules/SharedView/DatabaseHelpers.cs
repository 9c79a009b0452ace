/*
 * Asks the CheckIfItemExists stored procedure whether an item code of a given kind is still
 * referenced by other records. A busy indicator shows on the supplied view model while the query
 * runs. When asked, the user is warned if the item is referenced.
 */
using CogUiFramework.CogUiBase.CogWindow;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Galteza.Data.Enums;
using System;
using System.Threading.Tasks;
using System.Windows;
using WahooORM;

namespace WelraBex.Modules.SharedView;

public static class DatabaseHelpers
{
    public static async Task<bool> CheckIfItemExists(string itemCode,
        DataTypesToVerify dataTypesToVerify,
        ISqlInterfaceCalls wahooSqlConnection,
        Window windowOwner, CogBaseWindowViewModel baseViewModel,
        bool checkSelf = false,
        bool showMessage=false)
    {
        baseViewModel.ShowBusy("Verifying item is not currently in use");
        bool result;
        try
        {
            // Turns the flag into 1 or 0 for the procedure's bit parameter.
            var selfcheck= Convert.ToInt32(checkSelf);
            // Doubling each single quote keeps the code inside the SQL string literal, so AB'C is
            // sent as AB''C.
            var safeItemCode = itemCode?.Replace("'", "''");
            result = await wahooSqlConnection.ExecuteScalerAsync<bool>
                ("DECLARE @return_value bit EXEC @return_value = [CheckIfItemExists] @strItemCode ='" 
                    + safeItemCode + "', @intItemEnum = " 
                    + (int)dataTypesToVerify 
                    + ", @selfcheck =" + selfcheck + " SELECT @return_value");
        }
        finally
        {
            // Runs even when the query throws, so the busy indicator is never left showing; the
            // exception still reaches the caller.
            baseViewModel.HideBusy();
        }

        // A true result means the item is referenced; the warning appears only when showMessage is
        // set and the result is true.
        if (!showMessage) return result;
        if (result)
            WpfMessageBox.Show(windowOwner, "The item cannot be deleted because it is currently being referenced in other records.", "Cannot delete",
                MessageBoxButton.OK, MessageBoxImage.Exclamation);

        return result;
    }
}
