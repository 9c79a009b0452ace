/*
 * Handles product licensing: it builds access tokens for a portal connection, reads the stored
 * activation key, and turns 20-character activation codes into a license id, add-on bits and a
 * product id. A code holds a 16-hex-digit key and a 4-hex-digit checksum spread over fixed
 * positions. CreateActivationCode writes that layout, and ReadActivationCode and
 * GetMachineIdFromCode reverse it after mapping letters above 'G' back to '0'. ApplyLicenses
 * decodes StaticData.ActivationCode, stores the product and add-ons in shared settings, and trims
 * the menu in place so that only items allowed by the product and its add-on bits remain.
 */
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Controllers;
using Galteza.Data.Enums;
using Galteza.Data.Tables;
using WahooORM;

namespace WelraBex.Common;

public class LicenseController
{
    public const string PortalEndPoint = "portal.licensing.example:48212";
    /// <summary>
    /// Database id placed into every token code built in this class.
    /// </summary>
    private const byte LicenseDatabaseId = 3;


    /// <summary>
    /// Sets AccessToken on the given connection. In admin mode the token is built locally from the
    /// current time and fixed values. Otherwise a probe token with port 0 goes to TokenAccessAsync,
    /// and the ReadPort it returns is built into the final token. Throws WahooException when the
    /// server reports an error or a port of zero or less.
    /// </summary>
    public static async Task SetTokenAsync(PortalSqlCalls sqlCall, bool admin) // Will throw
    {
        if (admin)
        {
            sqlCall.AccessToken = PortalSqlCalls.MakeTokenCode(DateTime.Now, 123, LicenseDatabaseId, true);
        }
        else
        {
            // Captured once so the probe token and the final token share the same timestamp.
            var tokenDate = DateTime.Now;
            SharedCode.CogSqlResults tokenInfo = await sqlCall.TokenAccessAsync(PortalSqlCalls.MakeTokenCode(tokenDate, 0, LicenseDatabaseId, false), true).ConfigureAwait(false);
            if (tokenInfo.Error)
                throw new WahooException(tokenInfo.Message);
            if (tokenInfo.ReadPort <= 0)
                throw new WahooException("Unable to establish a valid login token.");

            sqlCall.AccessToken = PortalSqlCalls.MakeTokenCode(tokenDate, tokenInfo.ReadPort, LicenseDatabaseId, false);
        }
    }


    /// <summary>
    /// Creates a connection to the given endpoint and gives it a non-admin token. Exceptions from
    /// SetTokenAsync propagate, so no connection is returned when a token cannot be obtained.
    /// </summary>
    public static async Task<PortalSqlCalls> GetPortalConnectionAsync(string portalEndPoint)
    {
        var portal = new PortalSqlCalls(portalEndPoint);
        await SetTokenAsync(portal, admin: false);
        return portal;
    }

    /// <summary>
    /// Key from database, Activation table, Code column.
    /// </summary>
    public static async Task<string?> GetLicenseKey()
    {
        // Each call opens a new connection through StaticData before it reads the Activation/Code
        // named pair.
        ISqlInterfaceCalls connection = await StaticData.CreateWahooConnection();
        return await NamedPairController.GetValue<string>("Activation", "Code", connection);
    }


    /// <summary>
    /// Reads the licensed product from the activation code. Returns zero for invalid codes.
    /// </summary>
    public static DravelorProducts GetProductFromLicenseCode()
    {
        // Only the product id is kept; the license id and add-ons are discarded. A code that fails
        // the length, checksum or hex parsing checks yields 0.
        if (ReadActivationCode(StaticData.ActivationCode, out _, out _, out int licenseContinency))
            return (DravelorProducts)licenseContinency;
        return 0;
    }

