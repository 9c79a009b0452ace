/*
 * Defines the common contract for the email senders. Create maps an EmailServiceProvider to a
 * concrete sender and hands it the caller's authData. The caller then runs ConnectAsync before
 * SendEmailAsync and ends with DisconnectAsync. AuthenticationData holds the saved token or
 * settings bytes. The OAuth senders replace it and set Reauthenticated when their token data
 * changes, so the caller can save the new bytes. The static helpers turn MimeKit attachments into
 * bytes and read XML settings.
 */
namespace BlackBoxEmail;

public abstract class BlackBoxSender : IDisposable
{
	public byte[] AuthenticationData { get; protected set; } = [];
	public string Username { get; protected set; } = string.Empty;
	public bool Reauthenticated { get; protected set; }

	protected bool IsDisposed;

	public abstract Task ConnectAsync(CancellationToken cancellationToken = default);

	public abstract Task SendEmailAsync(MimeMessage email, CancellationToken cancellationToken = default);

	public abstract Task DisconnectAsync(CancellationToken cancellationToken = default);

	public static BlackBoxSender Create(EmailServiceProvider provider, object authData)
	{
		return provider switch
		{
			EmailServiceProvider.Gmail => new Providers.BBGmailSender(authData),
			EmailServiceProvider.Yahoo => new BBYahooSender(authData),
			EmailServiceProvider.Smtp => new Providers.BBSmtpSender(authData),
			EmailServiceProvider.Graph => new Providers.BBGraphSender(authData),
			EmailServiceProvider.SparkPost => new Providers.BBSparkPostSender(authData),
			_ => throw new ArgumentOutOfRangeException(nameof(provider), provider, "Unknown email provider"),
		};
	}

	/// <summary>
	/// MimePart content is decoded, so the bytes are the file itself rather than its base64 or
	/// quoted-printable form, and a null Content gives an empty array. Any entity that is not a
	/// MimePart is cast to MessagePart, so other kinds throw InvalidCastException.
	/// </summary>
	protected static byte[] GetMimeKitAttachmentBytes(MimeEntity attachment)
	{
		using var stream = new MemoryStream();
		if (attachment is MimePart mimePart)
		{
			mimePart.Content?.DecodeTo(stream);
		}
		else
		{
			((MessagePart)attachment).Message?.WriteTo(stream);
		}
		return stream.ToArray();
	}

#pragma warning disable CA1416 // Windows specific
	/// <summary>
	/// Accepts raw bytes or an XML string, and any other type throws ArgumentException. A null or
	/// wrongly typed result throws as well.
	/// </summary>
	protected static T DeserializeXml<T>(object xmlSource) where T : class
	{
		var serializer = new System.Xml.Serialization.XmlSerializer(typeof(T));

		object? deserialized;
		switch (xmlSource)
		{
			case byte[] bytes:
				using (var stream = new MemoryStream(bytes))
				{
					deserialized = serializer.Deserialize(stream);
				}
				break;
			case string s:
				using (var reader = new StringReader(s))
				{
					deserialized = serializer.Deserialize(reader);
				}
				break;
			default:
				throw new ArgumentException("Could not deserialize XML from passed object", nameof(xmlSource));
		}

		if (deserialized is not T result)
		{
			throw new Exception("XML deserialization returned null");
		}

		return result;
	}
#pragma warning restore CA1416 // Windows specific

	protected virtual void Dispose(bool disposing)
	{
		IsDisposed = true;
	}

	public void Dispose()
	{
		Dispose(disposing: true);
		GC.SuppressFinalize(this);
	}
}
