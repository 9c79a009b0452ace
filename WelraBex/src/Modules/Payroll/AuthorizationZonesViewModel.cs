/*
 * Shows stored authorized zones as rectangles on a map, lets the user draw, rename, edit the edges
 * of, delete and save them, and keeps the map view centered and zoomed on them. Rows in ZoneTable
 * and polygons in MapBoxes and ShapeLayer are kept in step by matching on their four edges:
 * MapPolyToAuthZone turns a polygon's points back into left, top, right and bottom values, and
 * ZoneToPolygon with GenerateRectangle goes the other way. OnLoadedAsync reads every row, builds
 * one polygon per row and centers the map. Edits to a single zone go through OpenAdjustZone, then
 * SaveAdjustZoneAsync or CancelAdjustZone, with CurrentZone and IsAdjustZone holding that state.
 * SaveAsync copies polygon names onto the rows and writes the whole table inside one transaction.
 */
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data.Tables;
using WelraBex.Common;
using SharedCode;
using Syncfusion.UI.Xaml.Maps;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using WahooORM;

namespace WelraBex.Modules.Payroll;

public partial class AuthorizationZonesViewModel(ILogger<AuthorizationZonesViewModel> logger) : GaltezaBaseViewModel
{
    private readonly ILogger<AuthorizationZonesViewModel> _logger = logger;

    /// <summary>
    /// Chains to the primary constructor with no logger, which is why every log call in the class
    /// goes through the null-conditional operator.
    /// </summary>
    public AuthorizationZonesViewModel() : this(null!)
    {
    }

    #region generated Observables
    [ObservableProperty]
    private int _minZoom = 3;

    [ObservableProperty]
    private int _maxZoom = 18;

    /// <summary>
    /// Setting this pushes the value to the window's map through OnZoomLevelChanged; CenterMap and
    /// OnLoadedAsync both assign it.
    /// </summary>
    [ObservableProperty]
    private int _zoomLevel = 1;

    public ObservableCollection<SubShapeFileLayer> Shapes { get; set; } = [];
    /// <summary>
    /// Rows are never linked to polygons by reference; each lookup compares all four decimal edges
    /// exactly, so a row is found only while its edges still equal the polygon's converted points.
    /// </summary>
    public WahooTable<AuthorizedZones> ZoneTable { get; set; } = [];
    public ObservableCollection<CustomMarker> CustomMarkers = [];

    [ObservableProperty]
    private CustomPolygon _selectedBox;

    /// <summary>
    /// Box being drawn; AddCurrentBoxToTable turns it into a new row and appends a size label to
    /// its DisplayName.
    /// </summary>
    public CustomPolygon CurrentBox { get; set; } = new CustomPolygon();

    [ObservableProperty]
    private Point _startpt;

    [ObservableProperty]
    private string _currentZoneTopLeft = string.Empty;

    [ObservableProperty]
    private string _currentZoneBottomRight = string.Empty;

    public ObservableCollection<CustomPolygon> MapBoxes { get; set; } = [];

    [ObservableProperty]
    private AuthorizedZones? _currentZone;

    [ObservableProperty]
    private bool _isAdjustZone;

    /// <summary>
    /// Shared brushes; OnSelectedBoxChanged swaps a polygon between the unselected and selected
    /// pairs.
    /// </summary>
    private readonly Brush _unselectedStroke = new SolidColorBrush(Colors.Purple);
    private readonly Brush _unselectedFill = new SolidColorBrush(Colors.Transparent);
    private readonly Brush _selectedStroke = new SolidColorBrush(Colors.Blue);
    private readonly Brush _selectedFill = new SolidColorBrush(Color.FromRgb(52, 203, 244));

    /// <summary>
    /// Transaction handle from WahooConnection; SaveAsync resets it to 0 once a save commits or
    /// rolls back normally.
    /// </summary>
    public int WahooTrans = 0;
    #endregion

    #region Public Properties

    public ImageryLayer Layer { get; set; }

    public SubShapeFileLayer ShapeLayer { get; set; }

    public ObservableCollection<Point> SubLayer2 { get; set; }

