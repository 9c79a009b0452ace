using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using Windows.Win32.Foundation;
using Windows.Win32.NetworkManagement.NetManagement;

namespace Windows.Win32;

internal static partial class PInvoke
{
    /// <include file='NetRequestOfflineDomainJoin.xml' path='doc/member[@name="NetRequestOfflineDomainJoin"]/*' />
    [SupportedOSPlatform("windows5.1.2600")]
    [DllImport("NETAPI32.dll", ExactSpelling = true)]
    internal static extern unsafe uint NetRequestOfflineDomainJoin(byte* pProvisionBinData, uint cbProvisionBinDataSize, NET_REQUEST_PROVISION_OPTIONS dwOptions, [Optional] PCWSTR lpWindowsPath);

    /// <include file='NetRequestOfflineDomainJoin.xml' path='doc/member[@name="NetRequestOfflineDomainJoin"]/*' />
    internal static unsafe uint NetRequestOfflineDomainJoin(ReadOnlySpan<byte> pProvisionBinData, NET_REQUEST_PROVISION_OPTIONS dwOptions, string lpWindowsPath)
    {
        // A null string pins as a null pointer, so a null lpWindowsPath reaches the native call as
        // an absent path.
        fixed (char* lpWindowsPathLocal = lpWindowsPath)
        fixed (byte* pProvisionBinDataLocal = &pProvisionBinData.GetPinnableReference())
        {
            // Both pins last only until this block ends, so the native side must not keep either
            // pointer after the call returns.
            uint __result = NetRequestOfflineDomainJoin(
                pProvisionBinDataLocal,
                (uint)pProvisionBinData.Length,
                dwOptions,
                lpWindowsPathLocal);
            return __result;
        }
    }

    /// <include file='NetCreateProvisioningPackage.xml' path='doc/member[@name="NetCreateProvisioningPackage"]/*' />
    [SupportedOSPlatform("windows8.0")]
    [DllImport("NETAPI32.dll", ExactSpelling = true)]
    internal static unsafe extern uint NetCreateProvisioningPackage(NETSETUP_PROVISIONING_PARAMS* pProvisioningParams, byte** ppPackageBinData, uint* pdwPackageBinDataSize, PWSTR* ppPackageTextData);

    /// <include file='NetCreateProvisioningPackage.xml' path='doc/member[@name="NetCreateProvisioningPackage"]/*' />
    [OverloadResolutionPriority(1)]
    internal static unsafe uint NetCreateProvisioningPackage(in NETSETUP_PROVISIONING_PARAMS pProvisioningParams, byte** ppPackageBinData, uint* pdwPackageBinDataSize, PWSTR* ppPackageTextData)
    {
        // Pinning the in argument lets the caller's struct be passed by address without a copy;
        // the address is valid only during the call.
        fixed (NETSETUP_PROVISIONING_PARAMS* pProvisioningParamsLocal = &pProvisioningParams)
        {
            uint __result = NetCreateProvisioningPackage(
                pProvisioningParamsLocal,
                ppPackageBinData,
                pdwPackageBinDataSize,
                ppPackageTextData);
            return __result;
        }
    }

    /// <include file='NetRequestProvisioningPackageInstall.xml' path='doc/member[@name="NetRequestProvisioningPackageInstall"]/*' />
    internal static unsafe uint NetRequestProvisioningPackageInstall(ReadOnlySpan<byte> pPackageBinData, NET_REQUEST_PROVISION_OPTIONS dwProvisionOptions, string lpWindowsPath)
    {
        // A null lpWindowsPath pins to a null pointer, as in NetRequestOfflineDomainJoin.
        fixed (char* lpWindowsPathLocal = lpWindowsPath)
        fixed (byte* pPackageBinDataLocal = &pPackageBinData.GetPinnableReference())
        {
            // The trailing null fills the reserved last argument of the native overload, which
            // this wrapper does not expose.
            uint __result = NetRequestProvisioningPackageInstall(
                pPackageBinDataLocal,
                (uint)pPackageBinData.Length,
                dwProvisionOptions,
                lpWindowsPathLocal,
                null);
            return __result;
        }
    }

