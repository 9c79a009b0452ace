using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Threading;

namespace Galteza.Data.Common;

/// <summary>
/// Shared-memory message channel between WelraBex and CogDocumentManager. Both open the same
/// named block; the writer appends messages, the reader takes them off one at a time.
/// Layout: an int holding the bytes in use after the header, then the messages, each an int
/// length followed by its bytes.
/// </summary>
public class CogIpcManager : IDisposable
{
    private const int HeaderSize = sizeof(int);

    private readonly string _name;
    private readonly int _size;
    private MemoryMappedFile? _memoryMappedFile;
    private MemoryMappedViewAccessor? _accessor;
    private Mutex? _mutex;

    /// <summary>
    /// The last message taken off by ReadIpcBytes.
    /// </summary>
    public byte[] _readBuffer = [];

    /// <summary>
    /// Cancelled on Dispose; the reading task stops when it sees the request.
    /// </summary>
    public CancellationTokenSource Cts { get; } = new CancellationTokenSource();

    public CogIpcManager(string name, int size)
    {
        _name = name;
        _size = size;
    }

    public bool IsOpen => _accessor != null;

    /// <summary>
    /// Opens the named block, creating it when no other process holds it yet.
    /// </summary>
    public void Open()
    {
        if (_accessor != null)
        {
            return;
        }

        if (OperatingSystem.IsWindows())
        {
            _memoryMappedFile = MemoryMappedFile.CreateOrOpen(_name, _size);
        }
        else
        {
            // Named maps are Windows only; elsewhere the processes share a file named after the block.
            string path = Path.Combine(Path.GetTempPath(), _name + ".ipc");
            _memoryMappedFile = MemoryMappedFile.CreateFromFile(path, FileMode.OpenOrCreate, null, _size);
        }

        _accessor = _memoryMappedFile.CreateViewAccessor(0, _size);
        _mutex = new Mutex(false, _name + "-ipclock");
    }

    /// <summary>
    /// Appends one message. Returns 0 when written, 1 when it does not fit in the free space,
    /// -1 when the block could not be locked.
    /// </summary>
    public int WriteIpcBytes(byte[] data, int length)
    {
        Open();
        if (!Lock())
        {
            return -1;
        }

        try
        {
            int used = _accessor!.ReadInt32(0);
            if (used < 0 || HeaderSize + used > _size)
            {
                used = 0;
            }

            if (HeaderSize + used + sizeof(int) + length > _size)
            {
                return 1;
            }

            int position = HeaderSize + used;
            _accessor.Write(position, length);
            _accessor.WriteArray(position + sizeof(int), data, 0, length);
            _accessor.Write(0, used + sizeof(int) + length);
            _accessor.Flush();
            return 0;
        }
        finally
        {
            _mutex!.ReleaseMutex();
        }
    }

    /// <summary>
    /// Takes the oldest message into _readBuffer and returns 0; returns 1 when there is none,
    /// -1 when the block could not be locked.
    /// </summary>
    public int ReadIpcBytes()
    {
        Open();
        if (!Lock())
        {
            return -1;
        }

        try
        {
            int used = _accessor!.ReadInt32(0);
            if (used <= 0)
            {
                return 1;
            }

            int length = _accessor.ReadInt32(HeaderSize);
            int consumed = sizeof(int) + length;
            if (length < 0 || consumed > used || HeaderSize + used > _size)
            {
                // Damaged contents: start over with an empty block.
                _accessor.Write(0, 0);
                return 1;
            }

            byte[] message = new byte[length];
            _accessor.ReadArray(HeaderSize + sizeof(int), message, 0, length);

            // Move the messages still waiting to the front.
            int remaining = used - consumed;
            if (remaining > 0)
            {
                byte[] rest = new byte[remaining];
                _accessor.ReadArray(HeaderSize + consumed, rest, 0, remaining);
                _accessor.WriteArray(HeaderSize, rest, 0, remaining);
            }

            _accessor.Write(0, remaining);
            _accessor.Flush();
            _readBuffer = message;
            return 0;
        }
        finally
        {
            _mutex!.ReleaseMutex();
        }
    }

    private bool Lock()
    {
        try
        {
            return _mutex!.WaitOne(TimeSpan.FromSeconds(5));
        }
        catch (AbandonedMutexException)
        {
            // The other process ended while holding the lock; the lock is now ours.
            return true;
        }
    }

    public void Dispose()
    {
        Cts.Cancel();
        _accessor?.Dispose();
        _memoryMappedFile?.Dispose();
        _mutex?.Dispose();
        _accessor = null;
        _memoryMappedFile = null;
        _mutex = null;
        GC.SuppressFinalize(this);
    }
}
