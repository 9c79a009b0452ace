// Stand-in for Syncfusion.UI.Xaml.Maps (Syncfusion.SfMaps.WPF): SfMap with its layers, the imagery
// layer with sub shape layers, polygons and markers. No map tiles are fetched (a renderer is not
// rebuilt): the layers draw their polygons on a plain canvas with a linear projection around Center
// at ZoomLevel, and GetLatLonFromPoint inverts that projection, so drawing and selecting zones work.
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.UI.Xaml.Maps")]

namespace Syncfusion.UI.Xaml.Maps;

public class ZoomEventArgs : EventArgs
{
    public ZoomEventArgs(double zoomLevel)
    {
        ZoomLevel = (int)Math.Round(zoomLevel);
    }

    // A whole zoom level, as the callers keep it.
    public int ZoomLevel { get; }
}

public class SelectionEventArgs : EventArgs
{
    public SelectionEventArgs(IList items) => Items = items;
    public IList Items { get; }
}

/// <summary>Something drawn on a shape layer.</summary>
public abstract class MapElement : DependencyObject
{
    public Brush Fill { get; set; }
    public Brush Stroke { get; set; }
}

/// <summary>A polygon of (latitude, longitude) points: X is the latitude, Y the longitude.</summary>
public class MapPolygon : MapElement
{
    public ObservableCollection<Point> Points { get; set; } = new();
}

/// <summary>The drawn form of a map element; its DataContext is the element.</summary>
public class MapShape : ContentControl
{
}

[ContentProperty(nameof(Layers))]
public class SfMap : Grid
{
    private double _zoomLevel = 1;

    public SfMap()
    {
        ClipToBounds = true;
        Background = Brushes.Transparent;
        Layers = new ObservableCollection<ShapeFileLayer>();
        Layers.CollectionChanged += (_, e) =>
        {
            foreach (ShapeFileLayer layer in e.OldItems ?? Array.Empty<ShapeFileLayer>())
                Children.Remove(layer);
            foreach (ShapeFileLayer layer in e.NewItems ?? Array.Empty<ShapeFileLayer>())
            {
                layer.Map = this;
                Children.Add(layer);
            }
        };
    }

    public ObservableCollection<ShapeFileLayer> Layers { get; }

    public double ZoomLevel
    {
        get => _zoomLevel;
        set
        {
            var old = _zoomLevel;
            _zoomLevel = Math.Min(Math.Max(value, 1), 20);
            foreach (var layer in Layers)
                layer.Redraw();
            if (_zoomLevel > old)
                ZoomedIn?.Invoke(this, new ZoomEventArgs(_zoomLevel));
            else if (_zoomLevel < old)
                ZoomedOut?.Invoke(this, new ZoomEventArgs(_zoomLevel));
        }
    }

    public event EventHandler<ZoomEventArgs> ZoomedIn;
    public event EventHandler<ZoomEventArgs> ZoomedOut;

    protected override void OnMouseWheel(MouseWheelEventArgs e)
    {
        base.OnMouseWheel(e);
        ZoomLevel += e.Delta > 0 ? 1 : -1;
    }
}

/// <summary>A layer of shapes drawn on a canvas.</summary>
public class ShapeFileLayer : Canvas
{
    private readonly ObservableCollection<MapShape> _shapes = new();
    private ShapeFileLayer _parentLayer;

    public ShapeFileLayer()
    {
        Background = Brushes.Transparent;
        MapElements = new ObservableCollection<MapElement>();
        MapElements.CollectionChanged += (_, _) => Redraw();
        SelectedMapShapes = new ObservableCollection<MapShape>();
        SizeChanged += (_, _) => Redraw();
    }

    internal SfMap Map { get; set; }

    /// <summary>The layer whose projection this one shares (for a sub layer, its imagery layer).</summary>
    internal ShapeFileLayer ParentLayer
    {
        get => _parentLayer;
        set => _parentLayer = value;
    }

    public ObservableCollection<MapElement> MapElements { get; }

    /// <summary>The drawn shapes, one per map element.</summary>
    public ReadOnlyObservableCollection<MapShape> MapShapes => new(_shapes);

    public ObservableCollection<MapShape> SelectedMapShapes { get; }

    public event EventHandler<SelectionEventArgs> ShapesSelected;

    /// <summary>Selects a shape (or clears the selection for null) and raises ShapesSelected.</summary>
    public void SelectShape(MapShape shape)
    {
        SelectedMapShapes.Clear();
        if (shape != null)
            SelectedMapShapes.Add(shape);
        foreach (var s in _shapes)
        {
            if (s.Content is Polygon polygon)
                polygon.StrokeThickness = ReferenceEquals(s, shape) ? 3 : 1;
        }
        ShapesSelected?.Invoke(this, new SelectionEventArgs(SelectedMapShapes.ToList()));
    }

