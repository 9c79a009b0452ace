/*
 * Adds managed-friendly overloads to the PInvoke class for directory site and trust queries, user,
 * group, local group and access management, display-information paging, password policy checks,
 * domain controller lookup, service accounts, alerts and message names. Most overloads pin their
 * string, span, in, out or ref arguments with fixed. They then forward the resulting pointers to
 * the pointer-based overload of the same name and pass its status code back unchanged. Overloads
 * that take a SafeHandle hold a reference on it with DangerousAddRef for the length of the native
 * call and release it in a finally block. No state is shared between the methods, and every pin
 * ends when the forwarded call returns, so buffers the system hands back through out pointers stay
 * with the caller to free.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using global::Windows.Win32.Foundation;
using global::Windows.Win32.NetworkManagement.NetManagement;
using global::Windows.Win32.Networking.ActiveDirectory;
using global::Windows.Win32.Networking.WinSock;
using global::Windows.Win32.Security;
using global::Windows.Win32.Security.Authentication.Identity;

namespace Windows.Win32
{
	internal static partial class PInvoke
	{
		/// <summary>
		/// Priority 1 makes the compiler prefer this string overload when a call also fits the
		/// pointer overload. For example, in DsValidateSubnetName(null) the literal converts to
		/// both string and char*, and this overload is chosen.
		/// </summary>
		[OverloadResolutionPriority(1)]
		internal static unsafe uint DsValidateSubnetName(string SubnetName)
		{
			// Pinning a string yields a pointer to its first character, followed by the
			// terminating null character the native side reads up to. A null string pins as a null
			// pointer, and the string cannot move while the native call reads it.
			fixed(char* pSubnetName = SubnetName)
			{
				return DsValidateSubnetName(pSubnetName);
			}
		}

		/// <summary>
		/// Looks up a site name for each socket address in the span. The span's length becomes the
		/// count the native side reads, so passing a slice limits the lookup to exactly those
		/// entries. SiteNames receives a system-allocated array of PWSTR, one per address.
		/// </summary>
		internal static unsafe uint DsAddressToSiteNames(string ComputerName, 
			ReadOnlySpan<SOCKET_ADDRESS> SocketAddresses, out PWSTR* SiteNames)
		{
			// Pinning the address of the out variable lets the native function write the array
			// pointer straight into the caller's variable, even when that variable lives in a
			// movable object such as a class field.
			fixed (PWSTR** pSiteNames = &SiteNames)
			{
				// GetPinnableReference on an empty span returns a null reference, so an empty span
				// reaches the native side as a null pointer with a count of zero.
				fixed (SOCKET_ADDRESS* pSocketAddresses = &SocketAddresses.GetPinnableReference())
				{
					fixed (char* pComputerName = ComputerName)
					{
						// A span's Length is never negative, so the cast to uint keeps its value;
						// for three addresses the native side receives 3.
						return DsAddressToSiteNames(pComputerName, (uint)SocketAddresses.Length, pSocketAddresses, pSiteNames);
					}
				}
			}
		}

		/// <summary>
		/// Works like DsAddressToSiteNames but also returns subnet names. Both out arrays run
		/// parallel to the input span, with entry i of each describing address i.
		/// </summary>
		internal static unsafe uint DsAddressToSiteNamesEx(string ComputerName,
			ReadOnlySpan<SOCKET_ADDRESS> SocketAddresses, out PWSTR* SiteNames, out PWSTR* SubnetNames)
		{
			fixed (PWSTR** pSubnetNames = &SubnetNames)
			{
				fixed (PWSTR** pSiteNames = &SiteNames)
				{
					fixed (SOCKET_ADDRESS* pSocketAddresses = &SocketAddresses.GetPinnableReference())
					{
						fixed (char* pComputerName = ComputerName)
						{
							return DsAddressToSiteNamesEx(pComputerName, (uint)SocketAddresses.Length, pSocketAddresses, pSiteNames, pSubnetNames);
						}
					}
				}
			}
		}

		/// <summary>
		/// Unlike most overloads here, ServerName stays a PWSTR, so the caller supplies a native
		/// string and keeps it alive; only the two out values are pinned. Domains receives
		/// DomainCount DS_DOMAIN_TRUSTSW entries.
		/// </summary>
		[OverloadResolutionPriority(1)]
		internal static unsafe uint DsEnumerateDomainTrusts(PWSTR ServerName, uint Flags, out DS_DOMAIN_TRUSTSW* Domains, out uint DomainCount)
		{
			fixed (uint* pDomainCount = &DomainCount)
			{
				fixed (DS_DOMAIN_TRUSTSW** pDomains = &Domains)
				{
					// DomainCount and Domains are written in place through the pinned addresses,
					// so the caller sees both as soon as the call returns, with no copy-back step.
					return DsEnumerateDomainTrusts(ServerName, Flags, pDomains, pDomainCount);
				}
			}
		}

		/// <summary>
		/// ForestTrustInfo receives a system-allocated structure. Both names are pinned as
		/// null-terminated strings, and a null name reaches the native side as a null pointer.
		/// </summary>
		[OverloadResolutionPriority(1)]
		internal static unsafe uint DsGetForestTrustInformation(string ServerName, string TrustedDomainName, uint Flags,
			out LSA_FOREST_TRUST_INFORMATION* ForestTrustInfo)
		{
			fixed (LSA_FOREST_TRUST_INFORMATION** pForestTrustInfo = &ForestTrustInfo)
			{
				fixed (char* pTrustedDomainName = TrustedDomainName)
				{
					fixed (char* pServerName = ServerName)
					{
						return DsGetForestTrustInformation(pServerName, pTrustedDomainName, Flags, pForestTrustInfo);
					}
				}
			}
		}

		/// <summary>
		/// EntryCount and SiteNames are filled together: SiteNames points to EntryCount PWSTR
		/// entries, so reading beyond EntryCount runs past the array.
		/// </summary>
		[OverloadResolutionPriority(1)]
		internal static unsafe uint DsGetDcSiteCoverage(string ServerName, out uint EntryCount, out PWSTR* SiteNames)
		{
			fixed (PWSTR** pSiteNames = &SiteNames)
			{
				fixed (uint* pEntryCount = &EntryCount)
				{
					fixed (char* pServerName = ServerName)
					{
						return DsGetDcSiteCoverage(pServerName, pEntryCount, pSiteNames);
					}
				}
			}
		}

		/// <summary>
		/// Closes a context that DsGetDcNext enumerates. The SafeHandle is only borrowed: a
		/// reference is held for the call and released afterward.
		/// </summary>
		[OverloadResolutionPriority(1)]
		internal static unsafe void DsGetDcClose(SafeHandle GetDcContextHandle)
		{
			// success becomes true only once DangerousAddRef has taken a reference, so the finally
			// block releases exactly the references that were actually taken.
			bool success = false;

			try
			{
				HANDLE h;

				if (GetDcContextHandle != null)
				{
					// Holding a reference stops the SafeHandle from releasing the native handle on
					// another thread while the raw value is in use. If the handle is already
					// closed, DangerousAddRef throws and success stays false.
					GetDcContextHandle.DangerousAddRef(ref success);
					h = (HANDLE)GetDcContextHandle.DangerousGetHandle();
				}
				else
				{
					// A null handle throws before any reference is taken, so the finally block
					// skips the release and the native function is never reached.
					throw new ArgumentNullException(nameof(GetDcContextHandle));
				}

				DsGetDcClose(h);
			}
			finally
			{
				// Runs on every exit path, so the reference added above is always paired with
				// exactly one release.
				if (success)
				{
					GetDcContextHandle.DangerousRelease();
				}
			}
		}

		/// <summary>
		/// Advances the enumeration held by the context handle. Only the handle is wrapped;
		/// SockAddressCount, SockAddresses and DnsHostName stay raw pointers. The caller must
		/// therefore pass addresses that cannot move, such as stack locals or pinned storage, and
		/// handle what the native side writes to them.
		/// </summary>
		[OverloadResolutionPriority(1)]
		internal static unsafe uint DsGetDcNext(SafeHandle GetDcContextHandle, uint* SockAddressCount, SOCKET_ADDRESS** SockAddresses,
			PWSTR* DnsHostName)
		{
			bool success = false;

			try
			{
				HANDLE h;

				if (GetDcContextHandle != null)
				{
					GetDcContextHandle.DangerousAddRef(ref success);
					h = (HANDLE)GetDcContextHandle.DangerousGetHandle();
				}
				else
				{
					throw new ArgumentNullException(nameof(GetDcContextHandle));
				}

				// Returning inside the try still runs the finally block, so the reference is
				// released after the native call completes and its status is passed back.
				return DsGetDcNext(h, SockAddressCount, SockAddresses, DnsHostName);
			}
			finally
			{
				if (success)
				{
					GetDcContextHandle.DangerousRelease();
				}
			}
		}

        /// <summary>
        /// buf is the first byte of an information structure whose layout is chosen by level.
        /// Because buf is an in parameter it arrives by reference, so no copy is made, and pinning
        /// that byte pins the object that contains it. parm_err stays a raw pointer, so a caller
        /// can pass null when it does not need the index of the rejected field.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe uint NetUserAdd(string servername, uint level, in byte buf, uint* parm_err)
        {
            fixed (byte* pbuf = &buf)
            {
                fixed (char* s = servername)
                {
                    return PInvoke.NetUserAdd(s, level, pbuf, parm_err);
                }
            }
        }

        /// <summary>
        /// Returns one page of accounts: entriesread is how many entries bufptr holds, and
        /// totalentries is how many exist in all. resume_handle is a raw pointer the caller keeps
        /// between calls to continue where the previous page stopped. It is not pinned here, so it
        /// must already sit at a fixed address.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe uint NetUserEnum(string servername, uint level, NET_USER_ENUM_FILTER_FLAGS filter, out byte* bufptr,
            uint prefmaxlen, out uint entriesread, out uint totalentries, uint* resume_handle)
        {
            fixed (uint* ptotalentries = &totalentries)
            {
                fixed (uint* pentriesread = &entriesread)
                {
                    fixed (byte** pbufptr = &bufptr)
                    {
                        fixed (char* pServername = servername)
                        {
                            // filter and prefmaxlen pass through untouched; prefmaxlen is the
                            // buffer size in bytes that the caller prefers for the returned page.
                            return PInvoke.NetUserEnum(pServername, level, filter, pbufptr, prefmaxlen, pentriesread, ptotalentries, resume_handle);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// bufptr receives a system-allocated structure of the given level for the named user. A
        /// null servername pins as a null pointer, which the native side takes to mean the local
        /// computer.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe uint NetUserGetInfo(string servername, string username, uint level, out byte* bufptr)
        {
            fixed (byte** pbufptr = &bufptr)
            {
                fixed (char* pusername = username)
                {
                    fixed (char* pservername = servername)
                    {
                        return PInvoke.NetUserGetInfo(pservername, pusername, level, pbufptr);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the fields described by the level-specific structure starting at buf to the named
        /// user's account. If a field is rejected, the native side can report which one through
        /// parm_err.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe uint NetUserSetInfo(string servername, string username, uint level, in byte buf, uint* parm_err)
        {
            fixed (byte* pbuf = &buf)
            {
                fixed (char* pusername = username)
                {
                    fixed (char* pservername = servername)
                    {
                        return PInvoke.NetUserSetInfo(pservername, pusername, level, pbuf, parm_err);
                    }
                }
            }
        }

        /// <summary>
        /// Only the two names are pinned, and both stay fixed until the native call returns. The
        /// status comes back unchanged, with zero meaning success.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe uint NetUserDel(string servername, string username)
        {
            fixed (char* pusername = username)
            {
                fixed (char* pservername = servername)
                {
                    return PInvoke.NetUserDel(pservername, pusername);
                }
            }
        }

        /// <summary>
        /// Lists the user's global groups without a resume handle. If entriesread comes back below
        /// totalentries, only part of the list fit within prefmaxlen, and the caller needs a larger
        /// size to see the rest.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe uint NetUserGetGroups(string servername, string username, uint level, out byte* bufptr,
            uint prefmaxlen, out uint entriesread, out uint totalentries)
        {
            fixed (uint* ptotalentries = &totalentries)
            {
                fixed (uint* pentriesread = &entriesread)
                {
                    fixed (byte** pbufptr = &bufptr)
                    {
                        fixed (char* pusername = username)
                        {
                            fixed (char* pservername = servername)
                            {
                                return PInvoke.NetUserGetGroups(pservername, pusername, level, pbufptr, prefmaxlen, pentriesread, ptotalentries);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// num_entries tells the native side how many level-specific entries lie in the buffer
        /// starting at buf. Both are passed through unchecked, so the caller must make the count
        /// match the entries actually laid out there.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe uint NetUserSetGroups(string servername, string username, uint level, in byte buf, uint num_entries)
        {
            fixed (byte* pbuf = &buf)
            {
                fixed (char* pusername = username)
                {
                    fixed (char* pservername = servername)
                    {
                        return PInvoke.NetUserSetGroups(pservername, pusername, level, pbuf, num_entries);
                    }
                }
            }
        }

        /// <summary>
        /// flags is forwarded as it is. As in the other list calls, the two out counts are written
        /// directly into the caller's variables through the pinned addresses.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe uint NetUserGetLocalGroups(string servername, string username, uint level, uint flags, out byte* bufptr,
            uint prefmaxlen, out uint entriesread, out uint totalentries)
        {
            fixed (uint* ptotalentries = &totalentries)
            {
                fixed (uint* pentriesread = &entriesread)
                {
                    fixed (byte** pbufptr = &bufptr)
                    {
                        fixed (char* pusername = username)
                        {
                            fixed (char* pservername = servername)
                            {
                                return PInvoke.NetUserGetLocalGroups(pservername, pusername, level, flags, pbufptr, prefmaxlen, pentriesread, 
                                    ptotalentries);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads account settings that apply to the whole server at the given level. No user name
        /// is involved, so only the server name and the out pointer are pinned.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe uint NetUserModalsGet(string servername, uint level, out byte* bufptr)
        {
            fixed (byte** pbufptr = &bufptr)
            {
                fixed (char* pservername = servername)
                {
                    return PInvoke.NetUserModalsGet(pservername, level, pbufptr);
                }
            }
        }

        /// <summary>
        /// Applies server-wide account settings from the level-specific structure at buf, with the
        /// same parm_err convention as NetUserAdd.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe uint NetUserModalsSet(string servername, uint level, in byte buf, uint* parm_err)
        {
            fixed (byte* pbuf = &buf)
            {
                fixed (char* pservername = servername)
                {
                    return PInvoke.NetUserModalsSet(pservername, level, pbuf, parm_err);
                }
            }
        }

        /// <summary>
        /// Pins all four strings for the call. Pinning neither copies nor clears them, so the
        /// password text remains in the caller's managed strings afterward.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe uint NetUserChangePassword(string domainname, string username, string oldpassword, string newpassword)
        {
            fixed (char* pnewpassword = newpassword)
            {
                fixed (char* poldpassword = oldpassword)
                {
                    fixed (char* pusername = username)
                    {
                        fixed (char* pdomainname = domainname)
                        {
                            return PInvoke.NetUserChangePassword(pdomainname, pusername, poldpassword, pnewpassword);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a global group from the level-specific structure at buf; parm_err follows the
        /// same convention as NetUserAdd.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe uint NetGroupAdd(string servername, uint level, in byte buf, uint* parm_err)
        {
            fixed (byte* pbuf = &buf)
            {
                fixed (char* pservername = servername)
                {
                    return PInvoke.NetGroupAdd(pservername, level, pbuf, parm_err);
                }
            }
        }

        /// <summary>
        /// The pins are taken user first, but the native side receives the arguments in the order
        /// server, group, user.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe uint NetGroupAddUser(string servername, string GroupName, string username)
        {
            fixed (char* pusername = username)
            {
                fixed(char* pGroupName = GroupName)
                {
                    fixed (char* pServername = servername)
                    {
                        return PInvoke.NetGroupAddUser(pServername, pGroupName, pusername);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike NetUserEnum, the resume handle here points to an nuint, so its size follows the
        /// process's pointer width: 4 bytes in a 32-bit process, 8 in a 64-bit one.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe uint NetGroupEnum(string servername, uint level, out byte* bufptr, uint prefmaxlen, out uint entriesread,
            out uint totalentries, nuint* resume_handle)
        {
            fixed (uint* ptotalentries = &totalentries)
            {
                fixed (uint* pentriesread = &entriesread)
                {
                    fixed (byte** pbufptr = &bufptr)
                    {
                        fixed (char* pservername = servername)
                        {
                            return PInvoke.NetGroupEnum(pservername, level, pbufptr, prefmaxlen, pentriesread, ptotalentries, resume_handle);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// bufptr receives a system-allocated structure describing the named global group at the
        /// requested level.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe uint NetGroupGetInfo(string servername, string groupname, uint level, out byte* bufptr)
        {
            fixed (byte** pbufptr = &bufptr)
            {
                fixed (char* pgroupname = groupname)
                {
                    fixed (char* pservername = servername)
                    {
                        return PInvoke.NetGroupGetInfo(pservername, pgroupname, level, pbufptr);
                    }
                }
            }
        }

        /// <summary>
        /// Updates the named global group from the structure at buf; parm_err can identify the
        /// rejected field.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe uint NetGroupSetInfo(string servername, string groupname, uint level, in byte buf, uint* parm_err)
        {
            fixed (byte* pbuf = &buf)
            {
                fixed (char* pgroupname = groupname)
                {
                    fixed (char* pservername = servername)
                    {
                        return PInvoke.NetGroupSetInfo(pservername, pgroupname, level, pbuf, parm_err);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the named global group; only the two names are pinned.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe uint NetGroupDel(string servername, string groupname)
        {
            fixed (char* pgroupname = groupname)
            {
                fixed (char* pservername = servername)
                {
                    return PInvoke.NetGroupDel(pservername, pgroupname);
                }
            }
        }

        /// <summary>
        /// Removes one user from a global group. The argument order matches NetGroupAddUser:
        /// server, group, user.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe uint NetGroupDelUser(string servername, string GroupName, string Username)
        {
            fixed (char* pUserName = Username)
            {
                fixed (char* pGroupName = GroupName)
                {
                    fixed (char* pServername = servername)
                    {
                        return PInvoke.NetGroupDelUser(pServername, pGroupName, pUserName);
                    }
                }
            }
        }

        /// <summary>
        /// Pages through the members of a global group with the same entriesread, totalentries and
        /// ResumeHandle contract as NetGroupEnum.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe uint NetGroupGetUsers(string servername, string groupname, uint level, out byte* bufptr,
            uint prefmaxlen, out uint entriesread, out uint totalentries, nuint* ResumeHandle)
        {
            fixed (uint* ptotalentries = &totalentries)
            {
                fixed (uint* pentriesread = &entriesread)
                {
                    fixed (byte** pbufptr = &bufptr)
                    {
                        fixed (char* pgroupname = groupname)
                        {
                            fixed (char* pservername = servername)
                            {
                                return PInvoke.NetGroupGetUsers(pservername, pgroupname, level, pbufptr, prefmaxlen, pentriesread, ptotalentries,
                                    ResumeHandle);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the group's membership with the totalentries entries laid out from buf. Here
        /// totalentries is an input count, not an out value as in the list calls.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe uint NetGroupSetUsers(string servername, string groupname, uint level, in byte buf, uint totalentries)
        {
            fixed (byte* pbuf = &buf)
            {
                fixed (char* pgroupname = groupname)
                {
                    fixed (char* pservername = servername)
                    {
                        return PInvoke.NetGroupSetUsers(pservername, pgroupname, level, pbuf, totalentries);
                    }
                }
            }
        }

        /// <summary>
        /// Creates a local group from the level-specific structure at buf, with the same parm_err
        /// convention as NetGroupAdd.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe uint NetLocalGroupAdd(string servername, uint level, in byte buf, uint* parm_err)
        {
            fixed (byte* pbuf = &buf)
            {
                fixed (char* pservername = servername)
                {
                    return PInvoke.NetLocalGroupAdd(pservername, level, pbuf, parm_err);
                }
            }
        }

        /// <summary>
        /// Combines both patterns used in this class. The names are pinned with fixed, while
        /// membersid is held with DangerousAddRef. The finally block sits outside the fixed blocks,
        /// so the reference is released after the pins have ended.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe uint NetLocalGroupAddMember(string servername, string groupname, SafeHandle membersid)
        {
            bool success = false;

            try
            {
                fixed (char* pgroupname = groupname)
                {
                    fixed (char* pservername = servername)
                    {
                        PSID psid;

                        if (membersid != null)
                        {
                            // The SID handle's raw value is valid only while the reference is
                            // held, which lasts until the finally block below runs.
                            membersid.DangerousAddRef(ref success);
                            psid = (PSID)membersid.DangerousGetHandle();
                        }
                        else
                        {
                            // Throwing from inside the fixed blocks unpins the strings on the way
                            // out. success is still false, so no release follows.
                            throw new ArgumentNullException(nameof(membersid));
                        }

                        return PInvoke.NetLocalGroupAddMember(pservername, pgroupname, psid);
                    }
                }
            }
            finally
            {
                // Releases only when DangerousAddRef succeeded, so a null or already closed handle
                // never has its count decremented.
                if (success)
                {
                    membersid.DangerousRelease();
                }
            }
        }

        /// <summary>
        /// Pages through local groups. Like NetGroupEnum, the resume handle is a raw nuint pointer
        /// that the caller keeps at a fixed address between calls.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe uint NetLocalGroupEnum(string servername, uint level, out byte* bufptr, uint prefmaxlen,
            out uint entriesread, out uint totalentries, nuint* resumehandle)
        {
            fixed (uint* ptotalentries = &totalentries)
            {
                fixed (uint* pentriesread = &entriesread)
                {
                    fixed (byte** pbufptr = &bufptr)
                    {
                        fixed (char* pservername = servername)
                        {
                            return PInvoke.NetLocalGroupEnum(pservername, level, pbufptr, prefmaxlen, pentriesread, ptotalentries, resumehandle);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// bufptr receives a system-allocated description of the named local group at the requested
        /// level.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe uint NetLocalGroupGetInfo(string servername, string groupname, uint level, out byte* bufptr)
        {
            fixed (byte** pbufptr = &bufptr)
            {
                fixed (char* pgroupname = groupname)
                {
                    fixed (char* pservername = servername)
                    {
                        return PInvoke.NetLocalGroupGetInfo(pservername, pgroupname, level, pbufptr);
                    }
                }
            }
        }

        /// <summary>
        /// Updates the named local group from the structure at buf; parm_err can name the rejected
        /// field.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe uint NetLocalGroupSetInfo(string servername, string groupname,
            uint level, in byte buf, uint* parm_err)
        {
            fixed (byte* pbuf = &buf)
            {
                fixed (char* pgroupname = groupname)
                {
                    fixed (char* pservername = servername)
                    {
                        return PInvoke.NetLocalGroupSetInfo(pservername, pgroupname, level, pbuf, parm_err);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the named local group; only the two names are pinned.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe uint NetLocalGroupDel(string servername, string groupname)
        {
            fixed (char* pgroupname = groupname)
            {
                fixed (char* pservername = servername)
                {
                    return PInvoke.NetLocalGroupDel(pservername, pgroupname);
                }
            }
        }

        /// <summary>
        /// Works like NetLocalGroupAddMember: the SID handle is borrowed and released in the
        /// finally block, and a null handle throws before the native call.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe uint NetLocalGroupDelMember(string servername, string groupname, SafeHandle membersid)
        {
            bool success = false;

            try
            {
                fixed (char* pgroupname = groupname)
                {
                    fixed (char* pservername = servername)
                    {
                        PSID psid;

                        if (membersid != null)
                        {
                            membersid.DangerousAddRef(ref success);
                            psid = (PSID)membersid.DangerousGetHandle();
                        }
                        else
                        {
                            throw new ArgumentNullException(nameof(membersid));
                        }

                        return PInvoke.NetLocalGroupDelMember(pservername, pgroupname, psid);
                    }
                }
            }
            finally
            {
                if (success)
                {
                    membersid.DangerousRelease();
                }
            }
        }

        /// <summary>
        /// Pages through the members of a local group with the same entriesread, totalentries and
        /// resumehandle contract as the other list calls.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe uint NetLocalGroupGetMembers(string servername, string localgroupname, uint level, out byte* bufptr,
            uint prefmaxlen, out uint entriesread, out uint totalentries, nuint* resumehandle)
        {
            fixed (uint* ptotalentries = &totalentries)
            {
                fixed (uint* pentriesread = &entriesread)
                {
                    fixed (byte** pbufptr = &bufptr)
                    {
                        fixed (char* plocalgroupname = localgroupname)
                        {
                            fixed (char* pservername = servername)
                            {
                                return PInvoke.NetLocalGroupGetMembers(pservername, 
                                    plocalgroupname, level, pbufptr, prefmaxlen, pentriesread, ptotalentries, resumehandle);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the local group's membership to the totalentries entries laid out from buf.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe uint NetLocalGroupSetMembers(string servername, string groupname,
            uint level, in byte buf, uint totalentries)
        {
            fixed (byte* pbuf = &buf)
            {
                fixed (char* pgroupname = groupname)
                {
                    fixed (char* pservername = servername)
                    {
                        return PInvoke.NetLocalGroupSetMembers(pservername, pgroupname, level, pbuf, totalentries);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the totalentries member entries laid out from buf to the local group.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe uint NetLocalGroupAddMembers(string servername, string groupname,
            uint level, in byte buf, uint totalentries)
        {
            fixed (byte* pbuf = &buf)
            {
                fixed (char* pgroupname = groupname)
                {
                    fixed (char* pservername = servername)
                    {
                        return PInvoke.NetLocalGroupAddMembers(pservername, pgroupname, level, pbuf, totalentries);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the totalentries member entries laid out from buf from the local group.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe uint NetLocalGroupDelMembers(string servername, string groupname,
            uint level, in byte buf, uint totalentries)
        {
            fixed (byte* pbuf = &buf)
            {
                fixed (char* pgroupname = groupname)
                {
                    fixed (char* pservername = servername)
                    {
                        return PInvoke.NetLocalGroupDelMembers(pservername, pgroupname, level, pbuf, totalentries);
                    }
                }
            }
        }

        /// <summary>
        /// SortedBuffer and ReturnedEntryCount are ref parameters, so the caller must assign them
        /// before the call, and the native side overwrites both. Index picks where the page starts,
        /// while EntriesRequested and PreferredMaximumLength limit how much comes back.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe uint NetQueryDisplayInformation(string ServerName, uint Level, uint Index, uint EntriesRequested,
            uint PreferredMaximumLength, ref uint ReturnedEntryCount, ref void* SortedBuffer)
        {
            fixed (void** pSortedBuffer = &SortedBuffer)
            {
                fixed (uint* pReturnedEntryCount = &ReturnedEntryCount)
                {
                    fixed (char* pServerName = ServerName)
                    {
                        return NetQueryDisplayInformation(pServerName, Level, Index, EntriesRequested, PreferredMaximumLength,
                            pReturnedEntryCount, pSortedBuffer);
                    }
                }
            }
        }

        /// <summary>
        /// Index is ref and receives the position of the first entry whose name begins with Prefix.
        /// That value can then be passed as Index to NetQueryDisplayInformation to start a page
        /// there.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe uint NetGetDisplayInformationIndex(string ServerName, uint Level, string Prefix, ref uint Index)
        {
            fixed (uint* pIndex = &Index)
            {
                fixed (char* pPrefix = Prefix)
                {
                    fixed (char* pServerName = ServerName)
                    {
                        return NetGetDisplayInformationIndex(pServerName, Level, pPrefix, pIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Adds an access record from the level-specific structure at buf, with the same parm_err
        /// convention as NetUserAdd.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe uint NetAccessAdd(string servername, uint level, in byte buf, uint* parm_err)
        {
            fixed (byte* pbuf = &buf)
            {
                fixed (char* pservername = servername)
                {
                    return PInvoke.NetAccessAdd(pservername, level, pbuf, parm_err);
                }
            }
        }

        /// <summary>
        /// BasePath and Recursive choose which resources are listed, and the paging contract
        /// matches NetUserEnum, including a raw uint resume handle.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe uint NetAccessEnum(string servername, string BasePath, uint Recursive, uint level, out byte* bufptr,
            uint prefmaxlen, out uint entriesread, out uint totalentries, uint* resume_handle)
        {
            fixed (uint* ptotalentries = &totalentries)
            {
                fixed (uint* pentriesread = &entriesread)
                {
                    fixed (byte** pbufptr = &bufptr)
                    {
                        fixed (char* pBasePath = BasePath)
                        {
                            fixed (char* pservername = servername)
                            {
                                return PInvoke.NetAccessEnum(pservername, pBasePath, Recursive, level, pbufptr, prefmaxlen, pentriesread, ptotalentries, resume_handle);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// bufptr receives a system-allocated access record for the named resource at the requested
        /// level.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe uint NetAccessGetInfo(string servername, string resource, uint level, out byte* bufptr)
        {
            fixed (byte** pbufptr = &bufptr)
            {
                fixed (char* presource = resource)
                {
                    fixed (char* pservername = servername)
                    {
                        return PInvoke.NetAccessGetInfo(pservername, presource, level, pbufptr);
                    }
                }
            }
        }

        /// <summary>
        /// Updates the access record for the named resource from the structure at buf.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe uint NetAccessSetInfo(string servername, string resource, uint level, in byte buf, uint* parm_err)
        {
            fixed (byte* pbuf = &buf)
            {
                fixed (char* presource = resource)
                {
                    fixed (char* pservername = servername)
                    {
                        return PInvoke.NetAccessSetInfo(pservername, presource, level, pbuf, parm_err);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the access record for the named resource.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe uint NetAccessDel(string servername, string resource)
        {
            fixed (char* presource = resource)
            {
                fixed (char* pservername = servername)
                {
                    return PInvoke.NetAccessDel(pservername, presource);
                }
            }
        }

        /// <summary>
        /// Perms is ref and receives the permission bits UGname holds on resource. It must be
        /// assigned before the call, because ref requires it.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe uint NetAccessGetUserPerms(string servername, string UGname, string resource, ref uint Perms)
        {
            fixed (uint* pPerms = &Perms)
            {
                fixed (char* presource = resource)
                {
                    fixed (char* pUGname = UGname)
                    {
                        fixed (char* pservername = servername)
                        {
                            return PInvoke.NetAccessGetUserPerms(pservername, pUGname, presource, pPerms);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Qualifier and InputArg stay raw pointers whose layout depends on ValidationType.
        /// OutputArg is ref so the native side can store a pointer to a result it allocates, which
        /// NetValidatePasswordPolicyFree later takes back.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe uint NetValidatePasswordPolicy(string ServerName, void* Qualifier, NET_VALIDATE_PASSWORD_TYPE ValidationType,
            void* InputArg, ref void* OutputArg)
        {
            fixed (void** pOutputArg = &OutputArg)
            {
                fixed (char* pserverName = ServerName)
                {
                    return PInvoke.NetValidatePasswordPolicy(pserverName, Qualifier, ValidationType, InputArg, pOutputArg);
                }
            }
        }

        /// <summary>
        /// Pins the caller's own variable that holds the result pointer, so the native side
        /// receives that variable's address rather than a copy of the pointer.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe uint NetValidatePasswordPolicyFree(ref void* OutputArg)
        {
            fixed (void** pOutputArg = &OutputArg)
            {
                return PInvoke.NetValidatePasswordPolicyFree(pOutputArg);
            }
        }

        /// <summary>
        /// Buffer receives a system-allocated name string. Either name may be null, and a null name
        /// reaches the native side as a null pointer.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe uint NetGetDCName(string ServerName, string DomainName, out byte* Buffer)
        {
            fixed (byte** pBuffer = &Buffer)
            {
                fixed (char* pDomainName = DomainName)
                {
                    fixed (char* pServerName = ServerName)
                    {
                        return PInvoke.NetGetDCName(pServerName, pDomainName, pBuffer);
                    }
                }
            }
        }

        /// <summary>
        /// Same shape as NetGetDCName; only the native function that chooses the controller
        /// differs.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe uint NetGetAnyDCName(string ServerName, string DomainName, out byte* Buffer)
        {
            fixed (byte** pBuffer = &Buffer)
            {
                fixed (char* pDomainName = DomainName)
                {
                    fixed (char* pServerName = ServerName)
                    {
                        return PInvoke.NetGetAnyDCName(pServerName, pDomainName, pBuffer);
                    }
                }
            }
        }

        /// <summary>
        /// Data is the first byte of a request whose meaning depends on FunctionCode and
        /// QueryLevel. Buffer receives the reply, whose layout is set by QueryLevel.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe uint I_NetLogonControl2(string ServerName, uint FunctionCode, uint QueryLevel,
            in byte Data, out byte* Buffer)
        {
            fixed (byte** pBuffer = &Buffer)
            {
                fixed (byte* pData = &Data)
                {
                    fixed (char* pServerName = ServerName)
                    {
                        return PInvoke.I_NetLogonControl2(pServerName, FunctionCode, QueryLevel, pData, pBuffer);
                    }
                }
            }
        }

        /// <summary>
        /// Returns NTSTATUS rather than a uint code, so the result is read as an NTSTATUS, where
        /// negative values are failures. ServerName stays a PWSTR, and only the out values are
        /// pinned.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe NTSTATUS NetEnumerateServiceAccounts(PWSTR ServerName, uint Flags, out uint AccountsCount,
            out ushort** Accounts)
        {
            fixed (ushort*** pAccounts = &Accounts)
            {
                fixed (uint* pAccountsCount = &AccountsCount)
                {
                    return PInvoke.NetEnumerateServiceAccounts(ServerName, Flags, pAccountsCount, pAccounts);
                }
            }
        }

        /// <summary>
        /// IsService is a four-byte Win32 BOOL, not a C# bool, and is pinned so the native side can
        /// write it in place.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe NTSTATUS NetIsServiceAccount(PWSTR ServerName, PWSTR AccountName, out BOOL IsService)
        {
            fixed (BOOL* pIsService = &IsService)
            {
                return PInvoke.NetIsServiceAccount(ServerName, AccountName, pIsService);
            }
        }

        /// <summary>
        /// Both names stay PWSTR. Buffer receives a system-allocated structure whose layout is set
        /// by InfoLevel.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe NTSTATUS NetQueryServiceAccount(PWSTR ServerName, PWSTR AccountName, uint InfoLevel, out byte* Buffer)
        {
            fixed (byte** pBuffer = &Buffer)
            {
                return PInvoke.NetQueryServiceAccount(ServerName, AccountName, InfoLevel, pBuffer);
            }
        }

        /// <summary>
        /// Buffer and BufferSize pass through unpinned, so the caller owns that memory and keeps it
        /// in place; only AlertType is pinned.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe uint NetAlertRaise(string AlertType, void* Buffer, uint BufferSize)
        {
            fixed (char* pAlertType = AlertType)
            {
                return PInvoke.NetAlertRaise(pAlertType, Buffer, BufferSize);
            }
        }

        /// <summary>
        /// Pins ServiceName and AlertType; VariableInfo and its size pass through unpinned, as in
        /// NetAlertRaise.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe uint NetAlertRaiseEx(string AlertType, void* VariableInfo, uint VariableInfoSize, string ServiceName)
        {
            fixed (char* pServiceName = ServiceName)
            {
                fixed (char* pAlertType = AlertType)
                {
                    return PInvoke.NetAlertRaiseEx(pAlertType, VariableInfo, VariableInfoSize, pServiceName);
                }
            }
        }

        /// <summary>
        /// Pins both names for the call. A null servername reaches the native side as a null
        /// pointer.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe uint NetMessageNameAdd(string servername, string msgname)
        {
            fixed (char* pMessageName = msgname)
            {
                fixed (char* pServerName = servername)
                {
                    return PInvoke.NetMessageNameAdd(pServerName, pMessageName);
                }
            }
        }
    }
}
