// Completes the generated Win32 interop (CsWin32 output; the generator is not served here):
// the native entry points the friendly overloads in PInvoke.cs, PInvoke.AccountsAndDomains.cs,
// PInvoke.ServersAndWorkstations.cs and PInvoke.WebDavProvisioningAndJobs.cs forward to.
#nullable disable

namespace Windows.Win32 {
	internal static partial class PInvoke {
		/// <summary>
		/// Opens a WebDAV connection to remote name p1 as user p2 with password p3 and writes the
		/// connection handle through p0. p4 and p5 pass an optional client certificate and its byte
		/// count.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint DavAddConnection(global::Windows.Win32.Foundation.HANDLE* p0, char* p1, char* p2, char* p3, byte* p4, uint p5);

		/// <summary>
		/// Closes a connection handle that DavAddConnection wrote through its first argument.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint DavDeleteConnection(global::Windows.Win32.Foundation.HANDLE p0);

		/// <summary>
		/// Sends pending writes for the WebDAV file handle p0 to the server.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint DavFlushFile(global::Windows.Win32.Foundation.HANDLE p0);

		/// <summary>
		/// p1 receives the extended error code for handle p0 and p2 its text; p3 gives p2's length
		/// in characters on entry.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint DavGetExtendedError(global::Windows.Win32.Foundation.HANDLE p0, uint* p1, char* p2, uint* p3);

		/// <summary>
		/// p1 receives the URL for UNC path p0. p2 holds p1's size in characters on entry and the
		/// needed length on return, so a buffer that is too short reports the size to retry with.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint DavGetHTTPFromUNCPath(char* p0, char* p1, uint* p2);

		/// <summary>
		/// Reverse of DavGetHTTPFromUNCPath: URL p0 goes in and the UNC path comes out in p1, with
		/// p2 sized the same way.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint DavGetUNCFromHTTPPath(char* p0, char* p1, uint* p2);

		/// <summary>
		/// EntryPoint names the W export because ExactSpelling = true stops the runtime from trying
		/// suffixed names. p3 receives one site name for each of the p1 addresses in p2.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true, EntryPoint = "DsAddressToSiteNamesW")]
		internal static extern unsafe uint DsAddressToSiteNames(char* p0, uint p1, global::Windows.Win32.Networking.WinSock.SOCKET_ADDRESS* p2, global::Windows.Win32.Foundation.PWSTR** p3);

		/// <summary>
		/// Like DsAddressToSiteNames, with p4 also receiving the matching subnet name for each
		/// address.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true, EntryPoint = "DsAddressToSiteNamesExW")]
		internal static extern unsafe uint DsAddressToSiteNamesEx(char* p0, uint p1, global::Windows.Win32.Networking.WinSock.SOCKET_ADDRESS* p2, global::Windows.Win32.Foundation.PWSTR** p3, global::Windows.Win32.Foundation.PWSTR** p4);

		/// <summary>
		/// p2 receives the trusts of server p0's domain selected by flag bits p1, and p3 receives
		/// their count.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true, EntryPoint = "DsEnumerateDomainTrustsW")]
		internal static extern unsafe uint DsEnumerateDomainTrusts(global::Windows.Win32.Foundation.PWSTR p0, uint p1, global::Windows.Win32.Networking.ActiveDirectory.DS_DOMAIN_TRUSTSW** p2, uint* p3);

		/// <summary>
		/// Releases a context handle once DsGetDcNext has finished stepping through it.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true, EntryPoint = "DsGetDcCloseW")]
		internal static extern unsafe void DsGetDcClose(global::Windows.Win32.Foundation.HANDLE p0);

		/// <summary>
		/// Each call yields the next domain controller: address count in p1, addresses in p2, host
		/// name in p3. ERROR_NO_MORE_ITEMS (259) marks the end.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true, EntryPoint = "DsGetDcNextW")]
		internal static extern unsafe uint DsGetDcNext(global::Windows.Win32.Foundation.HANDLE p0, uint* p1, global::Windows.Win32.Networking.WinSock.SOCKET_ADDRESS** p2, global::Windows.Win32.Foundation.PWSTR* p3);

		/// <summary>
		/// p1 receives how many sites the domain controller p0 covers, and p2 their names.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true, EntryPoint = "DsGetDcSiteCoverageW")]
		internal static extern unsafe uint DsGetDcSiteCoverage(char* p0, uint* p1, global::Windows.Win32.Foundation.PWSTR** p2);

		/// <summary>
		/// p3 receives forest trust records for trusted domain p1 as known to server p0; p2 holds
		/// flags.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true, EntryPoint = "DsGetForestTrustInformationW")]
		internal static extern unsafe uint DsGetForestTrustInformation(char* p0, char* p1, uint p2, global::Windows.Win32.Security.Authentication.Identity.LSA_FOREST_TRUST_INFORMATION** p3);

		/// <summary>
		/// p1 receives the site of computer p0 (null means this computer) in a buffer the system
		/// allocates.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true, EntryPoint = "DsGetSiteNameW")]
		internal static extern unsafe uint DsGetSiteName(char* p0, global::Windows.Win32.Foundation.PWSTR* p1);

		/// <summary>
		/// This export has no W form, so no EntryPoint is given; level p1 decides which structure
		/// is written through p2.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint DsRoleGetPrimaryDomainInformation(char* p0, global::Windows.Win32.Networking.ActiveDirectory.DSROLE_PRIMARY_DOMAIN_INFO_LEVEL p1, byte** p2);

		/// <summary>
		/// Returns 0 when p0 is a well-formed subnet name.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true, EntryPoint = "DsValidateSubnetNameW")]
		internal static extern unsafe uint DsValidateSubnetName(char* p0);

		/// <summary>
		/// p1 receives speed and delay figures for the connection described by p0; p1's size field
		/// must be set before the call.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("MPR.dll", ExactSpelling = true, EntryPoint = "MultinetGetConnectionPerformanceW")]
		internal static extern unsafe uint MultinetGetConnectionPerformance(global::Windows.Win32.NetworkManagement.WNet.NETRESOURCEW* p0, global::Windows.Win32.NetworkManagement.WNet.NETCONNECTINFOSTRUCT* p1);

		/// <summary>
		/// Adds alternate name p1 to computer p0, authorised by domain account p2 and password p3;
		/// p4 is reserved.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetAddAlternateComputerName(global::Windows.Win32.Foundation.PCWSTR p0, global::Windows.Win32.Foundation.PCWSTR p1, global::Windows.Win32.Foundation.PCWSTR p2, global::Windows.Win32.Foundation.PCWSTR p3, uint p4);

		/// <summary>
		/// Allocates p0 bytes from the network buffer heap and writes the address to p1.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetApiBufferAllocate(uint p0, void** p1);

		/// <summary>
		/// Resizes block p0 to p1 bytes. The block may move, so only the address returned through
		/// p2 stays valid.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetApiBufferReallocate(void* p0, uint p1, void** p2);

