using System;

namespace SharedCode;

/// <summary>
/// The status byte that follows the length of every CrossTcpip packet.
/// </summary>
[Flags]
public enum PacketStatus : byte {
	Raw = 0,
	Compressed = 1,
	Encrypted = 2
}