    /// <include file='NetGetAadJoinInformation.xml' path='doc/member[@name="NetGetAadJoinInformation"]/*' />
    [OverloadResolutionPriority(1)]
    internal static unsafe HRESULT NetGetAadJoinInformation(string? pcszTenantId, out DSREG_JOIN_INFO* ppJoinInfo)
    {
        // The out pointer is pinned so the native call can write the address of the join info it
        // allocates straight into ppJoinInfo.
        fixed (DSREG_JOIN_INFO** ppJoinInfoLocal = &ppJoinInfo)
        fixed (char* pcszTenantIdLocal = pcszTenantId)
        {
            HRESULT __result = NetGetAadJoinInformation(
                pcszTenantIdLocal,
                ppJoinInfoLocal);
            return __result;
        }
    }

    /// <include file='NetGetJoinInformation.xml' path='doc/member[@name="NetGetJoinInformation"]/*' />
    [OverloadResolutionPriority(1)]
    internal static unsafe uint NetGetJoinInformation(string? lpServer, out PWSTR lpNameBuffer, out NETSETUP_JOIN_STATUS BufferType)
    {
        // All three out and in arguments are pinned together, so the native call writes
        // lpNameBuffer and BufferType straight into the caller's variables.
        fixed (NETSETUP_JOIN_STATUS* BufferTypeLocal = &BufferType)
        fixed (PWSTR* lpNameBufferLocal = &lpNameBuffer)
        fixed (char* lpServerLocal = lpServer)
        {
            uint __result = NetGetJoinInformation(
                lpServerLocal,
                lpNameBufferLocal,
                BufferTypeLocal);
            return __result;
        }
    }

    /// <include file='NetScheduleJobAdd.xml' path='doc/member[@name="NetScheduleJobAdd"]/*' />
    [OverloadResolutionPriority(1)]
    internal static unsafe uint NetScheduleJobAdd(string? Servername, ref byte Buffer, ref uint JobId)
    {
        // Buffer is taken by ref to its first byte, so the caller must pass the start of a whole
        // job record, not a lone byte.
        fixed (uint* JobIdLocal = &JobId)
        fixed (byte* BufferLocal = &Buffer)
        fixed (char* ServernameLocal = Servername)
        {
            uint __result = NetScheduleJobAdd(
                ServernameLocal,
                BufferLocal,
                JobIdLocal);
            return __result;
        }
    }

    /// <include file='NetScheduleJobDel.xml' path='doc/member[@name="NetScheduleJobDel"]/*' />
    [OverloadResolutionPriority(1)]
    internal static unsafe uint NetScheduleJobDel(string? Servername, uint MinJobId, uint MaxJobId)
    {
        // A null Servername pins as a null pointer.
        fixed (char* ServernameLocal = Servername)
        {
            uint __result = NetScheduleJobDel(
                ServernameLocal,
                MinJobId,
                MaxJobId);
            return __result;
        }
    }

    /// <include file='NetScheduleJobEnum.xml' path='doc/member[@name="NetScheduleJobEnum"]/*' />
    [OverloadResolutionPriority(1)]
    internal static unsafe uint NetScheduleJobEnum(string? Servername, ref byte* PointerToBuffer, uint PrefferedMaximumLength, ref uint EntriesRead, ref uint TotalEntries, ref uint ResumeHandle)
    {
        // Pinning the ref arguments lets the native call update EntriesRead, TotalEntries and
        // ResumeHandle in place, so the caller can pass ResumeHandle back in to continue an
        // enumeration.
        fixed (uint* ResumeHandleLocal = &ResumeHandle)
        fixed (uint* TotalEntriesLocal = &TotalEntries)
        fixed (uint* EntriesReadLocal = &EntriesRead)
        fixed (byte** PointerToBufferLocal = &PointerToBuffer)
        fixed (char* ServernameLocal = Servername)
        {
            uint __result = NetScheduleJobEnum(
                ServernameLocal,
                PointerToBufferLocal,
                PrefferedMaximumLength,
                EntriesReadLocal,
                TotalEntriesLocal,
                ResumeHandleLocal);
            return __result;
        }
    }