		/// <summary>
		/// p1 receives the byte size of buffer p0.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetApiBufferSize(void* p0, uint* p1);

		/// <summary>
		/// Clears the audit log on server p0, first copying it to backup file p1 when one is named;
		/// p2 is the service.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetAuditClear(global::Windows.Win32.Foundation.PCWSTR p0, global::Windows.Win32.Foundation.PCWSTR p1, global::Windows.Win32.Foundation.PCWSTR p2);

		/// <summary>
		/// Reads audit entries from server p0 into a buffer returned through p7. p9 receives the
		/// bytes read, p10 the bytes still available, and p2 carries the log handle between calls.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetAuditRead(global::Windows.Win32.Foundation.PCWSTR p0, global::Windows.Win32.Foundation.PCWSTR p1, global::Windows.Win32.NetworkManagement.NetManagement.HLOG* p2, uint p3, uint* p4, uint p5, uint p6, byte** p7, uint p8, uint* p9, uint* p10);

		/// <summary>
		/// Writes an entry of type p0 with p2 bytes of data from p1; p3 names the service and p4 is
		/// reserved.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetAuditWrite(uint p0, byte* p1, uint p2, global::Windows.Win32.Foundation.PCWSTR p3, byte* p4);

		/// <summary>
		/// Reads one configuration value: server p0, component p1, parameter p2, with the result
		/// buffer returned through p3.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetConfigGet(global::Windows.Win32.Foundation.PCWSTR p0, global::Windows.Win32.Foundation.PCWSTR p1, global::Windows.Win32.Foundation.PCWSTR p2, byte** p3);

		/// <summary>
		/// p2 receives every configuration value of component p1 on server p0.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetConfigGetAll(global::Windows.Win32.Foundation.PCWSTR p0, global::Windows.Win32.Foundation.PCWSTR p1, byte** p2);

		/// <summary>
		/// Writes configuration for component p2 at level p3 from buffer p5; p1, p4 and p6 are
		/// reserved.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetConfigSet(global::Windows.Win32.Foundation.PCWSTR p0, global::Windows.Win32.Foundation.PCWSTR p1, global::Windows.Win32.Foundation.PCWSTR p2, uint p3, uint p4, byte* p5, uint p6);

		/// <summary>
		/// Lists connections to share or computer p1 on server p0 in the common paging shape. p4
		/// caps the buffer, p5 and p6 receive entries read and total, and p7 is the resume handle
		/// to pass back while ERROR_MORE_DATA (234) is returned.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetConnectionEnum(global::Windows.Win32.Foundation.PWSTR p0, global::Windows.Win32.Foundation.PWSTR p1, uint p2, byte** p3, uint p4, uint* p5, uint* p6, uint* p7);

		/// <summary>
		/// Here the size cap p2 comes before the buffer pointer p3, unlike most enumerators in this
		/// class; p4 receives entries read and p5 is the resume handle.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetDfsEnum(global::Windows.Win32.Foundation.PWSTR p0, uint p1, uint p2, byte** p3, uint* p4, uint* p5);

		/// <summary>
		/// p4 receives client-side data at level p3 for Dfs path p0, narrowed by server p1 and
		/// share p2 when they are given.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetDfsGetClientInfo(global::Windows.Win32.Foundation.PWSTR p0, global::Windows.Win32.Foundation.PWSTR p1, global::Windows.Win32.Foundation.PWSTR p2, uint p3, byte** p4);

		/// <summary>
		/// p2 receives the security descriptor of domain p0's domain-based container and p3 its
		/// byte size; p1 selects which parts are returned.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetDfsGetFtContainerSecurity(global::Windows.Win32.Foundation.PWSTR p0, uint p1, global::Windows.Win32.Security.PSECURITY_DESCRIPTOR* p2, uint* p3);

		/// <summary>
		/// p4 receives data at level p3 for Dfs path p0, narrowed by server p1 and share p2 when
		/// they are given.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetDfsGetInfo(global::Windows.Win32.Foundation.PWSTR p0, global::Windows.Win32.Foundation.PWSTR p1, global::Windows.Win32.Foundation.PWSTR p2, uint p3, byte** p4);

		/// <summary>
		/// p2 receives the descriptor of root or link p0 and p3 its size, with p1 selecting which
		/// parts are returned.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetDfsGetSecurity(global::Windows.Win32.Foundation.PWSTR p0, uint p1, global::Windows.Win32.Security.PSECURITY_DESCRIPTOR* p2, uint* p3);

		/// <summary>
		/// Same as NetDfsGetFtContainerSecurity, but for the stand-alone container on machine p0.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetDfsGetStdContainerSecurity(global::Windows.Win32.Foundation.PWSTR p0, uint p1, global::Windows.Win32.Security.PSECURITY_DESCRIPTOR* p2, uint* p3);

		/// <summary>
		/// p2 receives the namespace versions supported by server or domain p1; p0 says which of
		/// the two p1 is.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetDfsGetSupportedNamespaceVersion(global::Windows.Win32.Storage.DistributedFileSystem.DFS_NAMESPACE_VERSION_ORIGIN p0, global::Windows.Win32.Foundation.PWSTR p1, global::Windows.Win32.Storage.DistributedFileSystem.DFS_SUPPORTED_NAMESPACE_VERSION_INFO** p2);

		/// <summary>
		/// Removes share p1 on server p0 from domain-based root p2; p3 holds flags.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetDfsRemoveFtRoot(global::Windows.Win32.Foundation.PWSTR p0, global::Windows.Win32.Foundation.PWSTR p1, global::Windows.Win32.Foundation.PWSTR p2, int p3);

		/// <summary>
		/// Forced variant that names domain p0 along with server p1, share p2 and root p3; p4 holds
		/// flags.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetDfsRemoveFtRootForced(global::Windows.Win32.Foundation.PWSTR p0, global::Windows.Win32.Foundation.PWSTR p1, global::Windows.Win32.Foundation.PWSTR p2, global::Windows.Win32.Foundation.PWSTR p3, int p4);

		/// <summary>
		/// Removes stand-alone root share p1 from server p0; p2 holds flags.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetDfsRemoveStdRoot(global::Windows.Win32.Foundation.PWSTR p0, global::Windows.Win32.Foundation.PWSTR p1, int p2);

		/// <summary>
		/// Writes client-side data at level p3 from p4 for path p0, narrowed by server p1 and share
		/// p2.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetDfsSetClientInfo(global::Windows.Win32.Foundation.PWSTR p0, global::Windows.Win32.Foundation.PWSTR p1, global::Windows.Win32.Foundation.PWSTR p2, uint p3, byte* p4);

		/// <summary>
		/// Writes data at level p3 from p4 for Dfs path p0, narrowed by server p1 and share p2.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetDfsSetInfo(global::Windows.Win32.Foundation.PWSTR p0, global::Windows.Win32.Foundation.PWSTR p1, global::Windows.Win32.Foundation.PWSTR p2, uint p3, byte* p4);

