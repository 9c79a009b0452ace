/*
 * Button, icon and result codes for message boxes; icon names sharing a value, such as Hand, Stop
 * and Error at 16, cannot be told apart once stored.
 */
namespace DravelorReportViewer.Interfaces
{
	public enum MsgBoxButton
	{
		OK = 0,
		OKCancel = 1,
		YesNoCancel = 3,
		YesNo = 4,
	}

	public enum MsgBoxImage
	{
		None = 0,
		Hand = 16,
		Stop = 16,
		Error = 16,
		Question = 32,
		Exclamation = 48,
		Warning = 48,
		Asterisk = 64,
		Information = 64,
	}

	public enum MsgBoxResult
	{
		None = 0,
		OK = 1,
		Cancel = 2,
		Yes = 6,
		No = 7,
	}
}
