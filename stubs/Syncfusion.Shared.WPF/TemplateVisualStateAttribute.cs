// Stand-in for Syncfusion.Windows.TemplateVisualStateAttribute (Syncfusion.Shared.WPF): names a
// visual state (and its group) that a control's template has, as WPF's TemplateVisualStateAttribute.
namespace Syncfusion.Windows;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
public sealed class TemplateVisualStateAttribute : Attribute
{
    public string Name { get; set; }
    public string GroupName { get; set; }
}