		/// <summary>
		/// p3 receives the count and p4 the array of names of type p1 for server p0; p2 is
		/// reserved.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetEnumerateComputerNames(global::Windows.Win32.Foundation.PCWSTR p0, global::Windows.Win32.NetworkManagement.NetManagement.NET_COMPUTER_NAME_TYPE p1, uint p2, uint* p3, global::Windows.Win32.Foundation.PWSTR** p4);

		/// <summary>
		/// Lists open files on server p0, filtered by path prefix p1 and user p2. The resume handle
		/// p8 is a pointer-sized nuint, where most enumerators here take uint.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetFileEnum(global::Windows.Win32.Foundation.PWSTR p0, global::Windows.Win32.Foundation.PWSTR p1, global::Windows.Win32.Foundation.PWSTR p2, uint p3, byte** p4, uint p5, uint* p6, uint* p7, nuint* p8);

		/// <summary>
		/// p3 receives level p2 data for open-file id p1 on server p0.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetFileGetInfo(global::Windows.Win32.Foundation.PWSTR p0, uint p1, uint p2, byte** p3);

		/// <summary>
		/// Returns an HRESULT, not a status code, so test the result with Failed (negative values);
		/// p1 receives join details for tenant p0.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe global::Windows.Win32.Foundation.HRESULT NetGetAadJoinInformation(char* p0, global::Windows.Win32.NetworkManagement.NetManagement.DSREG_JOIN_INFO** p1);

		/// <summary>
		/// p3 receives the index of the first entry at level p1 whose name starts with p2, so a
		/// NetQueryDisplayInformation read can start there.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetGetDisplayInformationIndex(char* p0, uint p1, char* p2, uint* p3);

		/// <summary>
		/// p5 receives the organizational units of domain p1 that account p2 with password p3 may
		/// join into, and p4 receives their count.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetGetJoinableOUs(global::Windows.Win32.Foundation.PCWSTR p0, global::Windows.Win32.Foundation.PCWSTR p1, global::Windows.Win32.Foundation.PCWSTR p2, global::Windows.Win32.Foundation.PCWSTR p3, uint* p4, global::Windows.Win32.Foundation.PWSTR** p5);

		/// <summary>
		/// p1 receives the workgroup or domain name of p0, and p2 the join status that says which
		/// kind of name it is.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetGetJoinInformation(char* p0, global::Windows.Win32.Foundation.PWSTR* p1, global::Windows.Win32.NetworkManagement.NetManagement.NETSETUP_JOIN_STATUS* p2);

		/// <summary>
		/// Joins p0 to domain p1, placing the account in OU p2 when one is given, using account p3,
		/// password p4 and options p5.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetJoinDomain(global::Windows.Win32.Foundation.PCWSTR p0, global::Windows.Win32.Foundation.PCWSTR p1, global::Windows.Win32.Foundation.PCWSTR p2, global::Windows.Win32.Foundation.PCWSTR p3, global::Windows.Win32.Foundation.PCWSTR p4, global::Windows.Win32.NetworkManagement.NetManagement.NET_JOIN_DOMAIN_JOIN_OPTIONS p5);

		/// <summary>
		/// Sends p4 bytes from p3 to message name p1 through server p0, shown as coming from p2; p4
		/// counts bytes, not characters.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetMessageBufferSend(global::Windows.Win32.Foundation.PCWSTR p0, global::Windows.Win32.Foundation.PCWSTR p1, global::Windows.Win32.Foundation.PCWSTR p2, byte* p3, uint p4);

		/// <summary>
		/// Deletes message name p1 on server p0.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetMessageNameDel(global::Windows.Win32.Foundation.PCWSTR p0, global::Windows.Win32.Foundation.PCWSTR p1);

		/// <summary>
		/// Lists message names on server p0 at level p1, with size cap p3, counts p4 and p5, and
		/// resume handle p6.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetMessageNameEnum(global::Windows.Win32.Foundation.PCWSTR p0, uint p1, byte** p2, uint p3, uint* p4, uint* p5, uint* p6);

		/// <summary>
		/// p3 receives level p2 data for message name p1 on server p0.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetMessageNameGetInfo(global::Windows.Win32.Foundation.PCWSTR p0, global::Windows.Win32.Foundation.PCWSTR p1, uint p2, byte** p3);

		/// <summary>
		/// Creates account p1 in domain p0 (OU p2, controller p3, options p4). The provisioning
		/// data comes back either as a binary blob in p5 sized by p6, or as text through p7.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetProvisionComputerAccount(global::Windows.Win32.Foundation.PCWSTR p0, global::Windows.Win32.Foundation.PCWSTR p1, global::Windows.Win32.Foundation.PCWSTR p2, global::Windows.Win32.Foundation.PCWSTR p3, global::Windows.Win32.NetworkManagement.NetManagement.NETSETUP_PROVISION p4, byte** p5, uint* p6, global::Windows.Win32.Foundation.PWSTR* p7);

		/// <summary>
		/// Reads up to p3 entries starting at index p2, at level p1, into p6, sizing the buffer
		/// toward p4. On ERROR_MORE_DATA, the next call starts from the next index carried in the
		/// last entry returned.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetQueryDisplayInformation(char* p0, uint p1, uint p2, uint p3, uint p4, uint* p5, void** p6);

		/// <summary>
		/// p2 receives which of the option bits in p1 server p0 supports.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetRemoteComputerSupports(global::Windows.Win32.Foundation.PCWSTR p0, global::Windows.Win32.NetworkManagement.NetManagement.NET_REMOTE_COMPUTER_SUPPORTS_OPTIONS p1, uint* p2);

		/// <summary>
		/// p1 receives server p0's time-of-day structure.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetRemoteTOD(global::Windows.Win32.Foundation.PCWSTR p0, byte** p1);

		/// <summary>
		/// Removes alternate name p1 from computer p0 using account p2 and password p3; p4 is
		/// reserved.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetRemoveAlternateComputerName(global::Windows.Win32.Foundation.PCWSTR p0, global::Windows.Win32.Foundation.PCWSTR p1, global::Windows.Win32.Foundation.PCWSTR p2, global::Windows.Win32.Foundation.PCWSTR p3, uint p4);

		/// <summary>
		/// Renames computer p0 to p1, and with options p4 also renames its domain account, using
		/// account p2 and password p3.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetRenameMachineInDomain(global::Windows.Win32.Foundation.PCWSTR p0, global::Windows.Win32.Foundation.PCWSTR p1, global::Windows.Win32.Foundation.PCWSTR p2, global::Windows.Win32.Foundation.PCWSTR p3, uint p4);

		/// <summary>
		/// Adds an export directory described at level p1 by p2. On an invalid-parameter failure,
		/// p3 receives the index of the bad field.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetReplExportDirAdd(global::Windows.Win32.Foundation.PCWSTR p0, uint p1, byte* p2, uint* p3);

		/// <summary>
		/// Removes export directory p1 from server p0.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetReplExportDirDel(global::Windows.Win32.Foundation.PCWSTR p0, global::Windows.Win32.Foundation.PCWSTR p1);