    /// <summary>
    /// Records the decoded product and add-ons in StaticData.SysProductId and
    /// AppSettings.SysProductAddon, then filters the menu in place. An invalid code or a product of
    /// zero or less empties the menu, and an unrecognised product leaves it unchanged. Every loop
    /// walks by index and decrements i after RemoveAt, so the item that moves into the freed slot
    /// is checked next instead of being skipped.
    /// </summary>
    public static void ApplyLicenses(SynchronizedObservableCollection<MenuItem> menu)
    {
        // Activation code is read in the first call
        if (GetProductFromLicenseCode() <= 0)
        {
            // Nothing is licensed, so every menu item is removed.
            menu.Clear();
        }
        else
        {
            // Decodes the same code again to get the add-on bits, which the first call threw away.
            if (!ReadActivationCode(StaticData.ActivationCode, out _, out short addons, out int licenseContinency))
            {
                menu.Clear();
            }

            // Stored before filtering, so these values are set even for products whose menu ends
            // up unchanged.
            StaticData.SysProductId = licenseContinency;
            AppSettings.SysProductAddon = addons;


            DravelorProducts type = (DravelorProducts)licenseContinency;
            switch (type)
            {
                // Highway always turns Documents on, and Works follows its own add-on bit.
                case DravelorProducts.CogHighway: // Highway
                    HighwayAddonsBits highwayAddonsBits = (HighwayAddonsBits)addons;
                    StaticData.SysGaltezaDocumentsEnabled = true;
                    StaticData.SysGaltezaWorksEnabled = highwayAddonsBits.HasFlag(HighwayAddonsBits.Works);

                    // Highway removes some groups unconditionally. The rest depend on the Works,
                    // Barcode or Document add-on bits, or on the authorization-zone setting.
                    for (int i = 0; i < menu.Count; i++)
                    {
                        MenuItem item = menu[i];
                        var menuid = (MenuId)item.MenuIdentifier;
                        switch (menuid)
                        {
                            // These items are never offered under Highway.
                            case MenuId.stateLign:
                            case MenuId.stateRate:
                            case MenuId.stateBond:
                            case MenuId.RecurPayroll:
                            case MenuId.PayrollReport:
                            case MenuId.TableDef:
                            case MenuId.CusVendContact:
                            case MenuId.ImportDataMenu:
                            case MenuId.ARVendTaxland:
                            case MenuId.Budget:
                                menu.RemoveAt(i);
                                i--;
                                break;
                            case MenuId.MiscSetup:
                            case MenuId.PaySetupSheet:
                            case MenuId.Withholding:
                            case MenuId.Employee:
                            case MenuId.SelectablePrintDefinition:
                            case MenuId.Position:
                                // An item in this group stays only when its identifier is 159 and
                                // either the Works bit is set or authorization zones are off.
                                // Every other item in the group is removed.
                                if ((highwayAddonsBits.HasFlag(HighwayAddonsBits.Works) || !AppSettings.SysEnableAuthorizationZones) && item.MenuIdentifier == 159)
                                {
                                }
                                else
                                {
                                    menu.RemoveAt(i);
                                    i--;
                                }

                                break;
                            case MenuId.BarCodePrinter:
                            case MenuId.Printer:
                            case MenuId.PrintLabel:
                                // Without the Barcode bit, barcode printers are also cleared from
                                // the lookup lists. This runs once for each matching item that is
                                // removed.
                                if (highwayAddonsBits.HasFlag(HighwayAddonsBits.Barcode) == false)
                                {
                                    LookupListRepository.RemoveAllBarcodePrinters();
                                    menu.RemoveAt(i);
                                    i--;
                                }

                                break;
                            case MenuId.RosListIds:
                            case MenuId.ScaleTickets:
                                // The empty branch means keep: these items stay only when the
                                // Document add-on bit is set.
                                if (highwayAddonsBits.HasFlag(HighwayAddonsBits.Document))
                                {
                                }
                                else
                                {
                                    menu.RemoveAt(i);
                                    i--;
                                }

                                break;
                            // Removed for Highway whatever the add-ons are.
                            case MenuId.Racking:
                            case MenuId.ChipApp:
                            case MenuId.ChipInventory:
                            case MenuId.SiteEquipment:
                            case MenuId.Incidents:
                            case MenuId.Inquiries:
                            case MenuId.Display:
                            case MenuId.Pricing:
                            case MenuId.Inventory:
                            case MenuId.InventoryItem:
                            case MenuId.Slips:
                            case MenuId.OrderSummary:
                            case MenuId.OrderReceipt:
                                menu.RemoveAt(i);
                                i--;
                                break;

                            // Removed for Highway in every case, like the groups around it.
                            case MenuId.portalConnect:
                            case MenuId.productKeys:
                                menu.RemoveAt(i);
                                i--;
                                break;
                            case MenuId.applauncher:
                            case MenuId.FuelOrder:
                            case MenuId.FuelReceipt:
                            case MenuId.FuelSampleReceipt:
                            case MenuId.FuelSampleReceiptEntry:
                            case MenuId.FuelSampleReceiptHistory:
                            case MenuId.ieListares:
                                menu.RemoveAt(i);
                                i--;
                                break;
                        }
                    }

                    break;
                // Munis takes both Documents and Works from its own add-on bits. Later cases that
                // test the StaticData flags therefore see the values just set here.
                case DravelorProducts.CogMunis:
                    MunicipalAddonsBits municipalAddonsBits = (MunicipalAddonsBits)addons;
                    StaticData.SysGaltezaDocumentsEnabled = municipalAddonsBits.HasFlag(MunicipalAddonsBits.Documents);
                    StaticData.SysGaltezaWorksEnabled = municipalAddonsBits.HasFlag(MunicipalAddonsBits.Works);

                    // In most cases an item stays only when one specific Munis add-on bit is set.
                    // Each empty if branch means the item is kept.
                    for (int i = 0; i < menu.Count; i++)
                    {
                        MenuItem item = menu[i];
                        var menuid = (MenuId)item.MenuIdentifier;
                        switch (menuid)
                        {
                            case MenuId.Withholding:
                                // Withholding depends on the HR bit alone.
                                if (municipalAddonsBits.HasFlag(MunicipalAddonsBits.HR))
                                {
                                }
                                else
                                {
                                    menu.RemoveAt(i);
                                    i--;
                                }

                                break;
                            case MenuId.Position:
                                if (municipalAddonsBits.HasFlag(MunicipalAddonsBits.Position))
                                {
                                }
                                else
                                {
                                    menu.RemoveAt(i);
                                    i--;
                                }

                                break;
                            case MenuId.PaySetupSheet:
                                if (municipalAddonsBits.HasFlag(MunicipalAddonsBits.PaySetup))
                                {
                                }
                                else
                                {
                                    menu.RemoveAt(i);
                                    i--;
                                }

                                break;
                            case MenuId.CodeSetup:
                                if (municipalAddonsBits.HasFlag(MunicipalAddonsBits.CodeSetup))
                                {
                                }
                                else
                                {
                                    menu.RemoveAt(i);
                                    i--;
                                }

                                break;
                            case MenuId.PreferredVendor:
                            case MenuId.CatalogSourceCodesListing:
                            case MenuId.CatalogSourceCodes:
                            case MenuId.CatalogSubCode:
                            case MenuId.ItemSubCodes:
                            case MenuId.essPostR:
                            case MenuId.PostEss:
                                // Catalog, preferred vendor and ess items are kept only when the
                                // Core bit is set.
                                if (municipalAddonsBits.HasFlag(MunicipalAddonsBits.Core))
                                {
                                }
                                else
                                {
                                    menu.RemoveAt(i);
                                    i--;
                                }

                                break;
                            case MenuId.MunisCompData:
                            case MenuId.EmployeeUpDate:
                            case MenuId.Employee:
                            case MenuId.YearEndGenerate:
                            case MenuId.Employee_Module:
                            case MenuId.Payroll:
                            case MenuId.ClosePeriod:
                                // Employee and payroll items depend on the Checks bit.
                                if (municipalAddonsBits.HasFlag(MunicipalAddonsBits.Checks))
                                {
                                }
                                else
                                {
                                    menu.RemoveAt(i);
                                    i--;
                                }

                                break;
                            case MenuId.Printer:
                            case MenuId.PrintLabel:
                            case MenuId.BarCodePrinter:
                            case MenuId.RosListIds:
                                // As with Highway, a missing Barcode bit also clears barcode
                                // printers from the lookup lists.
                                if (municipalAddonsBits.HasFlag(MunicipalAddonsBits.Barcode))
                                {
                                }
                                else
                                {
                                    LookupListRepository.RemoveAllBarcodePrinters();
                                    menu.RemoveAt(i);
                                    i--;
                                }

                                break;
                            case MenuId.CustContact:
                            case MenuId.ContactType:
                            case MenuId.ClientByContact:
                            case MenuId.VendByContact:
                            case MenuId.ContactList:
                            case MenuId.CustSales:
                            case MenuId.JobForm:
                            case MenuId.PayType:
                                // Contact-related items and some sales and job forms depend on the
                                // Contact bit.
                                if (municipalAddonsBits.HasFlag(MunicipalAddonsBits.Contact))
                                {
                                }
                                else
                                {
                                    menu.RemoveAt(i);
                                    i--;
                                }

                                break;
                            case MenuId.O_Status:
                            case MenuId.matCat:
                            case MenuId.workCat:
                            case MenuId.JobBudgetType:
                            case MenuId.testCat:
                                // Job category items depend on the JobTypes bit.
                                if (municipalAddonsBits.HasFlag(MunicipalAddonsBits.JobTypes))
                                {
                                }
                                else
                                {
                                    menu.RemoveAt(i);
                                    i--;
                                }

                                break;
                            case MenuId.JCType:
                            case MenuId.Posting:
                            case MenuId.JobList:
                            case MenuId.JobListing:
                            case MenuId.R_JobReports:
                                // Kept when Works is enabled, except for identifier 159 while
                                // authorization zones are off. For example, Works on, identifier
                                // 159 and zones off gives a removal; Works off removes the item
                                // whatever its identifier.
                                if (StaticData.SysGaltezaWorksEnabled && (item.MenuIdentifier != 159 || AppSettings.SysEnableAuthorizationZones))
                                {
                                }
                                else
                                {
                                    menu.RemoveAt(i);
                                    i--;
                                }

                                break;
                            // Always removed for Munis.
                            case MenuId.downloadApp:
                            case MenuId.localSetup:
                            case MenuId.commaFile:
                            case MenuId.commaBench:
                            case MenuId.applauncher:
                            case MenuId.ieListares:
                                menu.RemoveAt(i);
                                i--;
                                break;
                            case MenuId.ChipInventory:
                            case MenuId.SiteEquipment:
                            case MenuId.Display:
                            case MenuId.ARVendTaxland:
                                // Follows the Documents flag that was set from the Documents bit
                                // at the start of this case.
                                if (StaticData.SysGaltezaDocumentsEnabled)
                                {
                                }
                                else
                                {
                                    menu.RemoveAt(i);
                                    i--;
                                }

                                break;
                            // Always removed for Munis.
                            case MenuId.portalConnect:
                                menu.RemoveAt(i);
                                i--;
                                break;
                        }
                    }

                    break;
                // State takes Documents and Works from its own add-on bits, as Munis does. The
                // loop below uses continue and break to decide whether the shared Documents check
                // after the switch runs.
                case DravelorProducts.CogState:
                    StateAddonsBits stateAddons = (StateAddonsBits)addons;
                    StaticData.SysGaltezaDocumentsEnabled = stateAddons.HasFlag(StateAddonsBits.Documents);
                    StaticData.SysGaltezaWorksEnabled = stateAddons.HasFlag(StateAddonsBits.Works);

                    for (int i = 0; i < menu.Count; i++)
                    {
                        MenuItem item = menu[i];
                        var menuid = (MenuId)item.MenuIdentifier;
                        switch (menuid)
                        {
                            case MenuId.PrintLabel:
                            case MenuId.BarCodePrinter:
                            case MenuId.RosListIds:
                                // Without the BarCode bit, barcode printers are cleared and the
                                // item is removed.
                                if (stateAddons.HasFlag(StateAddonsBits.BarCode))
                                {
                                }
                                else
                                {
                                    LookupListRepository.RemoveAllBarcodePrinters();
                                    menu.RemoveAt(i);
                                    i--;
                                }

                                break;
                            case MenuId.PaySetupSheet:
                            case MenuId.InventoryReceipt:
                            case MenuId.Inventory:
                            case MenuId.InventoryTransfer:
                            case MenuId.Withholding:
                                // Uses the same Works and identifier-159 rule as the Munis job
                                // items.
                                if (StaticData.SysGaltezaWorksEnabled && (item.MenuIdentifier != 159 || AppSettings.SysEnableAuthorizationZones))
                                {
                                }
                                else
                                {
                                    menu.RemoveAt(i);
                                    i--;
                                }

                                break;
                            // Always removed. The continue skips the Documents check after the
                            // switch, which would otherwise run RemoveAt on the next item.
                            case MenuId.Employee:
                            case MenuId.EmployeeReport:
                            case MenuId.SaveCodeSetup:
                            case MenuId.JobLedger:
                            case MenuId.GJEntry:
                            case MenuId.JobCard:
                            case MenuId.equArea:
                            case MenuId.CusVendAluminum:
                            case MenuId.YearEndGen:
                            case MenuId.Employee_Module:
                            case MenuId.equList:
                            case MenuId.equLog:
                            case MenuId.TimeEntryEssential:
                            case MenuId.DryBoxAdjustment:
                            case MenuId.PositionAddAssign:
                            case MenuId.GLCloseSetup:
                            case MenuId.CloseOldYear:
                            case MenuId.PunchCard:
                            case MenuId.PayrollCalculations:
                            case MenuId.PayrollCalculation:
                            case MenuId.ItemRangeReport:
                            case MenuId.ItemRanges:
                            case MenuId.CheckPrint:
                                menu.RemoveAt(i);
                                i--;
                                continue;
                            // Kept. The continue skips the Documents check below, as the default
                            // branch does for every item not listed.
                            case MenuId.downloadApp:
                            case MenuId.localSetup:
                            case MenuId.commaFile:
                            case MenuId.commaBench:
                            case MenuId.applauncher:
                            case MenuId.ieListares:
                                continue;
                            // Only these four reach the Documents check after the switch, by
                            // falling out through break.
                            case MenuId.ChipInventory:
                            case MenuId.SiteEquipment:
                            case MenuId.Display:
                            case MenuId.ARVendTaxland:
                                break;
                            default:
                                continue;
                        }

                        // With Documents enabled the item stays; without it the item is removed
                        // and i steps back.
                        if (StaticData.SysGaltezaDocumentsEnabled)
                        {
                            continue;
                        }

                        menu.RemoveAt(i);
                        i--;
                    }

                    break;
                // This product gets an empty menu.
                case DravelorProducts.CogSpare:
                    menu.Clear();
                    break;
                // An unrecognised product leaves the menu as it is; the settings above are already
                // stored.
                default:
                    return;
            }
        }
    }

