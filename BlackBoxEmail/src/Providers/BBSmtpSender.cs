/*
 * Sends mail over SMTP with MailKit, using a host, port, encryption mode and username/password
 * read from BBSmtpOptions. The options come either as the object itself or as its XML in bytes or
 * a string. CogSmtpClient is shared with subclasses, which connect it their own way. Connect, send
 * and disconnect pass straight to it.
 */
using MailKit.Net.Smtp;
using MailKit.Security;
using System.Xml.Serialization;

namespace BlackBoxEmail.Providers;

public class BBSmtpSender : BlackBoxSender
{
	public string Host { get; set; } = string.Empty;
	public int Port { get; set; }
	public SecureSocketOptions Encryption { get; set; } = SecureSocketOptions.Auto;
	public string Password { get; set; } = string.Empty;

	protected readonly SmtpClient CogSmtpClient = new();

	public BBSmtpSender(object authData)
	{
		// A null authData, as passed by subclasses, keeps the default settings.
		if (authData is null) return;

		var smtpOptions = (authData as BBSmtpOptions) ?? DeserializeXml<BBSmtpOptions>(authData);
		Host = smtpOptions.Host;
		Port = smtpOptions.Port;
		Encryption = (SecureSocketOptions)smtpOptions.Encryption;
		Username = smtpOptions.Username;
		Password = smtpOptions.Password;
	}

	public override async Task ConnectAsync(CancellationToken cancellationToken = default)
	{
		await CogSmtpClient.ConnectAsync(Host, Port, Encryption, cancellationToken);
		// Removing XOAUTH2 makes MailKit pick a password mechanism, so the password is not sent as
		// an OAuth token.
		CogSmtpClient.AuthenticationMechanisms.Remove("XOAUTH2");
		await CogSmtpClient.AuthenticateAsync(Username, Password, cancellationToken);
	}

	public override Task DisconnectAsync(CancellationToken cancellationToken = default)
	{
		// Passing true sends QUIT before closing.
		return CogSmtpClient.DisconnectAsync(true, cancellationToken);
	}

	public override Task SendEmailAsync(MimeMessage message, CancellationToken cancellationToken = default)
	{
		return CogSmtpClient.SendAsync(message, cancellationToken);
	}

	protected override void Dispose(bool disposing)
	{
		if (IsDisposed) return;

		if (disposing)
		{
			CogSmtpClient.Dispose();
		}

		base.Dispose(disposing);
	}
}

#pragma warning disable CA1416 // Windows specific
[XmlRoot("SmtpOptions")]
public class BBSmtpOptions
{
	public string Host { get; set; } = string.Empty;
	public int Port { get; set; }
	public int Encryption { get; set; } = (int)SecureSocketOptions.Auto;
	public string Username { get; set; } = string.Empty;
	public string Password { get; set; } = string.Empty;
}
#pragma warning restore CA1416 // Windows specific
