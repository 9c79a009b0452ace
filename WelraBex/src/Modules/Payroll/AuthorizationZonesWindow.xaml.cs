/*
 * Lets the user draw rectangular zones on a Syncfusion map and keeps the map shapes, the data grid
 * and the view model in step. A right-button press puts a zero-size CustomPolygon on the shape
 * layer. Mouse moves with the button held stretch it through GenerateRectangle. The first move
 * after release either drops the box or hands it to the view model. Picking a grid row selects and
 * centres its shape, and picking a shape sets the view model's SelectedBox. Only the constructor
 * taking a view model wires Layer and ShapeLayer; the parameterless one leaves the view model
 * null, and the handlers that use it check for that.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using CogUiFramework.CogUiBase.CogWindow;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.UI.Xaml.Grid.Helpers;
using Syncfusion.UI.Xaml.Maps;
using Syncfusion.UI.Xaml.ScrollAxis;

namespace WelraBex.Modules.Payroll
{
    public class CustomMarker
    {
        public string Label { get; set; }
        public string Longitude { get; set; }
        public string Latitude { get; set; }

    }

    /// <summary>
    /// Map polygon with an Id and a DisplayName; only DisplayName raises PropertyChanged, so
    /// bindings on Id do not see later changes.
    /// </summary>
    public class CustomPolygon : MapPolygon, System.ComponentModel.INotifyPropertyChanged
    {
        private string _displayName;
        public int Id { get; set; }

        public string DisplayName
        {
            get { return _displayName; }
            set { SetProperty(ref _displayName, value); }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Returns false and raises nothing when Equals finds the value unchanged, so setting the
        /// same name twice fires a single event.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if (Equals(storage, value))
            {
                return false;
            }

            storage = value;
            // Call OnPropertyChanged whenever the property is updated
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Interaction logic for AuthorizationZonesWindow.xaml
    /// </summary>
    public partial class AuthorizationZonesWindow : CogBaseWindow
    {
        /// <summary>
        /// True from the right-button press until the first mouse move after release; MouseMove
        /// does nothing while it is false.
        /// </summary>
        private bool drawmode = false;
        protected readonly AuthorizationZonesViewModel AuthorizationZonesVm;
        /// <summary>
        /// InitializeComponent must run before layer and subShapeLayer are passed on, because the
        /// named elements are only set by it.
        /// </summary>
        public AuthorizationZonesWindow(AuthorizationZonesViewModel vm):base(vm)
        {
            DataContext = vm;
            AuthorizationZonesVm = vm;
            InitializeComponent();
            AuthorizationZonesVm.Layer = layer;
            AuthorizationZonesVm.ShapeLayer = subShapeLayer;
        }

        public AuthorizationZonesWindow()
        {
            InitializeComponent();
        }

        private void datagrid_SelectionChanged(object sender, GridSelectionChangedEventArgs e)
        {

            if (sender != null && (sender as SfDataGrid)?.SelectedItem != null)
            {
                // Polygon behind the first selected map shape, or null when no shape is selected.
                CustomPolygon polygon = (subShapeLayer as ShapeFileLayer).SelectedMapShapes.Count > 0
                    ? (subShapeLayer as ShapeFileLayer).SelectedMapShapes[0].DataContext as CustomPolygon : null;
                var grid = (sender as SfDataGrid);
                // Acts only when the row differs from the selected shape, so a selection that came
                // from the map is not pushed back to it.
                if (polygon != (grid?.SelectedItem as CustomPolygon))
                {
                    MapShape shp = (subShapeLayer as ShapeFileLayer)?.MapShapes.FirstOrDefault(fd =>
                        (fd.DataContext as CustomPolygon) == (grid?.SelectedItem as CustomPolygon));
                    (subShapeLayer as ShapeFileLayer)?.SelectShape(shp);

                    CustomPolygon poly = (grid?.SelectedItem as CustomPolygon);
                    if (poly == null)
                    {
                        return;
                    }

                    ObservableCollection<Point> pointsCollection = poly.Points;
                    // Assumes the point order from GenerateRectangle and at least five points: x
                    // averages points 4 and 3, y averages points 0 and 1.
                    double x = (pointsCollection[4].X + pointsCollection[3].X) / 2;
                    double y = (pointsCollection[0].Y + pointsCollection[1].Y) / 2;
                    var center = new System.Windows.Point(x, y);
                    layer.Center = center;
                }
                else
                {
                    // Row and shape already match, so the row is only scrolled into view.
                    if (grid != null)
                    {
                        RowColumnIndex rowColumnIndex = new RowColumnIndex(grid.SelectedIndex, SelectionHelper.GetFirstColumnIndex(grid, FlowDirection.LeftToRight));
                        datagrid.ScrollInView(rowColumnIndex);
                    }
                }
            }
        }

        private void subShapeLayer_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (AuthorizationZonesVm == null)
            {
                return;
            }
            var p = e.GetPosition(sender as IInputElement);
            // The start point is kept in lat/lon so MouseMove can rebuild the rectangle from it.
            var point = layer.GetLatLonFromPoint(p);
            AuthorizationZonesVm.Startpt = point;
            CustomPolygon polygon = new CustomPolygon();
            AuthorizationZonesVm.CurrentBox = polygon;
            polygon.Points = AuthorizationZonesVm.GenerateRectangle(point, point);
            polygon.Stroke = new SolidColorBrush(Colors.Purple);
            polygon.Fill = new SolidColorBrush(Colors.Transparent);
            polygon.DisplayName = "Zone";
            // Id is the element count before the add, so the first zone gets 0 and the second gets
            // 1.
            polygon.Id = subShapeLayer.MapElements.Count;
            subShapeLayer.MapElements.Add(polygon);
            drawmode = true;

        }

        private void subShapeLayer_MouseMove(object sender, MouseEventArgs e)
        {
            if (drawmode == false)
            {
                return;
            }

            if (AuthorizationZonesVm == null)
            {
                return;
            }
            // While the right button is held, the rectangle follows the cursor from the start
            // point.
            if (e.RightButton == MouseButtonState.Pressed)
            {
                var p = e.GetPosition(sender as IInputElement);
                if (AuthorizationZonesVm.CurrentBox != null)
                {
                    AuthorizationZonesVm.CurrentBox.Points = AuthorizationZonesVm.GenerateRectangle(AuthorizationZonesVm.Startpt, layer.GetLatLonFromPoint(p));
                }
            }
            else
            {
                // The first move after release also rebuilds the rectangle one last time before
                // deciding whether to keep it.
                var p = e.GetPosition(sender as IInputElement);
                if (AuthorizationZonesVm.CurrentBox != null)
                {
                    AuthorizationZonesVm.CurrentBox.Points = AuthorizationZonesVm.GenerateRectangle(AuthorizationZonesVm.Startpt, layer.GetLatLonFromPoint(p));
                    var xs = new List<double>();
                    var ys = new List<double>();
                    // Collects the distinct X and Y values of the corners to find out whether the
                    // box has any width and height.
                    foreach (Point p1 in AuthorizationZonesVm.CurrentBox.Points)
                    {
                        if (!xs.Contains(p1.X))
                        {
                            xs.Add(p1.X);
                        }

                        if (!ys.Contains(p1.Y))
                        {
                            ys.Add(p1.Y);
                        }
                    }

                    // A single distinct X or Y means zero width or height; for example, releasing
                    // where the press happened gives one X, so the shape is removed.
                    if (xs.Count <= 1 || ys.Count <= 1)
                    {
                        subShapeLayer.MapElements.Remove(AuthorizationZonesVm.CurrentBox);
                    }
                    else
                    {
                        // A kept box goes into the table and into MapBoxes, then the grid scrolls
                        // to its last row, where the new entry is expected.
                        AuthorizationZonesVm.AddCurrentBoxToTable();
                        AuthorizationZonesVm.MapBoxes?.Add(AuthorizationZonesVm.CurrentBox);
                        RowColumnIndex rowColumnIndex = new RowColumnIndex(datagrid.GetLastRowIndex(), SelectionHelper.GetFirstColumnIndex(datagrid, FlowDirection.LeftToRight));
                        datagrid.ScrollInView(rowColumnIndex);
                    }
                }
                // Reset whether the box was kept or removed, which ends drawing until the next
                // right-button press.
                drawmode = false;
            }
        }
        private void subShapeLayer_ShapesSelected_1(object sender, SelectionEventArgs args)
        {
            if (AuthorizationZonesVm == null)
            {
                return;
            }
            // Takes the first selected shape; SelectedBox becomes null when nothing is selected or
            // the polygon is not in MapBoxes.
            IEnumerable<MapShape> selectedshapes = (IEnumerable<MapShape>)(object)args.Items;
            var polygon = (selectedshapes.FirstOrDefault()?.DataContext as CustomPolygon);
            var selectedMapBox = AuthorizationZonesVm.MapBoxes?.FirstOrDefault(fd => (fd == polygon));
            AuthorizationZonesVm.SelectedBox = selectedMapBox;
        }

        private void subShapeLayer_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var p = e.GetPosition(sender as IInputElement);
            var location = layer.GetLatLonFromPoint(p);
            // Replaces the layer's markers with whatever AddMarker returns, which is null when
            // there is no view model.
            layer.Markers = (IEnumerable)AuthorizationZonesVm?.AddMarker(location);
        }

        protected override void OnClosed(EventArgs e)
        {
            // The grid is disposed before the base window finishes closing.
            datagrid.Dispose();
            base.OnClosed(e);
        }
        /// <summary>
        /// Zooming in and out both copy the new level to the view model.
        /// </summary>
        private void Map_OnZoomedIn(object sender, ZoomEventArgs args)
        {
            if (AuthorizationZonesVm != null)
            {
                AuthorizationZonesVm.ZoomLevel = args.ZoomLevel;
            }
        }
        private void Map_OnZoomedOut(object sender, ZoomEventArgs args)
        {
            if (AuthorizationZonesVm != null)
            {
                AuthorizationZonesVm.ZoomLevel = args.ZoomLevel;
            }
        }
    }
}
