/*
 * Holds one equipment record as a WahooRecord. Its columns are properties that the
 * CommunityToolkit source generator builds from each [ObservableProperty] field, which is why the
 * class must be partial. Each generated setter raises property-changed notifications only when the
 * new value differs from the current one, so bound views see edits. EquipmenId is the one plain
 * auto-property and raises no notification.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

#nullable enable


namespace Galteza.Data.Tables
{
    public partial class Equipmen : WahooRecord
    {
        /// <summary>
        /// Marked with PrimaryKey and AutoGen. Because it is a plain auto-property, setting it
        /// raises no PropertyChanged event, unlike every other column in this class.
        /// </summary>
        [PrimaryKey]
        [AutoGen]
        public int EquipmenId { get; set; }

        /// <summary>
        /// Generates the Code property. Starting from string.Empty means Code reads as empty, not
        /// null, on a new instance, while the other string fields below stay null until assigned.
        /// </summary>
        [ObservableProperty]
        private string code = string.Empty;

        [ObservableProperty]
        private string name;

        [ObservableProperty]
        private string stateCode;

        [ObservableProperty]
        private string category;

        [ObservableProperty]
        private string make;

        /// <summary>
        /// Nullable value types such as this short? let a column hold no value. Null is distinct
        /// from zero, so a missing model year never reads as year 0.
        /// </summary>
        [ObservableProperty]
        private short? modelYear;

        /// <summary>
        /// The generator upper-cases only the first letter of the field name, so this field yields
        /// a property named VINNumber. Renaming the field also renames the generated property.
        /// </summary>
        [ObservableProperty]
        private string vINNumber;

        [ObservableProperty]
        private string fuelType;

        [ObservableProperty]
        private DateTime? purchaseDate;

        [ObservableProperty]
        private string purchaseVoucherNbr;

        [ObservableProperty]
        private decimal? purchasePrice;

        [ObservableProperty]
        private decimal? valueAdded;

        [ObservableProperty]
        private decimal? extendLifeInvestment;

        [ObservableProperty]
        private DateTime? disposalDate;

        [ObservableProperty]
        private decimal? gainOrLoss;

        [ObservableProperty]
        private decimal? stateRate;

        [ObservableProperty]
        private decimal? rate;

        [ObservableProperty]
        private decimal? extraPRRate;

        [ObservableProperty]
        private string serialNbr;

        [ObservableProperty]
        private string assetGroup;

        [ObservableProperty]
        private string assetNbr;

        [ObservableProperty]
        private string assetSuffix;

        [ObservableProperty]
        private string model;

        [ObservableProperty]
        private int? garageId;

        [ObservableProperty]
        private string engineModel;

        [ObservableProperty]
        private string engineMake;

        [ObservableProperty]
        private string engineSerial;

        [ObservableProperty]
        private string transModel;

        [ObservableProperty]
        private string transMake;

        [ObservableProperty]
        private string transSerial;

        [ObservableProperty]
        private string auxEngine;

        [ObservableProperty]
        private string auxSerialNbr;

        /// <summary>
        /// By the same rule, this field yields a property named GVWeight.
        /// </summary>
        [ObservableProperty]
        private int? gVWeight;

        [ObservableProperty]
        private string plateNbr;

        [ObservableProperty]
        private string warrantyInfo;

        [ObservableProperty]
        private string bodyType;

        [ObservableProperty]
        private string diffType;

        [ObservableProperty]
        private int? diffRatio;

        [ObservableProperty]
        private string suspTypeFront;

        [ObservableProperty]
        private string suspTypeRear;

        [ObservableProperty]
        private string brakesFront;

        [ObservableProperty]
        private string brakesRear;

        [ObservableProperty]
        private string capacity;

        [ObservableProperty]
        private DateTime? dateOfDelivery;

        [ObservableProperty]
        private string purchFrom;

        [ObservableProperty]
        private int? imageID;

        [ObservableProperty]
        private string fuelSystemCode;

        [ObservableProperty]
        private decimal? leaseCost;

        [ObservableProperty]
        private decimal? leaseValue;

        [ObservableProperty]
        private DateTime? leaseEndDate;

        [ObservableProperty]
        private decimal? femaRate;

        [ObservableProperty]
        private string femaCode;

        [ObservableProperty]
        private string radio;

        [ObservableProperty]
        private string memo1;

        /// <summary>
        /// A bool? has three states: true, false, and null when no value has been set.
        /// </summary>
        [ObservableProperty]
        private bool? suppressDuplicateCheck;

        [ObservableProperty]
        private string fleetCode;

        [ObservableProperty]
        private DateTime? serviceDate;

        [ObservableProperty]
        private DateTime? hoursChangeDate;

        [ObservableProperty]
        private DateTime? milesChangeDate;

        /// <summary>
        /// Stores only the numeric id as an int?, and it stays null when no id is set.
        /// </summary>
        [ObservableProperty]
        private int? fixedAssetId;

    }
}