    /// <summary>
    /// True only when the code decodes to a non-zero machine id.
    /// </summary>
    public static bool IsValidCode(string code)
    {
        return GetMachineIdFromCode(code) != 0;
    }

    /// <summary>
    /// Uses the same checks as ReadActivationCode but reads all 16 key digits as one unsigned
    /// 64-bit hex number. Returns 0 for a wrong length, a checksum mismatch or key text that fails
    /// hex parsing.
    /// </summary>
    private static ulong GetMachineIdFromCode(string activateCode)
    {
        if (activateCode.Length != 20)
            return 0;
        char[] code = activateCode.ToCharArray();
        ulong machineId = 0;
        for (int i = 0; i < 20; i++)
        {
            // CreateActivationCode replaces each '0' with a random letter from 'H' upward, so any
            // letter above 'G' maps back to '0' before decoding.
            if (code[i] > 'G') //bias on random chars in key to prevent alpha confusion.
                code[i] = '0';
        }

        char[] key = new char[16];
        // The checksum digits are read from positions 19, 1, 18 and 0, in that order. This undoes
        // CreateActivationCode, which put sumB[0], sumB[1], sumB[2] and sumB[3] there.
        var chkBuf = new[] { code[19], code[1], code[18], code[0] };
        // The key permutation is the exact inverse of the one in CreateActivationCode. For
        // example, code[17] holds keyPartA[0] and code[2] holds keyPartA[15].
        key[0] = code[17];
        key[1] = code[3];
        key[2] = code[16];
        key[3] = code[5];
        key[4] = code[14];
        key[5] = code[7];
        key[6] = code[13];
        key[7] = code[11];
        key[8] = code[10];
        key[9] = code[9];
        key[10] = code[12];
        key[11] = code[8];
        key[12] = code[6];
        key[13] = code[15];
        key[14] = code[4];
        key[15] = code[2];

        string chk = new string(chkBuf);
        string id = new string(key);
        // Adds up the character codes of the 16 key characters in a short. The result must equal
        // the four checksum digits read as 16-bit hex.
        short sum = 0;
        foreach (var c in id) // add all chars as ascii keycode. 
        {
            sum += (short)c;
        }

        // On a mismatch machineId is still 0, so this returns 0.
        if (Convert.ToInt16(chk, 16) != sum) // if ee == machineID sum of all chars. This keeps codes to valid format or they are rejected
            return machineId;
        try
        {
            // Sixteen hex digits fill a ulong exactly. Any parse failure is turned into 0.
            machineId = Convert.ToUInt64(id, 16);
        }
        catch (Exception)
        {
            return 0;
        }

        return machineId;
    }

