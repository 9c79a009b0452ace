/*
 * Carries length-prefixed packets over one TCP connection, with optional compression and
 * encryption. GetConnectionAsync resolves the host, connects to its IPv4 addresses and caches the
 * endpoints, so later calls only reconnect to the cached address. WritePacketAsync deflates and
 * then encrypts the payload, then sends a 4-byte length, a 1-byte PacketStatus flag byte and the
 * payload. ReadPacketAsync reads that header and payload through ReadDataBlockAsync, then decrypts
 * and inflates in reverse order. Read and write failures close the connection and return an empty
 * stream or false instead of throwing, so a connection must be opened before either is used.
 */
using System.Net;
using System.Net.Sockets;
using SharedCode;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace WahooORM
{
    /// <summary>
    /// Class for managing data transmissions between different platforms.
    ///
    /// There are differences in the way Xamarin.Android and SilverLight for example handle stream classes pertaining
    /// to networking.
    /// </summary>
    public class CrossTcpip
    {
        #region Internal Variables

        internal List<IPAddress>? RemoteHostAddresses;
        internal IPEndPoint? LocalEndPoint;
        /// <summary>
        /// Once set, this endpoint acts as the connection cache: GetConnectionAsync reconnects to
        /// its address and skips host resolution.
        /// </summary>
        internal IPEndPoint? RemoteEndPoint;

        internal TcpClient TcpClientConnection;

        internal int ConnectTimeout = 30000;

        private const int ReadBlockSize = 81920;

        /// <summary>
        /// Replaced by the port passed to GetConnectionAsync and reused on every later reconnect to
        /// the cached endpoint.
        /// </summary>
        internal int Port = 45000;
        /// <summary>
        /// Both timeouts are in milliseconds and are passed to CancellationTokenSource.CancelAfter,
        /// each covering a whole block or packet rather than a single socket call.
        /// </summary>
        internal int ReceiveTimeout = 50000;
        internal int SendTimeout = 50000;

        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// The default constructor for the Client class.
        /// </summary>
        public CrossTcpip()
        {
            RemoteHostAddresses = null;
            LocalEndPoint = null;
            RemoteEndPoint = null;
            // NoDelay disables Nagle's algorithm, so the small header writes in WritePacketAsync
            // go out without waiting to be coalesced.
            TcpClientConnection = new TcpClient
            {
                NoDelay = true
            };
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Close the socket connection.
        /// </summary>
        public void CloseConnection()
        {
            TcpClientConnection.Close();
            // A closed TcpClient cannot be connected again, so a fresh instance is created with
            // the same NoDelay setting and is ready for GetConnectionAsync.
            TcpClientConnection = new TcpClient
            {
                NoDelay = true
            };
        }


        /// <summary>
        /// Connect to the passed ip address and port.
        /// </summary>
        /// <param name="host">Host name or ip address.  If an invalid IP address is specified
        /// a DNS lookup is performed.
        /// </param>
        /// <param name="port">Port number to connect to.</param>
        public async Task GetConnectionAsync(string host, int port)
        {
            try
            {
                // While a cached endpoint exists, the host and port arguments are ignored; a live
                // connection returns at once and a dropped one is rebuilt.
                if (RemoteEndPoint is not null)
                {
                    // Attempt to connect to the last remote endpoint.
                    if (TcpClientConnection.Connected == false)
                    {
                        CloseConnection();
                        // Uses the Port field, which still holds the port from the last full
                        // connect, not the port argument.
                        await TcpClientConnection.ConnectAsync(RemoteEndPoint.Address, Port).ConfigureAwait(false);
                    }

                    return;
                }
            }
            catch
            {
                // A failed reconnect clears the cache and falls through to a full resolve and
                // connect with the supplied host and port.
                CloseConnection();
                LocalEndPoint = null;
                RemoteEndPoint = null;
            }

            // Port is stored before the host is checked, so a later reconnect uses it even if this
            // call throws.
            Port = port;
            if (string.IsNullOrEmpty(host))
            {
                throw new WahooConnectionException($"Specified host name not passed. {host}");
            }

            // Resolution failures of any kind come back as false here and are reported as an
            // unknown host.
            if (!ResolveHostAddresses(host, out RemoteHostAddresses))
            {
                throw new WahooConnectionException($"Specified host name not found. {host}");
            }

            try
            {
                if (RemoteHostAddresses is not null && Port != 0)
                {
                    // Only IPv4 addresses are offered to ConnectAsync, which tries them in turn;
                    // IPv6 results from DNS are dropped.
                    await TcpClientConnection.ConnectAsync(RemoteHostAddresses
                        .Where(ipaddr => ipaddr.AddressFamily.Equals(AddressFamily.InterNetwork)).ToArray(), Port).ConfigureAwait(false);
                    // Recording both endpoints turns on the reconnect path at the top of this
                    // method for later calls.
                    LocalEndPoint = TcpClientConnection?.Client.LocalEndPoint as IPEndPoint;
                    RemoteEndPoint = TcpClientConnection?.Client.RemoteEndPoint as IPEndPoint;
                    return;
                }

                // ReSharper disable once HeuristicUnreachableCode
                throw new WahooConnectionException("Specified port not valid.");
            }
            catch (TaskCanceledException)
            {
                // Cancellation is reported as a timeout; every other error is wrapped with its
                // original message and inner exception.
                throw new WahooConnectionException("Connection Timed out.");
            }
            catch (Exception err)
            {
                if (Debugger.IsAttached)
                {
                    // Breaks only when a debugger is attached, so this has no effect in normal
                    // runs.
                    Debugger.Break();
                }

                throw new WahooConnectionException(err.Message, err);
            }
        }

        /// <summary>
        /// Read a packet from the currently connected session.
        /// </summary>
        /// <returns>A MemoryStream object.</returns>
        public async Task<MemoryStream> ReadPacketAsync()
        {
            try
            {
                // If no connection is open, nothing is read and the method falls through to return
                // an empty stream without closing anything.
                if (TcpClientConnection.Connected)
                {
                    // The header is 5 bytes: a 4-byte payload length followed by one PacketStatus
                    // byte, matching what WritePacketAsync sends.
                    var buffer = await ReadDataBlockAsync(5).ConfigureAwait(false);
                    if (buffer.Length == 0)
                    {
                        if (TcpClientConnection.Connected)
                        {
                            CloseConnection();
                        }

                        return new MemoryStream(0);
                    }

                    int totalSize = BitConverter.ToInt32(buffer, 0);
                    var pstat = (PacketStatus)buffer[4];
                    // Both header values are copied out before the pooled header buffer goes back,
                    // so it is not touched afterwards.
                    Helpers.ByteDatabuf.ReturnBuffer(buffer);
                    // A negative length can only come from a corrupt or misaligned stream, so the
                    // connection is dropped rather than read further.
                    if (totalSize < 0)
                    {
                        if (TcpClientConnection.Connected)
                        {
                            CloseConnection();
                        }

                        return new MemoryStream(0);
                    }

                    var xferPacket = await ReadDataBlockAsync(totalSize).ConfigureAwait(false);
                    // ReadDataBlockAsync signals end of stream or error with an empty array, so
                    // any shorter result means the payload never fully arrived.
                    if (xferPacket.Length < totalSize)
                    {
                        if (TcpClientConnection.Connected)
                        {
                            CloseConnection();
                        }

                        return new MemoryStream(0);
                    }

                    var xferStream = new MemoryStream(totalSize);
                    // The pooled block may be longer than requested, so only its first totalSize
                    // bytes are wrapped.
                    await using (var xferStreamInternal = new MemoryStream(xferPacket, 0, totalSize))
                    {
                        // Decryption runs before inflation because the writer compresses first and
                        // encrypts second.
                        if (pstat.HasFlag(PacketStatus.Encrypted))
                        {
                            var decrypt = Crypto.DecryptMemoryStream(xferStreamInternal);
                            if (decrypt.Length == 0)
                            {
                                if (TcpClientConnection.Connected)
                                {
                                    CloseConnection();
                                }

                                // This early exit returns the pooled payload buffer itself because
                                // the normal return below is skipped.
                                Helpers.ByteDatabuf.ReturnBuffer(xferPacket);

                                return new MemoryStream(0);
                            }

                            decrypt.Position = 0;
                            await decrypt.CopyToAsync(xferStream).ConfigureAwait(false);
                            await decrypt.FlushAsync().ConfigureAwait(false);
                        }
                        else
                        {
                            await xferStreamInternal.CopyToAsync(xferStream).ConfigureAwait(false);
                            await xferStreamInternal.FlushAsync().ConfigureAwait(false);
                        }

                        await xferStream.FlushAsync().ConfigureAwait(false);
                        xferStream.Position = 0;
                        MemoryStreamExtensions.ReleaseUnused(xferStream);
                        // The buffer is returned only after its bytes are copied into xferStream,
                        // since xferStreamInternal still wraps the pooled array.
                        Helpers.ByteDatabuf.ReturnBuffer(xferPacket);
                    }

                    if (pstat.HasFlag(PacketStatus.Compressed))
                    {
                        // InflateMemoryStream takes the stream by ref, so xferStream may be
                        // replaced by the inflated stream; false means bad data and the connection
                        // is closed.
                        if (Compression.InflateMemoryStream(ref xferStream))
                        {
                            return xferStream;
                        }

                        if (TcpClientConnection.Connected)
                        {
                            CloseConnection();
                        }

                        return new MemoryStream(0);
                    }

                    return xferStream;
                }
            }
            catch (Exception)
            {
                CloseConnection();

                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }
            }

            return new MemoryStream(0);
        }

        /// <summary>
        /// Compress the data being written to the current session.
        /// </summary>
        /// <param name="packetData">The MemoryStream container to be written.</param>
        /// <param name="compress">Indicates if the data should be compressed.</param>
        /// <param name="encrypt">Indicates if the data is to be encrypted.</param>
        /// <returns>Success/Failure of the transfer.</returns>
        public async Task<bool> WritePacketAsync(MemoryStream packetData, bool compress,
            bool encrypt)
        {
            try
            {
                var pStatus = PacketStatus.Raw;
                if (compress)
                {
                    // The Compressed flag is set only if deflating succeeds, so a failed deflate
                    // sends the original bytes marked as uncompressed.
                    if (Compression.DeflateMemoryStream(ref packetData))
                    {
                        pStatus |= PacketStatus.Compressed;
                    }
                }

                if (encrypt)
                {
                    await using var encryptedPacket = Crypto.EncryptMemoryStream(packetData);
                    // An empty encrypted result is treated as failure: the payload is sent
                    // unencrypted and the flag stays clear.
                    if (encryptedPacket.Length > 0)
                    {
                        pStatus |= PacketStatus.Encrypted;
                        encryptedPacket.Position = 0;
                        // The encrypted bytes are copied over packetData starting at position 0,
                        // so packetData now holds the ciphertext that is sent.
                        packetData.Position = 0;
                        encryptedPacket.ReleaseUnused();
                        await encryptedPacket.CopyToAsync(packetData).ConfigureAwait(false);
                        await encryptedPacket.FlushAsync().ConfigureAwait(false);
                    }
                    else
                    {
                        packetData.Position = 0;
                    }
                }

                packetData.ReleaseUnused();
                // TcpClient.GetStream throws when the client is not connected, which the catch
                // below turns into a closed connection and false.
                var networkStream = TcpClientConnection.GetStream();
                if (TcpClientConnection.Connected)
                {
                    // The length prefix is an int in machine byte order from BitConverter,
                    // matching BitConverter.ToInt32 on the reading side.
                    var packetLen = (int)packetData.Length;
                    var pSize = BitConverter.GetBytes(packetLen);

                    using var cts = new CancellationTokenSource();
                    // One token covers the whole header, payload and flush, so SendTimeout limits
                    // the entire packet rather than each write.
                    cts.CancelAfter(SendTimeout);

                    await networkStream.WriteAsync(pSize, 0, pSize.Length, cts.Token).ConfigureAwait(false);
                    // The length array is reused to send the single status byte once its four
                    // bytes have been written.
                    pSize[0] = (byte)pStatus;
                    await networkStream.WriteAsync(pSize, 0, 1, cts.Token).ConfigureAwait(false);
                    await networkStream.WriteAsync(packetData.ToArray(), 0, packetLen, cts.Token)
                        .ConfigureAwait(false);
                    await networkStream.FlushAsync(cts.Token).ConfigureAwait(false);

                    return true;
                }
            }
            catch (Exception)
            {
                CloseConnection();

                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }
            }

            return false;
        }

        /// <summary>
        /// Read a byte[] from the stream.
        /// Some systems (Mono) do no support the NetworkStream.Read(buffer, offset,
        /// buffer.Length) calls.
        /// </summary>
        /// <param name="pTotalBytesToRead">Total number of bytes to read.</param>
        /// <returns>A byte array read off the wire.</returns>
        private async Task<byte[]> ReadDataBlockAsync(int pTotalBytesToRead)
        {
            try
            {
                // Negative counts give an empty array, which callers treat the same as a failed
                // read.
                if (pTotalBytesToRead < 0)
                {
                    return Array.Empty<byte>();
                }

                // The buffer grows as data arrives rather than being sized up front from the length prefix.
                var buffer = Helpers.ByteDatabuf.TakeBuffer(Math.Min(pTotalBytesToRead, ReadBlockSize));
                var offset = 0;

                var networkStream = TcpClientConnection.GetStream();
                using var cts = new CancellationTokenSource();
                cts.CancelAfter(ReceiveTimeout);
                while (offset < pTotalBytesToRead)
                {
                    // Growth example: for 200000 bytes, the first buffer asks for min(200000,
                    // 81920) = 81920; once full, the next asks for min(81920*2 + 81920, 200000) =
                    // 200000. The long cast stops the doubling from overflowing int.
                    if (offset >= buffer.Length)
                    {
                        var largerSize = (int)Math.Min((long)buffer.Length * 2 + ReadBlockSize, pTotalBytesToRead);
                        var larger = Helpers.ByteDatabuf.TakeBuffer(largerSize);
                        Buffer.BlockCopy(buffer, 0, larger, 0, offset);
                        Helpers.ByteDatabuf.ReturnBuffer(buffer);
                        buffer = larger;
                    }

                    // Each read is capped at the requested total, so bytes belonging to the next
                    // packet are never taken from the stream, even when the pooled buffer is
                    // larger.
                    int bytesRead = await networkStream
                        .ReadAsync(buffer, offset, Math.Min(buffer.Length, pTotalBytesToRead) - offset, cts.Token).ConfigureAwait(false);
                    // A zero-byte read means the remote side closed the connection; the partial
                    // buffer is returned to the pool and an empty array is sent back.
                    if (bytesRead == 0)
                    {
                        Helpers.ByteDatabuf.ReturnBuffer(buffer);
                        return Array.Empty<byte>();
                    }

                    offset += bytesRead;
                }

                // The caller owns the returned pooled buffer, must hand it back with ReturnBuffer,
                // and must use only the first pTotalBytesToRead bytes.
                return buffer;
            }
            catch (Exception)
            {
                CloseConnection();

                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }

                return Array.Empty<byte>();
            }
        }

        /// <summary>
        /// Attempt to find the host names valid ip addresses.
        /// </summary>
        /// <param name="pIpAddressOrDnsHost"></param>
        /// <param name="hostAddresses"></param>
        /// <returns></returns>
        private static bool ResolveHostAddresses(string pIpAddressOrDnsHost, out List<IPAddress>? hostAddresses)
        {
            var addresses = new List<IPAddress>();
            bool rc;

            try
            {
                // A literal IP address skips DNS, so no lookup happens and it is never checked
                // against the network.
                if (IPAddress.TryParse(pIpAddressOrDnsHost, out var result))
                {
                    addresses.Add(result);
                }
                else
                {
                    // Dns.GetHostEntry blocks the calling thread even though the caller is async.
                    var hostEntry = Dns.GetHostEntry(pIpAddressOrDnsHost);
                    if (hostEntry.AddressList.Length > 0)
                    {
                        addresses.AddRange(hostEntry.AddressList);
                    }
                    else
                    {
                        // An empty address list is thrown and then caught just below, so it ends
                        // up only as a false result and this message is discarded.
                        throw new WahooConnectionException("There was an issue with connecting to the GALTEZA Portal." +
                                                           Environment.NewLine +
                                                           "The issue is that the specified host name or ip address is invalid or cannot be found.");
                    }
                }

                rc = true;
            }
            catch (Exception)
            {
                rc = false;
            }
            finally
            {
                // The out list is assigned in finally, so it is never null; after a failure it is
                // empty, because addresses are added only after a successful parse or lookup.
                hostAddresses = addresses;
            }

            return rc;
        }

        #endregion
    }
}
