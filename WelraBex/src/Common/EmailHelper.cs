/*
 * Builds a MIME message from an email profile and sends it through a BlackBoxSender chosen by the
 * profile's provider. The string overload sets an HTML or plain-text body and an optional file
 * attachment, then hands the BodyBuilder to the second overload. That overload builds the message,
 * connects, sends and disconnects, returning true once sending completes. If the sender
 * reauthenticated while connecting, the new auth data and username are written onto the profile
 * object in place, so the caller can save the profile afterwards.
 */
using System.Linq;
using MimeKit;
using Galteza.Data.Tables;

using BlackBox = BlackBoxEmail.BlackBoxSender;
using Type = BlackBoxEmail.EmailServiceProvider;

namespace WelraBex.Common
{
    public static class EmailHelper
    {
        public static async Task<bool> SendEmailAsync(string subject, string emailMessageBody,
            bool messageIsHtml, string recipientEmail, string attachFName, EmailProfiles profile,
            bool useProtocolLogger = false, string logFilePath = "",
            CancellationToken cancellationToken = default)
        {
            var builder = new BodyBuilder();

            if (messageIsHtml)
                builder.HtmlBody = emailMessageBody;
            else
                builder.TextBody = emailMessageBody;

            // A null or empty file name means no attachment; otherwise the file at that path is
            // attached.
            if (!string.IsNullOrEmpty(attachFName))
                await builder.Attachments.AddAsync(attachFName, cancellationToken);

            return await SendEmailAsync(subject, builder, recipientEmail, profile,
                useProtocolLogger, logFilePath, cancellationToken);
        }

        public static async Task<bool> SendEmailAsync(string subject, BodyBuilder emailMessageBody,
            string recipientEmail, EmailProfiles profile, bool useProtocolLogger = false, string logFilePath = "",
            CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // Cancellation is checked first, so a cancelled token throws even when the recipient
            // is empty; an empty recipient then returns false without connecting.
            if (string.IsNullOrEmpty(recipientEmail))
                return false;

            using var mail = SetupMailMessage(profile, recipientEmail, subject);

            mail.Body = emailMessageBody.ToMessageBody();

            cancellationToken.ThrowIfCancellationRequested();

            // The provider number stored on the profile is cast to the provider enum, and the
            // stored auth data is handed to the sender.
            using var sender = BlackBox.Create((Type)profile.EmailProvider, profile.AuthData);

            await sender.ConnectAsync(cancellationToken);

            if (sender.Reauthenticated)
            {
                // Save this for next time.
                profile.AuthData = sender.AuthenticationData;
                profile.FromAddress = sender.Username; // To make it agree with authdata.
            }

            await sender.SendEmailAsync(mail, cancellationToken);

            await sender.DisconnectAsync(cancellationToken);

            return true;
        }

        private static MimeMessage SetupMailMessage(EmailProfiles profile, string recipientEmail, string subject)
        {
            var mail = new MimeMessage
            {
                Subject = subject
            };

            mail.From.Add(new MailboxAddress(profile.FromDisplayName, profile.FromAddress));

            // The CC mailbox reuses the sender's display name.
            if (!string.IsNullOrEmpty(profile.CcAddress))
                mail.Cc.Add(new MailboxAddress(profile.FromDisplayName, profile.CcAddress));

            mail.To.AddRange(recipientEmail.Split(':').Select(a => new MailboxAddress(string.Empty, a.Trim())));

            return mail;
        }
    }
}