		/// <summary>
		/// Lists export directories with size cap p3, counts p4 and p5, and resume handle p6.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetReplExportDirEnum(global::Windows.Win32.Foundation.PCWSTR p0, uint p1, byte** p2, uint p3, uint* p4, uint* p5, uint* p6);

		/// <summary>
		/// p3 receives level p2 data for export directory p1.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetReplExportDirGetInfo(global::Windows.Win32.Foundation.PCWSTR p0, global::Windows.Win32.Foundation.PCWSTR p1, uint p2, byte** p3);

		/// <summary>
		/// Locks export directory p1 on server p0 against replication until it is unlocked.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetReplExportDirLock(global::Windows.Win32.Foundation.PCWSTR p0, global::Windows.Win32.Foundation.PCWSTR p1);

		/// <summary>
		/// Updates export directory p1 at level p2 from p3; p4 receives the index of a bad field.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetReplExportDirSetInfo(global::Windows.Win32.Foundation.PCWSTR p0, global::Windows.Win32.Foundation.PCWSTR p1, uint p2, byte* p3, uint* p4);

		/// <summary>
		/// Releases a lock on export directory p1; p2 can force release of every lock.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetReplExportDirUnlock(global::Windows.Win32.Foundation.PCWSTR p0, global::Windows.Win32.Foundation.PCWSTR p1, uint p2);

		/// <summary>
		/// p2 receives server p0's replicator configuration at level p1.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetReplGetInfo(global::Windows.Win32.Foundation.PCWSTR p0, uint p1, byte** p2);

		/// <summary>
		/// Import counterpart of NetReplExportDirAdd: level p1 data goes in through p2, and a bad
		/// field index comes back in p3.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetReplImportDirAdd(global::Windows.Win32.Foundation.PCWSTR p0, uint p1, byte* p2, uint* p3);

		/// <summary>
		/// Removes import directory p1 from server p0.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetReplImportDirDel(global::Windows.Win32.Foundation.PCWSTR p0, global::Windows.Win32.Foundation.PCWSTR p1);

		/// <summary>
		/// Lists import directories with size cap p3, counts p4 and p5, and resume handle p6.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetReplImportDirEnum(global::Windows.Win32.Foundation.PCWSTR p0, uint p1, byte** p2, uint p3, uint* p4, uint* p5, uint* p6);

		/// <summary>
		/// p3 receives level p2 data for import directory p1.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetReplImportDirGetInfo(global::Windows.Win32.Foundation.PCWSTR p0, global::Windows.Win32.Foundation.PCWSTR p1, uint p2, byte** p3);

		/// <summary>
		/// Locks import directory p1 until NetReplImportDirUnlock releases it.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetReplImportDirLock(global::Windows.Win32.Foundation.PCWSTR p0, global::Windows.Win32.Foundation.PCWSTR p1);

		/// <summary>
		/// Releases a lock on import directory p1; p2 can force release of every lock.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetReplImportDirUnlock(global::Windows.Win32.Foundation.PCWSTR p0, global::Windows.Win32.Foundation.PCWSTR p1, uint p2);

		/// <summary>
		/// Writes replicator configuration at level p1 from p2; p3 receives a bad field index.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetReplSetInfo(global::Windows.Win32.Foundation.PCWSTR p0, uint p1, byte* p2, uint* p3);

		/// <summary>
		/// Installs provisioning package p0 of p1 bytes, with options p2, into Windows directory p3
		/// (null means the running system); p4 is reserved.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetRequestProvisioningPackageInstall(byte* p0, uint p1, global::Windows.Win32.NetworkManagement.NetManagement.NET_REQUEST_PROVISION_OPTIONS p2, char* p3, void* p4);

		/// <summary>
		/// Submits job p1 on server p0 and writes its id to p2.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetScheduleJobAdd(char* p0, byte* p1, uint* p2);

		/// <summary>
		/// Deletes every job whose id lies from p1 to p2 inclusive, so passing 3 and 3 removes only
		/// job 3.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetScheduleJobDel(char* p0, uint p1, uint p2);

		/// <summary>
		/// Here the buffer pointer p1 comes before the size cap p2; p3 and p4 receive counts and p5
		/// is the resume handle.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetScheduleJobEnum(char* p0, byte** p1, uint p2, uint* p3, uint* p4, uint* p5);

		/// <summary>
		/// p2 receives the data of job p1 on server p0.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetScheduleJobGetInfo(char* p0, uint p1, byte** p2);

		/// <summary>
		/// Adds to server p0 the alias described at level p1 by p2.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetServerAliasAdd(global::Windows.Win32.Foundation.PWSTR p0, uint p1, byte* p2);

		/// <summary>
		/// Deletes the alias described at level p1 by p2.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetServerAliasDel(global::Windows.Win32.Foundation.PWSTR p0, uint p1, byte* p2);

		/// <summary>
		/// Lists the aliases of server p0 with size cap p3, counts p4 and p5, and resume handle p6.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetServerAliasEnum(global::Windows.Win32.Foundation.PWSTR p0, uint p1, byte** p2, uint p3, uint* p4, uint* p5, uint* p6);

		/// <summary>
		/// Lists server p0's disk drives with the same size cap, count and resume parameters.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetServerDiskEnum(global::Windows.Win32.Foundation.PWSTR p0, uint p1, byte** p2, uint p3, uint* p4, uint* p5, uint* p6);

		/// <summary>
		/// Lists servers matching type bits p6 in domain p7 (null means the primary domain). The
		/// resume handle p8 comes after the filter arguments.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetServerEnum(global::Windows.Win32.Foundation.PCWSTR p0, uint p1, byte** p2, uint p3, uint* p4, uint* p5, global::Windows.Win32.NetworkManagement.NetManagement.NET_SERVER_TYPE p6, global::Windows.Win32.Foundation.PCWSTR p7, uint* p8);

		/// <summary>
		/// p2 receives server p0's configuration at level p1.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetServerGetInfo(global::Windows.Win32.Foundation.PWSTR p0, uint p1, byte** p2);

		/// <summary>
		/// Writes server configuration at level p1 from p2; p3 receives a bad field index.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetServerSetInfo(global::Windows.Win32.Foundation.PWSTR p0, uint p1, byte* p2, uint* p3);

		/// <summary>
		/// Binds server p0 to the transport described at level p1 by p2.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetServerTransportAdd(global::Windows.Win32.Foundation.PWSTR p0, uint p1, byte* p2);

		/// <summary>
		/// Extended form of NetServerTransportAdd that accepts further levels.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetServerTransportAddEx(global::Windows.Win32.Foundation.PWSTR p0, uint p1, byte* p2);

		/// <summary>
		/// Unbinds the transport described at level p1 by p2.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetServerTransportDel(global::Windows.Win32.Foundation.PWSTR p0, uint p1, byte* p2);

