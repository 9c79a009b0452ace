// Stand-in for the assembly attributes of Syncfusion.SfInput.WPF: the schema URI the XAML uses.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.Windows.Controls.Input")]