    /// <include file='NetScheduleJobGetInfo.xml' path='doc/member[@name="NetScheduleJobGetInfo"]/*' />
    [OverloadResolutionPriority(1)]
    internal static unsafe uint NetScheduleJobGetInfo(string? Servername, uint JobId, ref byte* PointerToBuffer)
    {
        // PointerToBuffer is pinned so the native call can replace it with the address of the
        // buffer it returns.
        fixed (byte** PointerToBufferLocal = &PointerToBuffer)
        fixed (char* ServernameLocal = Servername)
        {
            uint __result = NetScheduleJobGetInfo(
                ServernameLocal,
                JobId,
                PointerToBufferLocal);
            return __result;
        }
    }

    /// <include file='DavAddConnection.xml' path='doc/member[@name="DavAddConnection"]/*' />
    internal static unsafe uint DavAddConnection(ref HANDLE ConnectionHandle, string RemoteName, string UserName, string Password, ReadOnlySpan<byte> ClientCert)
    {
        // An empty ClientCert pins as a null pointer with a length of zero, which passes no
        // certificate.
        fixed (byte* ClientCertLocal = &ClientCert.GetPinnableReference())
        fixed (char* PasswordLocal = Password)
        fixed (char* UserNameLocal = UserName)
        fixed (char* RemoteNameLocal = RemoteName)
        fixed (HANDLE* ConnectionHandleLocal = &ConnectionHandle)
        {
            // The handle is pinned by ref, so the native call writes the new connection handle
            // straight into ConnectionHandle.
            uint __result = DavAddConnection(
                ConnectionHandleLocal,
                RemoteNameLocal,
                UserNameLocal,
                PasswordLocal,
                ClientCertLocal,
                (uint)ClientCert.Length);
            return __result;
        }
    }

    /// <include file='DavDeleteConnection.xml' path='doc/member[@name="DavDeleteConnection"]/*' />
    [OverloadResolutionPriority(1)]
    internal static uint DavDeleteConnection(SafeHandle ConnectionHandle)
    {
        // This records whether DangerousAddRef succeeded, so the finally block releases only a
        // reference that was really taken.
        bool hasAddedRef = false;
        try
        {
            // SafeHandles may only be used once AddRef has been called on them. Even though this is
            // normally balanced with a Release below, it's also possible for invoked code to assign
            // call SafeHandle.SetHandle and assign an existing handle to the SafeHandle instance and
            // so because we called AddRef before invoking that other code, it provides some temporary
            // life / in-use guarantee of the handle. The AddRef won't protect against actual release,
            // as there will be as many Releases as AddRefs, but it will protect against a colliding
            // thread running a finalizer and causing erroneous state to be leaked.
            HANDLE __ConnectionHandle;
            // A null handle is rejected before any native call; hasAddedRef stays false, so
            // finally skips the release.
            if (ConnectionHandle != null)
            {
                ConnectionHandle.DangerousAddRef(ref hasAddedRef);
                __ConnectionHandle = (HANDLE)ConnectionHandle.DangerousGetHandle();
            }
            else
            {
                throw new ArgumentNullException(nameof(ConnectionHandle));
            }
            uint __result = DavDeleteConnection(
                __ConnectionHandle);
            return __result;
        }
        finally
        {
            if (hasAddedRef)
            {
                ConnectionHandle.DangerousRelease();
            }
        }
    }

    /// <include file='DavGetUNCFromHTTPPath.xml' path='doc/member[@name="DavGetUNCFromHTTPPath"]/*' />
    [OverloadResolutionPriority(1)]
    internal static unsafe uint DavGetUNCFromHTTPPath(string Url, Span<char> UncPath, ref uint lpSize)
    {
        // An empty UncPath span pins as a null pointer, which lets a caller pass no buffer and
        // read the needed size back through lpSize.
        fixed (uint* lpSizeLocal = &lpSize)
        fixed (char* UncPathLocal = &UncPath.GetPinnableReference())
        fixed (char* UrlLocal = Url)
        {
            uint __result = DavGetUNCFromHTTPPath(
                UrlLocal,
                UncPathLocal,
                lpSizeLocal);
            return __result;
        }
    }

