/*
 * Observable validation message that carries a severity and the TCTemplates item it concerns.
 * IsError, IsInfo and IsWarning are derived from MessageType. Because of NotifyPropertyChangedFor,
 * each MessageType change also raises change notifications for all three flags.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Galteza.Data.Tables;

namespace WelraBex.Modules.Payroll;

public partial class VmValidateErrors : ObservableObject

{
	#region Declarations

	public enum MessageTypes
	{
		Info,
		Warning,
		Error
	}

	#endregion

	#region Public Properties

	[ObservableProperty] public partial string Message { get; set; } = string.Empty;

	[NotifyPropertyChangedFor(nameof(IsError), nameof(IsInfo), nameof(IsWarning))]
	[ObservableProperty] public partial MessageTypes MessageType { get; set; }

	[ObservableProperty] public partial TCTemplates? TtvItem { get; set; }

	public bool IsError => MessageType == MessageTypes.Error;

	public bool IsInfo => MessageType == MessageTypes.Info;

	public bool IsWarning => MessageType == MessageTypes.Warning;

	#endregion
}