		/// <summary>
		/// Lists bound transports with size cap p3, counts p4 and p5, and resume handle p6.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetServerTransportEnum(global::Windows.Win32.Foundation.PWSTR p0, uint p1, byte** p2, uint p3, uint* p4, uint* p5, uint* p6);

		/// <summary>
		/// Sends opcode p2 with argument p3 to service p1 on p0; p4 receives the service's
		/// resulting status.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetServiceControl(global::Windows.Win32.Foundation.PCWSTR p0, global::Windows.Win32.Foundation.PCWSTR p1, uint p2, uint p3, byte** p4);

		/// <summary>
		/// Lists services started on p0 with the usual size cap, counts and resume handle.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetServiceEnum(global::Windows.Win32.Foundation.PCWSTR p0, uint p1, byte** p2, uint p3, uint* p4, uint* p5, uint* p6);

		/// <summary>
		/// p3 receives level p2 data for service p1 on p0.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetServiceGetInfo(global::Windows.Win32.Foundation.PCWSTR p0, global::Windows.Win32.Foundation.PCWSTR p1, uint p2, byte** p3);

		/// <summary>
		/// Starts service p1 on p0 with p2 arguments taken from array p3; p4 receives its status.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetServiceInstall(global::Windows.Win32.Foundation.PCWSTR p0, global::Windows.Win32.Foundation.PCWSTR p1, uint p2, global::Windows.Win32.Foundation.PCWSTR* p3, byte** p4);

		/// <summary>
		/// Lists sessions on p0 at level p3, filtered by client p1 and user p2, where null matches
		/// all.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetSessionEnum(global::Windows.Win32.Foundation.PWSTR p0, global::Windows.Win32.Foundation.PWSTR p1, global::Windows.Win32.Foundation.PWSTR p2, uint p3, byte** p4, uint p5, uint* p6, uint* p7, uint* p8);

		/// <summary>
		/// p4 receives level p3 data for the session of client p1 and user p2.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetSessionGetInfo(global::Windows.Win32.Foundation.PWSTR p0, global::Windows.Win32.Foundation.PWSTR p1, global::Windows.Win32.Foundation.PWSTR p2, uint p3, byte** p4);

		/// <summary>
		/// Makes p1 the primary name of computer p0, using account p2 and password p3; p4 is
		/// reserved.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetSetPrimaryComputerName(global::Windows.Win32.Foundation.PCWSTR p0, global::Windows.Win32.Foundation.PCWSTR p1, global::Windows.Win32.Foundation.PCWSTR p2, global::Windows.Win32.Foundation.PCWSTR p3, uint p4);

		/// <summary>
		/// Shares the resource described at level p1 by p2; p3 receives a bad field index.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetShareAdd(global::Windows.Win32.Foundation.PWSTR p0, uint p1, byte* p2, uint* p3);

		/// <summary>
		/// p2 receives the device type when device p1 of server p0 is shared.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetShareCheck(global::Windows.Win32.Foundation.PWSTR p0, global::Windows.Win32.Foundation.PWSTR p1, uint* p2);

		/// <summary>
		/// Removes share p1 from server p0; p2 is reserved.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetShareDel(global::Windows.Win32.Foundation.PWSTR p0, global::Windows.Win32.Foundation.PWSTR p1, int p2);

		/// <summary>
		/// Deletes the share identified by the structure at level p1 in p2, rather than by name
		/// alone.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetShareDelEx(global::Windows.Win32.Foundation.PWSTR p0, uint p1, byte* p2);

		/// <summary>
		/// Sticky form of NetShareDel for share p1; p2 is reserved.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetShareDelSticky(global::Windows.Win32.Foundation.PWSTR p0, global::Windows.Win32.Foundation.PWSTR p1, int p2);

		/// <summary>
		/// Lists the shares of p0 with size cap p3, counts p4 and p5, and resume handle p6.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetShareEnum(global::Windows.Win32.Foundation.PWSTR p0, uint p1, byte** p2, uint p3, uint* p4, uint* p5, uint* p6);

		/// <summary>
		/// Same shape as NetShareEnum, for the sticky share list.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetShareEnumSticky(global::Windows.Win32.Foundation.PWSTR p0, uint p1, byte** p2, uint p3, uint* p4, uint* p5, uint* p6);

		/// <summary>
		/// p3 receives level p2 data for share p1.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetShareGetInfo(global::Windows.Win32.Foundation.PWSTR p0, global::Windows.Win32.Foundation.PWSTR p1, uint p2, byte** p3);

		/// <summary>
		/// Updates share p1 at level p2 from p3; p4 receives a bad field index.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetShareSetInfo(global::Windows.Win32.Foundation.PWSTR p0, global::Windows.Win32.Foundation.PWSTR p1, uint p2, byte* p3, uint* p4);

		/// <summary>
		/// Server p0 and service p1 are declared as byte-character pointers; p4 receives the
		/// statistics for level p2 and options p3.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetStatisticsGet(sbyte* p0, sbyte* p1, uint p2, uint p3, byte** p4);

		/// <summary>
		/// Unjoins p0 from its domain using account p1, password p2 and options p3.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetUnjoinDomain(global::Windows.Win32.Foundation.PCWSTR p0, global::Windows.Win32.Foundation.PCWSTR p1, global::Windows.Win32.Foundation.PCWSTR p2, uint p3);

		/// <summary>
		/// Lists the connections workstation p0 has made, at level p1, with size cap p3, counts p4
		/// and p5, and resume handle p6.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetUseEnum(global::Windows.Win32.Foundation.PWSTR p0, uint p1, byte** p2, uint p3, uint* p4, uint* p5, uint* p6);

		/// <summary>
		/// Returns 0 when p1 is valid as name type p4 in p0's context, checked with account p2 and
		/// password p3.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetValidateName(global::Windows.Win32.Foundation.PCWSTR p0, global::Windows.Win32.Foundation.PCWSTR p1, global::Windows.Win32.Foundation.PCWSTR p2, global::Windows.Win32.Foundation.PCWSTR p3, global::Windows.Win32.NetworkManagement.NetManagement.NETSETUP_NAME_TYPE p4);

		/// <summary>
		/// Writes workstation p0's configuration at level p1 from p2; p3 receives a bad field
		/// index.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetWkstaSetInfo(global::Windows.Win32.Foundation.PWSTR p0, uint p1, byte* p2, uint* p3);

		/// <summary>
		/// Lists users logged on to workstation p0, with size cap p3, counts p4 and p5, and resume
		/// handle p6.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetWkstaUserEnum(global::Windows.Win32.Foundation.PWSTR p0, uint p1, byte** p2, uint p3, uint* p4, uint* p5, uint* p6);

		/// <summary>
		/// p0 is reserved; p2 receives the calling user's workstation data at level p1.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetWkstaUserGetInfo(global::Windows.Win32.Foundation.PWSTR p0, uint p1, byte** p2);

