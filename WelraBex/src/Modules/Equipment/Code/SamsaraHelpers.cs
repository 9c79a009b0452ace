/*
 * Pulls Samsara fleet data (DVIR defects, vehicle fault codes, odometer and engine-hour readings,
 * and the vehicle list) and merges it into local tables or a caller's collection. Each loader
 * walks the API with cursor pagination and keeps a minimum gap between page requests. The defect
 * and fault loaders then match each Samsara vehicle Id to an equipment row's FleetCode. They
 * upsert rows keyed on equipment plus trimmed code or type plus description, and only move a row's
 * date forward. After saving they purge rows older than the 90-day window and record today's date
 * under a "Samsara" named pair, so that date is written only after UpdateAsync completes without
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Controllers;
using Galteza.Data.Tables;
using Galteza.Data.Extensions;
using Samsara.Net;
using Samsara.Net.Core;
using Samsara.Net.Maintenance;
using Samsara.Net.Vehicles;
using Samsara.Net.VehicleStats;
using WahooORM;

namespace WelraBex.Modules.Equipment.Code;

/// <summary>
/// Contains methods for interacting with Samsara API to retrieve fault codes and vehicle data.
/// </summary>
public static class SamsaraHelpers {
   /// <summary>
   /// Everything is fetched into memory first (DVIRs, defects, defect types) and only then merged.
   /// The merge needs all three complete: a DVIR lists defect ids, and each defect refers to a type
   /// id.
   /// </summary>
   public static async Task LoadSamsaraDefects(WahooTable<FleetDefect> fleetDefectTable) {
      using ISqlInterfaceCalls wahooConn = await StaticData.CreateWahooConnection();
      // The window starts at midnight 90 days back and is also the purge cutoff at the end, so
      // every row kept by the purge has a date on or after this day.
      DateTime startDate = DateTime.Now.AddDays(-90).Date;
      DateTime endDate = DateTime.Today;
      // Reads every existing defect row so incoming defects can update matching rows instead of
      // adding duplicates.
      await fleetDefectTable.PrepareWahooQueryAndReadResults("SELECT * FROM FleetDefect");

      // Get Fleet Vehicles from GALTEZA
      using WahooTable<EquWDefects> equWDefectsTable = new WahooTable<EquWDefects>();
      equWDefectsTable.PortalInterfaceCalls = wahooConn;
      equWDefectsTable.UserId = StaticData.GaltezaUserId;
      // Only equipment with a FleetCode is loaded, because FleetCode is the only link to a Samsara
      // vehicle Id.
      await equWDefectsTable.PrepareWahooQueryAndReadResults("SELECT EquipmenId, Code, Name, Category, Make, ModelYear, VINNumber, FleetCode FROM Equipmen WHERE FleetCode IS NOT NULL");

      var client = new SamsaraClient(AppSettings.FleetManagementApiToken);

      // Fetch all DVIRs using pagination
      var dvirStartTime = ToRfc3339String(startDate.AddDays(-1));
      // The request window is padded by a day before startDate and an hour past today's midnight,
      // so DVIRs near either edge of the window are still fetched.
      var dvirEndTime = ToRfc3339String(endDate.AddHours(1));
      var dvirResponseList = new List<DvirStreamResponseDataResponseBody>();
      string? dvirCursor = null;

      DvirGetDvirsResponseBody dvirResponse;
      // Each pass requests the page after dvirCursor. The loop ends when Pagination.HasNextPage is
      // false, so every page in the window ends up in dvirResponseList.
      do {
         DateTime requestStartTime = DateTime.Now;
         dvirResponse = await client.Maintenance.GetDvirsAsync(new GetDvirsRequest {
            StartTime = dvirStartTime,
            EndTime = dvirEndTime,
            After = dvirCursor
         });
         dvirResponseList.AddRange(dvirResponse.Data);

         if (dvirResponse.Pagination.HasNextPage) {
            dvirCursor = dvirResponse.Pagination.EndCursor;
            // Paces requests at least 200 ms apart, measured from the start of the previous
            // request. A call that took 150 ms waits 50 ms more; one that took 250 ms gives a
            // negative delay and no wait.
            TimeSpan delay = requestStartTime + TimeSpan.FromMilliseconds(200) - DateTime.Now;
            if (delay > TimeSpan.Zero) {
               await Task.Delay(delay);
            }
         }
      } while (dvirResponse.Pagination.HasNextPage);

      var defectResponseList = new List<DefectsResponseDataResponseBody>();
      string? defectCursor = null;

      DvirDefectStreamDefectsResponseBody defectStreamResponse;

      // Same cursor-and-pacing loop as the DVIR fetch, over the same padded window.
      // IncludeExternalIds is set on this request.
      do {
         DateTime requestStartTime = DateTime.Now;
         defectStreamResponse = await client.Maintenance.StreamDefectsAsync(new StreamDefectsRequest {
            StartTime = dvirStartTime,
            EndTime = dvirEndTime,
            IncludeExternalIds = true,
            After = defectCursor
         });
         defectResponseList.AddRange(defectStreamResponse.Data);

         if (defectStreamResponse.Pagination.HasNextPage) {
            defectCursor = defectStreamResponse.Pagination.EndCursor;
            TimeSpan delay = requestStartTime + TimeSpan.FromMilliseconds(200) - DateTime.Now;
            if (delay > TimeSpan.Zero) {
               await Task.Delay(delay);
            }
         }
      } while (defectStreamResponse.Pagination.HasNextPage);

      // Maps defect type id to label across all pages. A repeated id keeps the label from the
      // later page.
      var defectTypeLookup = new Dictionary<string, string>();
      string? defectTypeCursor = null;
      DvirDefectTypeGetDefectTypesResponseBody defectTypesResponse;
      do {
         DateTime requestStartTime = DateTime.Now;
         defectTypesResponse = await client.Maintenance.GetDefectTypesAsync(new GetDefectTypesRequest {
            After = defectTypeCursor
         });
         foreach (var defectType in defectTypesResponse.Data) {
            defectTypeLookup[defectType.Id] = defectType.Label;
         }
         if (defectTypesResponse.Pagination.HasNextPage) {
            defectTypeCursor = defectTypesResponse.Pagination.EndCursor;
            TimeSpan delay = requestStartTime + TimeSpan.FromMilliseconds(200) - DateTime.Now;
            if (delay > TimeSpan.Zero) {
               await Task.Delay(delay);
            }
         }
      } while (defectTypesResponse.Pagination.HasNextPage);

      // Process each DVIR's defects
      foreach (var dvir in dvirResponseList) {
         // Match with vehicle in Wahoo
         if (dvir.DefectIds != null && dvir.Vehicle != null) {
            // Exact, case-sensitive match of FleetCode to the Samsara vehicle Id. DVIRs for
            // vehicles with no matching equipment are ignored.
            var equ = equWDefectsTable.Rows.FirstOrDefault(eq => eq.FleetCode == dvir.Vehicle.Id);
            if (equ != null) {
               foreach (var defectId in dvir.DefectIds) {
                  // Linear search of the fetched defects. A DVIR defect id that fell outside the
                  // streamed window has no match and is skipped.
                  var defect = defectResponseList.FirstOrDefault(rw => rw.Id == defectId);
                  if(defect == null) {
                     continue;
                  }
                  string defectType;
                  // An absent type id or an id missing from the lookup gives an empty type. That
                  // empty value then takes part in the row match like any other type.
                  if (defect.DefectTypeId == null || !defectTypeLookup.TryGetValue(defect.DefectTypeId, out defectType)) {
                     defectType = string.Empty;
                  }
                  // The date prefers resolution, then last update, then creation. A defect whose
                  // chosen timestamp fails to parse is skipped entirely.
                  if (!DateTime.TryParse(defect.ResolvedAtTime ?? defect.UpdatedAtTime ?? defect.CreatedAtTime, out DateTime defectDate)) {
                     continue;
                  }
                  // The shortened values serve as both the stored values and the match keys, so a
                  // re-run compares against exactly what was saved before.
                  string trimmedDefectType = defectType.Trim().SafeSubstring(0, 20);
                  string trimmedDefectDescription = defect.Comment.Trim().SafeSubstring(0, 2000);

                  // The upsert key is equipment, type and description, compared
                  // case-insensitively. Without a match, a new row from NewRow is used.
                  var fleetDefect = fleetDefectTable.Rows.FirstOrDefault(rw =>
                     rw.EquId == equ.EquipmenId &&
                     string.Equals(rw.Type, trimmedDefectType, StringComparison.OrdinalIgnoreCase) &&
                     string.Equals(rw.Description, trimmedDefectDescription, StringComparison.OrdinalIgnoreCase))
                     ?? fleetDefectTable.NewRow();
                  // An existing row dated after this defect is left alone, so a row's stored date
                  // only moves forward. When the same defect text repeats across several DVIRs,
                  // the row keeps the latest of those dates.
                  if (fleetDefect.Date.Date > defectDate) {
                     continue;
                  }
                  fleetDefect.EquId = equ.EquipmenId;
                  fleetDefect.Date = defectDate.Date;
                  fleetDefect.Type = trimmedDefectType;
                  fleetDefect.Description = trimmedDefectDescription;
               }
            }
         }
      }
      // Remove any rows older than the date range.
      fleetDefectTable.DeleteRows(fleetDefectTable.Rows.Where(rw => rw.Date < startDate));
      // Changes and deletions are persisted together after the purge of rows older than startDate.
      await fleetDefectTable.UpdateAsync();
      // Records today's date in invariant culture as the last defect load. It runs only after the
      // save above has completed.
      await NamedPairController.SetValue("Samsara", "DefectLoadDate", DateTime.Today.ToString(CultureInfo.InvariantCulture), wahooConn);
   }

   /// <summary>
   /// Fetches fault codes from Samsara for all vehicles and updates the FleetFault rows.
   /// </summary>
   public static async Task LoadSamsaraFaults(WahooTable<FleetFault> fleetFaultTable) {
      using ISqlInterfaceCalls wahooConn = await StaticData.CreateWahooConnection();
      // Same 90-day window as the defect loader. Here the API range ends at today's midnight
      // instead of being padded.
      DateTime startDate = DateTime.Now.AddDays(-90).Date;
      DateTime endDate = DateTime.Today;
      // Loads all existing fault rows so later matches update rows instead of adding duplicates.
      await fleetFaultTable.PrepareWahooQueryAndReadResults("SELECT * FROM FleetFault");

      // Get Fleet Vehicles from GALTEZA
      using WahooTable<EquWFaults> equWFaultsTable = new WahooTable<EquWFaults>();
      equWFaultsTable.PortalInterfaceCalls = wahooConn;
      equWFaultsTable.UserId = StaticData.GaltezaUserId;
      await equWFaultsTable.PrepareWahooQueryAndReadResults("SELECT EquipmenId, Code, Name, Category, Make, ModelYear, VINNumber, FleetCode FROM Equipmen WHERE FleetCode IS NOT NULL");

      var client = new SamsaraClient(AppSettings.FleetManagementApiToken);

      // Fetch all vehicle stats using pagination
      var faultCodeStartTime = ToRfc3339String(startDate);
      var faultCodeEndTime = ToRfc3339String(endDate);
      var faultCodeStats = new List<VehicleStatsListResponseData>();
      string? faultCodeHistoryCursor = null;

      VehicleStatsListResponse faultCodeHistoryResponse;
      // Requests only the fault-code stat type over the window, using the same cursor loop as the
      // other loaders with a 20 ms minimum gap between requests.
      do {
         DateTime requestStartTime = DateTime.Now;
         faultCodeHistoryResponse = await client.VehicleStats.GetVehicleStatsHistoryAsync(new GetVehicleStatsHistoryRequest {
            StartTime = faultCodeStartTime,
            EndTime = faultCodeEndTime,
            Types = new[] { GetVehicleStatsHistoryRequestTypesItem.FaultCodes },
            After = faultCodeHistoryCursor
         });
         faultCodeStats.AddRange(faultCodeHistoryResponse.Data);

         if (faultCodeHistoryResponse.Pagination.HasNextPage) {
            faultCodeHistoryCursor = faultCodeHistoryResponse.Pagination.EndCursor;
            TimeSpan delay = requestStartTime + TimeSpan.FromMilliseconds(20) - DateTime.Now;
            if (delay > TimeSpan.Zero) {
               await Task.Delay(delay);
            }
         }
      } while (faultCodeHistoryResponse.Pagination.HasNextPage);

      // Process each vehicle's stats
      foreach (var vehicleData in faultCodeStats) {
         // Match with vehicle in Wahoo
         var equ = equWFaultsTable.Rows.FirstOrDefault(rw =>
            string.Equals(rw.FleetCode, vehicleData.Id, StringComparison.OrdinalIgnoreCase));
         // Vehicle Id matching here ignores case, unlike the exact match used for defects.
         if (equ == null) {
            continue;
         }
         // Of all fault-code snapshots in the window, only the one with the latest Time is used.
         // Older snapshots for the vehicle are ignored.
         var latestFaultCodes = vehicleData.FaultCodes?.MaxBy(rw => DateTime.Parse(rw.Time));
         if (latestFaultCodes == null) {
            continue;
         }
         // faultDate becomes the date for every code in this snapshot. If the Time does not parse,
         // the vehicle is skipped.
         if (!DateTime.TryParse(latestFaultCodes.Time, out DateTime faultDate)) {
            continue;
         }

         // OBDII fault codes
         var obdTroubleCodes = latestFaultCodes.Obdii?.DiagnosticTroubleCodes;
         // Each OBD-II entry carries three lists (confirmed, permanent, pending), handled the same
         // way apart from the Type string written.
         if (obdTroubleCodes != null) {
            foreach (var fault in obdTroubleCodes) {
               // Confirmed faults
               if (fault.ConfirmedDtcs != null) {
                  foreach (var dtc in fault.ConfirmedDtcs) {
                     if (!string.IsNullOrEmpty(dtc.DtcShortCode)) {
                        // Entries without a short code are skipped. The description may be null,
                        // and a null description only matches rows whose Description is also null.
                        string trimmedFaultCode = dtc.DtcShortCode.Trim().SafeSubstring(0, 20);
                        string trimmedFaultDescription = dtc.DtcDescription?.Trim().SafeSubstring(0, 2000);
                        // The match key leaves out Type. A code found in both the confirmed and
                        // pending lists updates one row, and because pending is processed last,
                        // that row ends with Type "Pending".
                        var fleetFault = fleetFaultTable.Rows.FirstOrDefault(rw =>
                           rw.EquId == equ.EquipmenId &&
                           string.Equals(rw.Code, trimmedFaultCode, StringComparison.OrdinalIgnoreCase) &&
                           string.Equals(rw.Description, trimmedFaultDescription, StringComparison.OrdinalIgnoreCase))
                           ?? fleetFaultTable.NewRow();
                        // All codes in a snapshot share faultDate, so a row written earlier in
                        // this run is never skipped here. Only a row already dated later than the
                        // snapshot is kept unchanged.
                        if (fleetFault.Date.Date > faultDate) {
                           continue;
                        }
                        fleetFault.EquId = equ.EquipmenId;
                        fleetFault.Date = faultDate.Date;
                        fleetFault.Description = trimmedFaultDescription;
                        fleetFault.Code = trimmedFaultCode;
                        fleetFault.Type = "Confirmed";
                     }
                  }
               }

               // Permanent faults
               if (fault.PermanentDtcs != null) {
                  // Permanent codes go through the same match, date check and update, with Type
                  // "Permanent".
                  foreach (var dtc in fault.PermanentDtcs) {
                     if (!string.IsNullOrEmpty(dtc.DtcShortCode)) {
                        string trimmedFaultCode = dtc.DtcShortCode.Trim().SafeSubstring(0, 20);
                        string trimmedFaultDescription = dtc.DtcDescription?.Trim().SafeSubstring(0, 2000);
                        var fleetFault = fleetFaultTable.Rows.FirstOrDefault(rw =>
                           rw.EquId == equ.EquipmenId &&
                           string.Equals(rw.Code, trimmedFaultCode, StringComparison.OrdinalIgnoreCase) &&
                           string.Equals(rw.Description, trimmedFaultDescription, StringComparison.OrdinalIgnoreCase))
                           ?? fleetFaultTable.NewRow();
                        if (fleetFault.Date.Date > faultDate) {
                           continue;
                        }
                        fleetFault.EquId = equ.EquipmenId;
                        fleetFault.Date = faultDate.Date;
                        fleetFault.Description = trimmedFaultDescription;
                        fleetFault.Code = trimmedFaultCode;
                        fleetFault.Type = "Permanent";
                     }
                  }
               }

               // Pending faults
               if (fault.PendingDtcs != null) {
                  // Pending codes follow the same steps and are handled last among the OBD-II
                  // lists.
                  foreach (var dtc in fault.PendingDtcs) {
                     if (!string.IsNullOrEmpty(dtc.DtcShortCode)) {
                        string trimmedFaultCode = dtc.DtcShortCode.Trim().SafeSubstring(0, 20);
                        string trimmedFaultDescription = dtc.DtcDescription?.Trim().SafeSubstring(0, 2000);
                        var fleetFault = fleetFaultTable.Rows.FirstOrDefault(rw =>
                           rw.EquId == equ.EquipmenId &&
                           string.Equals(rw.Code, trimmedFaultCode, StringComparison.OrdinalIgnoreCase) &&
                           string.Equals(rw.Description, trimmedFaultDescription, StringComparison.OrdinalIgnoreCase))
                           ?? fleetFaultTable.NewRow();
                        if (fleetFault.Date.Date > faultDate) {
                           continue;
                        }
                        fleetFault.EquId = equ.EquipmenId;
                        fleetFault.Date = faultDate.Date;
                        fleetFault.Description = trimmedFaultDescription;
                        fleetFault.Code = trimmedFaultCode;
                        fleetFault.Type = "Pending";
                     }
                  }
               }
            }
         }

         // J1939 fault codes
         var j1939TroubleCodes = latestFaultCodes.J1939?.DiagnosticTroubleCodes;
         // J1939 entries use the source address name as the code and build the description from
         // the parameter and failure-mode texts.
         if (j1939TroubleCodes != null) {
            foreach (var fault in j1939TroubleCodes) {
               if (!string.IsNullOrEmpty(fault.SourceAddressName)) {
                  string trimmedFaultCode = fault.SourceAddressName.Trim().SafeSubstring(0, 20);
                  // For example, a parameter text "Coolant Temp" with no failure-mode text gives
                  // "Suspect Parameter: Coolant Temp Failure Mode:" after TrimEnd removes the
                  // trailing space.
                  string trimmedFaultDescription = $"Suspect Parameter: {fault.SpnDescription?.Trim()} Failure Mode: {fault.FmiDescription?.Trim()}".TrimEnd().SafeSubstring(0, 2000);
                  // The stored description is trimmed before comparing, so stored text with extra
                  // surrounding spaces still matches.
                  var fleetFault = fleetFaultTable.Rows.FirstOrDefault(rw =>
                     rw.EquId == equ.EquipmenId &&
                     string.Equals(rw.Code, trimmedFaultCode, StringComparison.OrdinalIgnoreCase) &&
                     string.Equals(rw.Description?.Trim(), trimmedFaultDescription, StringComparison.OrdinalIgnoreCase))
                     ?? fleetFaultTable.NewRow();
                  // carry forward the most recently updated code, that matches code and description regardless of type.
                  if (fleetFault.Date.Date > faultDate) {
                     // A row already dated after this snapshot keeps its values, including its
                     // Type.
                     continue;
                  }
                  fleetFault.EquId = equ.EquipmenId;
                  fleetFault.Date = faultDate.Date;
                  fleetFault.Description = trimmedFaultDescription;
                  fleetFault.Code = trimmedFaultCode;
                  fleetFault.Type = "J1939";
               }
            }
         }
      }
      // Remove any rows older than the date range.
      fleetFaultTable.DeleteRows(fleetFaultTable.Rows.Where(rw => rw.Date.Date < startDate));
      // Purges rows whose date falls before the window, then saves all changes together.
      await fleetFaultTable.UpdateAsync();
      // Records today's date as the last fault load, only after the save has completed.
      await NamedPairController.SetValue("Samsara", "FaultLoadDate", DateTime.Today.ToString(CultureInfo.InvariantCulture), wahooConn);
   }

   /// <summary>
   /// Fetches current odometer and engine-second stats for all vehicles before opening the database
   /// connection. It then writes one mileage and one engine-hour reading per matched vehicle.
   /// </summary>
   public static async Task LoadSamsaraMeters() {
      var client = new SamsaraClient(AppSettings.FleetManagementApiToken);
      var meterReadStats = new List<VehicleStatsResponseData>();
      string? paginationToken = null;

      VehicleStatsResponse meterReads;
      do {
         DateTime requestStartTime = DateTime.Now;
         // No time range is sent, and the same cursor loop is used with a 20 ms minimum gap
         // between requests.
         meterReads = await client.VehicleStats.GetVehicleStatsAsync(
            new GetVehicleStatsRequest {
               Types = new[] { GetVehicleStatsRequestTypesItem.ObdOdometerMeters, GetVehicleStatsRequestTypesItem.ObdEngineSeconds }, After = paginationToken
            });

         meterReadStats.AddRange(meterReads.Data);

         if (meterReads.Pagination.HasNextPage) {
            paginationToken = meterReads.Pagination.EndCursor;
            TimeSpan delay = requestStartTime + TimeSpan.FromMilliseconds(20) - DateTime.Now;
            if (delay > TimeSpan.Zero) {
               await Task.Delay(delay);
            }
         }
      } while (meterReads.Pagination.HasNextPage);
      // Process each vehicle's meter readings
      using ISqlInterfaceCalls wahooConn = await StaticData.CreateWahooConnection();
      using WahooTable<EquMeter> metersTable = new(wahooConn) { UserId = StaticData.GaltezaUserId };
      await metersTable.PrepareWahooQueryAndReadResults("SELECT * FROM EquMeter");
      using WahooTable<Equipmen> equTable = new(wahooConn) { UserId = StaticData.GaltezaUserId };
      // Equipment with a DisposalDate is excluded, so disposed units get no new meter readings.
      await equTable.PrepareWahooQueryAndReadResults("SELECT EquipmenId, FleetCode FROM Equipmen WHERE FleetCode IS NOT NULL AND DisposalDate IS NULL");

      foreach (var item in meterReadStats) {
         // Case-insensitive match of FleetCode to the Samsara vehicle Id. Unmatched vehicles are
         // skipped.
         var equ = equTable.Rows.FirstOrDefault(rw => string.Equals(rw.FleetCode, item.Id, StringComparison.OrdinalIgnoreCase));
         if (equ != null) {
            if (item.ObdOdometerMeters != null && DateTime.TryParse(item.ObdOdometerMeters.Time, out DateTime odoDateTime)) {
               // Convert meters to miles (1 meter = 0.000621371 miles)
               decimal metersValue = decimal.Round((decimal)(item.ObdOdometerMeters.Value / 1609.344), 0, MidpointRounding.AwayFromZero);
               // Dividing by 1609.344 gives miles, rounded to a whole number with halves going up.
               // For example, 160,934.4 m gives exactly 100. The reading is dated by the stat's
               // own timestamp, with the time of day dropped.
               MetersViewModel.CreateOrUpdateMeter(metersTable, equ.EquipmenId, MeterTypes.Miles, odoDateTime.Date, metersValue, MeterSources.Import, false, false);
            }
            if (item.ObdEngineSeconds != null && DateTime.TryParse(item.ObdEngineSeconds.Time, out DateTime hourDateTime)) {
               // Convert seconds to hours (1 second = 0.000277778 hours)
               decimal hoursValue = decimal.Round((decimal)(item.ObdEngineSeconds.Value / 3600.0), 0, MidpointRounding.AwayFromZero);
               // Engine seconds become whole hours with halves rounded away from zero. For
               // example, 5,400 s is 1.5 hours and is stored as 2.
               MetersViewModel.CreateOrUpdateMeter(metersTable, equ.EquipmenId, MeterTypes.EngineHours, hourDateTime.Date, hoursValue, MeterSources.Import, false, false);
            }
         }
      }
      // All readings created or updated through CreateOrUpdateMeter are saved in a single
      // UpdateAsync call.
      await metersTable.UpdateAsync();
   }

   /// <summary>
   /// Fetches all vehicles from Samsara and adds them to the given collection.
   /// </summary>
   /// <param name="vehicleList">The collection that receives the Samsara vehicles that have a gateway.</param>
   public static async Task LoadSamsaraVehicleList(ObservableCollection<SamsaraVehicles> vehicleList) {
      // Vehicles without a gateway are left out. Each remaining one is re-serialized and
      // deserialized into SamsaraVehicles, with property names matched case-insensitively.
      var client = new SamsaraClient(AppSettings.FleetManagementApiToken);
      var jsonOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
      var vehiclePager = await client.Vehicles.ListAsync(new ListVehiclesRequest());

      // Process each page of vehicles
      DateTime requestStartTime = DateTime.Now;
      // The pager's AsPagesAsync drives the paging. The loop body only adds items and waits
      // between pages.
      await foreach (var vehiclePage in vehiclePager.AsPagesAsync()) {
         foreach (var item in vehiclePage) {
            if (item.Gateway != null) {
               // item.ToString() supplies the JSON text. A vehicle whose deserialization returns
               // null is skipped, not added.
               var vehicle = JsonSerializer.Deserialize<SamsaraVehicles>(item.ToString()!, jsonOptions);
               if (vehicle != null) {
                  vehicleList.Add(vehicle);
               }
            }
         }
         if (vehiclePager.HasNextPage) {
            // Keeps at least 40 ms between page starts. The first timer starts before the first
            // page is walked, so time spent adding items counts toward the gap.
            TimeSpan delay = requestStartTime + TimeSpan.FromMilliseconds(40) - DateTime.Now;
            if (delay > TimeSpan.Zero) {
               await Task.Delay(delay);
            }

            // Resets the timer so the next page's gap is measured from now.
            requestStartTime = DateTime.Now;
         }
      }
   }

   /// <summary>
   /// Converts a DateTime to RFC 3339 format string with UTC timezone.
   /// </summary>
   /// <param name="dateTime">The DateTime to convert.</param>
   /// <param name="includeMilliseconds">Whether to include milliseconds with 3 decimal places.</param>
   /// <returns>An RFC 3339 formatted string in UTC timezone.</returns>
   public static string ToRfc3339String(DateTime dateTime, bool includeMilliseconds = true) {
      // Unspecified times are treated as UTC, so their clock value is sent unchanged with a zero
      // offset.
      if (dateTime.Kind == DateTimeKind.Unspecified) {
         dateTime = DateTime.SpecifyKind(dateTime, DateTimeKind.Utc);
      }

      // Local times keep their local offset instead of being converted. For example, 13:05 local
      // at offset -05:00 formats as "...T13:05:00.000-05:00".
      var dateTimeOffset = dateTime.Kind switch {
         DateTimeKind.Utc => new DateTimeOffset(dateTime, TimeSpan.Zero),
         DateTimeKind.Local => new DateTimeOffset(dateTime, TimeZoneInfo.Local.GetUtcOffset(dateTime)),
         _ => new DateTimeOffset(dateTime, TimeSpan.Zero)
      };
      // With a DateTimeOffset, the K specifier writes the numeric offset, so UTC values end in
      // "+00:00". Milliseconds are written to three places unless includeMilliseconds is false.
      string format = includeMilliseconds ? "yyyy-MM-dd'T'HH:mm:ss.fffK" : "yyyy-MM-dd'T'HH:mm:ssK";
      return dateTimeOffset.ToString(format, CultureInfo.InvariantCulture);
   }
}
