// Stand-in for GALTEZA.dll, the maker's native menu/forms module (not part of this source). It exports the
// three entry points WelraBex's DelphiInterop declares, with the same stdcall signatures, so WelraBex starts
// without the maker's binary. It keeps nothing: the callbacks, user, DPI and user id are not kept, the
// licence bytes are ignored (no add-on follows from them), and a native form request shows nothing.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace GALTEZA;

public static unsafe class GaltezaExports
{
	/// <summary>
	/// GALTEZAInitialize(help, form and settings callbacks, ANSI user name, DPI, 15-byte licence mask, user id).
	/// </summary>
	[UnmanagedCallersOnly(EntryPoint = "GALTEZAInitialize", CallConvs = [typeof(CallConvStdcall)])]
	public static void GALTEZAInitialize(nint helpCallback, nint formCallback, nint memoryCallback,
		byte* userName, int dpiX, byte* licCode, int userId)
	{
	}

	/// <summary>
	/// GALTEZAFormModal(form id, action, two ANSI strings, two OLE dates, two ints, two 64-bit values, change
	/// and delete rights). No native form exists here, so it returns at once.
	/// </summary>
	[UnmanagedCallersOnly(EntryPoint = "GALTEZAFormModal", CallConvs = [typeof(CallConvStdcall)])]
	public static void GALTEZAFormModal(int formId, int action, byte* s1, byte* s2,
		double d1, double d2, int i1, int i2, long c1, long c2, byte bChange, byte bDelete)
	{
	}

	/// <summary>
	/// CloseGALTEZADll(): nothing is open, so nothing is closed.
	/// </summary>
	[UnmanagedCallersOnly(EntryPoint = "CloseGALTEZADll", CallConvs = [typeof(CallConvStdcall)])]
	public static void CloseGALTEZADll()
	{
	}
}
