/*
 * Names processor architectures and Windows versions, each with an Unknown member set to
 * ushort.MaxValue, 65535.
 */
namespace DravelorReportViewer.Helpers
{
	public enum ProcessorArchitecture : ushort
	{
		X86 = 0,
		Ia64 = 6,
		X64 = 9,
		Unknown = ushort.MaxValue
	}
	public enum OsVersionName
	{
		Windows2000,
		WindowsXp,
		WindowsServer2003,
		WindowsVista,
		WindowsServer2008,
		Windows7,
		Windows8,
		Windows81,
		Windows10,
		Unknown = ushort.MaxValue
	}
}
