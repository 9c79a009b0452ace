// Stand-in for NAPS2.Sdk (namespace NAPS2.Scan.Exceptions): the scanner errors the callers catch.
namespace NAPS2.Scan.Exceptions;

public class ScanDriverException : Exception
{
    public ScanDriverException()
    {
    }

    public ScanDriverException(string message) : base(message)
    {
    }
}

public class DeviceException : ScanDriverException
{
    public DeviceException(string message) : base(message)
    {
    }
}

public class DeviceNotFoundException : DeviceException
{
    public DeviceNotFoundException() : base("The scanner could not be found.")
    {
    }
}

public class DeviceOfflineException : DeviceException
{
    public DeviceOfflineException() : base("The scanner is offline.")
    {
    }
}

public class DeviceBusyException : DeviceException
{
    public DeviceBusyException() : base("The scanner is busy.")
    {
    }
}

public class DeviceFeederEmptyException : DeviceException
{
    public DeviceFeederEmptyException() : base("No pages are in the feeder.")
    {
    }
}

/// <summary>The driver has already shown the user its own error.</summary>
public class AlreadyHandledDriverException : ScanDriverException
{
}
