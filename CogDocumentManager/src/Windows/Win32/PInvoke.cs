/*
 * Wraps native networking, share, session, file, DFS and domain entry points in overloads that
 * accept managed strings, spans, ref/in/out variables and SafeHandles. Each overload pins those
 * arguments with fixed and forwards the pointers to the same-named pointer-based overload. Every
 * method is a single forward with no shared state, so calls can be made in any order. Null strings
 * and empty spans pin to null pointers, and the two SafeHandle methods hold a reference on the
 * handle for the length of the native call. Nullable analysis is off for the file, so reference
 * parameters carry no null annotations.
 */
#nullable disable

namespace Windows.Win32 {
	internal static partial class PInvoke {
		/// <summary>
		/// Pins lpLocalName, lpPassword and lpRemoteName for the length of the call and passes the
		/// address of each one's first character. A null string pins to a null pointer rather than
		/// throwing, so any of the three may be omitted. The priority attribute makes the compiler
		/// choose this string overload over the pointer one when both would fit a call.
		/// </summary>
		[global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
		internal static unsafe global::Windows.Win32.Foundation.WIN32_ERROR WNetAddConnection(string lpRemoteName, string lpPassword, string lpLocalName) { fixed (char* lpLocalName_ = lpLocalName) fixed (char* lpPassword_ = lpPassword) fixed (char* lpRemoteName_ = lpRemoteName) return WNetAddConnection(lpRemoteName_, lpPassword_, lpLocalName_); }
		/// <summary>
		/// Pins the NETRESOURCEW given by in-reference alongside the two strings, so the native
		/// side reads the structure through its address. dwFlags passes through unchanged, and a
		/// null lpUserName or lpPassword becomes a null pointer.
		/// </summary>
		[global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
		internal static unsafe global::Windows.Win32.Foundation.WIN32_ERROR WNetAddConnection2W(in global::Windows.Win32.NetworkManagement.WNet.NETRESOURCEW lpNetResource, string lpPassword, string lpUserName, global::Windows.Win32.NetworkManagement.WNet.NET_CONNECT_FLAGS dwFlags) { fixed (char* lpUserName_ = lpUserName) fixed (char* lpPassword_ = lpPassword) fixed (global::Windows.Win32.NetworkManagement.WNet.NETRESOURCEW* _lpNetResource = &lpNetResource) return WNetAddConnection2W(_lpNetResource, lpPassword_, lpUserName_, dwFlags); }
		/// <summary>
		/// Pins the same arguments as WNetAddConnection2W. hwndOwner is forwarded as a value ahead
		/// of the structure and is not checked here.
		/// </summary>
		[global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
		internal static unsafe global::Windows.Win32.Foundation.WIN32_ERROR WNetAddConnection3W(global::Windows.Win32.Foundation.HWND hwndOwner, in global::Windows.Win32.NetworkManagement.WNet.NETRESOURCEW lpNetResource, string lpPassword, string lpUserName, global::Windows.Win32.NetworkManagement.WNet.NET_CONNECT_FLAGS dwFlags) { fixed (char* lpUserName_ = lpUserName) fixed (char* lpPassword_ = lpPassword) fixed (global::Windows.Win32.NetworkManagement.WNet.NETRESOURCEW* _lpNetResource = &lpNetResource) return WNetAddConnection3W(hwndOwner, _lpNetResource, lpPassword_, lpUserName_, dwFlags); }
		/// <summary>
		/// Turns lpUseOptions into a pointer plus its Length cast to uint, so the native byte count
		/// always matches the span; an empty span gives a null pointer and 0. pAuthBuffer and
		/// cbAuthBuffer pass through as given, so nothing here checks that they agree. With no
		/// priority attribute, ordinary overload rules decide between this and the pointer form.
		/// </summary>
		internal static unsafe global::Windows.Win32.Foundation.WIN32_ERROR WNetAddConnection4A(global::Windows.Win32.Foundation.HWND hwndOwner, in global::Windows.Win32.NetworkManagement.WNet.NETRESOURCEA lpNetResource, void* pAuthBuffer, uint cbAuthBuffer, global::Windows.Win32.NetworkManagement.WNet.NET_CONNECT_FLAGS dwFlags, global::System.ReadOnlySpan<byte> lpUseOptions) { fixed (byte* lpUseOptions_ = lpUseOptions) fixed (global::Windows.Win32.NetworkManagement.WNet.NETRESOURCEA* _lpNetResource = &lpNetResource) return WNetAddConnection4A(hwndOwner, _lpNetResource, pAuthBuffer, cbAuthBuffer, dwFlags, lpUseOptions_, (uint)lpUseOptions.Length); }
		/// <summary>
		/// Wide twin of WNetAddConnection4A that treats lpUseOptions the same way, with a
		/// NETRESOURCEW in place of NETRESOURCEA. For a 16-byte options span, the native call
		/// receives the span's address and 16.
		/// </summary>
		internal static unsafe global::Windows.Win32.Foundation.WIN32_ERROR WNetAddConnection4W(global::Windows.Win32.Foundation.HWND hwndOwner, in global::Windows.Win32.NetworkManagement.WNet.NETRESOURCEW lpNetResource, void* pAuthBuffer, uint cbAuthBuffer, global::Windows.Win32.NetworkManagement.WNet.NET_CONNECT_FLAGS dwFlags, global::System.ReadOnlySpan<byte> lpUseOptions) { fixed (byte* lpUseOptions_ = lpUseOptions) fixed (global::Windows.Win32.NetworkManagement.WNet.NETRESOURCEW* _lpNetResource = &lpNetResource) return WNetAddConnection4W(hwndOwner, _lpNetResource, pAuthBuffer, cbAuthBuffer, dwFlags, lpUseOptions_, (uint)lpUseOptions.Length); }
		/// <summary>
		/// Pins lpName and forwards fForce unchanged as a BOOL value.
		/// </summary>
		[global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
		internal static unsafe global::Windows.Win32.Foundation.WIN32_ERROR WNetCancelConnection(string lpName, global::Windows.Win32.Foundation.BOOL fForce) { fixed (char* lpName_ = lpName) return WNetCancelConnection(lpName_, fForce); }
		/// <summary>
		/// Works like WNetCancelConnection, with dwFlags passed between the name and the force flag
		/// to keep the native argument order.
		/// </summary>
		[global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
		internal static unsafe global::Windows.Win32.Foundation.WIN32_ERROR WNetCancelConnection2W(string lpName, global::Windows.Win32.NetworkManagement.WNet.NET_CONNECT_FLAGS dwFlags, global::Windows.Win32.Foundation.BOOL fForce) { fixed (char* lpName_ = lpName) return WNetCancelConnection2W(lpName_, dwFlags, fForce); }
		/// <summary>
		/// Pins lpRemoteName as an output buffer and lpnLength by reference, so the native side can
		/// write the name and update the length in the caller's variable. The span's own Length is
		/// never passed; only lpnLength is. The caller must therefore keep lpnLength no larger than
		/// the span, for example 260 for a 260-char span.
		/// </summary>
		[global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
		internal static unsafe global::Windows.Win32.Foundation.WIN32_ERROR WNetGetConnection(string lpLocalName, global::System.Span<char> lpRemoteName, ref uint lpnLength) { fixed (uint* lpnLength_ = &lpnLength) fixed (char* lpRemoteName_ = lpRemoteName) fixed (char* lpLocalName_ = lpLocalName) return WNetGetConnection(lpLocalName_, lpRemoteName_, lpnLength_); }
		/// <summary>
		/// Pins four inputs and the lpAccessName output span, while lpBufferSize and lpResult stay
		/// raw pointers forwarded as given. The span length is not passed on, so *lpBufferSize
		/// alone tells the native side how much room lpAccessName has.
		/// </summary>
		[global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
		internal static unsafe global::Windows.Win32.Foundation.WIN32_ERROR WNetUseConnection(global::Windows.Win32.Foundation.HWND hwndOwner, in global::Windows.Win32.NetworkManagement.WNet.NETRESOURCEW lpNetResource, string lpPassword, string lpUserId, global::Windows.Win32.NetworkManagement.WNet.NET_CONNECT_FLAGS dwFlags, global::System.Span<char> lpAccessName, uint* lpBufferSize, uint* lpResult) { fixed (char* lpAccessName_ = lpAccessName) fixed (char* lpUserId_ = lpUserId) fixed (char* lpPassword_ = lpPassword) fixed (global::Windows.Win32.NetworkManagement.WNet.NETRESOURCEW* _lpNetResource = &lpNetResource) return WNetUseConnection(hwndOwner, _lpNetResource, lpPassword_, lpUserId_, dwFlags, lpAccessName_, lpBufferSize, lpResult); }
		/// <summary>
		/// ANSI form: lpUseOptions becomes a pointer plus uint length as in WNetAddConnection4A.
		/// lpAccessName is already a PSTR, so it passes through without pinning. dwFlags here is a
		/// plain uint, not NET_CONNECT_FLAGS.
		/// </summary>
		internal static unsafe global::Windows.Win32.Foundation.WIN32_ERROR WNetUseConnection4A(global::Windows.Win32.Foundation.HWND hwndOwner, in global::Windows.Win32.NetworkManagement.WNet.NETRESOURCEA lpNetResource, void* pAuthBuffer, uint cbAuthBuffer, uint dwFlags, global::System.ReadOnlySpan<byte> lpUseOptions, global::Windows.Win32.Foundation.PSTR lpAccessName, uint* lpBufferSize, uint* lpResult) { fixed (byte* lpUseOptions_ = lpUseOptions) fixed (global::Windows.Win32.NetworkManagement.WNet.NETRESOURCEA* _lpNetResource = &lpNetResource) return WNetUseConnection4A(hwndOwner, _lpNetResource, pAuthBuffer, cbAuthBuffer, dwFlags, lpUseOptions_, (uint)lpUseOptions.Length, lpAccessName, lpBufferSize, lpResult); }
		/// <summary>
		/// Unlike WNetUseConnection4A, this form takes lpAccessName as a span and pins it. Its
		/// capacity still reaches the native side only through *lpBufferSize, never from the span's
		/// Length.
		/// </summary>
		internal static unsafe global::Windows.Win32.Foundation.WIN32_ERROR WNetUseConnection4W(global::Windows.Win32.Foundation.HWND hwndOwner, in global::Windows.Win32.NetworkManagement.WNet.NETRESOURCEW lpNetResource, void* pAuthBuffer, uint cbAuthBuffer, uint dwFlags, global::System.ReadOnlySpan<byte> lpUseOptions, global::System.Span<char> lpAccessName, uint* lpBufferSize, uint* lpResult) { fixed (char* lpAccessName_ = lpAccessName) fixed (byte* lpUseOptions_ = lpUseOptions) fixed (global::Windows.Win32.NetworkManagement.WNet.NETRESOURCEW* _lpNetResource = &lpNetResource) return WNetUseConnection4W(hwndOwner, _lpNetResource, pAuthBuffer, cbAuthBuffer, dwFlags, lpUseOptions_, (uint)lpUseOptions.Length, lpAccessName_, lpBufferSize, lpResult); }
		/// <summary>
		/// Pins the CONNECTDLGSTRUCTA by ref, so any fields the native call writes land directly in
		/// the caller's variable.
		/// </summary>
		[global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
		internal static unsafe global::Windows.Win32.Foundation.WIN32_ERROR WNetConnectionDialog1A(ref global::Windows.Win32.NetworkManagement.WNet.CONNECTDLGSTRUCTA lpConnDlgStruct) { fixed (global::Windows.Win32.NetworkManagement.WNet.CONNECTDLGSTRUCTA* _lpConnDlgStruct = &lpConnDlgStruct) return WNetConnectionDialog1A(_lpConnDlgStruct); }
		/// <summary>
		/// Wide counterpart of WNetConnectionDialog1A, with the same ref pinning.
		/// </summary>
		[global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
		internal static unsafe global::Windows.Win32.Foundation.WIN32_ERROR WNetConnectionDialog1W(ref global::Windows.Win32.NetworkManagement.WNet.CONNECTDLGSTRUCTW lpConnDlgStruct) { fixed (global::Windows.Win32.NetworkManagement.WNet.CONNECTDLGSTRUCTW* _lpConnDlgStruct = &lpConnDlgStruct) return WNetConnectionDialog1W(_lpConnDlgStruct); }
		/// <summary>
		/// Takes the DISCDLGSTRUCTA by in-reference, which makes it read-only to C# callers even
		/// though its address is pinned and passed on.
		/// </summary>
		[global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
		internal static unsafe global::Windows.Win32.Foundation.WIN32_ERROR WNetDisconnectDialog1A(in global::Windows.Win32.NetworkManagement.WNet.DISCDLGSTRUCTA lpConnDlgStruct) { fixed (global::Windows.Win32.NetworkManagement.WNet.DISCDLGSTRUCTA* _lpConnDlgStruct = &lpConnDlgStruct) return WNetDisconnectDialog1A(_lpConnDlgStruct); }
		/// <summary>
		/// Wide counterpart of WNetDisconnectDialog1A, with the same in-reference pinning.
		/// </summary>
		[global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
		internal static unsafe global::Windows.Win32.Foundation.WIN32_ERROR WNetDisconnectDialog1W(in global::Windows.Win32.NetworkManagement.WNet.DISCDLGSTRUCTW lpConnDlgStruct) { fixed (global::Windows.Win32.NetworkManagement.WNet.DISCDLGSTRUCTW* _lpConnDlgStruct = &lpConnDlgStruct) return WNetDisconnectDialog1W(_lpConnDlgStruct); }
		/// <summary>
		/// Turns a SafeHandle into a raw HANDLE for one call. A null hEnum throws
		/// ArgumentNullException before anything native runs. DangerousAddRef raises the handle's
		/// reference count so the handle stays open during the native call, and it sets
		/// hEnum_addRef only once the increment succeeds. The finally block releases only when that
		/// flag is true, so a throw from AddRef leaves the count as it was.
		/// </summary>
		[global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
		internal static global::Windows.Win32.Foundation.WIN32_ERROR WNetCloseEnum(global::System.Runtime.InteropServices.SafeHandle hEnum) { bool hEnum_addRef = false; try { global::Windows.Win32.Foundation.HANDLE __hEnum; if (hEnum is object) { hEnum.DangerousAddRef(ref hEnum_addRef); __hEnum = (global::Windows.Win32.Foundation.HANDLE)hEnum.DangerousGetHandle(); } else throw new global::System.ArgumentNullException(nameof(hEnum)); return WNetCloseEnum(__hEnum); } finally { if (hEnum_addRef) { hEnum.DangerousRelease(); } } }
		/// <summary>
		/// Combines the SafeHandle guard of WNetCloseEnum with pinning of lpcCount and
		/// lpBufferSize, so both counts are read and updated in the caller's variables. The pins
		/// sit inside the try, so the finally release still runs if the native call throws.
		/// lpBuffer is forwarded as given, and lpBufferSize is the only size the native side sees
		/// for it.
		/// </summary>
		[global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
		internal static unsafe global::Windows.Win32.Foundation.WIN32_ERROR WNetEnumResource(global::System.Runtime.InteropServices.SafeHandle hEnum, ref uint lpcCount, void* lpBuffer, ref uint lpBufferSize) { bool hEnum_addRef = false; try { fixed (uint* lpBufferSize_ = &lpBufferSize) fixed (uint* lpcCount_ = &lpcCount) { global::Windows.Win32.Foundation.HANDLE __hEnum; if (hEnum is object) { hEnum.DangerousAddRef(ref hEnum_addRef); __hEnum = (global::Windows.Win32.Foundation.HANDLE)hEnum.DangerousGetHandle(); } else throw new global::System.ArgumentNullException(nameof(hEnum)); return WNetEnumResource(__hEnum, lpcCount_, lpBuffer, lpBufferSize_); } } finally { if (hEnum_addRef) { hEnum.DangerousRelease(); } } }
		/// <summary>
		/// Pins the NETRESOURCEW and lpcbBuffer, and forwards lpBuffer untouched. The value in
		/// lpcbBuffer is the only capacity passed for the buffer, and any size written back appears
		/// in the caller's variable.
		/// </summary>
		[global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
		internal static unsafe global::Windows.Win32.Foundation.WIN32_ERROR WNetGetResourceParent(in global::Windows.Win32.NetworkManagement.WNet.NETRESOURCEW lpNetResource, void* lpBuffer, ref uint lpcbBuffer) { fixed (uint* lpcbBuffer_ = &lpcbBuffer) fixed (global::Windows.Win32.NetworkManagement.WNet.NETRESOURCEW* _lpNetResource = &lpNetResource) return WNetGetResourceParent(_lpNetResource, lpBuffer, lpcbBuffer_); }
		/// <summary>
		/// Adds an out PWSTR whose address is pinned, so the native call stores a pointer straight
		/// into lplpSystem. Nothing here copies or frees the memory that pointer refers to.
		/// </summary>
		[global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
		internal static unsafe global::Windows.Win32.Foundation.WIN32_ERROR WNetGetResourceInformation(in global::Windows.Win32.NetworkManagement.WNet.NETRESOURCEW lpNetResource, void* lpBuffer, ref uint lpcbBuffer, out global::Windows.Win32.Foundation.PWSTR lplpSystem) { fixed (global::Windows.Win32.Foundation.PWSTR* lplpSystem_ = &lplpSystem) fixed (uint* lpcbBuffer_ = &lpcbBuffer) fixed (global::Windows.Win32.NetworkManagement.WNet.NETRESOURCEW* _lpNetResource = &lpNetResource) return WNetGetResourceInformation(_lpNetResource, lpBuffer, lpcbBuffer_, lplpSystem_); }
		/// <summary>
		/// Pins lpLocalPath and lpBufferSize. dwInfoLevel and lpBuffer are forwarded as given, and
		/// the wrapper never inspects the buffer.
		/// </summary>
		[global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
		internal static unsafe global::Windows.Win32.Foundation.WIN32_ERROR WNetGetUniversalName(string lpLocalPath, global::Windows.Win32.NetworkManagement.WNet.UNC_INFO_LEVEL dwInfoLevel, void* lpBuffer, ref uint lpBufferSize) { fixed (uint* lpBufferSize_ = &lpBufferSize) fixed (char* lpLocalPath_ = lpLocalPath) return WNetGetUniversalName(lpLocalPath_, dwInfoLevel, lpBuffer, lpBufferSize_); }
		/// <summary>
		/// Follows the WNetGetConnection pattern: the lpUserName span is pinned as an output buffer
		/// but its Length is not used. lpnLength, passed by reference, carries the capacity.
		/// </summary>
		[global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
		internal static unsafe global::Windows.Win32.Foundation.WIN32_ERROR WNetGetUser(string lpName, global::System.Span<char> lpUserName, ref uint lpnLength) { fixed (uint* lpnLength_ = &lpnLength) fixed (char* lpUserName_ = lpUserName) fixed (char* lpName_ = lpName) return WNetGetUser(lpName_, lpUserName_, lpnLength_); }
		/// <summary>
		/// dwNetType is a plain uint passed through. The provider-name buffer uses the same span
		/// plus ref-length pattern as WNetGetUser.
		/// </summary>
		[global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
		internal static unsafe global::Windows.Win32.Foundation.WIN32_ERROR WNetGetProviderName(uint dwNetType, global::System.Span<char> lpProviderName, ref uint lpBufferSize) { fixed (uint* lpBufferSize_ = &lpBufferSize) fixed (char* lpProviderName_ = lpProviderName) return WNetGetProviderName(dwNetType, lpProviderName_, lpBufferSize_); }
		/// <summary>
		/// The native call writes the structure through the pinned address of the out variable. The
		/// wrapper does not initialise it first.
		/// </summary>
		[global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
		internal static unsafe global::Windows.Win32.Foundation.WIN32_ERROR WNetGetNetworkInformation(string lpProvider, out global::Windows.Win32.NetworkManagement.WNet.NETINFOSTRUCT lpNetInfoStruct) { fixed (global::Windows.Win32.NetworkManagement.WNet.NETINFOSTRUCT* lpNetInfoStruct_ = &lpNetInfoStruct) fixed (char* lpProvider_ = lpProvider) return WNetGetNetworkInformation(lpProvider_, lpNetInfoStruct_); }
		/// <summary>
		/// Unlike the span wrappers above, this one takes both buffer sizes from the spans.
		/// lpErrorBuf.Length and lpNameBuf.Length go to the native side as uint counts, so a
		/// 256-char error span and a 64-char name span pass 256 and 64. lpError is an out value
		/// written through its pinned address.
		/// </summary>
		internal static unsafe global::Windows.Win32.Foundation.WIN32_ERROR WNetGetLastError(out uint lpError, global::System.Span<char> lpErrorBuf, global::System.Span<char> lpNameBuf) { fixed (char* lpNameBuf_ = lpNameBuf) fixed (char* lpErrorBuf_ = lpErrorBuf) fixed (uint* lpError_ = &lpError) return WNetGetLastError(lpError_, lpErrorBuf_, (uint)lpErrorBuf.Length, lpNameBuf_, (uint)lpNameBuf.Length); }
		/// <summary>
		/// Returns a raw uint rather than WIN32_ERROR. The NETRESOURCEW comes in by in-reference
		/// and the NETCONNECTINFOSTRUCT goes out by out-reference, and both are pinned for the
		/// single forward.
		/// </summary>
		[global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
		internal static unsafe uint MultinetGetConnectionPerformance(in global::Windows.Win32.NetworkManagement.WNet.NETRESOURCEW lpNetResource, out global::Windows.Win32.NetworkManagement.WNet.NETCONNECTINFOSTRUCT lpNetConnectInfoStruct) { fixed (global::Windows.Win32.NetworkManagement.WNet.NETCONNECTINFOSTRUCT* lpNetConnectInfoStruct_ = &lpNetConnectInfoStruct) fixed (global::Windows.Win32.NetworkManagement.WNet.NETRESOURCEW* _lpNetResource = &lpNetResource) return MultinetGetConnectionPerformance(_lpNetResource, lpNetConnectInfoStruct_); }
		/// <summary>
		/// buf is an in byte, so callers pass the first byte of a structure they built themselves,
		/// and only that address is forwarded. Nothing here checks that level matches the bytes
		/// behind buf. parm_err is forwarded unchanged, null included.
		/// </summary>
		[global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
		internal static unsafe uint NetShareAdd(global::Windows.Win32.Foundation.PWSTR servername, uint level, in byte buf, uint* parm_err) { fixed (byte* buf_ = &buf) return NetShareAdd(servername, level, buf_, parm_err); }
		/// <summary>
		/// Sets the shape the other Enum wrappers below follow. bufptr, entriesread and
		/// totalentries are out variables whose addresses are pinned, so the native call fills them
		/// directly. resume_handle stays a raw pointer forwarded as given. The returned buffer is
		/// neither read nor freed here.
		/// </summary>
		[global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
		internal static unsafe uint NetShareEnum(global::Windows.Win32.Foundation.PWSTR servername, uint level, out byte* bufptr, uint prefmaxlen, out uint entriesread, out uint totalentries, uint* resume_handle) { fixed (uint* totalentries_ = &totalentries) fixed (uint* entriesread_ = &entriesread) fixed (byte** bufptr_ = &bufptr) return NetShareEnum(servername, level, bufptr_, prefmaxlen, entriesread_, totalentries_, resume_handle); }
		/// <summary>
		/// Same shape as NetShareEnum, forwarding to NetShareEnumSticky instead.
		/// </summary>
		[global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
		internal static unsafe uint NetShareEnumSticky(global::Windows.Win32.Foundation.PWSTR servername, uint level, out byte* bufptr, uint prefmaxlen, out uint entriesread, out uint totalentries, uint* resume_handle) { fixed (uint* totalentries_ = &totalentries) fixed (uint* entriesread_ = &entriesread) fixed (byte** bufptr_ = &bufptr) return NetShareEnumSticky(servername, level, bufptr_, prefmaxlen, entriesread_, totalentries_, resume_handle); }
		/// <summary>
		/// Looks up a single entry, with bufptr as the only out variable; it is pinned so the
		/// native call can store a buffer pointer in it. servername and netname are already PWSTR
		/// and pass through.
		/// </summary>
		[global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
		internal static unsafe uint NetShareGetInfo(global::Windows.Win32.Foundation.PWSTR servername, global::Windows.Win32.Foundation.PWSTR netname, uint level, out byte* bufptr) { fixed (byte** bufptr_ = &bufptr) return NetShareGetInfo(servername, netname, level, bufptr_); }
		/// <summary>
		/// Write-side twin of NetShareGetInfo that takes buf as an in byte like NetShareAdd and
		/// forwards parm_err unchanged.
		/// </summary>
		[global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
		internal static unsafe uint NetShareSetInfo(global::Windows.Win32.Foundation.PWSTR servername, global::Windows.Win32.Foundation.PWSTR netname, uint level, in byte buf, uint* parm_err) { fixed (byte* buf_ = &buf) return NetShareSetInfo(servername, netname, level, buf_, parm_err); }
		/// <summary>
		/// Supplies 0 for the third argument, so callers give only the server and share names.
		/// Nothing needs pinning because both are already PWSTR.
		/// </summary>
		internal static uint NetShareDel(global::Windows.Win32.Foundation.PWSTR servername, global::Windows.Win32.Foundation.PWSTR netname) => NetShareDel(servername, netname, 0);
		/// <summary>
		/// Same two-argument shortcut as NetShareDel, passing 0 last to NetShareDelSticky.
		/// </summary>
		internal static uint NetShareDelSticky(global::Windows.Win32.Foundation.PWSTR servername, global::Windows.Win32.Foundation.PWSTR netname) => NetShareDelSticky(servername, netname, 0);
		/// <summary>
		/// Pins the out uint type, so the native call writes into the caller's variable alongside
		/// the returned uint.
		/// </summary>
		[global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
		internal static unsafe uint NetShareCheck(global::Windows.Win32.Foundation.PWSTR servername, global::Windows.Win32.Foundation.PWSTR device, out uint type) { fixed (uint* type_ = &type) return NetShareCheck(servername, device, type_); }
		/// <summary>
		/// As in NetShareAdd, buf is an in byte and only its address is forwarded; there is no
		/// parm_err output here.
		/// </summary>
		[global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
		internal static unsafe uint NetShareDelEx(global::Windows.Win32.Foundation.PWSTR servername, uint level, in byte buf) { fixed (byte* buf_ = &buf) return NetShareDelEx(servername, level, buf_); }
		/// <summary>
		/// Uses the same in byte pattern as NetShareDelEx, forwarding to NetServerAliasAdd.
		/// </summary>
		[global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
		internal static unsafe uint NetServerAliasAdd(global::Windows.Win32.Foundation.PWSTR servername, uint level, in byte buf) { fixed (byte* buf_ = &buf) return NetServerAliasAdd(servername, level, buf_); }
		/// <summary>
		/// Mirror of NetServerAliasAdd that forwards to NetServerAliasDel.
		/// </summary>
		[global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
		internal static unsafe uint NetServerAliasDel(global::Windows.Win32.Foundation.PWSTR servername, uint level, in byte buf) { fixed (byte* buf_ = &buf) return NetServerAliasDel(servername, level, buf_); }
		/// <summary>
		/// Follows the NetShareEnum shape. The resume pointer, named resumehandle here, is likewise
		/// forwarded without pinning.
		/// </summary>
		[global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
		internal static unsafe uint NetServerAliasEnum(global::Windows.Win32.Foundation.PWSTR servername, uint level, out byte* bufptr, uint prefmaxlen, out uint entriesread, out uint totalentries, uint* resumehandle) { fixed (uint* totalentries_ = &totalentries) fixed (uint* entriesread_ = &entriesread) fixed (byte** bufptr_ = &bufptr) return NetServerAliasEnum(servername, level, bufptr_, prefmaxlen, entriesread_, totalentries_, resumehandle); }
		/// <summary>
		/// Adds two PWSTR filters, UncClientName and username, ahead of the level. The three out
		/// values are pinned as in NetShareEnum.
		/// </summary>
		[global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
		internal static unsafe uint NetSessionEnum(global::Windows.Win32.Foundation.PWSTR servername, global::Windows.Win32.Foundation.PWSTR UncClientName, global::Windows.Win32.Foundation.PWSTR username, uint level, out byte* bufptr, uint prefmaxlen, out uint entriesread, out uint totalentries, uint* resume_handle) { fixed (uint* totalentries_ = &totalentries) fixed (uint* entriesread_ = &entriesread) fixed (byte** bufptr_ = &bufptr) return NetSessionEnum(servername, UncClientName, username, level, bufptr_, prefmaxlen, entriesread_, totalentries_, resume_handle); }
		/// <summary>
		/// Single-entry form of NetSessionEnum, with the same three PWSTR inputs and one pinned out
		/// buffer pointer.
		/// </summary>
		[global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
		internal static unsafe uint NetSessionGetInfo(global::Windows.Win32.Foundation.PWSTR servername, global::Windows.Win32.Foundation.PWSTR UncClientName, global::Windows.Win32.Foundation.PWSTR username, uint level, out byte* bufptr) { fixed (byte** bufptr_ = &bufptr) return NetSessionGetInfo(servername, UncClientName, username, level, bufptr_); }
		/// <summary>
		/// Adds one qualifier PWSTR and otherwise follows the NetShareEnum pattern.
		/// </summary>
		[global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
		internal static unsafe uint NetConnectionEnum(global::Windows.Win32.Foundation.PWSTR servername, global::Windows.Win32.Foundation.PWSTR qualifier, uint level, out byte* bufptr, uint prefmaxlen, out uint entriesread, out uint totalentries, uint* resume_handle) { fixed (uint* totalentries_ = &totalentries) fixed (uint* entriesread_ = &entriesread) fixed (byte** bufptr_ = &bufptr) return NetConnectionEnum(servername, qualifier, level, bufptr_, prefmaxlen, entriesread_, totalentries_, resume_handle); }
		/// <summary>
		/// Follows NetShareEnum, except that resume_handle points to an nuint rather than a uint,
		/// so its width follows the process pointer size.
		/// </summary>
		[global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
		internal static unsafe uint NetFileEnum(global::Windows.Win32.Foundation.PWSTR servername, global::Windows.Win32.Foundation.PWSTR basepath, global::Windows.Win32.Foundation.PWSTR username, uint level, out byte* bufptr, uint prefmaxlen, out uint entriesread, out uint totalentries, nuint* resume_handle) { fixed (uint* totalentries_ = &totalentries) fixed (uint* entriesread_ = &entriesread) fixed (byte** bufptr_ = &bufptr) return NetFileEnum(servername, basepath, username, level, bufptr_, prefmaxlen, entriesread_, totalentries_, resume_handle); }
		/// <summary>
		/// Looks up by numeric fileid rather than a name, with bufptr pinned as an out variable.
		/// </summary>
		[global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
		internal static unsafe uint NetFileGetInfo(global::Windows.Win32.Foundation.PWSTR servername, uint fileid, uint level, out byte* bufptr) { fixed (byte** bufptr_ = &bufptr) return NetFileGetInfo(servername, fileid, level, bufptr_); }
		/// <summary>
		/// ServerName and Service arrive as in sbyte references and are pinned to sbyte pointers.
		/// Only the address of each referenced byte is forwarded, with no length, so the native
		/// side decides how far to read from it. Buffer is an out pointer, as in the Get wrappers.
		/// </summary>
		[global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
		internal static unsafe uint NetStatisticsGet(in sbyte ServerName, in sbyte Service, uint Level, uint Options, out byte* Buffer) { fixed (byte** Buffer_ = &Buffer) fixed (sbyte* Service_ = &Service) fixed (sbyte* ServerName_ = &ServerName) return NetStatisticsGet(ServerName_, Service_, Level, Options, Buffer_); }
		/// <summary>
		/// Supplies 0 as the trailing argument, so callers name only the server and root share.
		/// </summary>
		internal static uint NetDfsRemoveStdRoot(global::Windows.Win32.Foundation.PWSTR ServerName, global::Windows.Win32.Foundation.PWSTR RootShare) => NetDfsRemoveStdRoot(ServerName, RootShare, 0);
		/// <summary>
		/// Three-name shortcut that appends 0, as NetDfsRemoveStdRoot does.
		/// </summary>
		internal static uint NetDfsRemoveFtRoot(global::Windows.Win32.Foundation.PWSTR ServerName, global::Windows.Win32.Foundation.PWSTR RootShare, global::Windows.Win32.Foundation.PWSTR FtDfsName) => NetDfsRemoveFtRoot(ServerName, RootShare, FtDfsName, 0);
		/// <summary>
		/// Four-name shortcut that also passes 0 last, with the domain name first.
		/// </summary>
		internal static uint NetDfsRemoveFtRootForced(global::Windows.Win32.Foundation.PWSTR DomainName, global::Windows.Win32.Foundation.PWSTR ServerName, global::Windows.Win32.Foundation.PWSTR RootShare, global::Windows.Win32.Foundation.PWSTR FtDfsName) => NetDfsRemoveFtRootForced(DomainName, ServerName, RootShare, FtDfsName, 0);
		/// <summary>
		/// Differs from the other Enum wrappers: there is no totalentries, and ResumeHandle is a
		/// ref uint rather than a raw pointer. The caller's variable is therefore pinned and both
		/// read and updated in place.
		/// </summary>
		[global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
		internal static unsafe uint NetDfsEnum(global::Windows.Win32.Foundation.PWSTR DfsName, uint Level, uint PrefMaxLen, out byte* Buffer, out uint EntriesRead, ref uint ResumeHandle) { fixed (uint* ResumeHandle_ = &ResumeHandle) fixed (uint* EntriesRead_ = &EntriesRead) fixed (byte** Buffer_ = &Buffer) return NetDfsEnum(DfsName, Level, PrefMaxLen, Buffer_, EntriesRead_, ResumeHandle_); }
		/// <summary>
		/// Pins only Buffer, the out pointer, while the three PWSTR names pass through unchanged.
		/// </summary>
		[global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
		internal static unsafe uint NetDfsGetInfo(global::Windows.Win32.Foundation.PWSTR DfsEntryPath, global::Windows.Win32.Foundation.PWSTR ServerName, global::Windows.Win32.Foundation.PWSTR ShareName, uint Level, out byte* Buffer) { fixed (byte** Buffer_ = &Buffer) return NetDfsGetInfo(DfsEntryPath, ServerName, ShareName, Level, Buffer_); }
		/// <summary>
		/// Write-side twin of NetDfsGetInfo that forwards the address of the in byte Buffer.
		/// </summary>
		[global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
		internal static unsafe uint NetDfsSetInfo(global::Windows.Win32.Foundation.PWSTR DfsEntryPath, global::Windows.Win32.Foundation.PWSTR ServerName, global::Windows.Win32.Foundation.PWSTR ShareName, uint Level, in byte Buffer) { fixed (byte* Buffer_ = &Buffer) return NetDfsSetInfo(DfsEntryPath, ServerName, ShareName, Level, Buffer_); }
		/// <summary>
		/// Same argument handling as NetDfsGetInfo, forwarding to NetDfsGetClientInfo.
		/// </summary>
		[global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
		internal static unsafe uint NetDfsGetClientInfo(global::Windows.Win32.Foundation.PWSTR DfsEntryPath, global::Windows.Win32.Foundation.PWSTR ServerName, global::Windows.Win32.Foundation.PWSTR ShareName, uint Level, out byte* Buffer) { fixed (byte** Buffer_ = &Buffer) return NetDfsGetClientInfo(DfsEntryPath, ServerName, ShareName, Level, Buffer_); }
		/// <summary>
		/// Same argument handling as NetDfsSetInfo, forwarding to NetDfsSetClientInfo.
		/// </summary>
		[global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
		internal static unsafe uint NetDfsSetClientInfo(global::Windows.Win32.Foundation.PWSTR DfsEntryPath, global::Windows.Win32.Foundation.PWSTR ServerName, global::Windows.Win32.Foundation.PWSTR ShareName, uint Level, in byte Buffer) { fixed (byte* Buffer_ = &Buffer) return NetDfsSetClientInfo(DfsEntryPath, ServerName, ShareName, Level, Buffer_); }
		/// <summary>
		/// Pins two out values, the PSECURITY_DESCRIPTOR and its byte count, so the native call
		/// writes both straight into the caller's variables. The descriptor memory is neither
		/// copied nor freed here.
		/// </summary>
		[global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
		internal static unsafe uint NetDfsGetSecurity(global::Windows.Win32.Foundation.PWSTR DfsEntryPath, uint SecurityInformation, out global::Windows.Win32.Security.PSECURITY_DESCRIPTOR ppSecurityDescriptor, out uint lpcbSecurityDescriptor) { fixed (uint* lpcbSecurityDescriptor_ = &lpcbSecurityDescriptor) fixed (global::Windows.Win32.Security.PSECURITY_DESCRIPTOR* ppSecurityDescriptor_ = &ppSecurityDescriptor) return NetDfsGetSecurity(DfsEntryPath, SecurityInformation, ppSecurityDescriptor_, lpcbSecurityDescriptor_); }
		/// <summary>
		/// Same two-out pattern as NetDfsGetSecurity, taking MachineName where that method takes a
		/// DFS path.
		/// </summary>
		[global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
		internal static unsafe uint NetDfsGetStdContainerSecurity(global::Windows.Win32.Foundation.PWSTR MachineName, uint SecurityInformation, out global::Windows.Win32.Security.PSECURITY_DESCRIPTOR ppSecurityDescriptor, out uint lpcbSecurityDescriptor) { fixed (uint* lpcbSecurityDescriptor_ = &lpcbSecurityDescriptor) fixed (global::Windows.Win32.Security.PSECURITY_DESCRIPTOR* ppSecurityDescriptor_ = &ppSecurityDescriptor) return NetDfsGetStdContainerSecurity(MachineName, SecurityInformation, ppSecurityDescriptor_, lpcbSecurityDescriptor_); }
		/// <summary>
		/// Same two-out pattern again, taking DomainName as the first argument.
		/// </summary>
		[global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
		internal static unsafe uint NetDfsGetFtContainerSecurity(global::Windows.Win32.Foundation.PWSTR DomainName, uint SecurityInformation, out global::Windows.Win32.Security.PSECURITY_DESCRIPTOR ppSecurityDescriptor, out uint lpcbSecurityDescriptor) { fixed (uint* lpcbSecurityDescriptor_ = &lpcbSecurityDescriptor) fixed (global::Windows.Win32.Security.PSECURITY_DESCRIPTOR* ppSecurityDescriptor_ = &ppSecurityDescriptor) return NetDfsGetFtContainerSecurity(DomainName, SecurityInformation, ppSecurityDescriptor_, lpcbSecurityDescriptor_); }
		/// <summary>
		/// The out parameter is itself a pointer, so its address is pinned as a pointer-to-pointer
		/// for the native call to fill. The structure it ends up pointing at is left to the caller.
		/// </summary>
		[global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
		internal static unsafe uint NetDfsGetSupportedNamespaceVersion(global::Windows.Win32.Storage.DistributedFileSystem.DFS_NAMESPACE_VERSION_ORIGIN Origin, global::Windows.Win32.Foundation.PWSTR pName, out global::Windows.Win32.Storage.DistributedFileSystem.DFS_SUPPORTED_NAMESPACE_VERSION_INFO* ppVersionInfo) { fixed (global::Windows.Win32.Storage.DistributedFileSystem.DFS_SUPPORTED_NAMESPACE_VERSION_INFO** ppVersionInfo_ = &ppVersionInfo) return NetDfsGetSupportedNamespaceVersion(Origin, pName, ppVersionInfo_); }
		/// <summary>
		/// Buffer is ref rather than out, so its current value is reachable through the pinned
		/// pointer-to-pointer as well as whatever the native side writes back. A null lpServer pins
		/// to a null pointer.
		/// </summary>
		[global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
		internal static unsafe uint DsRoleGetPrimaryDomainInformation(string lpServer, global::Windows.Win32.Networking.ActiveDirectory.DSROLE_PRIMARY_DOMAIN_INFO_LEVEL InfoLevel, ref byte* Buffer) { fixed (byte** Buffer_ = &Buffer) fixed (char* lpServer_ = lpServer) return DsRoleGetPrimaryDomainInformation(lpServer_, InfoLevel, Buffer_); }
		/// <summary>
		/// Pins ComputerName and the out PWSTR SiteName. A null ComputerName becomes a null
		/// pointer, and any PWSTR the native call stores lands directly in SiteName.
		/// </summary>
		[global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
		internal static unsafe uint DsGetSiteName(string ComputerName, out global::Windows.Win32.Foundation.PWSTR SiteName) { fixed (global::Windows.Win32.Foundation.PWSTR* SiteName_ = &SiteName) fixed (char* ComputerName_ = ComputerName) return DsGetSiteName(ComputerName_, SiteName_); }
	}
}