    /// <summary>
    /// Decodes the layout written by CreateActivationCode. Key digits 0–1 are ignored, 2–3 give
    /// productId, 4–7 give addons and 8–15 give licenseId. Returns false on a wrong length, a
    /// checksum mismatch or hex text that cannot be parsed.
    /// </summary>
    public static bool ReadActivationCode(string activateCode, out int licenseId, out short addons, out int productId)
    {
        // All outputs start at zero, so a failed length or checksum check returns with them
        // zeroed.
        licenseId = 0;
        addons = 0;
        productId = 0;
        // The null-conditional makes a null code fail this check instead of throwing.
        if (activateCode?.Length != 20)
            return false;

        char[] code = activateCode.ToCharArray();
        for (int i = 0; i < 20; i++)
        {
            if (code[i] > 'G') //bias on random chars in key to prevent alpha confusion.
                code[i] = '0';

        }

        char[] key = new char[16];
        char[] chkBuf = new[] { code[19], code[1], code[18], code[0] };
        key[0] = code[17];
        key[1] = code[3];
        key[2] = code[16];
        key[3] = code[5];
        key[4] = code[14];
        key[5] = code[7];
        key[6] = code[13];
        key[7] = code[11];
        key[8] = code[10];
        key[9] = code[9];
        key[10] = code[12];
        key[11] = code[8];
        key[12] = code[6];
        key[13] = code[15];
        key[14] = code[4];
        key[15] = code[2];

        string check = new string(chkBuf);
        string id = new string(key);

        // Verify buffer check
        short sum = 0;
        foreach (char c in id) // add all chars as ascii keycode. 
        {
            sum += (short)c;
        }

        // The checksum parse throws if the four characters are not hex. That can only happen with
        // characters at or below 'G' that are not hex digits, because everything above 'G' has
        // already become '0'.
        if (Convert.ToInt16(check, 16) != sum) // if ee == machineID sum of all chars. This keeps codes to valid format or they are rejected
            return false;

        try
        {
            // Example: key "0001000000000001" gives licenseId 1, addons 0 and productId 1.
            // Convert.ToInt16 accepts four hex digits up to FFFF as a two's-complement value, so a
            // high add-on bit comes back as a negative short with the same bit pattern.
            licenseId = Convert.ToInt32(id.Substring(8), 16);
            addons = Convert.ToInt16(id.Substring(4, 4), 16);
            productId = Convert.ToInt32(id.Substring(2, 2), 16);

        }
        catch (Exception)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Builds the 16-digit key as "00", then product, add-ons and license id in hex. It adds the
    /// key's character-sum checksum, spreads both across 20 positions, and replaces each '0' with a
    /// random letter. A licenseId of 0 gives an empty string.
    /// </summary>
    public static string CreateActivationCode(int licenseId, short addons, int productId)
    {
        if (licenseId == 0)
            return string.Empty;
        char[] code = new char[20];
        // The license id is padded to eight hex digits; a negative int already formats as eight
        // two's-complement digits.
        string keyPartA = licenseId.ToString("X");
        //lead with 0
        keyPartA = keyPartA.PadLeft(8, '0');
        string keyPartB = addons.ToString("X").PadLeft(4, '0');
        keyPartA = keyPartB + keyPartA;
        keyPartB = productId.ToString("X");
        keyPartB = keyPartB.PadLeft(2, '0');
        // Worked example: licenseId 1, addons 0 and productId 1 give "00" + "01" + "0000" +
        // "00000001" = "0001000000000001".
        keyPartA = "00" + keyPartB + keyPartA;
        // For that example the sum is fourteen '0' characters (48 each) plus two '1' characters
        // (49 each), which is 770 or 0x302. It pads to "0302".
        var sum = (short)0;
        foreach (char c in keyPartA)
        {
            sum += (short)c;
        }

        string sumB = sum.ToString("X");
        sumB = sumB.PadLeft(4, '0');
        // Checksum digits go to positions 0, 1, 18 and 19 in the order that ReadActivationCode's
        // chkBuf reverses.
        code[0] = sumB[3];
        code[1] = sumB[1];
        code[2] = keyPartA[15];
        code[3] = keyPartA[1];
        code[4] = keyPartA[14];
        code[5] = keyPartA[3];
        code[6] = keyPartA[12];
        code[7] = keyPartA[5];
        code[8] = keyPartA[11];
        code[9] = keyPartA[9];
        code[10] = keyPartA[8];
        code[11] = keyPartA[7];
        code[12] = keyPartA[10];
        code[13] = keyPartA[6];
        code[14] = keyPartA[4];
        code[15] = keyPartA[13];
        code[16] = keyPartA[2];
        code[17] = keyPartA[0];
        code[18] = sumB[2];
        code[19] = sumB[0];
        // Each '0' becomes a random letter from 'H' to 'Y', because Next's upper bound is
        // exclusive, and 'O' is swapped for 'S'. Readers map every letter above 'G' back to '0',
        // so one license can produce many different codes that all decode the same way.
        Random rand = new Random();
        for (int i = 0; i < 20; i++)
        {
            if (code[i] == '0')
            {
                code[i] = (char)rand.Next('H', 'Z');
                if (code[i] == 'O')
                    code[i] = 'S';
            }
        }

        return new string(code);
    }
}