    /// <summary>The layer that owns the projection: the parent imagery layer if any.</summary>
    internal ImageryLayer ProjectionLayer => this as ImageryLayer ?? ParentLayer as ImageryLayer;

    internal void Redraw()
    {
        Children.Clear();
        _shapes.Clear();
        var projection = ProjectionLayer;
        foreach (var element in MapElements)
        {
            if (element is not MapPolygon mapPolygon || projection == null)
                continue;
            var polygon = new Polygon
            {
                Fill = element.Fill ?? Brushes.Transparent,
                Stroke = element.Stroke ?? Brushes.Black,
                StrokeThickness = 1,
                Points = new PointCollection(mapPolygon.Points.Select(projection.GetPointFromLatLon))
            };
            var shape = new MapShape { Content = polygon, DataContext = element };
            shape.MouseLeftButtonUp += (_, _) => SelectShape(shape);
            _shapes.Add(shape);
            Children.Add(shape);
        }
        if (this is ImageryLayer imagery)
            imagery.RedrawChildren();
    }
}

public class SubShapeFileLayer : ShapeFileLayer
{
}

/// <summary>The base map layer: it places its sub layers and markers by latitude and longitude.</summary>
[ContentProperty(nameof(SubShapeFileLayers))]
public class ImageryLayer : ShapeFileLayer
{
    private Point _center;
    private IEnumerable _markers;

    public ImageryLayer()
    {
        SubShapeFileLayers = new ObservableCollection<SubShapeFileLayer>();
        SubShapeFileLayers.CollectionChanged += OnSubLayersChanged;
    }

    public ObservableCollection<SubShapeFileLayer> SubShapeFileLayers { get; }

    /// <summary>The (latitude, longitude) shown in the middle of the layer.</summary>
    public Point Center
    {
        get => _center;
        set
        {
            _center = value;
            Redraw();
        }
    }

    public IEnumerable Markers
    {
        get => _markers;
        set
        {
            if (_markers is INotifyCollectionChanged old)
                old.CollectionChanged -= OnMarkersChanged;
            _markers = value;
            if (_markers is INotifyCollectionChanged now)
                now.CollectionChanged += OnMarkersChanged;
            Redraw();
        }
    }

    private void OnMarkersChanged(object sender, NotifyCollectionChangedEventArgs e) => Redraw();

    private void OnSubLayersChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        foreach (SubShapeFileLayer layer in e.NewItems ?? Array.Empty<SubShapeFileLayer>())
            layer.ParentLayer = this;
        Redraw();
    }

    /// <summary>Screen units per degree at the map's zoom level.</summary>
    private double Scale => 2 * Math.Pow(2, Map?.ZoomLevel ?? 1);

    /// <summary>Layer position of a (latitude, longitude) point.</summary>
    internal Point GetPointFromLatLon(Point latLon)
        => new(ActualWidth / 2 + (latLon.Y - Center.Y) * Scale, ActualHeight / 2 - (latLon.X - Center.X) * Scale);

    /// <summary>(latitude, longitude) of a layer position.</summary>
    public Point GetLatLonFromPoint(Point point)
        => new(Center.X - (point.Y - ActualHeight / 2) / Scale, Center.Y + (point.X - ActualWidth / 2) / Scale);

    internal void RedrawChildren()
    {
        foreach (var layer in SubShapeFileLayers)
        {
            Children.Add(layer);
            layer.Width = ActualWidth;
            layer.Height = ActualHeight;
            layer.Redraw();
        }
        if (_markers == null)
            return;
        foreach (var marker in _markers)
        {
            var latitude = marker?.GetType().GetProperty("Latitude")?.GetValue(marker);
            var longitude = marker?.GetType().GetProperty("Longitude")?.GetValue(marker);
            if (!double.TryParse(Convert.ToString(latitude), out var lat) || !double.TryParse(Convert.ToString(longitude), out var lon))
                continue;
            var at = GetPointFromLatLon(new Point(lat, lon));
            var dot = new Ellipse { Width = 8, Height = 8, Fill = Brushes.Red, ToolTip = marker.GetType().GetProperty("Label")?.GetValue(marker) };
            SetLeft(dot, at.X - 4);
            SetTop(dot, at.Y - 4);
            Children.Add(dot);
        }
    }
}
