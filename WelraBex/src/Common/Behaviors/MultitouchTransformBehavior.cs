using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WelraBex.Common.Behaviors;

/// <summary>
/// Lets the user zoom and pan the element it wraps (the report preview picture): pinch and drag
/// on a touch screen, the mouse wheel, or the zoom steps a slider calls. Reset returns to the
/// picture at its own size.
/// </summary>
public class MultitouchTransformBehavior : Decorator
{
    private readonly ScaleTransform _scale = new(1, 1);
    private readonly TranslateTransform _translate = new();

    public double ZoomStep { get; set; } = 0.1;
    public double MinimumScale { get; set; } = 0.1;
    public double MaximumScale { get; set; } = 10;

    public MultitouchTransformBehavior()
    {
        ClipToBounds = true;
        IsManipulationEnabled = true;
        Background = Brushes.Transparent;
    }

    /// <summary>The area behind the picture, so touch and wheel input anywhere in it is seen.</summary>
    public Brush Background { get; set; }

    protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
    {
        base.OnVisualChildrenChanged(visualAdded, visualRemoved);
        if (visualAdded is UIElement child)
        {
            child.RenderTransformOrigin = new Point(0.5, 0.5);
            child.RenderTransform = new TransformGroup { Children = { _scale, _translate } };
        }
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
        drawingContext.DrawRectangle(Background, null, new Rect(RenderSize));
        base.OnRender(drawingContext);
    }

    public void ZoomInStep() => SetScale(_scale.ScaleX + ZoomStep);

    public void ZoomOutStep() => SetScale(_scale.ScaleX - ZoomStep);

    public void Reset()
    {
        SetScale(1);
        _translate.X = 0;
        _translate.Y = 0;
    }

    private void SetScale(double value)
    {
        value = Math.Clamp(value, MinimumScale, MaximumScale);
        _scale.ScaleX = value;
        _scale.ScaleY = value;
    }

    protected override void OnMouseWheel(MouseWheelEventArgs e)
    {
        base.OnMouseWheel(e);
        if (e.Delta > 0) ZoomInStep(); else ZoomOutStep();
        e.Handled = true;
    }

    protected override void OnManipulationStarting(ManipulationStartingEventArgs e)
    {
        base.OnManipulationStarting(e);
        e.ManipulationContainer = this;
        e.Handled = true;
    }

    protected override void OnManipulationDelta(ManipulationDeltaEventArgs e)
    {
        base.OnManipulationDelta(e);
        SetScale(_scale.ScaleX * e.DeltaManipulation.Scale.X);
        _translate.X += e.DeltaManipulation.Translation.X;
        _translate.Y += e.DeltaManipulation.Translation.Y;
        e.Handled = true;
    }
}
