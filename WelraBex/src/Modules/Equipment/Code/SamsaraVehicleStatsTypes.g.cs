using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json.Serialization;
using System.Text.Json;

namespace WelraBex.Modules.Equipment.Code
{
    using CommunityToolkit.Mvvm.ComponentModel;
    using global::System.Collections.Generic;

    public partial class SamsaraVehicleStats
        : ObservableObject
    {
        [ObservableProperty]
        System.String? _name;

        [ObservableProperty]
        System.String? _ambientAirTemperatureMilliC;

        [ObservableProperty]
        System.String? _auxInput1;

        [ObservableProperty]
        System.String? _auxInput2;

        [ObservableProperty]
        System.String? _auxInput3;

        [ObservableProperty]
        System.String? _auxInput4;

        [ObservableProperty]
        System.String? _auxInput5;

        [ObservableProperty]
        System.String? _auxInput6;

        [ObservableProperty]
        System.String? _auxInput7;

        [ObservableProperty]
        System.String? _auxInput8;

        [ObservableProperty]
        System.String? _auxInput9;

        [ObservableProperty]
        System.String? _auxInput10;

        [ObservableProperty]
        System.String? _auxInput11;

        [ObservableProperty]
        System.String? _auxInput12;

        [ObservableProperty]
        System.String? _auxInput13;

        [ObservableProperty]
        System.String? _barometricPressurePa;

        [ObservableProperty]
        System.Decimal? _batteryMilliVolts;

        [ObservableProperty]
        System.String? _defLevelMilliPercent;

        [ObservableProperty]
        System.String? _ecuSpeedMph;

        [ObservableProperty]
        System.String? _engineCoolantTemperatureMilliC;

        [ObservableProperty]
        System.String? _engineImmobilizer;

        [ObservableProperty]
        System.String? _engineLoadPercent;

        [ObservableProperty]
        System.String? _engineOilPressureKPa;

        [ObservableProperty]
        System.String? _engineRpm;

        [ObservableProperty]
        System.String? _engineStates;

        [ObservableProperty]
        System.Decimal? _fuelPercents;

        [ObservableProperty]
        System.String? _fuelConsumedMilliliters;

        [ObservableProperty]
        System.String? _gps;

        [ObservableProperty]
        System.String? _gpsDistanceMeters;

        [ObservableProperty]
        System.String? _gpsOdometerMeters;

        [ObservableProperty]
        System.String? _idlingDurationMilliseconds;

        [ObservableProperty]
        System.String? _intakeManifoldTemperatureMilliC;

        [ObservableProperty]
        System.String? _nfcCardScans;

        [ObservableProperty]
        System.Decimal? _obdEngineSeconds;

        [ObservableProperty]
        System.Decimal? _obdOdometerMeters;

        [ObservableProperty]
        System.String? _syntheticEngineSeconds;

        [ObservableProperty]
        System.String? _evStateOfChargeMilliPercent;

        [ObservableProperty]
        System.String? _evChargingStatus;

        [ObservableProperty]
        System.String? _evChargingEnergyMicroWh;

        [ObservableProperty]
        System.String? _evChargingVoltageMilliVolt;

        [ObservableProperty]
        System.String? _evChargingCurrentMilliAmp;

        [ObservableProperty]
        System.String? _evConsumedEnergyMicroWh;

        [ObservableProperty]
        System.String? _evRegeneratedEnergyMicroWh;

        [ObservableProperty]
        System.String? _evBatteryVoltageMilliVolt;

        [ObservableProperty]
        System.String? _evBatteryCurrentMilliAmp;

        [ObservableProperty]
        System.String? _evBatteryStateOfHealthMilliPercent;

        [ObservableProperty]
        System.String? _evAverageBatteryTemperatureMilliCelsius;

        [ObservableProperty]
        System.String? _evDistanceDrivenMeters;

        [ObservableProperty]
        System.String? _spreaderLiquidRate;

        [ObservableProperty]
        System.String? _spreaderGranularRate;

        [ObservableProperty]
        System.String? _spreaderPrewetRate;

        [ObservableProperty]
        System.String? _spreaderAirTemp;

        [ObservableProperty]
        System.String? _spreaderRoadTemp;

        [ObservableProperty]
        System.String? _spreaderOnState;

        [ObservableProperty]
        System.String? _spreaderActive;

        [ObservableProperty]
        System.String? _spreaderBlastState;

        [ObservableProperty]
        System.String? _spreaderGranularName;

        [ObservableProperty]
        System.String? _spreaderPrewetName;

        [ObservableProperty]
        System.String? _spreaderLiquidName;

        [ObservableProperty]
        System.String? _spreaderPlowStatus;

        [ObservableProperty]
        System.String? _seatbeltDriver;

        [ObservableProperty]
        System.String? _tellTales;

        [ObservableProperty]
        System.String? _ecuDoorStatus;
    }
}