		/// <summary>
		/// Writes the calling user's workstation data at level p1 from p2; p0 is reserved and p3
		/// receives a bad field index.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetWkstaUserSetInfo(global::Windows.Win32.Foundation.PWSTR p0, uint p1, byte* p2, uint* p3);

		/// <summary>
		/// The WIN32_ERROR return compares directly with ERROR_ACCESS_DENIED, ERROR_BAD_NET_NAME
		/// and the other listed codes. p0 is the remote name, p1 the password and p2 the local
		/// device.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("MPR.dll", ExactSpelling = true, EntryPoint = "WNetAddConnectionW")]
		internal static extern unsafe global::Windows.Win32.Foundation.WIN32_ERROR WNetAddConnection(char* p0, char* p1, char* p2);

		/// <summary>
		/// The password p1 comes before the user name p2; p0 describes the resource and p3 holds
		/// connection flags.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("MPR.dll", ExactSpelling = true)]
		internal static extern unsafe global::Windows.Win32.Foundation.WIN32_ERROR WNetAddConnection2W(global::Windows.Win32.NetworkManagement.WNet.NETRESOURCEW* p0, char* p1, char* p2, global::Windows.Win32.NetworkManagement.WNet.NET_CONNECT_FLAGS p3);

		/// <summary>
		/// WNetAddConnection2W with an owner window p0 for any dialog it raises.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("MPR.dll", ExactSpelling = true)]
		internal static extern unsafe global::Windows.Win32.Foundation.WIN32_ERROR WNetAddConnection3W(global::Windows.Win32.Foundation.HWND p0, global::Windows.Win32.NetworkManagement.WNet.NETRESOURCEW* p1, char* p2, char* p3, global::Windows.Win32.NetworkManagement.WNet.NET_CONNECT_FLAGS p4);

		/// <summary>
		/// ANSI form that takes an authentication buffer p2 of p3 bytes and use options p5 of p6
		/// bytes.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("MPR.dll", ExactSpelling = true)]
		internal static extern unsafe global::Windows.Win32.Foundation.WIN32_ERROR WNetAddConnection4A(global::Windows.Win32.Foundation.HWND p0, global::Windows.Win32.NetworkManagement.WNet.NETRESOURCEA* p1, void* p2, uint p3, global::Windows.Win32.NetworkManagement.WNet.NET_CONNECT_FLAGS p4, byte* p5, uint p6);

		/// <summary>
		/// Wide form of WNetAddConnection4A, with the same buffer and size pairs.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("MPR.dll", ExactSpelling = true)]
		internal static extern unsafe global::Windows.Win32.Foundation.WIN32_ERROR WNetAddConnection4W(global::Windows.Win32.Foundation.HWND p0, global::Windows.Win32.NetworkManagement.WNet.NETRESOURCEW* p1, void* p2, uint p3, global::Windows.Win32.NetworkManagement.WNet.NET_CONNECT_FLAGS p4, byte* p5, uint p6);

		/// <summary>
		/// Passing true in p1 disconnects even when files are open; BOOL converts implicitly from
		/// bool.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("MPR.dll", ExactSpelling = true, EntryPoint = "WNetCancelConnectionW")]
		internal static extern unsafe global::Windows.Win32.Foundation.WIN32_ERROR WNetCancelConnection(char* p0, global::Windows.Win32.Foundation.BOOL p1);

		/// <summary>
		/// Like WNetCancelConnection, with p1 flags controlling whether a remembered connection is
		/// also forgotten.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("MPR.dll", ExactSpelling = true)]
		internal static extern unsafe global::Windows.Win32.Foundation.WIN32_ERROR WNetCancelConnection2W(char* p0, global::Windows.Win32.NetworkManagement.WNet.NET_CONNECT_FLAGS p1, global::Windows.Win32.Foundation.BOOL p2);

		/// <summary>
		/// Closes an enumeration handle once WNetEnumResource is done with it.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("MPR.dll", ExactSpelling = true)]
		internal static extern unsafe global::Windows.Win32.Foundation.WIN32_ERROR WNetCloseEnum(global::Windows.Win32.Foundation.HANDLE p0);

		/// <summary>
		/// ANSI form: shows the connect dialog described by p0.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("MPR.dll", ExactSpelling = true)]
		internal static extern unsafe global::Windows.Win32.Foundation.WIN32_ERROR WNetConnectionDialog1A(global::Windows.Win32.NetworkManagement.WNet.CONNECTDLGSTRUCTA* p0);

		/// <summary>
		/// Wide form: shows the connect dialog described by p0.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("MPR.dll", ExactSpelling = true)]
		internal static extern unsafe global::Windows.Win32.Foundation.WIN32_ERROR WNetConnectionDialog1W(global::Windows.Win32.NetworkManagement.WNet.CONNECTDLGSTRUCTW* p0);

		/// <summary>
		/// ANSI form: shows the disconnect dialog described by p0.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("MPR.dll", ExactSpelling = true)]
		internal static extern unsafe global::Windows.Win32.Foundation.WIN32_ERROR WNetDisconnectDialog1A(global::Windows.Win32.NetworkManagement.WNet.DISCDLGSTRUCTA* p0);

		/// <summary>
		/// Wide form: shows the disconnect dialog described by p0.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("MPR.dll", ExactSpelling = true)]
		internal static extern unsafe global::Windows.Win32.Foundation.WIN32_ERROR WNetDisconnectDialog1W(global::Windows.Win32.NetworkManagement.WNet.DISCDLGSTRUCTW* p0);

		/// <summary>
		/// p1 is the entry count in and out; 0xFFFFFFFF asks for as many entries as fit in the p3
		/// bytes at p2. Loop until ERROR_NO_MORE_ITEMS (259).
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("MPR.dll", ExactSpelling = true, EntryPoint = "WNetEnumResourceW")]
		internal static extern unsafe global::Windows.Win32.Foundation.WIN32_ERROR WNetEnumResource(global::Windows.Win32.Foundation.HANDLE p0, uint* p1, void* p2, uint* p3);

		/// <summary>
		/// p1 receives the remote name mapped to local device p0. If p2 characters are too few, the
		/// call returns ERROR_MORE_DATA with the needed length in p2.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("MPR.dll", ExactSpelling = true, EntryPoint = "WNetGetConnectionW")]
		internal static extern unsafe global::Windows.Win32.Foundation.WIN32_ERROR WNetGetConnection(char* p0, char* p1, uint* p2);

		/// <summary>
		/// Reads the last error a network provider set: code in p0, text in p1 of p2 characters,
		/// and provider name in p3 of p4 characters.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("MPR.dll", ExactSpelling = true, EntryPoint = "WNetGetLastErrorW")]
		internal static extern unsafe global::Windows.Win32.Foundation.WIN32_ERROR WNetGetLastError(uint* p0, char* p1, uint p2, char* p3, uint p4);

		/// <summary>
		/// Fills p1, whose size field must be preset, with details of provider p0.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("MPR.dll", ExactSpelling = true, EntryPoint = "WNetGetNetworkInformationW")]
		internal static extern unsafe global::Windows.Win32.Foundation.WIN32_ERROR WNetGetNetworkInformation(char* p0, global::Windows.Win32.NetworkManagement.WNet.NETINFOSTRUCT* p1);

