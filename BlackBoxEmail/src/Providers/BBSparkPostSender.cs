/*
 * Sends a MimeMessage through the SparkPost API using a client built once from an API key given to
 * the constructor. SendEmailAsync maps the message's sender, reply-to, subject, bodies,
 * attachments and recipients onto a SparkPost Transmission, then makes a single Send call.
 * MimeKitToSparkPostAddress handles every address conversion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SparkPost;

using MimeKit;


namespace BlackBoxEmail.Providers
{
    public class BBSparkPostSender : BlackBoxSender
    {
        private readonly Client _client;

        public BBSparkPostSender(object authData)
        {
            ArgumentNullException.ThrowIfNull(authData, nameof(authData));

            // A byte array is decoded as UTF-16 little-endian text. Any type other than string or
            // byte array throws ArgumentException.
            string apiKey = authData switch
            {
                string s => s,
                byte[] b => Encoding.Unicode.GetString(b),
                _ => throw new ArgumentException("Invalid type for SparkPost authentication information",
                    nameof(authData))
            };

            _client = new Client(apiKey);
        }

        /// <summary>
        /// No connection state is kept, so connecting and disconnecting just return an already
        /// completed task.
        /// </summary>
        public override Task ConnectAsync(CancellationToken cancellationToken = default) => Task.CompletedTask;

        public override Task DisconnectAsync(CancellationToken cancellationToken = default) => Task.CompletedTask;

        public override async Task SendEmailAsync(MimeMessage message, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // The From address is used only when there is exactly one. With zero or several, the
            // Sender header is used instead; if that is null, the conversion below yields an empty
            // Address.
            InternetAddress sender = message.From.Count == 1 ? message.From[0] : message.Sender;

            // Create the mail transmission
            var transmission = new Transmission
            {
                Content =
                {
                    From = MimeKitToSparkPostAddress(sender),
                    ReplyTo = message.ReplyTo.ToString(),
                    Subject = message.Subject,
                    Text = message.TextBody,
                    Html = message.HtmlBody,
                    Attachments = message.Attachments.Select(a =>
                        SparkPost.File.Create<Attachment>(GetMimeKitAttachmentBytes(a),
                            a.ContentDisposition?.FileName ?? string.Empty)).ToList()
                }
            };
            // Recipients are added in To, Cc, Bcc order, each tagged with its SparkPost recipient
            // type.
            var recipients = new List<Recipient>();
            recipients.AddRange(message.To.Select(toAddress => new Recipient
                { Address = MimeKitToSparkPostAddress(toAddress), Type = RecipientType.To }));
            recipients.AddRange(message.Cc.Select(ccAddress => new Recipient
                { Address = MimeKitToSparkPostAddress(ccAddress), Type = RecipientType.CC }));
            recipients.AddRange(message.Bcc.Select(bccAddress => new Recipient
                { Address = MimeKitToSparkPostAddress(bccAddress), Type = RecipientType.BCC }));
            transmission.Recipients = recipients;

            // This is the last cancellation check, because the token is not passed to Send and
            // cannot stop the request once it starts.
            cancellationToken.ThrowIfCancellationRequested();
            await _client.Transmissions.Send(transmission);
        }

        /// <summary>
        /// Converts the email address to a SparkPost address
        /// </summary>
        /// <param name="recipientAddress">
        /// Email address to be converted
        /// </param>
        /// <returns>
        /// SparkPost email address
        /// </returns>
        private static Address MimeKitToSparkPostAddress(InternetAddress recipientAddress)
        {
            // Null and non-mailbox addresses, such as groups, become an empty Address rather than
            // throwing.
            if (recipientAddress is not MailboxAddress mailboxAddress)
            {
                return new Address();
            }

            // A null or empty display name is left off, so only the bare address is sent.
            return string.IsNullOrEmpty(recipientAddress.Name)
                ? new Address(mailboxAddress.Address)
                : new Address(mailboxAddress.Address, recipientAddress.Name);
        }
    }
}