    public bool ShowProgress { get; set; } = false;

    public bool IsWorking { get; set; } = false;
    #endregion

    #region CommandMethods
    #region OpenAdjustZone
    /// <summary>
    /// Finds the table row behind the selected polygon and enters edit mode, but only for rows that
    /// already exist in the database.
    /// </summary>
    [RelayCommand]
    private void OpenAdjustZone()
    {
        if (SelectedBox is null)
            return;

        try
        {
            var authZone = MapPolyToAuthZone(SelectedBox);

            CurrentZone = ZoneTable.Rows.FirstOrDefault(fd => fd.AzLeft == authZone?.AzLeft && fd.AzRight == authZone.AzRight && fd.AzBottom == authZone.AzBottom && fd.AzTop == authZone.AzTop);

            // A new row has not been saved yet, so edit mode is refused and CurrentZone is cleared
            // again.
            if (CurrentZone?.IsNewRecord() ?? false)
            {
                _ = WpfMessageBox.Show(WpfWindow, "The zone you are attempting to edit was just created and has not been saved yet." + Environment.NewLine +
                     "Save the zone and try again.", "New Zone", MessageBoxButton.OK, MessageBoxImage.Error);

                CurrentZone = null;
                return;
            }
            IsAdjustZone = true;
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue getting the zone to edit.");
            _ = WpfMessageBox.Show(WpfWindow, "There was an issue getting the zone to edit. Please try again.", "Zone Retrieval Error", MessageBoxButton.OK, MessageBoxImage.Error, ex);
        }
    }
    #endregion

    #region CancelAdjustZone
    [RelayCommand]
    private void CancelAdjustZone()
    {
        if (CurrentZone is null)
            return;

        // Reverts any edge values typed into CurrentZone before leaving edit mode.
        _ = ZoneTable.UndoRow(CurrentZone);
        CurrentZone = null;
        IsAdjustZone = false;
    }
    #endregion