		/// <summary>
		/// p1 receives the provider name for network type p0; p2 gives p1's size.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("MPR.dll", ExactSpelling = true, EntryPoint = "WNetGetProviderNameW")]
		internal static extern unsafe global::Windows.Win32.Foundation.WIN32_ERROR WNetGetProviderName(uint p0, char* p1, uint* p2);

		/// <summary>
		/// p3 receives a pointer into p1 at the part of the path past the resource, so it stays
		/// valid only while p1 does.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("MPR.dll", ExactSpelling = true, EntryPoint = "WNetGetResourceInformationW")]
		internal static extern unsafe global::Windows.Win32.Foundation.WIN32_ERROR WNetGetResourceInformation(global::Windows.Win32.NetworkManagement.WNet.NETRESOURCEW* p0, void* p1, uint* p2, global::Windows.Win32.Foundation.PWSTR* p3);

		/// <summary>
		/// Writes the parent of resource p0 into p1, whose byte size is given by p2.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("MPR.dll", ExactSpelling = true, EntryPoint = "WNetGetResourceParentW")]
		internal static extern unsafe global::Windows.Win32.Foundation.WIN32_ERROR WNetGetResourceParent(global::Windows.Win32.NetworkManagement.WNet.NETRESOURCEW* p0, void* p1, uint* p2);

		/// <summary>
		/// Converts local path p0 into the form chosen by p1, written to p2; ERROR_MORE_DATA leaves
		/// the needed size in p3.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("MPR.dll", ExactSpelling = true, EntryPoint = "WNetGetUniversalNameW")]
		internal static extern unsafe global::Windows.Win32.Foundation.WIN32_ERROR WNetGetUniversalName(char* p0, global::Windows.Win32.NetworkManagement.WNet.UNC_INFO_LEVEL p1, void* p2, uint* p3);

		/// <summary>
		/// p1 receives the user name for connection p0, or the caller's name when p0 is null; p2 is
		/// the length in characters.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("MPR.dll", ExactSpelling = true, EntryPoint = "WNetGetUserW")]
		internal static extern unsafe global::Windows.Win32.Foundation.WIN32_ERROR WNetGetUser(char* p0, char* p1, uint* p2);

		/// <summary>
		/// Connects like WNetAddConnection3W, passing password p2 then user p3. p5 receives a name
		/// usable for the connection, with p6 its size and p7 the result flags.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("MPR.dll", ExactSpelling = true, EntryPoint = "WNetUseConnectionW")]
		internal static extern unsafe global::Windows.Win32.Foundation.WIN32_ERROR WNetUseConnection(global::Windows.Win32.Foundation.HWND p0, global::Windows.Win32.NetworkManagement.WNet.NETRESOURCEW* p1, char* p2, char* p3, global::Windows.Win32.NetworkManagement.WNet.NET_CONNECT_FLAGS p4, char* p5, uint* p6, uint* p7);

		/// <summary>
		/// ANSI form with authentication buffer p2 of p3 bytes, use options p5 of p6 bytes, and
		/// access name p7 sized by p8.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("MPR.dll", ExactSpelling = true)]
		internal static extern unsafe global::Windows.Win32.Foundation.WIN32_ERROR WNetUseConnection4A(global::Windows.Win32.Foundation.HWND p0, global::Windows.Win32.NetworkManagement.WNet.NETRESOURCEA* p1, void* p2, uint p3, uint p4, byte* p5, uint p6, global::Windows.Win32.Foundation.PSTR p7, uint* p8, uint* p9);

		/// <summary>
		/// Wide form of WNetUseConnection4A, with the same parameter pairs.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("MPR.dll", ExactSpelling = true)]
		internal static extern unsafe global::Windows.Win32.Foundation.WIN32_ERROR WNetUseConnection4W(global::Windows.Win32.Foundation.HWND p0, global::Windows.Win32.NetworkManagement.WNet.NETRESOURCEW* p1, void* p2, uint p3, uint p4, byte* p5, uint p6, char* p7, uint* p8, uint* p9);

		/// <summary>
		/// Sends control function p1 at level p2 to server p0's logon service; p3 carries input
		/// data and p4 receives the reply.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint I_NetLogonControl2(char* p0, uint p1, uint p2, byte* p3, byte** p4);

		/// <summary>
		/// Adds the access entry described at level p1 by p2; p3 receives a bad field index.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetAccessAdd(char* p0, uint p1, byte* p2, uint* p3);

		/// <summary>
		/// Removes the access entry of resource p1 on server p0.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetAccessDel(char* p0, char* p1);

		/// <summary>
		/// Lists access entries under path p1 at level p3, recursing when p2 is nonzero. p5 caps
		/// the buffer, p6 and p7 receive counts and p8 is the resume handle.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetAccessEnum(char* p0, char* p1, uint p2, uint p3, byte** p4, uint p5, uint* p6, uint* p7, uint* p8);

		/// <summary>
		/// p3 receives level p2 access data for resource p1.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetAccessGetInfo(char* p0, char* p1, uint p2, byte** p3);

		/// <summary>
		/// p3 receives the permissions that user or group p1 holds on resource p2.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetAccessGetUserPerms(char* p0, char* p1, char* p2, uint* p3);

		/// <summary>
		/// Writes level p2 access data for resource p1 from p3; p4 receives a bad field index.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetAccessSetInfo(char* p0, char* p1, uint p2, byte* p3, uint* p4);

		/// <summary>
		/// Raises alert p0 with p2 bytes of data at p1.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetAlertRaise(char* p0, void* p1, uint p2);

		/// <summary>
		/// Like NetAlertRaise for the variable part p1 alone, with the raising service named in p3.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetAlertRaiseEx(char* p0, void* p1, uint p2, char* p3);

		/// <summary>
		/// Returns NTSTATUS; p3 receives an array of p2 service account names on p0, with p1 as
		/// flags.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe global::Windows.Win32.Foundation.NTSTATUS NetEnumerateServiceAccounts(global::Windows.Win32.Foundation.PWSTR p0, uint p1, uint* p2, ushort*** p3);

		/// <summary>
		/// p2 receives the name of a domain controller for domain p1 as seen from server p0.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetGetAnyDCName(char* p0, char* p1, byte** p2);

		/// <summary>
		/// p2 receives the name of the primary domain controller for domain p1.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetGetDCName(char* p0, char* p1, byte** p2);

		/// <summary>
		/// Creates the group described at level p1 by p2; p3 receives a bad field index.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetGroupAdd(char* p0, uint p1, byte* p2, uint* p3);

		/// <summary>
		/// Adds user p2 to group p1 on server p0.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetGroupAddUser(char* p0, char* p1, char* p2);

		/// <summary>
		/// Deletes group p1 from server p0.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetGroupDel(char* p0, char* p1);

