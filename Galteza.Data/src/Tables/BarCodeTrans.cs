/*
 * Declares a record deriving from WahooRecord. Nearly all its state lives in private fields that
 * the MVVM Toolkit's ObservableProperty generator turns into public properties raising
 * PropertyChanging and PropertyChanged, which is why the class must be partial. Two members are
 * plain auto-properties instead.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables;
public partial class BarCodeTrans : WahooRecord
{
    [PrimaryKey, AutoGen]
    public int BarCodeTransId { get; set; }

    /// <summary>
    /// Transaction is a plain auto-property, so setting it raises no change notification, unlike
    /// the generated properties below.
    /// </summary>
    public GLTrans Transaction { get; set; }

    [ObservableProperty]
    private DateTime _effDate;

    [ObservableProperty]
    private int _transType;

    [ObservableProperty]
    private int _invCodeId;

    [ObservableProperty]
    private int? _refType;

    [ObservableProperty]
    private int? _refValueOne;

    [ObservableProperty]
    private int? _refValueTwo;

    [ObservableProperty]
    private decimal? _quantity;

    [ObservableProperty]
    private decimal? _amount;

    [ObservableProperty]
    private decimal? _rate;

    [ObservableProperty]
    private int _userId;

    /// <summary>
    /// The generator names each property by dropping the leading underscore and capitalising the
    /// first letter, so _wOLine becomes WOLine.
    /// </summary>
    [ObservableProperty]
    private int? _wOLine;

    [ObservableProperty]
    private string _mappingCode;

    [ObservableProperty]
    private int? _deviceId;

    [ObservableProperty]
    private string _displayAccount;

    [ObservableProperty]
    private Inventor _inventoryRecord;

    /// <summary>
    /// The property: target puts WahooIgnore on the generated Deleted property rather than on the
    /// field; CreationError, HasErrors and CanImport use the same pattern.
    /// </summary>
    [ObservableProperty]
    [property: WahooIgnore]
    private bool _deleted;

    [ObservableProperty]
    [property: WahooIgnore]
    private bool _creationError;

    [ObservableProperty]
    [property: WahooIgnore]
    private bool _hasErrors;

    [ObservableProperty]
    private string _errorMessage;

    [ObservableProperty]
    [property: WahooIgnore]
    private bool _canImport;

    [ObservableProperty]
    private bool _useCurrentQuantity;

    [ObservableProperty]
    private bool _useCurrentAmount;

    [ObservableProperty]
    private bool _canUseQuantity;

    [ObservableProperty]
    private bool _canUseAmount;

    [ObservableProperty]
    private bool _isWorkOrder;

    [ObservableProperty]
    private bool _canChangeEqu;

    [ObservableProperty]
    private DateTime? _newHrEffDate;

    [ObservableProperty]
    private DateTime? _newMlEffDate;

    [ObservableProperty]
    private GLAccts _glAcctsRecord;

    [ObservableProperty]
    private Equipmen _equipmentRecord;

    [ObservableProperty]
    private WorkOrde _workOrderRecord;

    [ObservableProperty]
    private WOLines _wOLinesRecord;

    [ObservableProperty]
    private POHeader _purchaseOrder;

    [ObservableProperty]
    private decimal? _actualQuantity;
}
