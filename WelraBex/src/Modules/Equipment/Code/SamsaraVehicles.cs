/*
 * Observable data objects for a vehicle record, its assigned driver and its diagnostic fault
 * codes. Each [ObservableProperty] field makes the CommunityToolkit source generator emit a public
 * property that raises PropertyChanged when set, so the classes must stay partial. The vehicle
 * object holds the driver, the fault code list and a stats object by reference.
 */
using System;
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;

namespace WelraBex.Modules.Equipment.Code;
public partial class SamsaraAssignedDriver : ObservableObject
{
    [ObservableProperty] string? id;
    [ObservableProperty] string? name;
}

public partial class SamsaraFaultCodes : ObservableObject
{
    [ObservableProperty] string? dtcType;
    [ObservableProperty] string? dtcDescription;
    /// <summary>
    /// Nullable, so a missing code id stays null rather than reading as 0.
    /// </summary>
    [ObservableProperty] int? dtcId;
    [ObservableProperty] string? dtcShortCode;
}

public partial class SamsaraVehicles : ObservableObject
{
    [ObservableProperty] bool checkEngineLightOn;
    [ObservableProperty] string? cameraSerial;
    [ObservableProperty] string? licensePlate;
    [ObservableProperty] string? vehicleRegulationMode;
    [ObservableProperty] string? harshAccelerationSettingType;
    [ObservableProperty] string? code;
    [ObservableProperty] string? make;
    [ObservableProperty] string? model;
    [ObservableProperty] short? modelYear;
    [ObservableProperty] string? vehicleName;
    [ObservableProperty] string? name;
    [ObservableProperty] string? vin;
    [ObservableProperty] string? year;
    /// <summary>
    /// Unlike the other strings, this starts as empty instead of null; the initializer sets the
    /// field directly and raises no change notification.
    /// </summary>
    [ObservableProperty] string? location = string.Empty;
    [ObservableProperty] string? notes;
    [ObservableProperty] string? id;
    [ObservableProperty] string? serialNumber;
    [ObservableProperty] string? displayDriver;
    /// <summary>
    /// This flat text is kept apart from FaultCodesList, and nothing here keeps the two in step.
    /// </summary>
    [ObservableProperty] string? faultCodes;
    [ObservableProperty] string? description;
    [ObservableProperty] string? checkEngineLightReason;
    [ObservableProperty] DateTime? lastTimeCodesRead;
    /// <summary>
    /// Held separately from DisplayDriver; setting one does not update the other.
    /// </summary>
    [ObservableProperty] SamsaraAssignedDriver? driver;
    [ObservableProperty] List<SamsaraFaultCodes>? faultCodesList;
    [ObservableProperty] SamsaraVehicleStats? statsForVehicle;

}