		/// <summary>
		/// Removes user p2 from group p1.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetGroupDelUser(char* p0, char* p1, char* p2);

		/// <summary>
		/// Lists groups with size cap p3, counts p4 and p5, and a pointer-sized nuint resume handle
		/// p6.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetGroupEnum(char* p0, uint p1, byte** p2, uint p3, uint* p4, uint* p5, nuint* p6);

		/// <summary>
		/// p3 receives level p2 data for group p1.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetGroupGetInfo(char* p0, char* p1, uint p2, byte** p3);

		/// <summary>
		/// Lists members of group p1 with size cap p4, counts p5 and p6, and nuint resume handle
		/// p7.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetGroupGetUsers(char* p0, char* p1, uint p2, byte** p3, uint p4, uint* p5, uint* p6, nuint* p7);

		/// <summary>
		/// Writes level p2 data for group p1 from p3; p4 receives a bad field index.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetGroupSetInfo(char* p0, char* p1, uint p2, byte* p3, uint* p4);

		/// <summary>
		/// Replaces group p1's whole membership with the p4 entries at level p2 in p3.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetGroupSetUsers(char* p0, char* p1, uint p2, byte* p3, uint p4);

		/// <summary>
		/// Returns NTSTATUS; the BOOL at p2 is set to true when p1 is a service account on p0.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe global::Windows.Win32.Foundation.NTSTATUS NetIsServiceAccount(global::Windows.Win32.Foundation.PWSTR p0, global::Windows.Win32.Foundation.PWSTR p1, global::Windows.Win32.Foundation.BOOL* p2);

		/// <summary>
		/// Creates a local group described at level p1 by p2; p3 receives a bad field index.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetLocalGroupAdd(char* p0, uint p1, byte* p2, uint* p3);

		/// <summary>
		/// Adds the account with SID p2 to local group p1.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetLocalGroupAddMember(char* p0, char* p1, global::Windows.Win32.Security.PSID p2);

		/// <summary>
		/// Adds the p4 members at level p2 in p3 to local group p1.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetLocalGroupAddMembers(char* p0, char* p1, uint p2, byte* p3, uint p4);

		/// <summary>
		/// Deletes local group p1.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetLocalGroupDel(char* p0, char* p1);

		/// <summary>
		/// Removes the account with SID p2 from local group p1.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetLocalGroupDelMember(char* p0, char* p1, global::Windows.Win32.Security.PSID p2);

		/// <summary>
		/// Removes the p4 members at level p2 in p3 from local group p1.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetLocalGroupDelMembers(char* p0, char* p1, uint p2, byte* p3, uint p4);

		/// <summary>
		/// Lists local groups with size cap p3, counts p4 and p5, and nuint resume handle p6.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetLocalGroupEnum(char* p0, uint p1, byte** p2, uint p3, uint* p4, uint* p5, nuint* p6);

		/// <summary>
		/// p3 receives level p2 data for local group p1.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetLocalGroupGetInfo(char* p0, char* p1, uint p2, byte** p3);

		/// <summary>
		/// Lists members of local group p1 with size cap p4, counts p5 and p6, and nuint resume
		/// handle p7.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetLocalGroupGetMembers(char* p0, char* p1, uint p2, byte** p3, uint p4, uint* p5, uint* p6, nuint* p7);

		/// <summary>
		/// Writes level p2 data for local group p1 from p3; p4 receives a bad field index.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetLocalGroupSetInfo(char* p0, char* p1, uint p2, byte* p3, uint* p4);

		/// <summary>
		/// Replaces local group p1's whole membership with the p4 entries in p3.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetLocalGroupSetMembers(char* p0, char* p1, uint p2, byte* p3, uint p4);

		/// <summary>
		/// Registers message name p1 on server p0.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetMessageNameAdd(char* p0, char* p1);

		/// <summary>
		/// Returns NTSTATUS; p3 receives level p2 data for service account p1 on p0.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe global::Windows.Win32.Foundation.NTSTATUS NetQueryServiceAccount(global::Windows.Win32.Foundation.PWSTR p0, global::Windows.Win32.Foundation.PWSTR p1, uint p2, byte** p3);

		/// <summary>
		/// Creates the user described at level p1 by p2; p3 receives a bad field index.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetUserAdd(char* p0, uint p1, byte* p2, uint* p3);

		/// <summary>
		/// Changes user p1's password in domain p0 from p2 to p3; the old password must match.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetUserChangePassword(char* p0, char* p1, char* p2, char* p3);

		/// <summary>
		/// Deletes user p1 from server p0.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetUserDel(char* p0, char* p1);

		/// <summary>
		/// Lists users matching account-type filter p2, with size cap p4, counts p5 and p6, and
		/// resume handle p7.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetUserEnum(char* p0, uint p1, global::Windows.Win32.NetworkManagement.NetManagement.NET_USER_ENUM_FILTER_FLAGS p2, byte** p3, uint p4, uint* p5, uint* p6, uint* p7);

		/// <summary>
		/// p3 receives the groups of user p1, with size cap p4 and counts p5 and p6; this call has
		/// no resume handle.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetUserGetGroups(char* p0, char* p1, uint p2, byte** p3, uint p4, uint* p5, uint* p6);

		/// <summary>
		/// p3 receives level p2 data for user p1.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetUserGetInfo(char* p0, char* p1, uint p2, byte** p3);

		/// <summary>
		/// p4 receives the local groups of user p1, with p3 flags adding indirect membership, size
		/// cap p5 and counts p6 and p7.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetUserGetLocalGroups(char* p0, char* p1, uint p2, uint p3, byte** p4, uint p5, uint* p6, uint* p7);

		/// <summary>
		/// p2 receives server p0's user-wide settings at level p1.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetUserModalsGet(char* p0, uint p1, byte** p2);

		/// <summary>
		/// Writes user-wide settings at level p1 from p2; p3 receives a bad field index.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetUserModalsSet(char* p0, uint p1, byte* p2, uint* p3);

		/// <summary>
		/// Replaces user p1's group list with the p4 entries at level p2 in p3.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetUserSetGroups(char* p0, char* p1, uint p2, byte* p3, uint p4);

		/// <summary>
		/// Writes level p2 data for user p1 from p3; p4 receives a bad field index.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetUserSetInfo(char* p0, char* p1, uint p2, byte* p3, uint* p4);

		/// <summary>
		/// Checks input p3 under validation type p2 against server p0's policy; p1 is reserved. The
		/// output returned through p4 is released with NetValidatePasswordPolicyFree.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetValidatePasswordPolicy(char* p0, void* p1, global::Windows.Win32.NetworkManagement.NetManagement.NET_VALIDATE_PASSWORD_TYPE p2, void* p3, void** p4);

		/// <summary>
		/// Releases output that NetValidatePasswordPolicy returned, taking the address of the
		/// pointer it filled.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("NETAPI32.dll", ExactSpelling = true)]
		internal static extern unsafe uint NetValidatePasswordPolicyFree(void** p0);
	}
}
