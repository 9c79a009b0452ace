using System.Windows.Markup;

// The two schema URIs some windows use for the framework's types.
[assembly: XmlnsDefinition("http://schemas.cogworks.com/wpf", "CogUiFramework.CogUiBase")]
[assembly: XmlnsDefinition("http://schemas.cogworks.com/wpf", "CogUiFramework.CogUiBase.CogWindow")]
[assembly: XmlnsDefinition("http://schemas.cogapplications.com/cogui", "CogUiFramework.CogUiBase")]
[assembly: XmlnsDefinition("http://schemas.cogapplications.com/cogui", "CogUiFramework.CogUiBase.CogWindow")]
[assembly: XmlnsDefinition("http://schemas.cogapplications.com/cogui", "CogUiFramework.CogUiBase.CogComboBox")]
