/*
 * Overloads in the partial PInvoke class that let callers reach the NetApi message, remote,
 * replicator, server, service, workstation, buffer, config, audit and domain-join functions with
 * managed strings and by-reference arguments instead of raw pointers. Each overload pins whatever
 * managed strings and by-reference arguments it takes, mostly with nested fixed statements, casts
 * pinned strings to PCWSTR, and forwards to the pointer-taking overload of the same name,
 * returning its uint status unchanged. The pinned pointers are valid only while the fixed blocks
 * are open, which covers exactly the native call. Every overload except NetServiceInstall carries
 * OverloadResolutionPriority(1), so the compiler prefers it whenever a call could bind to either
 * form. NetServiceInstall pins a span of strings with GCHandles and pooled arrays instead.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using WahooORM;

using Syncfusion.Windows.Tools.Controls;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.UI.Xaml.ProgressBar;

using CogUiFramework;

using System.Windows.Interop;
using System.Buffers;
using Windows.Win32.NetworkManagement.NetManagement;
using Windows.Win32;
using Windows.Win32.Foundation;
namespace Windows.Win32 {
    internal static partial class PInvoke {

        #region NetMessageNameEnum Pinvoke Wrapper

        /// <summary>
        /// Enumerates message aliases through the pointer overload. Five fixed statements pin the
        /// resume handle, both counters, the buffer-pointer slot and the server name. The nesting
        /// order does not matter, because all five pointers stay valid until the innermost call
        /// returns.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetMessageNameEnum( string servername,  uint level,  in  byte* bufptr,  uint prefmaxlen,  out  uint entriesread,  out  uint totalentries,  out  uint resume_handle)
        {
            // Taking the address of an out parameter counts as definite assignment in C#, so
            // resume_handle, totalentries and entriesread need no managed assignment. What the
            // caller sees afterwards is whatever the native call stored through these pointers.
            fixed(uint* ptr_1 = &resume_handle)
            {
                fixed(uint* ptr_2 = &totalentries)
                {
                    fixed(uint* ptr_3 = &entriesread)
                    {
                        // &bufptr on an in parameter is the address of the storage the caller
                        // passed by reference. That storage is where the native call writes the
                        // buffer pointer.
                        fixed(byte** ptr_4 = &bufptr)
                        {
                            // Pinning a string yields a pointer to its first character, and .NET
                            // strings keep a terminating null after the last one, so the cast to
                            // PCWSTR gives a valid wide C string. A null servername yields a null
                            // pointer.
                            fixed(char* ptr_5 = servername)
                            {
                                return NetMessageNameEnum((global::Windows.Win32.Foundation.PCWSTR)ptr_5, level, ptr_4, prefmaxlen, ptr_3, ptr_2, ptr_1);
                            }
                        }
                    }
                }
            }
        }

        #endregion NetMessageNameEnum Pinvoke Wrapper

        #region NetMessageNameGetInfo Pinvoke Wrapper

        /// <summary>
        /// Looks up one message alias at the given info level. Both names are pinned and cast to
        /// PCWSTR, and the buffer-pointer slot is pinned as byte**. level decides the layout of the
        /// returned buffer, which this wrapper never reads.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetMessageNameGetInfo( string servername,  string msgname,  uint level,  in  byte* bufptr)
        {
            fixed(byte** ptr_1 = &bufptr)
            {
                fixed(char* ptr_2 = msgname)
                {
                    fixed(char* ptr_3 = servername)
                    {
                        // The pins are opened bufptr, msgname, servername, but the arguments are
                        // passed back in parameter order: server, name, level, buffer slot.
                        return NetMessageNameGetInfo((global::Windows.Win32.Foundation.PCWSTR)ptr_3, (global::Windows.Win32.Foundation.PCWSTR)ptr_2, level, ptr_1);
                    }
                }
            }
        }

        #endregion NetMessageNameGetInfo Pinvoke Wrapper

        #region NetMessageNameDel Pinvoke Wrapper

        /// <summary>
        /// Deletes a message alias. Only the two strings need pinning, and the status code is
        /// passed straight back.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetMessageNameDel( string servername,  string msgname)
        {
            fixed(char* ptr_1 = msgname)
            {
                fixed(char* ptr_2 = servername)
                {
                    return NetMessageNameDel((global::Windows.Win32.Foundation.PCWSTR)ptr_2, (global::Windows.Win32.Foundation.PCWSTR)ptr_1);
                }
            }
        }

        #endregion NetMessageNameDel Pinvoke Wrapper

        #region NetMessageBufferSend Pinvoke Wrapper

        /// <summary>
        /// Sends buflen bytes starting at buf to the named alias. buf is the first element of a
        /// caller's buffer taken by reference, for example span[0]. buflen must not exceed the
        /// bytes that follow buf, because the wrapper passes it on as given.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetMessageBufferSend( string servername,  string msgname,  string fromname,  in  byte buf,  uint buflen)
        {
            // Fixing a reference into an array or span pins the memory it points into, so the
            // native side can read all buflen bytes after ptr_1 while the block is open.
            fixed(byte* ptr_1 = &buf)
            {
                fixed(char* ptr_2 = fromname)
                {
                    fixed(char* ptr_3 = msgname)
                    {
                        fixed(char* ptr_4 = servername)
                        {
                            return NetMessageBufferSend((global::Windows.Win32.Foundation.PCWSTR)ptr_4, (global::Windows.Win32.Foundation.PCWSTR)ptr_3, (global::Windows.Win32.Foundation.PCWSTR)ptr_2, ptr_1, buflen);
                        }
                    }
                }
            }
        }

        #endregion NetMessageBufferSend Pinvoke Wrapper

        #region NetRemoteTOD Pinvoke Wrapper

        /// <summary>
        /// Reads the time of day from a server. BufferPtr is out, so taking its address satisfies
        /// definite assignment, and the slot receives the buffer pointer the native call returns.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetRemoteTOD( string UncServerName,  out  byte* BufferPtr)
        {
            fixed(byte** ptr_1 = &BufferPtr)
            {
                fixed(char* ptr_2 = UncServerName)
                {
                    return NetRemoteTOD((global::Windows.Win32.Foundation.PCWSTR)ptr_2, ptr_1);
                }
            }
        }

        #endregion NetRemoteTOD Pinvoke Wrapper

        #region NetRemoteComputerSupports Pinvoke Wrapper

        /// <summary>
        /// Asks the server about the OptionsWanted flags. OptionsSupported is ref, so the caller's
        /// current value is visible to the native side, and any result written through ptr_1 lands
        /// back in the caller's variable.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetRemoteComputerSupports( string UncServerName,  global::Windows.Win32.NetworkManagement.NetManagement.NET_REMOTE_COMPUTER_SUPPORTS_OPTIONS OptionsWanted,  ref  uint OptionsSupported)
        {
            fixed(uint* ptr_1 = &OptionsSupported)
            {
                fixed(char* ptr_2 = UncServerName)
                {
                    return NetRemoteComputerSupports((global::Windows.Win32.Foundation.PCWSTR)ptr_2, OptionsWanted, ptr_1);
                }
            }
        }

        #endregion NetRemoteComputerSupports Pinvoke Wrapper

        #region NetReplGetInfo Pinvoke Wrapper

        /// <summary>
        /// Replicator get-info wrapper. bufptr is ref, so the caller must assign it before calling,
        /// unlike the out-based wrappers such as NetRemoteTOD.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetReplGetInfo( string servername,  uint level,  ref  byte* bufptr)
        {
            fixed(byte** ptr_1 = &bufptr)
            {
                fixed(char* ptr_2 = servername)
                {
                    return NetReplGetInfo((global::Windows.Win32.Foundation.PCWSTR)ptr_2, level, ptr_1);
                }
            }
        }

        #endregion NetReplGetInfo Pinvoke Wrapper

        #region NetReplSetInfo Pinvoke Wrapper

        /// <summary>
        /// Sets replicator configuration from the structure that starts at buf. parm_err is pinned
        /// outermost so the native call can write back into the caller's variable. buf is only read
        /// through the pointer.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetReplSetInfo( string servername,  uint level,  in  byte buf,  ref  uint parm_err)
        {
            fixed(uint* ptr_1 = &parm_err)
            {
                fixed(byte* ptr_2 = &buf)
                {
                    fixed(char* ptr_3 = servername)
                    {
                        // Argument order is server, level, buffer, parm_err, even though the pins
                        // were opened in the reverse order.
                        return NetReplSetInfo((global::Windows.Win32.Foundation.PCWSTR)ptr_3, level, ptr_2, ptr_1);
                    }
                }
            }
        }

        #endregion NetReplSetInfo Pinvoke Wrapper

        #region NetReplExportDirAdd Pinvoke Wrapper

        /// <summary>
        /// Adds an export directory described by the structure at buf. It uses the same pinning
        /// pattern as NetReplSetInfo: parm_err, then buf, then the server name.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetReplExportDirAdd( string servername,  uint level,  in  byte buf,  ref  uint parm_err)
        {
            fixed(uint* ptr_1 = &parm_err)
            {
                fixed(byte* ptr_2 = &buf)
                {
                    fixed(char* ptr_3 = servername)
                    {
                        return NetReplExportDirAdd((global::Windows.Win32.Foundation.PCWSTR)ptr_3, level, ptr_2, ptr_1);
                    }
                }
            }
        }

        #endregion NetReplExportDirAdd Pinvoke Wrapper

        #region NetReplExportDirDel Pinvoke Wrapper

        /// <summary>
        /// Deletes an export directory by name. servername and dirname are pinned in reverse order,
        /// but they are passed in declaration order.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetReplExportDirDel( string servername,  string dirname)
        {
            fixed(char* ptr_1 = dirname)
            {
                fixed(char* ptr_2 = servername)
                {
                    return NetReplExportDirDel((global::Windows.Win32.Foundation.PCWSTR)ptr_2, (global::Windows.Win32.Foundation.PCWSTR)ptr_1);
                }
            }
        }

        #endregion NetReplExportDirDel Pinvoke Wrapper

        #region NetReplExportDirEnum Pinvoke Wrapper

        /// <summary>
        /// Export-directory enumeration. Unlike NetMessageNameEnum, the counters and resume handle
        /// here are ref, so the caller must initialise them. The caller can hand in a resume value
        /// and receives whatever the native call writes in the same variable.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetReplExportDirEnum( string servername,  uint level,  ref  byte* bufptr,  uint prefmaxlen,  ref  uint entriesread,  ref  uint totalentries,  ref  uint resumehandle)
        {
            fixed(uint* ptr_1 = &resumehandle)
            {
                fixed(uint* ptr_2 = &totalentries)
                {
                    fixed(uint* ptr_3 = &entriesread)
                    {
                        fixed(byte** ptr_4 = &bufptr)
                        {
                            fixed(char* ptr_5 = servername)
                            {
                                // prefmaxlen and level are passed by value. Every other argument
                                // is a pinned pointer into caller storage or into a pinned string.
                                return NetReplExportDirEnum((global::Windows.Win32.Foundation.PCWSTR)ptr_5, level, ptr_4, prefmaxlen, ptr_3, ptr_2, ptr_1);
                            }
                        }
                    }
                }
            }
        }

        #endregion NetReplExportDirEnum Pinvoke Wrapper

        #region NetReplExportDirGetInfo Pinvoke Wrapper

        /// <summary>
        /// Gets info about one export directory. dirname and servername become PCWSTR, and bufptr's
        /// slot is passed as byte**.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetReplExportDirGetInfo( string servername,  string dirname,  uint level,  ref  byte* bufptr)
        {
            fixed(byte** ptr_1 = &bufptr)
            {
                fixed(char* ptr_2 = dirname)
                {
                    fixed(char* ptr_3 = servername)
                    {
                        return NetReplExportDirGetInfo((global::Windows.Win32.Foundation.PCWSTR)ptr_3, (global::Windows.Win32.Foundation.PCWSTR)ptr_2, level, ptr_1);
                    }
                }
            }
        }

        #endregion NetReplExportDirGetInfo Pinvoke Wrapper

        #region NetReplExportDirSetInfo Pinvoke Wrapper

        /// <summary>
        /// Updates one export directory from the structure at buf. There are four pins in all, with
        /// parm_err outermost and servername innermost.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetReplExportDirSetInfo( string servername,  string dirname,  uint level,  in  byte buf,  ref  uint parm_err)
        {
            fixed(uint* ptr_1 = &parm_err)
            {
                fixed(byte* ptr_2 = &buf)
                {
                    fixed(char* ptr_3 = dirname)
                    {
                        fixed(char* ptr_4 = servername)
                        {
                            return NetReplExportDirSetInfo((global::Windows.Win32.Foundation.PCWSTR)ptr_4, (global::Windows.Win32.Foundation.PCWSTR)ptr_3, level, ptr_2, ptr_1);
                        }
                    }
                }
            }
        }

        #endregion NetReplExportDirSetInfo Pinvoke Wrapper

        #region NetReplExportDirLock Pinvoke Wrapper

        /// <summary>
        /// Locks an export directory. This is a plain two-string wrapper with no output besides the
        /// status.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetReplExportDirLock( string servername,  string dirname)
        {
            fixed(char* ptr_1 = dirname)
            {
                fixed(char* ptr_2 = servername)
                {
                    return NetReplExportDirLock((global::Windows.Win32.Foundation.PCWSTR)ptr_2, (global::Windows.Win32.Foundation.PCWSTR)ptr_1);
                }
            }
        }

        #endregion NetReplExportDirLock Pinvoke Wrapper

        #region NetReplExportDirUnlock Pinvoke Wrapper

        /// <summary>
        /// Unlocks an export directory. unlockforce is passed by value exactly as received.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetReplExportDirUnlock( string servername,  string dirname,  uint unlockforce)
        {
            fixed(char* ptr_1 = dirname)
            {
                fixed(char* ptr_2 = servername)
                {
                    return NetReplExportDirUnlock((global::Windows.Win32.Foundation.PCWSTR)ptr_2, (global::Windows.Win32.Foundation.PCWSTR)ptr_1, unlockforce);
                }
            }
        }

        #endregion NetReplExportDirUnlock Pinvoke Wrapper

        #region NetReplImportDirAdd Pinvoke Wrapper

        /// <summary>
        /// Import-directory counterpart of NetReplExportDirAdd, with identical pinning of parm_err,
        /// buf and servername.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetReplImportDirAdd( string servername,  uint level,  in  byte buf,  ref  uint parm_err)
        {
            fixed(uint* ptr_1 = &parm_err)
            {
                fixed(byte* ptr_2 = &buf)
                {
                    fixed(char* ptr_3 = servername)
                    {
                        return NetReplImportDirAdd((global::Windows.Win32.Foundation.PCWSTR)ptr_3, level, ptr_2, ptr_1);
                    }
                }
            }
        }

        #endregion NetReplImportDirAdd Pinvoke Wrapper

        #region NetReplImportDirDel Pinvoke Wrapper

        /// <summary>
        /// Deletes an import directory by name. The two strings are pinned and forwarded in
        /// declaration order.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetReplImportDirDel( string servername,  string dirname)
        {
            fixed(char* ptr_1 = dirname)
            {
                fixed(char* ptr_2 = servername)
                {
                    return NetReplImportDirDel((global::Windows.Win32.Foundation.PCWSTR)ptr_2, (global::Windows.Win32.Foundation.PCWSTR)ptr_1);
                }
            }
        }

        #endregion NetReplImportDirDel Pinvoke Wrapper

        #region NetReplImportDirEnum Pinvoke Wrapper

        /// <summary>
        /// Import-directory enumeration with the same ref-based paging parameters as
        /// NetReplExportDirEnum. The caller therefore initialises entriesread, totalentries and
        /// resumehandle before the call.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetReplImportDirEnum( string servername,  uint level,  ref  byte* bufptr,  uint prefmaxlen,  ref  uint entriesread,  ref  uint totalentries,  ref  uint resumehandle)
        {
            fixed(uint* ptr_1 = &resumehandle)
            {
                fixed(uint* ptr_2 = &totalentries)
                {
                    fixed(uint* ptr_3 = &entriesread)
                    {
                        fixed(byte** ptr_4 = &bufptr)
                        {
                            fixed(char* ptr_5 = servername)
                            {
                                return NetReplImportDirEnum((global::Windows.Win32.Foundation.PCWSTR)ptr_5, level, ptr_4, prefmaxlen, ptr_3, ptr_2, ptr_1);
                            }
                        }
                    }
                }
            }
        }

        #endregion NetReplImportDirEnum Pinvoke Wrapper

        #region NetReplImportDirGetInfo Pinvoke Wrapper

        /// <summary>
        /// Gets info about one import directory at the given level, through a buffer slot the
        /// caller already holds by ref.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetReplImportDirGetInfo( string servername,  string dirname,  uint level,  ref  byte* bufptr)
        {
            fixed(byte** ptr_1 = &bufptr)
            {
                fixed(char* ptr_2 = dirname)
                {
                    fixed(char* ptr_3 = servername)
                    {
                        return NetReplImportDirGetInfo((global::Windows.Win32.Foundation.PCWSTR)ptr_3, (global::Windows.Win32.Foundation.PCWSTR)ptr_2, level, ptr_1);
                    }
                }
            }
        }

        #endregion NetReplImportDirGetInfo Pinvoke Wrapper

        #region NetReplImportDirLock Pinvoke Wrapper

        /// <summary>
        /// Locks an import directory by name.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetReplImportDirLock( string servername,  string dirname)
        {
            fixed(char* ptr_1 = dirname)
            {
                fixed(char* ptr_2 = servername)
                {
                    return NetReplImportDirLock((global::Windows.Win32.Foundation.PCWSTR)ptr_2, (global::Windows.Win32.Foundation.PCWSTR)ptr_1);
                }
            }
        }

        #endregion NetReplImportDirLock Pinvoke Wrapper

        #region NetReplImportDirUnlock Pinvoke Wrapper

        /// <summary>
        /// Unlocks an import directory. unlockforce is forwarded unchanged.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetReplImportDirUnlock( string servername,  string dirname,  uint unlockforce)
        {
            fixed(char* ptr_1 = dirname)
            {
                fixed(char* ptr_2 = servername)
                {
                    return NetReplImportDirUnlock((global::Windows.Win32.Foundation.PCWSTR)ptr_2, (global::Windows.Win32.Foundation.PCWSTR)ptr_1, unlockforce);
                }
            }
        }

        #endregion NetReplImportDirUnlock Pinvoke Wrapper

        #region NetServerEnum Pinvoke Wrapper

        /// <summary>
        /// Lists servers of the given servertype, optionally within domain. bufptr, entriesread and
        /// totalentries are out and pinned. resume_handle is already a raw pointer and passes
        /// through as is, so the caller decides whether to supply one.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetServerEnum( string servername,  uint level,  out  byte* bufptr,  uint prefmaxlen,  out  uint entriesread,  out  uint totalentries,  global::Windows.Win32.NetworkManagement.NetManagement.NET_SERVER_TYPE servertype,  string domain,  uint* resume_handle)
        {
            // domain is pinned first and servername last. A null domain becomes a null PCWSTR in
            // the ninth argument.
            fixed(char* ptr_1 = domain)
            {
                fixed(uint* ptr_2 = &totalentries)
                {
                    fixed(uint* ptr_3 = &entriesread)
                    {
                        fixed(byte** ptr_4 = &bufptr)
                        {
                            fixed(char* ptr_5 = servername)
                            {
                                return NetServerEnum((global::Windows.Win32.Foundation.PCWSTR)ptr_5, level, ptr_4, prefmaxlen, ptr_3, ptr_2, servertype, (global::Windows.Win32.Foundation.PCWSTR)ptr_1, resume_handle);
                            }
                        }
                    }
                }
            }
        }

        #endregion NetServerEnum Pinvoke Wrapper

        #region NetServerGetInfo Pinvoke Wrapper

        /// <summary>
        /// Takes servername already as PWSTR, so the caller owns that string's memory and must keep
        /// it valid for the call. Only the out bufptr needs pinning here.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetServerGetInfo( global::Windows.Win32.Foundation.PWSTR servername,  uint level,  out  byte* bufptr)
        {
            fixed(byte** ptr = &bufptr)
            {
                return NetServerGetInfo(servername,  level,  ptr);
            }
        }

        #endregion NetServerGetInfo Pinvoke Wrapper

        #region NetServerSetInfo Pinvoke Wrapper

        /// <summary>
        /// ParmError is a raw pointer, so, unlike the replicator setters, nothing is pinned for it.
        /// Only buf's first byte is fixed.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetServerSetInfo( global::Windows.Win32.Foundation.PWSTR servername,  uint level,  in  byte buf,  uint* ParmError)
        {
            fixed(byte* ptr = &buf)
            {
                return NetServerSetInfo(servername,  level,  ptr,  ParmError);
            }
        }

        #endregion NetServerSetInfo Pinvoke Wrapper

        #region NetServerDiskEnum Pinvoke Wrapper

        /// <summary>
        /// Disk enumeration. The two counters and bufptr are pinned as out parameters, and
        /// resume_handle passes through as a raw pointer.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetServerDiskEnum( global::Windows.Win32.Foundation.PWSTR servername,  uint level,  out  byte* bufptr,  uint prefmaxlen,  out  uint entriesread,  out  uint totalentries,  uint* resume_handle)
        {
            fixed(uint* ptr_1 = &totalentries)
            {
                fixed(uint* ptr_2 = &entriesread)
                {
                    fixed(byte** ptr_3 = &bufptr)
                    {
                        // Argument order is server, level, buffer slot, prefmaxlen, entriesread,
                        // totalentries, resume. ptr_3, ptr_2 and ptr_1 are placed accordingly, not
                        // in the order they were pinned.
                        return NetServerDiskEnum(servername,  level,  ptr_3,  prefmaxlen,  ptr_2,  ptr_1,  resume_handle);
                    }
                }
            }
        }

        #endregion NetServerDiskEnum Pinvoke Wrapper

        #region NetServerTransportAdd Pinvoke Wrapper

        /// <summary>
        /// Adds a transport described by the structure starting at bufptr. Despite the name, this
        /// is a by-reference byte rather than a pointer slot, and its address is what gets
        /// forwarded.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetServerTransportAdd( global::Windows.Win32.Foundation.PWSTR servername,  uint level,  in  byte bufptr)
        {
            fixed(byte* ptr = &bufptr)
            {
                return NetServerTransportAdd(servername,  level,  ptr);
            }
        }

        #endregion NetServerTransportAdd Pinvoke Wrapper

        #region NetServerTransportAddEx Pinvoke Wrapper

        /// <summary>
        /// Same shape as NetServerTransportAdd, forwarding to the Ex overload with the same level
        /// and pinned structure pointer.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetServerTransportAddEx( global::Windows.Win32.Foundation.PWSTR servername,  uint level,  in  byte bufptr)
        {
            fixed(byte* ptr = &bufptr)
            {
                return NetServerTransportAddEx(servername,  level,  ptr);
            }
        }

        #endregion NetServerTransportAddEx Pinvoke Wrapper

        #region NetServerTransportDel Pinvoke Wrapper

        /// <summary>
        /// Same shape again, forwarding to NetServerTransportDel.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetServerTransportDel( global::Windows.Win32.Foundation.PWSTR servername,  uint level,  in  byte bufptr)
        {
            fixed(byte* ptr = &bufptr)
            {
                return NetServerTransportDel(servername,  level,  ptr);
            }
        }

        #endregion NetServerTransportDel Pinvoke Wrapper

        #region NetServerTransportEnum Pinvoke Wrapper

        /// <summary>
        /// Transport enumeration, pinned the same way as NetServerDiskEnum: totalentries outermost,
        /// then entriesread, then the buffer slot.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetServerTransportEnum( global::Windows.Win32.Foundation.PWSTR servername,  uint level,  out  byte* bufptr,  uint prefmaxlen,  out  uint entriesread,  out  uint totalentries,  uint* resume_handle)
        {
            fixed(uint* ptr_1 = &totalentries)
            {
                fixed(uint* ptr_2 = &entriesread)
                {
                    fixed(byte** ptr_3 = &bufptr)
                    {
                        return NetServerTransportEnum(servername,  level,  ptr_3,  prefmaxlen,  ptr_2,  ptr_1,  resume_handle);
                    }
                }
            }
        }

        #endregion NetServerTransportEnum Pinvoke Wrapper

        #region NetServiceControl Pinvoke Wrapper

        /// <summary>
        /// Sends opcode with arg to the named service. The resulting buffer pointer comes back
        /// through the out bufptr, whose address is pinned outermost.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetServiceControl( string servername,  string service,  uint opcode,  uint arg,  out  byte* bufptr)
        {
            fixed(byte** ptr_1 = &bufptr)
            {
                fixed(char* ptr_2 = service)
                {
                    fixed(char* ptr_3 = servername)
                    {
                        return NetServiceControl((global::Windows.Win32.Foundation.PCWSTR)ptr_3, (global::Windows.Win32.Foundation.PCWSTR)ptr_2, opcode, arg, ptr_1);
                    }
                }
            }
        }

        #endregion NetServiceControl Pinvoke Wrapper

        #region NetServiceEnum Pinvoke Wrapper

        /// <summary>
        /// Service enumeration. Unlike the PWSTR-based server enumerators, the server name is a
        /// managed string pinned here. resume_handle stays a raw pointer.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetServiceEnum( string servername,  uint level,  out  byte* bufptr,  uint prefmaxlen,  out  uint entriesread,  out  uint totalentries,  uint* resume_handle)
        {
            fixed(uint* ptr_1 = &totalentries)
            {
                fixed(uint* ptr_2 = &entriesread)
                {
                    fixed(byte** ptr_3 = &bufptr)
                    {
                        fixed(char* ptr_4 = servername)
                        {
                            return NetServiceEnum((global::Windows.Win32.Foundation.PCWSTR)ptr_4, level, ptr_3, prefmaxlen, ptr_2, ptr_1, resume_handle);
                        }
                    }
                }
            }
        }

        #endregion NetServiceEnum Pinvoke Wrapper

        #region NetServiceGetInfo Pinvoke Wrapper

        /// <summary>
        /// Gets info about one named service at the given level, with both names pinned as PCWSTR.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetServiceGetInfo( string servername,  string service,  uint level,  out  byte* bufptr)
        {
            fixed(byte** ptr_1 = &bufptr)
            {
                fixed(char* ptr_2 = service)
                {
                    fixed(char* ptr_3 = servername)
                    {
                        return NetServiceGetInfo((global::Windows.Win32.Foundation.PCWSTR)ptr_3, (global::Windows.Win32.Foundation.PCWSTR)ptr_2, level, ptr_1);
                    }
                }
            }
        }

        #endregion NetServiceGetInfo Pinvoke Wrapper

        #region NetServiceInstall Pinvoke Wrapper

        /// <summary>
        /// Installs a service with argv as its argument strings. A fixed statement cannot pin a
        /// variable number of strings, so each string is pinned with a GCHandle. Its
        /// first-character address goes into a PCWSTR array, which fixed then pins as a whole. This
        /// overload has no OverloadResolutionPriority attribute.
        /// </summary>
        internal static unsafe uint NetServiceInstall( string servername, string service, ReadOnlySpan<string> argv, out byte* bufptr) {
            // Rent may return arrays longer than argv.Length. Only the first argv.Length slots are
            // filled, and argv.Length itself is passed as the count, so the extra slots play no
            // part.
            global::System.Runtime.InteropServices.GCHandle[] _handles_argv = ArrayPool<global::System.Runtime.InteropServices.GCHandle>.Shared.Rent(argv.Length);
            global::Windows.Win32.Foundation.PCWSTR[] _pointers_argv = ArrayPool<global::Windows.Win32.Foundation.PCWSTR>.Shared.Rent(argv.Length);
            for (int i = 0; i < argv.Length; ++i) {
                // A pinned handle keeps the string from moving until Free is called. For a string,
                // AddrOfPinnedObject gives the address of its first character, which the char*
                // cast turns into a PCWSTR. For example, an argv of two strings fills slots 0 and
                // 1 of both arrays.
                _handles_argv[i] = global:: System.Runtime.InteropServices.GCHandle.Alloc(argv[i], global::System.Runtime.InteropServices.GCHandleType.Pinned);
                _pointers_argv[i] = (char*)_handles_argv[i].AddrOfPinnedObject();
            }

            // The try starts after the pinning loop, and the finally runs only after the native
            // call has returned. Every pointer in _pointers_argv therefore stays valid for the
            // whole call.
            try {
                fixed(byte** ptr_3 = &bufptr) {
                    // Pinning the PCWSTR array gives the PCWSTR* the native argv expects. With an
                    // empty argv, the rented array has no elements, and fixed on a zero-length
                    // array yields a null pointer, paired with a count of 0.
                    fixed(global::Windows.Win32.Foundation.PCWSTR* ptr_argv = _pointers_argv) {
                    fixed(char* ptr = service) {
                    fixed(char* ptr_1 = servername) {
                        // argv.Length is never negative, so the uint cast keeps its value.
                        // Servername and service are pinned innermost and passed first.
                        return NetServiceInstall((global::Windows.Win32.Foundation.PCWSTR)ptr_1,((global::Windows.Win32.Foundation.PCWSTR)ptr), (uint) argv.Length ,ptr_argv,
                            ptr_3);
                    }
                    }
                    }
                }
            } finally {
                // Frees exactly the handles allocated in the pinning loop, slots 0 to argv.Length
                // minus one, and leaves any further rented slots alone.
                for (int i = 0; i < argv.Length; ++i) {
                    _handles_argv[i].Free();
                }
                // The arrays go back to the shared pool only after all handles are freed, so they
                // are not handed to another renter while those handles are still held.
                ArrayPool<global::System.Runtime.InteropServices.GCHandle>.Shared.Return(_handles_argv);
                ArrayPool<global::Windows.Win32.Foundation.PCWSTR>.Shared.Return(_pointers_argv);
            }
        }

        #endregion NetServiceInstall Pinvoke Wrapper

        #region NetUseEnum Pinvoke Wrapper

        /// <summary>
        /// NetUseEnum keeps BufPtr, EntriesRead and ResumeHandle as raw pointers and turns only
        /// TotalEntries into an out parameter. Its pinned address goes in the sixth position.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetUseEnum( global::Windows.Win32.Foundation.PWSTR UncServerName,  uint LevelFlags,  byte** BufPtr,  uint PreferedMaximumSize,  uint* EntriesRead,  out  uint TotalEntries,  uint* ResumeHandle)
        {
            fixed(uint* tott_intptr = &TotalEntries)
            {
                return NetUseEnum(UncServerName, LevelFlags, BufPtr, PreferedMaximumSize, EntriesRead, tott_intptr, ResumeHandle);
            }
        }

        #endregion NetUseEnum Pinvoke Wrapper

        #region NetWkstaSetInfo Pinvoke Wrapper

        /// <summary>
        /// Sets workstation info from the structure at buffer. parm_err passes through as a raw
        /// pointer, and only buffer's first byte is pinned.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetWkstaSetInfo( global::Windows.Win32.Foundation.PWSTR servername,  uint level,  in  byte buffer,  uint* parm_err)
        {
            fixed(byte* ptr = &buffer)
            {
                return NetWkstaSetInfo(servername,  level,  ptr,  parm_err);
            }
        }

        #endregion NetWkstaSetInfo Pinvoke Wrapper

        #region NetWkstaUserGetInfo Pinvoke Wrapper

        /// <summary>
        /// reserved is forwarded exactly as given. Only the out bufptr is pinned, so the returned
        /// buffer pointer lands in the caller's variable.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetWkstaUserGetInfo( global::Windows.Win32.Foundation.PWSTR reserved,  uint level,  out  byte* bufptr)
        {
            fixed(byte** ptr = &bufptr)
            {
                return NetWkstaUserGetInfo(reserved,  level,  ptr);
            }
        }

        #endregion NetWkstaUserGetInfo Pinvoke Wrapper

        #region NetWkstaUserSetInfo Pinvoke Wrapper

        /// <summary>
        /// Sets per-user workstation info from the structure at buf. It has the same shape as
        /// NetWkstaSetInfo.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetWkstaUserSetInfo( global::Windows.Win32.Foundation.PWSTR reserved,  uint level,  in  byte buf,  uint* parm_err)
        {
            fixed(byte* ptr = &buf)
            {
                return NetWkstaUserSetInfo(reserved,  level,  ptr,  parm_err);
            }
        }

        #endregion NetWkstaUserSetInfo Pinvoke Wrapper

        #region NetWkstaUserEnum Pinvoke Wrapper

        /// <summary>
        /// Like NetUseEnum, only totalentries becomes an out parameter. bufptr, entriesread and
        /// resumehandle remain raw pointers the caller provides.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetWkstaUserEnum( global::Windows.Win32.Foundation.PWSTR servername,  uint level,  byte** bufptr,  uint prefmaxlen,  uint* entriesread,  out  uint totalentries,  uint* resumehandle)
        {
            fixed(uint* ptr = &totalentries)
            {
                return NetWkstaUserEnum(servername,  level,  bufptr,  prefmaxlen,  entriesread,  ptr,  resumehandle);
            }
        }

        #endregion NetWkstaUserEnum Pinvoke Wrapper

        #region NetApiBufferAllocate Pinvoke Wrapper

        /// <summary>
        /// Allocates ByteCount bytes through the NetApi allocator, and the block's address comes
        /// back in Buffer. NetApi buffers are released with NetApiBufferFree, not through managed
        /// memory.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetApiBufferAllocate( uint ByteCount,  out  void* Buffer)
        {
            // void** is pinned here because Buffer is an untyped pointer, unlike the byte** slots
            // used by the enumerators.
            fixed(void** ptr = &Buffer)
            {
                return NetApiBufferAllocate(ByteCount,  ptr);
            }
        }

        #endregion NetApiBufferAllocate Pinvoke Wrapper

        #region NetApiBufferReallocate Pinvoke Wrapper

        /// <summary>
        /// Resizes OldBuffer to NewByteCount. The resulting block address is returned through
        /// NewBuffer, which the caller should use from then on, since a reallocation may move the
        /// block.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetApiBufferReallocate( void* OldBuffer,  uint NewByteCount,  out  void* NewBuffer)
        {
            fixed(void** ptr = &NewBuffer)
            {
                return NetApiBufferReallocate(OldBuffer,  NewByteCount,  ptr);
            }
        }

        #endregion NetApiBufferReallocate Pinvoke Wrapper

        #region NetApiBufferSize Pinvoke Wrapper

        /// <summary>
        /// Reports the size of a NetApi buffer through the pinned out ByteCount. Buffer itself is
        /// passed through unpinned, as it is already a raw pointer.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetApiBufferSize( void* Buffer,  out  uint ByteCount)
        {
            fixed(uint* ptr = &ByteCount)
            {
                return NetApiBufferSize(Buffer,  ptr);
            }
        }

        #endregion NetApiBufferSize Pinvoke Wrapper

        #region NetConfigGet Pinvoke Wrapper

        /// <summary>
        /// Reads one configuration parameter of a component. Three strings and the buffer slot are
        /// pinned, with bufptr outermost and server innermost.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetConfigGet( string server,  string component,  string parameter,  ref  byte* bufptr)
        {
            fixed(byte** ptr_1 = &bufptr)
            {
                fixed(char* ptr_2 = parameter)
                {
                    fixed(char* ptr_3 = component)
                    {
                        fixed(char* ptr_4 = server)
                        {
                            return NetConfigGet((global::Windows.Win32.Foundation.PCWSTR)ptr_4, (global::Windows.Win32.Foundation.PCWSTR)ptr_3, (global::Windows.Win32.Foundation.PCWSTR)ptr_2, ptr_1);
                        }
                    }
                }
            }
        }

        #endregion NetConfigGet Pinvoke Wrapper

        #region NetConfigGetAll Pinvoke Wrapper

        /// <summary>
        /// Reads all parameters of component into a buffer returned through the ref bufptr.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetConfigGetAll( string server,  string component,  ref  byte* bufptr)
        {
            fixed(byte** ptr_1 = &bufptr)
            {
                fixed(char* ptr_2 = component)
                {
                    fixed(char* ptr_3 = server)
                    {
                        return NetConfigGetAll((global::Windows.Win32.Foundation.PCWSTR)ptr_3, (global::Windows.Win32.Foundation.PCWSTR)ptr_2, ptr_1);
                    }
                }
            }
        }

        #endregion NetConfigGetAll Pinvoke Wrapper

        #region NetConfigSet Pinvoke Wrapper

        /// <summary>
        /// Writes configuration for component from the structure at buf. reserved1 is a string
        /// pinned like the others, while reserved2 and reserved3 are passed by value. buf is ref
        /// rather than in, but it is only pinned and forwarded.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetConfigSet( string server,  string reserved1,  string component,  uint level,  uint reserved2,  ref  byte buf,  uint reserved3)
        {
            fixed(byte* ptr_1 = &buf)
            {
                fixed(char* ptr_2 = component)
                {
                    fixed(char* ptr_3 = reserved1)
                    {
                        fixed(char* ptr_4 = server)
                        {
                            return NetConfigSet((global::Windows.Win32.Foundation.PCWSTR)ptr_4, (global::Windows.Win32.Foundation.PCWSTR)ptr_3, (global::Windows.Win32.Foundation.PCWSTR)ptr_2, level, reserved2, ptr_1, reserved3);
                        }
                    }
                }
            }
        }

        #endregion NetConfigSet Pinvoke Wrapper

        #region NetAuditClear Pinvoke Wrapper

        /// <summary>
        /// Clears the audit log for service, with backupfile pinned like the other two strings. A
        /// null in any of the three becomes a null PCWSTR.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetAuditClear( string server,  string backupfile,  string service)
        {
            fixed(char* ptr_1 = service)
            {
                fixed(char* ptr_2 = backupfile)
                {
                    fixed(char* ptr_3 = server)
                    {
                        return NetAuditClear((global::Windows.Win32.Foundation.PCWSTR)ptr_3, (global::Windows.Win32.Foundation.PCWSTR)ptr_2, (global::Windows.Win32.Foundation.PCWSTR)ptr_1);
                    }
                }
            }
        }

        #endregion NetAuditClear Pinvoke Wrapper

        #region NetAuditRead Pinvoke Wrapper

        /// <summary>
        /// The widest wrapper: seven nested fixed statements pin two strings, the log handle,
        /// reserved1, the buffer slot and both byte counters. offset, reserved2, offsetflag and
        /// prefmaxlen go by value. Each pinned ref argument is passed by address, so any change the
        /// native call makes is seen by the caller.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetAuditRead( string server,  string service,  ref  global::Windows.Win32.NetworkManagement.NetManagement.HLOG auditloghandle,  uint offset,  ref  uint reserved1,  uint reserved2,  uint offsetflag,  ref  byte* bufptr,  uint prefmaxlen,  ref  uint bytesread,  ref  uint totalavailable)
        {
            fixed(uint* ptr_1 = &totalavailable)
            {
                fixed(uint* ptr_2 = &bytesread)
                {
                    fixed(byte** ptr_3 = &bufptr)
                    {
                        fixed(uint* ptr_4 = &reserved1)
                        {
                            // HLOG is pinned like any unmanaged struct. Fixed on a ref to it
                            // yields its address for the native call.
                            fixed(global::Windows.Win32.NetworkManagement.NetManagement.HLOG* ptr_5 = &auditloghandle)
                            {
                                fixed(char* ptr_6 = service)
                                {
                                    fixed(char* ptr_7 = server)
                                    {
                                        // Pointers are passed in parameter order, which reverses
                                        // the pin order: ptr_7 server first, ptr_1 totalavailable
                                        // last.
                                        return NetAuditRead((global::Windows.Win32.Foundation.PCWSTR)ptr_7, (global::Windows.Win32.Foundation.PCWSTR)ptr_6, ptr_5, offset, ptr_4, reserved2, offsetflag, ptr_3, prefmaxlen, ptr_2, ptr_1);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion NetAuditRead Pinvoke Wrapper

        #region NetAuditWrite Pinvoke Wrapper

        /// <summary>
        /// Writes numbytes of audit data starting at buf. The pins are opened reserved, service,
        /// buf, but the call passes them in parameter order: type, buf, numbytes, service,
        /// reserved.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetAuditWrite( uint type,  ref  byte buf,  uint numbytes,  string service,  ref  byte reserved)
        {
            fixed(byte* ptr_1 = &reserved)
            {
                fixed(char* ptr_2 = service)
                {
                    fixed(byte* ptr_3 = &buf)
                    {
                        return NetAuditWrite(type,  ptr_3,  numbytes,  (global::Windows.Win32.Foundation.PCWSTR)ptr_2,  ptr_1);
                    }
                }
            }
        }

        #endregion NetAuditWrite Pinvoke Wrapper

        #region NetJoinDomain Pinvoke Wrapper

        /// <summary>
        /// Joins lpServer to lpDomain. Five strings, including the password, are pinned in reverse
        /// order and passed as PCWSTR, and fJoinOptions goes by value. Pinning a string does not
        /// copy it, so the native side reads the caller's own characters.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetJoinDomain( string lpServer,  string lpDomain,  string lpMachineAccountOU,  string lpAccount,  string lpPassword,  global::Windows.Win32.NetworkManagement.NetManagement.NET_JOIN_DOMAIN_JOIN_OPTIONS fJoinOptions)
        {
            fixed(char* ptr_1 = lpPassword)
            {
                fixed(char* ptr_2 = lpAccount)
                {
                    fixed(char* ptr_3 = lpMachineAccountOU)
                    {
                        fixed(char* ptr_4 = lpDomain)
                        {
                            fixed(char* ptr_5 = lpServer)
                            {
                                return NetJoinDomain((global::Windows.Win32.Foundation.PCWSTR)ptr_5, (global::Windows.Win32.Foundation.PCWSTR)ptr_4, (global::Windows.Win32.Foundation.PCWSTR)ptr_3, (global::Windows.Win32.Foundation.PCWSTR)ptr_2, (global::Windows.Win32.Foundation.PCWSTR)ptr_1, fJoinOptions);
                            }
                        }
                    }
                }
            }
        }

        #endregion NetJoinDomain Pinvoke Wrapper

        #region NetUnjoinDomain Pinvoke Wrapper

        /// <summary>
        /// Removes lpServer from its domain using lpAccount and lpPassword. fUnjoinOptions passes
        /// by value.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetUnjoinDomain( string lpServer,  string lpAccount,  string lpPassword,  uint fUnjoinOptions)
        {
            fixed(char* ptr_1 = lpPassword)
            {
                fixed(char* ptr_2 = lpAccount)
                {
                    fixed(char* ptr_3 = lpServer)
                    {
                        return NetUnjoinDomain((global::Windows.Win32.Foundation.PCWSTR)ptr_3, (global::Windows.Win32.Foundation.PCWSTR)ptr_2, (global::Windows.Win32.Foundation.PCWSTR)ptr_1, fUnjoinOptions);
                    }
                }
            }
        }

        #endregion NetUnjoinDomain Pinvoke Wrapper

        #region NetRenameMachineInDomain Pinvoke Wrapper

        /// <summary>
        /// Renames the machine, passing the new name, account and password as pinned PCWSTR values
        /// in declaration order.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetRenameMachineInDomain( string lpServer,  string lpNewMachineName,  string lpAccount,  string lpPassword,  uint fRenameOptions)
        {
            fixed(char* ptr_1 = lpPassword)
            {
                fixed(char* ptr_2 = lpAccount)
                {
                    fixed(char* ptr_3 = lpNewMachineName)
                    {
                        fixed(char* ptr_4 = lpServer)
                        {
                            return NetRenameMachineInDomain((global::Windows.Win32.Foundation.PCWSTR)ptr_4, (global::Windows.Win32.Foundation.PCWSTR)ptr_3, (global::Windows.Win32.Foundation.PCWSTR)ptr_2, (global::Windows.Win32.Foundation.PCWSTR)ptr_1, fRenameOptions);
                        }
                    }
                }
            }
        }

        #endregion NetRenameMachineInDomain Pinvoke Wrapper

        #region NetValidateName Pinvoke Wrapper

        /// <summary>
        /// Checks lpName against NameType. The account and password strings are pinned and
        /// forwarded even when null, in which case they become null pointers.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetValidateName( string lpServer,  string lpName,  string lpAccount,  string lpPassword,  global::Windows.Win32.NetworkManagement.NetManagement.NETSETUP_NAME_TYPE NameType)
        {
            fixed(char* ptr_1 = lpPassword)
            {
                fixed(char* ptr_2 = lpAccount)
                {
                    fixed(char* ptr_3 = lpName)
                    {
                        fixed(char* ptr_4 = lpServer)
                        {
                            return NetValidateName((global::Windows.Win32.Foundation.PCWSTR)ptr_4, (global::Windows.Win32.Foundation.PCWSTR)ptr_3, (global::Windows.Win32.Foundation.PCWSTR)ptr_2, (global::Windows.Win32.Foundation.PCWSTR)ptr_1, NameType);
                        }
                    }
                }
            }
        }

        #endregion NetValidateName Pinvoke Wrapper

        #region NetGetJoinableOUs Pinvoke Wrapper

        /// <summary>
        /// Gets joinable OUs for lpDomain. OUCount and OUs are out, so the count and the PWSTR
        /// array pointer the native call writes land directly in the caller's variables.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetGetJoinableOUs( string lpServer,  string lpDomain,  string lpAccount,  string lpPassword,  out  uint OUCount,  out  global::Windows.Win32.Foundation.PWSTR* OUs)
        {
            // PWSTR** is the address of the caller's PWSTR* variable, so the native side can store
            // an array pointer there.
            fixed(global::Windows.Win32.Foundation.PWSTR** ptr_1 = &OUs)
            {
                fixed(uint* ptr_2 = &OUCount)
                {
                    fixed(char* ptr_3 = lpPassword)
                    {
                        fixed(char* ptr_4 = lpAccount)
                        {
                            fixed(char* ptr_5 = lpDomain)
                            {
                                fixed(char* ptr_6 = lpServer)
                                {
                                    return NetGetJoinableOUs((global::Windows.Win32.Foundation.PCWSTR)ptr_6, (global::Windows.Win32.Foundation.PCWSTR)ptr_5, (global::Windows.Win32.Foundation.PCWSTR)ptr_4, (global::Windows.Win32.Foundation.PCWSTR)ptr_3, ptr_2, ptr_1);
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion NetGetJoinableOUs Pinvoke Wrapper

        #region NetAddAlternateComputerName Pinvoke Wrapper

        /// <summary>
        /// Adds AlternateName for Server using the domain account and password. Reserved is passed
        /// by value.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetAddAlternateComputerName( string Server,  string AlternateName,  string DomainAccount,  string DomainAccountPassword,  uint Reserved)
        {
            fixed(char* ptr_1 = DomainAccountPassword)
            {
                fixed(char* ptr_2 = DomainAccount)
                {
                    fixed(char* ptr_3 = AlternateName)
                    {
                        fixed(char* ptr_4 = Server)
                        {
                            return NetAddAlternateComputerName((global::Windows.Win32.Foundation.PCWSTR)ptr_4, (global::Windows.Win32.Foundation.PCWSTR)ptr_3, (global::Windows.Win32.Foundation.PCWSTR)ptr_2, (global::Windows.Win32.Foundation.PCWSTR)ptr_1, Reserved);
                        }
                    }
                }
            }
        }

        #endregion NetAddAlternateComputerName Pinvoke Wrapper

        #region NetRemoveAlternateComputerName Pinvoke Wrapper

        /// <summary>
        /// Removes AlternateName, mirroring the pinning of NetAddAlternateComputerName exactly.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetRemoveAlternateComputerName( string Server,  string AlternateName,  string DomainAccount,  string DomainAccountPassword,  uint Reserved)
        {
            fixed(char* ptr_1 = DomainAccountPassword)
            {
                fixed(char* ptr_2 = DomainAccount)
                {
                    fixed(char* ptr_3 = AlternateName)
                    {
                        fixed(char* ptr_4 = Server)
                        {
                            return NetRemoveAlternateComputerName((global::Windows.Win32.Foundation.PCWSTR)ptr_4, (global::Windows.Win32.Foundation.PCWSTR)ptr_3, (global::Windows.Win32.Foundation.PCWSTR)ptr_2, (global::Windows.Win32.Foundation.PCWSTR)ptr_1, Reserved);
                        }
                    }
                }
            }
        }

        #endregion NetRemoveAlternateComputerName Pinvoke Wrapper

        #region NetSetPrimaryComputerName Pinvoke Wrapper

        /// <summary>
        /// Sets PrimaryName using the same four-string pinning pattern.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetSetPrimaryComputerName( string Server,  string PrimaryName,  string DomainAccount,  string DomainAccountPassword,  uint Reserved)
        {
            fixed(char* ptr_1 = DomainAccountPassword)
            {
                fixed(char* ptr_2 = DomainAccount)
                {
                    fixed(char* ptr_3 = PrimaryName)
                    {
                        fixed(char* ptr_4 = Server)
                        {
                            return NetSetPrimaryComputerName((global::Windows.Win32.Foundation.PCWSTR)ptr_4, (global::Windows.Win32.Foundation.PCWSTR)ptr_3, (global::Windows.Win32.Foundation.PCWSTR)ptr_2, (global::Windows.Win32.Foundation.PCWSTR)ptr_1, Reserved);
                        }
                    }
                }
            }
        }

        #endregion NetSetPrimaryComputerName Pinvoke Wrapper

        #region NetEnumerateComputerNames Pinvoke Wrapper

        /// <summary>
        /// Enumerates names of NameType. EntryCount and ComputerNames are pinned out parameters, so
        /// the native call fills the count and the PWSTR array pointer directly in the caller's
        /// variables.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetEnumerateComputerNames( string Server,  global::Windows.Win32.NetworkManagement.NetManagement.NET_COMPUTER_NAME_TYPE NameType,  uint Reserved,  out  uint EntryCount,  out  global::Windows.Win32.Foundation.PWSTR* ComputerNames)
        {
            fixed(global::Windows.Win32.Foundation.PWSTR** ptr_1 = &ComputerNames)
            {
                fixed(uint* ptr_2 = &EntryCount)
                {
                    fixed(char* ptr_3 = Server)
                    {
                        return NetEnumerateComputerNames((global::Windows.Win32.Foundation.PCWSTR)ptr_3, NameType, Reserved, ptr_2, ptr_1);
                    }
                }
            }
        }

        #endregion NetEnumerateComputerNames Pinvoke Wrapper

        #region NetProvisionComputerAccount Pinvoke Wrapper

        /// <summary>
        /// Provisions an account for lpMachineName. Only the four input strings are pinned. The
        /// binary-data pointer, its size pointer and the text-data pointer stay raw pointers that
        /// the caller provides.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe uint NetProvisionComputerAccount( string lpDomain,  string lpMachineName,  string lpMachineAccountOU,  string lpDcName,  global::Windows.Win32.NetworkManagement.NetManagement.NETSETUP_PROVISION dwOptions,  byte** pProvisionBinData,  uint* pdwProvisionBinDataSize,  global::Windows.Win32.Foundation.PWSTR* pProvisionTextData)
        {
            fixed(char* ptr_1 = lpDcName)
            {
                fixed(char* ptr_2 = lpMachineAccountOU)
                {
                    fixed(char* ptr_3 = lpMachineName)
                    {
                        fixed(char* ptr_4 = lpDomain)
                        {
                            // dwOptions passes by value between the strings and the three raw
                            // output pointers, matching the native parameter order.
                            return NetProvisionComputerAccount((global::Windows.Win32.Foundation.PCWSTR)ptr_4, (global::Windows.Win32.Foundation.PCWSTR)ptr_3, (global::Windows.Win32.Foundation.PCWSTR)ptr_2, (global::Windows.Win32.Foundation.PCWSTR)ptr_1, dwOptions, pProvisionBinData, pdwProvisionBinDataSize, pProvisionTextData);
                        }
                    }
                }
            }
        }

        #endregion NetProvisionComputerAccount Pinvoke Wrapper

    }
}
