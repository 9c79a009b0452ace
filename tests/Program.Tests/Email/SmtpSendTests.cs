/*
 * Tests SMTP sending through BlackBoxSender against a loopback server run inside the test. The
 * first test starts TinySmtpServer's one-session loop before connecting. It then sends a message
 * with a PDF attachment and waits for the session to end before checking the captured credentials,
 * recipient and reparsed message. The second test points the sender at a port that was just freed
 * and expects a SocketException. The sender gets its settings as XML-serialized BBSmtpOptions with
 * no encryption, so the session runs in plain text.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Xml.Serialization;
using BlackBoxEmail;
using BlackBoxEmail.Providers;
using MailKit.Security;
using MimeKit;
using Xunit;

namespace Program.Tests.Email;

public class SmtpSendTests
{
	// The profile keeps SMTP options as the XML EmailProfiles.FillAuthData writes.
	static byte[] AuthData(int port)
	{
		using var ms = new MemoryStream();
		new XmlSerializer(typeof(BBSmtpOptions)).Serialize(ms, new BBSmtpOptions
		{
			Host = "127.0.0.1", Port = port, Encryption = (int)SecureSocketOptions.None,
			Username = "clerk", Password = "pw"
		});
		return ms.ToArray();
	}

	[Fact]
	public async Task Smtp_DeliversMessageWithAttachment()
	{
		using var server = new TinySmtpServer();
		// The accept loop must be running before ConnectAsync. It is awaited only after
		// DisconnectAsync because the session returns only on QUIT.
		var serving = server.ServeOneAsync();

		var mail = new MimeMessage { Subject = "1099 for 2025" };
		mail.From.Add(new MailboxAddress("Payables", "payables@town.test"));
		mail.To.Add(new MailboxAddress(string.Empty, "vendor@example.test"));
		var body = new BodyBuilder { TextBody = "Please find your 1099 attached." };
		body.Attachments.Add("1099.pdf", Encoding.ASCII.GetBytes("%PDF-1.4 form"));
		mail.Body = body.ToMessageBody();

		using (var sender = BlackBoxSender.Create(EmailServiceProvider.Smtp, AuthData(server.Port)))
		{
			await sender.ConnectAsync();
			await sender.SendEmailAsync(mail);
			await sender.DisconnectAsync();
		}
		// Awaiting here lets any server exception fail the test and ensures Credentials,
		// Recipients and Data are set before the asserts.
		await serving;

		// AUTH PLAIN decodes to "\0clerk\0pw" (empty authorization id). The server trims the
		// leading NUL, leaving "clerk\0pw".
		Assert.Equal("clerk\0pw", server.Credentials);
		Assert.Contains("<vendor@example.test>", server.Recipients[0]);
		// Data has the dot-stuffing undone, so parsing it gives back the message as sent.
		var received = MimeMessage.Load(new MemoryStream(Encoding.UTF8.GetBytes(server.Data)));
		Assert.Equal("1099 for 2025", received.Subject);
		var attachment = Assert.IsType<MimePart>(Assert.Single(received.Attachments));
		Assert.Equal("1099.pdf", attachment.FileName);
		using var content = new MemoryStream();
		attachment.Content.DecodeTo(content);
		Assert.Equal("%PDF-1.4 form", Encoding.ASCII.GetString(content.ToArray()));
	}

	[Fact]
	public async Task Smtp_WrongPort_ThrowsSocketErrorNotCancellation()
	{
		// A port nothing listens on: take a free one and close it again.
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		var port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();

		using var sender = BlackBoxSender.Create(EmailServiceProvider.Smtp, AuthData(port));

		// The settings screen and the send loops show any Exception that is not their own
		// cancellation.
		await Assert.ThrowsAsync<SocketException>(() => sender.ConnectAsync());
	}

	/// <summary>An SMTP server for one session: AUTH PLAIN, one message, QUIT.</summary>
	sealed class TinySmtpServer : IDisposable
	{
		readonly TcpListener _listener = new(IPAddress.Loopback, 0);

		public TinySmtpServer() => _listener.Start();

		/// <summary>
		/// The listener was bound to port 0, so the OS picks a free port. It is read from
		/// LocalEndpoint after Start.
		/// </summary>
		public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;
		public string Credentials { get; private set; } = string.Empty;
		public List<string> Recipients { get; } = [];
		public string Data { get; private set; } = string.Empty;

		public async Task ServeOneAsync()
		{
			using var client = await _listener.AcceptTcpClientAsync();
			using var stream = client.GetStream();
			using var reader = new StreamReader(stream, Encoding.UTF8);
			// No BOM, so the first bytes the client reads are the "220" greeting. Replies end in
			// CRLF as SMTP requires, and AutoFlush sends each reply before the next command is
			// read.
			using var writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true };

			await writer.WriteLineAsync("220 localhost ESMTP");
			while (await reader.ReadLineAsync() is { } line)
			{
				// Only the first token counts. For example, "MAIL FROM:<...>" falls to the default
				// 250 reply.
				var verb = line.Split(' ')[0].ToUpperInvariant();
				switch (verb)
				{
					case "EHLO":
						await writer.WriteLineAsync("250-localhost");
						await writer.WriteLineAsync("250 AUTH PLAIN");
						break;
					case "AUTH":
						var parts = line.Split(' ');
						// The client may put the base64 response on the AUTH line itself.
						// Otherwise the server sends an empty 334 challenge and reads the next
						// line.
						var initial = parts.Length > 2 ? parts[2] : null;
						if (initial is null)
						{
							await writer.WriteLineAsync("334 ");
							initial = await reader.ReadLineAsync();
						}
						Credentials = Encoding.UTF8.GetString(Convert.FromBase64String(initial!)).TrimStart('\0');
						await writer.WriteLineAsync("235 2.7.0 Authentication successful");
						break;
					case "RCPT":
						Recipients.Add(line);
						await writer.WriteLineAsync("250 OK");
						break;
					case "DATA":
						await writer.WriteLineAsync("354 End data with <CR><LF>.<CR><LF>");
						var data = new StringBuilder();
						while (await reader.ReadLineAsync() is { } dataLine && dataLine != ".")
						{
							// Undoes dot-stuffing, so a sent line "..x" is stored as ".x". A lone
							// "." ends the loop above.
							data.Append(dataLine.StartsWith("..") ? dataLine[1..] : dataLine).Append("\r\n");
						}
						Data = data.ToString();
						await writer.WriteLineAsync("250 OK queued");
						break;
					case "QUIT":
						await writer.WriteLineAsync("221 Bye");
						return;
					default:
						await writer.WriteLineAsync("250 OK");
						break;
				}
			}
		}

		public void Dispose() => _listener.Stop();
	}
}
