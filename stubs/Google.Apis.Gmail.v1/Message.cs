// Stand-in for Google.Apis.Gmail.v1.Data.Message: the one member BBGmailSender sets.
namespace Google.Apis.Gmail.v1.Data;

public class Message
{
	/// <summary>The whole RFC 2822 message, base64url encoded.</summary>
	public string Raw { get; set; }
}
