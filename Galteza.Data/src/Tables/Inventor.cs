/*
 * Holds one inventory item as a set of nullable observable fields and builds a readable unit
 * conversion from four of them. The CommunityToolkit source generator turns each
 * [ObservableProperty] field into a public property that raises change notifications, which is why
 * the class must be partial. ConversionString reads the generated Units, AlternateUnits,
 * AltUnitsMorD and AltUnitsFactor properties. Each of those four fields names ConversionString in
 * NotifyPropertyChangedFor, so a bound view re-reads the text whenever any of them changes.
 */
using System;
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;
namespace Galteza.Data.Tables
{

    /// <summary>
    /// Represents an inventory item record.
    /// </summary>
    public partial class Inventor : WahooRecord
    {
        // Returns an empty string if Alt units are not defined/populated in the record.
        public string ConversionString
        {
            // The format depends on whether AltUnitsMorD is set, and when either unit name is
            // missing every branch ends in an empty string.
            get
            {
                // If no mathematical operator then default to Units = AlternateUnits
                if (string.IsNullOrEmpty(AltUnitsMorD))
                {
                    // Example: Units "CASE", AlternateUnits "EA" and no operator give "CASE = EA";
                    // if either name is missing, control falls through to the final empty return.
                    if (!string.IsNullOrEmpty(Units) && !string.IsNullOrEmpty(AlternateUnits))
                    {
                        return $"{Units} = {AlternateUnits}";
                    }
                }
                else
                {
                    // With an operator set, both unit names are still required before any factor
                    // is formatted.
                    if (string.IsNullOrEmpty(AlternateUnits) || string.IsNullOrEmpty(Units))
                    {
                        return string.Empty;
                    }
                    // Only "M", compared case-insensitively, selects the multiply form; any other
                    // non-empty value takes the reciprocal branch below.
                    if (!AltUnitsMorD.Equals("M", StringComparison.OrdinalIgnoreCase))
                    {
                        // Shows the reciprocal to four decimals, so a factor of 4 gives "CASE =
                        // 0.2500 EA". A null or zero factor is replaced by 0 and prints as
                        // "0.0000", which also keeps the division from throwing
                        // DivideByZeroException.
                        return $"{Units} = {(AltUnitsFactor.GetValueOrDefault() == 0 ? 0m : 1 / AltUnitsFactor):F4} {AlternateUnits}";
                    }

                    // Prints the factor as stored, so a factor of 12 gives "CASE = 12 * EA"; a
                    // null factor prints as 0.
                    return $"{Units} = {AltUnitsFactor.GetValueOrDefault()} * {AlternateUnits}";
                }
                // Reached only when no operator is set and at least one unit name is missing.
                return string.Empty;
            }
        }

