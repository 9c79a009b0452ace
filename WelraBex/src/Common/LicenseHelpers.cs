/*
 * Checks and activates product licenses against a remote portal database. VerifyLicense needs the
 * local SQL server name and a stored key, decodes the key, and compares the matching
 * CustomerLicenses row's server binding, product and active flag with local facts. ActivateLicense
 * decodes an entered code, refuses a row that is already bound or active, stores the code locally
 * and binds the row to this server. Each rejection shows a message box and returns false. When
 * purchased add-ons differ from those in the code, a new code is built from the row and stored
 * under Activation/CODE.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Galteza.Data;
using Galteza.Data.Controllers;
using WahooORM;

namespace WelraBex.Common;

public static class LicenseHelpers
{
    public static async Task<bool> VerifyLicense(Window windowOwner, ISqlInterfaceCalls wahooConnection, string licenseKey)
    {
        // The server name is checked first. Without it, no portal connection is made and nothing
        // is saved.
        string serverName = await StaticCode.GetSqlServerName(wahooConnection);
        if (string.IsNullOrEmpty(serverName))
        {
            //Call error
            WpfMessageBox.Show(windowOwner, "Unable to connect to your database server.", "WelraBex", MessageBoxButton.OK,
                MessageBoxImage.Information);
            return false;
        }

        if (string.IsNullOrEmpty(licenseKey))
        {
            //Call error
            WpfMessageBox.Show(windowOwner, "Your activation information is missing. Please contact Dravelor Inc for support.", "WelraBex", MessageBoxButton.OK,
                MessageBoxImage.Information);
            return false;
        }

        // The portal connection, the release notes check and the settings save sit outside the try
        // block, so exceptions from them reach the caller instead of becoming a false result.
        PortalSqlCalls portalConnection = await LicenseController.GetPortalConnectionAsync("portal.vendor.example:48212");
        await UpdateManager.CheckForNewReleaseNotes(portalConnection);
        await AppSettings.SaveSettings(Galteza.Data.Common.StaticData.GaltezaUserId, wahooConnection); //Save settings while current format of settings still exists.

        try
        {
            // A code that fails to decode, or decodes to a zero license or product id, is treated
            // as corrupted.
            if (!LicenseController.ReadActivationCode(licenseKey, out int licenseId, out short addons, out int productId) ||
                licenseId == 0 || productId == 0)
            {
                //Call error
                WpfMessageBox.Show(windowOwner, "Your product key has been corrupted. Contact Dravelor for support.", "WelraBex",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
                return false;
            }

            WahooTable<CustomerLicenses> customerLicensesTable = new WahooTable<CustomerLicenses>(portalConnection);
            await customerLicensesTable.PrepareWahooQueryAndReadResults($"select * from CustomerLicenses where LicenseId={licenseId}");
            // LicenseId is the primary key, so at most one row is expected; no row means the key
            // is unknown to the portal.
            CustomerLicenses selectedRow = customerLicensesTable.Rows.FirstOrDefault();

            if (selectedRow == null)
            {
                //Call error
                WpfMessageBox.Show(windowOwner, "Your product key was not found. Contact Dravelor for support.", "WelraBex",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
                return false;
            }

            // An empty DatabaseCode means the license was never bound to a server, i.e. activation
            // never ran.
            if (string.IsNullOrEmpty(selectedRow.DatabaseCode)) //Call error
            {
                WpfMessageBox.Show(windowOwner, "Your product has not been activated. Please run the activation program for your product.", "WelraBex",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
                return false;
            }

            // The comparison ignores case, so a row holding SQL01 matches a server named sql01.
            if (!serverName.Equals(selectedRow.DatabaseCode, StringComparison.OrdinalIgnoreCase))
            {
                WpfMessageBox.Show(windowOwner, "Your product has already been activated on a different system. Contact Dravelor to purchase additional licenses.", "WelraBex", MessageBoxButton.OK, MessageBoxImage.Information);
                return false;
            }

            if (productId != selectedRow.ProductInfoId) //Call error
            {
                WpfMessageBox.Show(windowOwner, "Your license key is invalid for this product.", "WelraBex",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
                return false;
            }

            // Active is the last gate. Inactive rows fail even when every other field matches.
            if (!selectedRow.Active) //Call error
            {
                WpfMessageBox.Show(windowOwner, "Your support contract has ended. Contact Dravelor to renew your support contract.", "WelraBex",
                    MessageBoxButton.OK, MessageBoxImage.Information);
                return false;
            }

            // A mismatch does not fail verification. For example, a key carrying add-ons 1 against
            // a row holding 3 gets a new local code with 3, and the method still returns true. An
            // empty new code leaves the stored one untouched.
            if (addons != selectedRow.PurchasedAddons)
            {
                string newActivationCode =
                    LicenseController.CreateActivationCode(selectedRow.LicenseId, selectedRow.PurchasedAddons, selectedRow.ProductInfoId);
                if (!string.IsNullOrEmpty(newActivationCode))
                {
                    await NamedPairController.SetValue("Activation", "CODE", newActivationCode, wahooConnection);
                }
            }
        }
        catch (Exception ee)
        {
            //Call error
            WpfMessageBox.Show(windowOwner, "There was an issue verifying your license key.", "WelraBex", MessageBoxButton.OK,
                MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ee);
            return false;
        }

        return true;
    }

    //For activate desk and db maintenance options.
    public static async Task<bool> ActivateLicense(string activateCode, Window windowOwner, ISqlInterfaceCalls wahooConnection)
    {
        // Every step, including the portal lookup, is inside the try, so any exception shows an
        // error box and returns false.
        try
        {
            // The code is decoded before any network work, so a malformed entry fails without
            // contacting the portal.
            if (!LicenseController.ReadActivationCode(activateCode, out int licenseId, out short addons, out int productId) ||
                licenseId == 0 || productId == 0)
            {
                WpfMessageBox.Show(windowOwner, "The activation code entered was not valid."
                                                + Environment.NewLine + "Please check the code and try again.", "Activation failure",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            PortalSqlCalls portalConnection = await LicenseController.GetPortalConnectionAsync("portal.vendor.example:48212");

            WahooTable<CustomerLicenses> customerLicensesTable = new WahooTable<CustomerLicenses>(portalConnection);

            await customerLicensesTable.PrepareWahooQueryAndReadResults($"select * from CustomerLicenses where LicenseId={licenseId}");
            CustomerLicenses selectedRow = customerLicensesTable.Rows.FirstOrDefault();

            if (selectedRow == null)
            {
                WpfMessageBox.Show(windowOwner, "The product key was not found. Contact Dravelor for help.", "WelraBex", MessageBoxButton.OK,
                    MessageBoxImage.Information);
                return false;
            }

            string serverName = await StaticCode.GetSqlServerName(wahooConnection);
            // A row that is bound or active blocks activation. Only the message differs, depending
            // on whether the binding matches this server.
            if (!string.IsNullOrEmpty(selectedRow.DatabaseCode) || selectedRow.Active)
            {
                string message = serverName.Equals(selectedRow.DatabaseCode, StringComparison.OrdinalIgnoreCase) ?
                                     "Your product has already been activated." :
                                     "Your product has already been activated on a different system. Contact Dravelor to purchase additional licenses.";

                WpfMessageBox.Show(windowOwner, message, "WelraBex", MessageBoxButton.OK,
                    MessageBoxImage.Information);

                return false;
            }

            if (productId != selectedRow.ProductInfoId)
            {
                WpfMessageBox.Show(windowOwner, "The license key that you are trying to verify is invalid for this product. Contact Dravelor for help.",
                    "WelraBex", MessageBoxButton.OK, MessageBoxImage.Information);
                return false;
            }

            // The entered code is swapped for one regenerated with the purchased add-ons before it
            // is stored.
            if (addons != selectedRow.PurchasedAddons)
            {
                string newActivationCode =
                    LicenseController.CreateActivationCode(selectedRow.LicenseId, selectedRow.PurchasedAddons, selectedRow.ProductInfoId);
                if (!string.IsNullOrEmpty(newActivationCode))
                {
                    activateCode = newActivationCode;
                }
            }

            // The local code is written before the portal row. If UpdateAsync then throws, the
            // code stays stored locally and the method returns false.
            await NamedPairController.SetValue("Activation", "CODE", activateCode, wahooConnection);
            selectedRow.DatabaseCode = serverName;
            selectedRow.Active = true;
            selectedRow.ActivateDate = DateTime.Now;
            // OR-ing in Modified keeps any other status bits already on the record before the
            // update.
            selectedRow.WahooModified |= WahooRecordStatus.Modified;
            await customerLicensesTable.UpdateAsync();
        }
        catch (Exception ee)
        {
            WpfMessageBox.Show(windowOwner, "There was an issue activating your license key.", "WelraBex", MessageBoxButton.OK,
                MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ee);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Row of the portal's license table. DatabaseCode holds the server name the license is bound
    /// to, and PurchasedAddons is compared with the add-ons decoded from a code.
    /// </summary>
    public class CustomerLicenses : WahooRecord
    {
        [PrimaryKey]
        [AutoGen]
        public int LicenseId { get; set; }

        public int CustomerId { get; set; }
        public string DatabaseCode { get; set; }
        public DateTime CreatedDate { get; set; }
        public bool Active { get; set; }
        public DateTime? ActivateDate { get; set; }
        public string ActivateIp { get; set; }
        public short PurchasedAddons { get; set; }
        public int ProductInfoId { get; set; }
    }
}
