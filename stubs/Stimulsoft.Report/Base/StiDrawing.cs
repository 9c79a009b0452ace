// Stand-in for Stimulsoft.Base.Drawing (brushes and text alignment of report components).
using System.Drawing;

namespace Stimulsoft.Base.Drawing;

public abstract class StiBrush
{
}

public class StiSolidBrush(Color color) : StiBrush
{
    public Color Color { get; set; } = color;
}

public enum StiTextHorAlignment
{
    Left,
    Center
}