    /// <include file='DavGetHTTPFromUNCPath.xml' path='doc/member[@name="DavGetHTTPFromUNCPath"]/*' />
    [OverloadResolutionPriority(1)]
    internal static unsafe uint DavGetHTTPFromUNCPath(string UncPath, Span<char> Url, ref uint lpSize)
    {
        // As in DavGetUNCFromHTTPPath, an empty Url span pins as null and lpSize carries the size
        // in and out.
        fixed (uint* lpSizeLocal = &lpSize)
        fixed (char* UrlLocal = &Url.GetPinnableReference())
        fixed (char* UncPathLocal = UncPath)
        {
            uint __result = DavGetHTTPFromUNCPath(
                UncPathLocal,
                UrlLocal,
                lpSizeLocal);
            return __result;
        }
    }

    /// <include file='DavGetExtendedError.xml' path='doc/member[@name="DavGetExtendedError"]/*' />
    [OverloadResolutionPriority(1)]
    internal static unsafe uint DavGetExtendedError(SafeHandle hFile, out uint ExtError, Span<char> ExtErrorString, ref uint cChSize)
    {
        // This flag pairs each DangerousRelease with a DangerousAddRef that succeeded.
        bool hFileAddRef = false;
        try
        {
            // The pins are opened before the handle is ref-counted, so the finally block outside
            // them releases the handle even if pinning or the call throws.
            fixed (uint* cChSizeLocal = &cChSize)
            fixed (char* ExtErrorStringLocal = &ExtErrorString.GetPinnableReference())
            fixed (uint* ExtErrorLocal = &ExtError)
            {
                // SafeHandles may only be used once AddRef has been called on them. Even though this is
                // normally balanced with a Release below, it's also possible for invoked code to assign
                // call SafeHandle.SetHandle and assign an existing handle to the SafeHandle instance and
                // so because we called AddRef before invoking that other code, it provides some temporary
                // life / in-use guarantee of the handle. The AddRef won't protect against actual release,
                // as there will be as many Releases as AddRefs, but it will protect against a colliding
                // thread running a finalizer and causing erroneous state to be leaked.
                HANDLE __hFile;
                if (hFile != null)
                {
                    hFile.DangerousAddRef(ref hFileAddRef);
                    __hFile = (HANDLE)hFile.DangerousGetHandle();
                }
                else
                {
                    throw new ArgumentNullException(nameof(hFile));
                }
                uint __result = DavGetExtendedError(
                    __hFile,
                    ExtErrorLocal,
                    ExtErrorStringLocal,
                    cChSizeLocal);
                return __result;
            }
        }
        finally
        {
            if (hFileAddRef)
            {
                hFile.DangerousRelease();
            }
        }
    }

    /// <include file='DavFlushFile.xml' path='doc/member[@name="DavFlushFile"]/*' />
    [OverloadResolutionPriority(1)]
    internal static uint DavFlushFile(SafeHandle hFile)
    {
        // This flag pairs the DangerousRelease in finally with a DangerousAddRef that succeeded.
        bool hFileAddRef = false;
        try
        {
            // SafeHandles may only be used once AddRef has been called on them. Even though this is
            // normally balanced with a Release below, it's also possible for invoked code to assign
            // call SafeHandle.SetHandle and assign an existing handle to the SafeHandle instance and
            // so because we called AddRef before invoking that other code, it provides some temporary
            // life / in-use guarantee of the handle. The AddRef won't protect against actual release,
            // as there will be as many Releases as AddRefs, but it will protect against a colliding
            // thread running a finalizer and causing erroneous state to be leaked.
            HANDLE __hFile;
            if (hFile != null)
            {
                hFile.DangerousAddRef(ref hFileAddRef);
                __hFile = (HANDLE)hFile.DangerousGetHandle();
            }
            else
            {
                throw new ArgumentNullException(nameof(hFile));
            }
            uint __result = DavFlushFile(
                __hFile);
            return __result;
        }
        finally
        {
            if (hFileAddRef)
            {
                hFile.DangerousRelease();
            }
        }
    }
}
