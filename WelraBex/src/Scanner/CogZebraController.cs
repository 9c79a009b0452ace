/*
 * Drives a Zebra printer over one TCP connection. Open connects once with 16 KB buffers and
 * 5-second timeouts, Write sends UTF-8 encoded ZPL, Read polls for a reply, and Close shuts the
 * stream and the client. The TcpClient is created with the object, so a closed instance cannot
 * connect again.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace WelraBex.Scanner;

public class CogZebraController
{
    private readonly TcpClient _cogClient = new();
    /// <summary>
    /// A single 16384-byte receive buffer is reused by every Read.
    /// </summary>
    private readonly byte[] _readBuffer = new byte[SizeOfStreamBuffers];
    private NetworkStream? _cogNetStream;

    private const int MaxTimeout = 5000;
    private const int SizeOfStreamBuffers = 16384;

    /// <summary>
    /// Calling Open while already connected throws, and the stream exists only after a successful
    /// Connect.
    /// </summary>
    public void Open(IPAddress ipAddress, int port)
    {
        if (!_cogClient.Connected)
        {
            _cogClient.SendBufferSize = SizeOfStreamBuffers;
            _cogClient.ReceiveBufferSize = SizeOfStreamBuffers;
            _cogClient.SendTimeout = MaxTimeout;
            _cogClient.ReceiveTimeout = MaxTimeout;
            _cogClient.Connect(ipAddress, port);
            _cogNetStream = _cogClient.GetStream();
        }
        else
        {
            throw new Exception("Zebra Printer is already connected.");
        }
    }

    public void Write(string unencodedZplCommand, int offset = 0)
    {
        if (_cogNetStream is {CanWrite: true})
        {
            var bufferCommand = Encoding.UTF8.GetBytes(unencodedZplCommand);
            // offset is the start index in the encoded bytes; the bytes from there to the end are
            // sent.
            _cogNetStream.Write(bufferCommand, offset, bufferCommand.Length - offset);
            _cogNetStream.Flush();
        }
        else
        {
            throw new Exception("Unable to write to Zebra Printer.");
        }
    }

    public string Read()
    {
        if (_cogNetStream is not {CanRead: true}) return string.Empty;

        // Waits up to MaxTimeout for the first byte in 100 ms steps, which is 50 checks for 5000
        // ms, and returns empty if none arrives.
        var responseDelay = MaxTimeout;
        while (!_cogNetStream.DataAvailable)
        {
            Thread.Sleep(100);
            responseDelay -= 100;
            if (responseDelay <= 0) return string.Empty;
        }

        var index = 0;
        // Reads one byte at a time; when no data is waiting, it sleeps 500 ms once and stops if
        // nothing more has arrived, so a half-second gap ends the reply.
        while (_cogNetStream.DataAvailable)
        {
            _readBuffer[index] = (byte) _cogNetStream.ReadByte();
            index += 1;
            if (!_cogNetStream.DataAvailable) Thread.Sleep(500);
        }
        if(index == 0) return string.Empty;

        try
        {
            return Encoding.UTF8.GetString(_readBuffer, 0, index);
        }
        catch
        {
            return string.Empty;
        }
    }

    public void Close()
    {
        // _cogNetStream is null if Open never connected, which is why it is null-checked here.
        _cogNetStream?.Close();
        _cogClient.Close();
    }
}