        /// <summary>
        /// Non-nullable Code starts as an empty string, so the generated property never returns
        /// null on a new record.
        /// </summary>
        [ObservableProperty]
        private string _code = string.Empty;
        [ObservableProperty]
        private string? _name;
        [ObservableProperty]
        private string? _description;
        [ObservableProperty]
        private string? _type;
        [ObservableProperty]
        private decimal? _origQty;
        [ObservableProperty]
        private decimal? _origValue;
        [ObservableProperty]
        private DateTime? _origStartDate;
        /// <summary>
        /// Units and the three alternate-unit fields below all notify ConversionString; any new
        /// input added to that getter needs the same attribute, or bindings will show stale text.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(ConversionString))]
        private string? _units;
        [ObservableProperty]
        private decimal? _price;
        [ObservableProperty]
        private decimal? _fixedSellPrice;
        [ObservableProperty]
        private string? _creditAcct1;
        [ObservableProperty]
        private string? _creditAcct2;
        [ObservableProperty]
        private string? _creditAcct3;
        [ObservableProperty]
        private string? _creditAcct4;
        [ObservableProperty]
        private string? _creditAcct5;
        [ObservableProperty]
        private string? _creditAcct6;
        [ObservableProperty]
        private string? _creditAcct7;
        [ObservableProperty]
        private string? _creditAcct8;
        [ObservableProperty]
        private int? _creditAcctId;
        [ObservableProperty]
        private int? _imageID;
        [ObservableProperty]
        private string? _category;
        [ObservableProperty]
        private string? _manufactureNbr;
        [ObservableProperty]
        private int? _stock;
        [ObservableProperty]
        private decimal? _cost;
        [ObservableProperty]
        private decimal? _handlingCharge;
        [ObservableProperty]
        private string? _mainLocation;
        [ObservableProperty]
        private string? _bin;
        [ObservableProperty]
        private string? _fuelType;
        [ObservableProperty]
        private string? _finder;
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(ConversionString))]
        private string? _alternateUnits;
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(ConversionString))]
        private string? _altUnitsMorD;
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(ConversionString))]
        private decimal? _altUnitsFactor;
        [ObservableProperty]
        private decimal? _minQty;
        [ObservableProperty]
        private decimal? _altMinQty;
        [ObservableProperty]
        private int? _altMinQtyStartMo;
        [ObservableProperty]
        private int? _altMinQtyEndMo;
        [ObservableProperty]
        private decimal? _maxQty;
        [ObservableProperty]
        private decimal? _reorderQty;
        [ObservableProperty]
        private string? _reorderSource;
        /// <summary>
        /// Vendor data comes in four numbered slots, each with a code, part number, last price and
        /// minimum order quantity, with Code1Preference to Code4Preference declared further down.
        /// </summary>
        [ObservableProperty]
        private string? _vendorCode1;
        [ObservableProperty]
        private string? _vendorPartNbr1;
        [ObservableProperty]
        private string? _vendorCode2;
        [ObservableProperty]
        private string? _vendorPartNbr2;
        [ObservableProperty]
        private string? _vendorCode3;
        [ObservableProperty]
        private string? _vendorPartNbr3;
        [ObservableProperty]
        private decimal? _vendorLastPrice3;
        [ObservableProperty]
        private decimal? _vendorMinOrderQty3;
        [ObservableProperty]
        private decimal? _vendorLastPrice2;
        [ObservableProperty]
        private decimal? _vendorMinOrderQty2;
        [ObservableProperty]
        private decimal? _vendorLastPrice1;
        [ObservableProperty]
        private decimal? _vendorMinOrderQty1;
        [ObservableProperty]
        private decimal? _vendorLastPrice4;
        [ObservableProperty]
        private decimal? _vendorMinOrderQty4;
        [ObservableProperty]
        private string? _vendorCode4;
        [ObservableProperty]
        private string? _vendorPartNbr4;
        [ObservableProperty]
        private string? _scanCode;
        [ObservableProperty]
        private int? _code1Preference;
        [ObservableProperty]
        private int? _code2Preference;
        [ObservableProperty]
        private int? _code3Preference;
        [ObservableProperty]
        private int? _code4Preference;
        [ObservableProperty]
        private bool? _suppressQtyCheck;
        /// <summary>
        /// Like Code, ActiveStatus is non-nullable and defaults to empty.
        /// </summary>
        [ObservableProperty]
        private string _activeStatus = string.Empty;
        [ObservableProperty]
        private DateTime? _beginDate;
        [ObservableProperty]
        private DateTime? _dateOfPrice;
        [ObservableProperty]
        private DateTime? _pIDate;
        /// <summary>
        /// The property: target puts WahooIgnore on the generated property instead of the backing
        /// field; the four decimal fields after this one use the same pattern.
        /// </summary>
        [ObservableProperty]
        [property: WahooIgnore]
        private byte[]? _image;
        [ObservableProperty]
        [property: WahooIgnore]
        private decimal? _priceEach;
        [ObservableProperty]
        [property: WahooIgnore]
        private decimal? _amount;
        [ObservableProperty]
        [property: WahooIgnore]
        private decimal? _quantity;
        [ObservableProperty]
        [property: WahooIgnore]
        private decimal? _pending;
        [ObservableProperty]
        [property: WahooIgnore]
        private decimal? _ordered;
        /// <summary>
        /// The key is a plain auto-property, not an observable field, so setting it raises no
        /// change notification.
        /// </summary>
        [PrimaryKey]
        [AutoGen]
        public int InventorId { get; set; }
    }

}