    #region SaveAdjustZone
    [RelayCommand]
    private async Task SaveAdjustZoneAsync()
    {
        if (CurrentZone is null || SelectedBox is null)
            return;

        // Bounds must satisfy bottom <= top and left <= right before anything is written.
        if (CurrentZone.AzBottom > CurrentZone.AzTop)
        {
            _ = WpfMessageBox.Show(WpfWindow, "The bottom value cannot be greater than the top value.", "Bottom Greater Than Top", MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }
        if (CurrentZone.AzLeft > CurrentZone.AzRight)
        {
            _ = WpfMessageBox.Show(WpfWindow, "The left value cannot be greater than the right value.", "Bottom Greater Than Top", MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        try
        {
            await ZoneTable.UpdateAsync(CurrentZone);
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue with saving the authorized zone edit.");
            _ = WpfMessageBox.Show(WpfWindow, "There was an issue with saving the authorized zone. Please try again.", "Save Error", MessageBoxButton.OK, MessageBoxImage.Error, ex);
            return;
        }

        // Rebuilds the selected polygon from the saved edges so the shape on the map matches the
        // stored row.
        var start = new Point(Convert.ToDouble(CurrentZone.AzLeft), Convert.ToDouble(CurrentZone.AzTop));
        var end = new Point(Convert.ToDouble(CurrentZone.AzRight), Convert.ToDouble(CurrentZone.AzBottom));

        SelectedBox.Points = GenerateRectangle(start, end);
        CurrentZone = null;
        IsAdjustZone = false;
    }
    #endregion

    #region Save
    [RelayCommand]
    private async Task SaveAsync()
    {
        try
        {
            ShowBusy("Saving Zones");
            // Names are the only property copied from polygon to row here; the lookup fails for a
            // polygon whose points no longer match a row's edges.
            if (MapBoxes is not null)
            {
                foreach (var mapBox in MapBoxes)
                {
                    if (mapBox is not null)
                    {
                        var authZone = MapPolyToAuthZone(mapBox);

                        var authZoneSave = ZoneTable.Rows.FirstOrDefault(fd => fd.AzLeft == authZone?.AzLeft && fd.AzRight == authZone.AzRight && fd.AzBottom == authZone.AzBottom && fd.AzTop == authZone.AzTop);

                        if (authZoneSave != null)
                        {
                            if (mapBox.DisplayName != authZoneSave.AzName)
                            {
                                authZoneSave.AzName = mapBox.DisplayName;
                                // The flag is OR-ed in so other change flags already set on the
                                // row stay in place.
                                authZoneSave.WahooModified |= WahooRecordStatus.NameChanged;
                            }
                        }
                    }
                }
            }

            // All pending table changes, including new and deleted rows, are written under one
            // transaction that is committed only if UpdateAsync reports success.
            WahooTrans = await WahooConnection.TransactionMaintAsync(0, TransactionActionEnum.StartTransaction);
            if (await ZoneTable.UpdateAsync(WahooTrans))
            {
                _ = await WahooConnection.TransactionMaintAsync(WahooTrans, TransactionActionEnum.Commit);
                WpfMessageBox.Show("Saving has completed.", "Saving Complete", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                _ = await WahooConnection.TransactionMaintAsync(WahooTrans, TransactionActionEnum.Rollback);
                WpfMessageBox.Show("An error occurred while saving. Saving not completed.", "Save Error", MessageBoxButton.OK, MessageBoxImage.Information);
            }

            WahooTrans = 0;
        }
        catch (Exception ex)
        {
            // Rolls back with whatever handle WahooTrans holds when the exception is thrown.
            _ = await WahooConnection.TransactionMaintAsync(WahooTrans, TransactionActionEnum.Rollback);
            HideBusy(true);
            _logger?.LogError(ex, "There was an issue with saving the authorized zones.");
            _ = WpfMessageBox.Show(WpfWindow, "There was an issue with saving the authorized zones. Please try again.", "Save Error", MessageBoxButton.OK, MessageBoxImage.Error, ex);
        }
        finally
        {
            HideBusy(true);
        }
    }
    #endregion

    #region Delete
    [RelayCommand]
    private void Delete(CustomPolygon selected)
    {
        if (selected is not null)
            DeleteZone(selected);
    }
    #endregion 
    #endregion

    /// <summary>
    /// Removes the matching table row first, then the shape from the layer and from MapBoxes.
    /// </summary>
    public void DeleteZone(CustomPolygon selected)
    {
        if (selected is null)
            return;

        RemoveBoxFromTable(selected);

        ShapeLayer?.MapElements.Remove(selected);
        MapBoxes?.Remove(selected);
    }

    /// <summary>
    /// Also sets Startpt to the zone's top-left corner as a side effect.
    /// </summary>
    public CustomPolygon ZoneToPolygon(AuthorizedZones zone)
    {
        var polygon = new CustomPolygon();
        Startpt = new Point(Convert.ToDouble(zone.AzLeft), Convert.ToDouble(zone.AzTop));
        var endpt = new Point(Convert.ToDouble(zone.AzRight), Convert.ToDouble(zone.AzBottom));

        polygon.Points = GenerateRectangle(Startpt, endpt);
        polygon.Stroke = _unselectedStroke;
        polygon.Fill = _unselectedFill;      
        polygon.DisplayName = zone.AzName ?? string.Empty;

        return polygon;
    }

       /// <summary>
       /// Builds a closed five-point ring that swaps the input axes: X holds top or bottom and Y
       /// holds left or right. With start (left -80, top 40) and end (right -79, bottom 39) the
       /// ring is (40,-80), (40,-79), (39,-79), (39,-80), (40,-80).
       /// </summary>
       public ObservableCollection<Point> GenerateRectangle(Point startpt, Point endpt)
    {
        return new ObservableCollection<Point>
                        {
                            new Point(startpt.Y, startpt.X),
                            new Point(startpt.Y, endpt.X),
                            new Point(endpt.Y, endpt.X),
                            new Point(endpt.Y, startpt.X),
                            new Point(startpt.Y, startpt.X)
                        };
    }

    private void CenterMap()
    {
        // Does nothing when there are no rows or no imagery layer.
        if (ZoneTable.Rows.Any() && Layer is not null)
        {
            decimal mostTop = ZoneTable.Rows.OrderByDescending(ob => ob.AzTop).First().AzTop;
            decimal mostRight = ZoneTable.Rows.OrderByDescending(ob => ob.AzRight).First().AzRight;
            decimal mostBottom = ZoneTable.Rows.OrderBy(ob => ob.AzBottom).First().AzBottom;
            decimal mostLeft = ZoneTable.Rows.OrderBy(ob => ob.AzLeft).First().AzLeft;
            // Point X is the middle of top and bottom and Y the middle of left and right,
            // following the axis order used by GenerateRectangle.
            double x = (double)(mostTop + mostBottom) / 2;
            double y = (double)(mostRight + mostLeft) / 2;
            var pt = new Point(x, y);

            Layer.Center = pt;

            // Distances are measured along the top edge and the left edge, then divided by 1609 to
            // turn meters into miles and rounded to two places.
            var eastWestDistance = GetDistance((double)mostLeft, (double)mostTop, (double)mostRight, (double)mostTop);
            var northSouthDistance = GetDistance((double)mostLeft, (double)mostTop, (double)mostLeft, (double)mostBottom);
            var height = eastWestDistance / 1609;
            var width = northSouthDistance / 1609;
            width = Math.Round(width, 2);
            height = Math.Round(height, 2);

            // The larger dimension picks the zoom; for example 120 miles gives 7. Values in the
            // gaps, such as 30 miles or exactly 10, 1 or 0.5, fall through to 8.
            if (width > height)
            {
                if (width > 250)
                {
                    ZoomLevel = 6;
                }
                else if (width > 100)
                {
                    ZoomLevel = 7;
                }
                else if (width > 50)
                {
                    ZoomLevel = 8;
                }
                else if (width > 10 && width < 25)
                {
                    ZoomLevel = 9;
                }
                else if (width < 10 && width > 1)
                {
                    ZoomLevel = 11;
                }
                else if (width < 1 && width > .5)
                {
                    ZoomLevel = 13;
                }
                else if (width < .5)
                {
                    ZoomLevel = 15;
                }
                else
                    ZoomLevel = 8;
            }
            else
            {
                if (height > 250)
                {
                    ZoomLevel = 6;
                }
                else if (height > 100)
                {
                    ZoomLevel = 7;
                }
                else if (height > 50)
                {
                    ZoomLevel = 8;
                }
                else if (height > 10 && height < 25)
                {
                    ZoomLevel = 9;
                }
                else if (height < 10 && height > 1)
                {
                    ZoomLevel = 11;
                }
                else if (height < 1 && height > .5)
                {
                    ZoomLevel = 13;
                }
                else if (height < .5)
                {
                    ZoomLevel = 15;
                }
                else
                    ZoomLevel = 8;
            }
        }
    }

    /// <summary>
    /// Reads the drawn box's bounds into a new table row, which stays unsaved until SaveAsync runs.
    /// </summary>
    public void AddCurrentBoxToTable()
    {
        if (CurrentBox is null)
            return;

        var authZone = MapPolyToAuthZone(CurrentBox);

        if (authZone is null )
            return;

        var newRow = ZoneTable.NewRow(true);
        newRow.AzLeft = authZone.AzLeft;
        newRow.AzTop = authZone.AzTop;
        newRow.AzRight = authZone.AzRight;
        newRow.AzBottom = authZone.AzBottom;

        // Width comes from the top edge and height from the left edge, both turned from meters
        // into miles.
        var eastWestDistance = GetDistance((double)newRow.AzLeft, (double)newRow.AzTop, (double)newRow.AzRight, (double)newRow.AzTop);
        var northSouthDistance = GetDistance((double)newRow.AzLeft, (double)newRow.AzTop, (double)newRow.AzLeft, (double)newRow.AzBottom);

        var width = eastWestDistance /1609;
        var height = northSouthDistance / 1609;

        string widthLabel = string.Empty;
        string heightLabel = string.Empty;

        // Below one mile the label switches to feet; for example 0.25 mi gives " W:1320 ft ".
        if (width < 1)
        {
            var feet = width * 5280;
            feet = Math.Round(feet, 2);
            widthLabel = " W:" + feet.ToString() + " ft ";
        }
        else
        {
            width = Math.Round(width, 2);
            widthLabel = " W:" + width.ToString() + " mi ";
        }
        if (height < 1)
        {
            var feet = height * 5280;
            feet = Math.Round(feet, 2);
            heightLabel = " H:" + feet.ToString() + " ft ";
        }
        else
        {
            height = Math.Round(height, 2);
            heightLabel = " H:" + height.ToString() + " mi ";
        }

        CurrentBox.DisplayName += widthLabel + heightLabel;
        newRow.AzName = CurrentBox.DisplayName;
    }

    /// <summary>
    /// Marks the matching row as deleted in the table; nothing changes in the database until
    /// SaveAsync.
    /// </summary>
    public void RemoveBoxFromTable(MapPolygon mapPoly)
    {
        var authZone = MapPolyToAuthZone(mapPoly);

        var authZoneRow = ZoneTable.Rows.FirstOrDefault(fd => fd.AzLeft == authZone?.AzLeft && fd.AzRight == authZone.AzRight && fd.AzBottom == authZone.AzBottom && fd.AzTop == authZone.AzTop);

        if (authZoneRow is not null)
            ZoneTable.DeleteRow(authZoneRow);
    }

    /// <summary>
    /// Recovers edges from a ring built by GenerateRectangle: top is the largest X, left the
    /// smallest Y, and bottom and right are the last X below the running maximum and the last Y
    /// above the running minimum. For (40,-80), (40,-79), (39,-79), (39,-80), (40,-80) this gives
    /// top 40, bottom 39, left -80, right -79. If no X ever falls below the running maximum, bottom
    /// stays 0, and right does the same for Y.
    /// </summary>
    private AuthorizedZones? MapPolyToAuthZone(MapPolygon mp)
    {
        if (mp is null)
            return null;

        AuthorizedZones authZone = new AuthorizedZones();

        double endX = mp.Points[0].X;
        double startX = 0;
        double endY = mp.Points[0].Y;
        double startY=0;

        for (int i = 1; i < mp.Points.Count; i++)
        {
            if (mp.Points[i].X > endX)
            {
                endX = mp.Points[i].X;
            }
            else if (mp.Points[i].X < endX)
            {
                startX = mp.Points[i].X;
            }
            if (mp.Points[i].Y < endY)
            {
                endY = mp.Points[i].Y;
            }
            else if (mp.Points[i].Y > endY)
            {
                startY = mp.Points[i].Y;
            }
        }

        authZone.AzLeft = Convert.ToDecimal(endY);
        authZone.AzTop = Convert.ToDecimal(endX);
        authZone.AzRight = Convert.ToDecimal(startY);
        authZone.AzBottom = Convert.ToDecimal(startX);

        return authZone;
    }

    /// <summary>
    /// Haversine great-circle distance in meters using a radius of 6,376,500 m; one degree of
    /// latitude comes out near 111,290 m, about 69.17 miles after dividing by 1609.
    /// </summary>
    public double GetDistance(double longitude, double latitude, double otherLongitude, double otherLatitude)
    {
        var latitudeRadians = latitude * (Math.PI / 180.0);
        var longitudeRadians = longitude * (Math.PI / 180.0);
        var otherLatitudeRadians = otherLatitude * (Math.PI / 180.0);
        var longitudeDelta = otherLongitude * (Math.PI / 180.0) - longitudeRadians;
        var haversine = Math.Pow(Math.Sin((otherLatitudeRadians - latitudeRadians) / 2.0), 2.0) + Math.Cos(latitudeRadians) * Math.Cos(otherLatitudeRadians) * Math.Pow(Math.Sin(longitudeDelta / 2.0), 2.0);

        return 6376500.0 * (2.0 * Math.Atan2(Math.Sqrt(haversine), Math.Sqrt(1.0 - haversine)));
    }

    /// <summary>
    /// Appends a marker whose label shows the point to six decimals, using Y as latitude and X as
    /// longitude, and returns the shared collection.
    /// </summary>
    public ObservableCollection<CustomMarker> AddMarker(Point pt)
    {
            CustomMarkers?.Add(new CustomMarker()
            {
                Label = "Latitude: " + pt.Y.ToString("#.######") + " " +
                        "\nLongitude: " + pt.X.ToString("#.######"),
                Latitude = pt.Y.ToString(),
                Longitude = pt.X.ToString()
            });

            return CustomMarkers;
    }

    #region OnLoadedAsync
    /// <summary>
    /// Loads every zone, draws it and centers the map; on any failure it logs, tells the user and
    /// closes the window.
    /// </summary>
    public override async Task OnLoadedAsync(object? passed)
    {
        try
        {
            ShowBusy("Loading Authorization Zones");
            await base.OnLoadedAsync(passed);

            RefreshUserSecurityRights(MenuId.AuthorizationZones);

            ZoomLevel = 8;
            WahooTableConfiguration(ZoneTable);
            // Notifications are held back during the bulk read and turned back on right after it.
            ZoneTable.SuppressChangeNotificationsForRowsCollection = true;
            await ZoneTable.PrepareWahooQueryAndReadResults("SELECT * FROM AuthorizedZones");
            ZoneTable.SuppressChangeNotificationsForRowsCollection = false;

            // The same polygon instance goes into both the layer and MapBoxes, so later removals
            // must take it out of both.
            foreach (var zone in ZoneTable.Rows)
            {
                var mapzone = ZoneToPolygon(zone);
                ShapeLayer?.MapElements.Add(mapzone);
                MapBoxes?.Add(mapzone);
            }

            CenterMap();
        }
        catch (Exception ex)
        {
            // Marks loading as complete before closing so the window can shut down.
            HideBusy(true);
            _logger?.LogError(ex, "Unable to load Authorized Zones.");
            _ = WpfMessageBox.Show(WpfWindow, "Unable to load Authorized Zones.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, ex);
            IsLoadedCompleted = true;
            WpfWindow.Close();
            return;
        }
        finally
        {
            HideBusy(true);
        }
    }
    #endregion

    #region Partial Methods
    /// <summary>
    /// Only applies when the view is an AuthorizationZonesWindow, so the zoom is pushed straight to
    /// its map control.
    /// </summary>
    partial void OnZoomLevelChanged(int value)
    {
        if (WpfWindow is AuthorizationZonesWindow win)
        {
            win.map.ZoomLevel = value;
        }
    }

    /// <summary>
    /// Restores the old polygon's unselected look and highlights the new one.
    /// </summary>
    partial void OnSelectedBoxChanged(CustomPolygon? oldValue, CustomPolygon? newValue)
    {
        if (oldValue is not null)
        {
            oldValue.Stroke = _unselectedStroke;
            oldValue.Fill = _unselectedFill;
        }

        if (newValue is not null)
        {
            newValue.Stroke = _selectedStroke;
            newValue.Fill = _selectedFill;
            // Sets opacity on the shared selected-fill brush, so every polygon using it gets 0.25.
            newValue.Fill.Opacity = 0.25;
            var points = newValue.Points;
            // With the ring layout from GenerateRectangle, points 3 and 4 give the middle of
            // bottom and top, and points 0 and 1 give the middle of left and right.
            double x = (points[4].X + points[3].X) / 2;
            double y = (points[0].Y + points[1].Y) / 2;
            Point pt = new Point(x, y);

            // re-center map on newValue box
            if (Layer is not null)
                Layer.Center = pt;

            // Point 0 is the top-left corner and point 2 the bottom-right, each printed as the X
            // value then the Y value to six decimals.
            CurrentZoneTopLeft = $"{points[0].X:F6}, {points[0].Y:F6} ";
            CurrentZoneBottomRight = $"{points[2].X:F6}, {points[2].Y:F6}";
        }
    }
    #endregion
}
