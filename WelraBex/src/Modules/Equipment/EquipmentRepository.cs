/*
 * Reads yearly equipment rental rate files from the EquRentalRates folder under the common
 * application data path into dictionaries keyed by equipment identifier. State files for 2023 and
 * earlier are INI style: a [section] header names the key, and a name=value line under it gives
 * the rate. Later state files and all FEMA files hold one whitespace-separated key and amount per
 * line. FEMA lookups fall back one year and return an empty dictionary when neither file exists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Galteza.Data.Common;

namespace WelraBex.Modules.Equipment
{
    public static class EquipmentRepository
    {
        public static Dictionary<string, decimal> GetEquipmentRentalRatesForYear(int year)
        {
            Dictionary<string, decimal> rentalRates = new Dictionary<string, decimal>();

            // No existence check is made here, so a missing file for the year throws from the
            // StreamReader constructor.
            using (StreamReader sr = new StreamReader(Path.Combine(GaltezaLocalFilePaths.CommonAppDataPath, @"EquRentalRates", @"StateRentalRates" + year + ".ini")))
            {
                string? line;
                string lastStart = string.Empty;

                if (year <= 2023)
                {
                    while ((line = sr.ReadLine()) != null)
                    {
                        line = line.Trim();
                        // Blank lines and lines starting with ';' are skipped in both formats.
                        if (line.Length > 0 && !line.StartsWith(';'))
                        {
                            if (line.StartsWith('[') && line.Contains(']'))
                            {
                                var index = line.IndexOf(']');
                                // Takes the text between '[' and the first ']', trimmed; for "[
                                // Abc ]" the index is 6, Substring(1, 5) gives " Abc " and the
                                // result is "Abc".
                                lastStart = line.Substring(1, index - 1).Trim();
                            }
                            else if (line.Contains('='))
                            {
                                var index = line.IndexOf('=');
                                var value = line.Substring(index + 1).Trim();
                                // The text before '=' is discarded and the lowercased section name
                                // is the key, so a second '=' line in one section repeats the key
                                // and Add throws.
                                var key = (lastStart ?? string.Empty).ToLower();
                                decimal rate;

                                // Strips one pair of surrounding double quotes, so a value of
                                // "12.50" in quotes becomes 12.50.
                                if (value.StartsWith('\"') && value.EndsWith('\"'))
                                    value = value.Substring(1, value.Length - 1 - 1);
                                // Convert.ToDecimal parses with the current culture and throws on
                                // non-numeric text.
                                rate = Convert.ToDecimal(value);
                                rentalRates.Add(key, rate);
                            }
                        }
                    }
                }
                else
                {
                    while ((line = sr.ReadLine()) != null)
                    {
                        line = line.Trim();
                        if (line.Length > 0 && !line.StartsWith(';'))
                        {
                            // A null separator array splits on any whitespace, and empty entries
                            // are dropped; "ABC 12.50" gives ["ABC", "12.50"], and any tokens
                            // after the second are ignored.
                            string[] vals = line.Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries);
                            string vin = string.Empty;
                            string amt = string.Empty;
                            if (vals.Length != 0)
                                vin = vals[0];
                            if (vals.Length > 1)
                                amt = vals[1];
                            decimal rate = 0.00M;
                            // A line with only a key gets a rate of 0.
                            if (!string.IsNullOrEmpty(amt))
                                rate = Convert.ToDecimal(amt);
                            // Keys keep their case here, unlike the lowercased keys of the older
                            // format, and a repeated key makes Add throw.
                            rentalRates.Add(vin, rate);
                        }
                    }
                }
                sr.Close();
                return rentalRates;
            }
        }
        public static Dictionary<string, decimal> GetEquipmentFemaRentalRatesForYear(int year)
        {
            Dictionary<string, decimal> rentalRates = new Dictionary<string, decimal>();

            if (!File.Exists(Path.Combine(GaltezaLocalFilePaths.CommonAppDataPath, @"EquRentalRates", @"FemaRentalRates" + year + ".ini")))
                year--;
            if (!File.Exists(Path.Combine(GaltezaLocalFilePaths.CommonAppDataPath, @"EquRentalRates", @"FemaRentalRates" + year + ".ini")))
                return rentalRates;

            using (StreamReader sr = new StreamReader(Path.Combine(GaltezaLocalFilePaths.CommonAppDataPath, @"EquRentalRates", @"FemaRentalRates" + year + ".ini")))
            {
                string? line;

                while ((line = sr.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length > 0 && !line.StartsWith(';'))
                    {
                        // Same whitespace format as the newer state files: the first token is the
                        // key, the second is the rate, or 0 when absent.
                        string[] vals = line.Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries);
                        string vin = string.Empty;
                        string amt = string.Empty;
                        if (vals.Length != 0)
                            vin = vals[0];
                        if (vals.Length > 1)
                            amt = vals[1];
                        decimal rate = 0.00M;
                        if (!string.IsNullOrEmpty(amt))
                            rate = Convert.ToDecimal(amt);
                        rentalRates.Add(vin, rate);
                    }
                }
                sr.Close();
                return rentalRates;
            }
        }

    }
}
