// Stand-in for the SparkPost transmission types (Transmission, Content, Recipient, Address,
// File, Attachment), with only the members BlackBoxEmail's BBSparkPostSender uses.
namespace SparkPost;

public class Transmission
{
	public Content Content { get; set; } = new();

	public List<Recipient> Recipients { get; set; } = [];
}

public class Content
{
	public Address From { get; set; } = new();

	public string ReplyTo { get; set; }

	public string Subject { get; set; }

	public string Text { get; set; }

	public string Html { get; set; }

	public List<Attachment> Attachments { get; set; } = [];
}

public enum RecipientType
{
	To,
	CC,
	BCC
}

public class Recipient
{
	public Address Address { get; set; } = new();

	public RecipientType Type { get; set; }
}

public class Address
{
	public Address()
	{
	}

	public Address(string email)
	{
		Email = email;
	}

	public Address(string email, string name)
	{
		Email = email;
		Name = name;
	}

	public string Email { get; set; }

	public string Name { get; set; }
}

public class File
{
	public string Name { get; set; }

	/// <summary>The file's bytes, base64 encoded.</summary>
	public string Data { get; set; }

	/// <summary>
	/// Unlike SparkPost's File, sets no MIME Type from the name.
	/// </summary>
	public static T Create<T>(byte[] content, string name) where T : File, new()
	{
		return new T { Name = name, Data = Convert.ToBase64String(content) };
	}
}

public class Attachment : File
{
}
