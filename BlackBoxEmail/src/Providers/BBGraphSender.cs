/*
 * Sends mail through Microsoft Graph, signing in with an MSAL public client whose token cache
 * lives in AuthenticationData. The cache hooks reload that cache from AuthenticationData before
 * every access. After any change they write it back and set Reauthenticated. ConnectAsync tries a
 * silent token for the first cached account, falls back to interactive sign-in, and prepares the
 * user's sendMail request. SendEmailAsync then maps a MimeMessage onto a Graph message and posts
 * it.
 */
using Microsoft.Graph;
using Microsoft.Graph.Users.Item.SendMail;
using Microsoft.Identity.Client;
using Microsoft.Kiota.Abstractions.Authentication;

namespace BlackBoxEmail.Providers;

public class BBGraphSender : BlackBoxSender
{
	/// <summary>
	/// An app is setup in Azure Active directory with access to only the user.read and mail.send permissions
	/// </summary>
	const string GraphClientId = "YOUR_GRAPH_CLIENT_ID";

	/// <summary>
	/// offline_access asks for a refresh token, which is cached and lets a later AcquireTokenSilent
	/// succeed without the user.
	/// </summary>
	static readonly string[] GraphScopes = ["user.read", "mail.send", "offline_access"];

	GraphServiceClient? _graphClient;
	SendMailRequestBuilder? _userSendMail;

	public BBGraphSender(object authData)
	{
		if (authData is byte[] tokenData)
		{
			AuthenticationData = tokenData;
		}
	}

	public override async Task ConnectAsync(CancellationToken cancellationToken = default)
	{
		// ConnectAsync can run only once per instance, and a second call throws.
		if (_userSendMail is not null)
		{
			throw new Exception("Graph client is already connected");
		}

		var clientApp = PublicClientApplicationBuilder.Create(GraphClientId)
			.WithAuthority(AzureCloudInstance.AzurePublic, "common", true)
			.WithDefaultRedirectUri()
			.Build();

		clientApp.UserTokenCache.SetBeforeAccess(BeforeTokenCacheAccess);
		clientApp.UserTokenCache.SetAfterAccess(AfterTokenCacheAccess);

		var accounts = await clientApp.GetAccountsAsync();
		// With an empty cache this is null, and AcquireTokenSilent then throws
		// MsalUiRequiredException, which sends the flow to interactive sign-in.
		var firstAccount = accounts.FirstOrDefault();

		AuthenticationResult authResult;
		try
		{
			authResult = await clientApp.AcquireTokenSilent(GraphScopes, firstAccount)
				.ExecuteAsync(cancellationToken);
		}
		catch (MsalUiRequiredException)
		{
			authResult = await clientApp.AcquireTokenInteractive(GraphScopes)
				.WithAccount(firstAccount)
				.WithPrompt(Prompt.NoPrompt)
				.ExecuteAsync(cancellationToken);
		}

		Username = authResult.Account.Username;

		// The access token goes into the default headers once, so every request from this client
		// carries the token obtained here.
		var httpClient = new HttpClient();
		httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", authResult.AccessToken);
		httpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

		_graphClient = new GraphServiceClient(httpClient);
		_userSendMail = _graphClient.Users[authResult.Account.Username!].SendMail;
	}

	public override Task DisconnectAsync(CancellationToken cancellationToken = default)
	{
		return Task.CompletedTask;
	}

	public override async Task SendEmailAsync(MimeMessage message, CancellationToken cancellationToken = default)
	{
		if (_userSendMail is null)
		{
			throw new Exception("Cannot send messages with Microsoft Graph before authenticating");
		}

		// HtmlBody wins when it is non-empty; otherwise TextBody is sent as plain text. Each
		// attachment becomes a FileAttachment named from its Content-Disposition file name.
		var messageBody = new SendMailPostRequestBody
		{
			Message = new Microsoft.Graph.Models.Message
			{
				Subject = message.Subject,
				Body = (!string.IsNullOrEmpty(message.HtmlBody))
					? new() { ContentType = Microsoft.Graph.Models.BodyType.Html, Content = message.HtmlBody, }
					: new() { ContentType = Microsoft.Graph.Models.BodyType.Text, Content = message.TextBody },
				ReplyTo = MimeKitToMicrosoftRecipients(message.ReplyTo),
				ToRecipients = MimeKitToMicrosoftRecipients(message.To),
				CcRecipients = MimeKitToMicrosoftRecipients(message.Cc),
				BccRecipients = MimeKitToMicrosoftRecipients(message.Bcc),
				Attachments = message.Attachments
					.Select(att => new Microsoft.Graph.Models.FileAttachment
					{
						Name = att.ContentDisposition?.FileName,
						ContentBytes = GetMimeKitAttachmentBytes(att)
					})
					.Cast<Microsoft.Graph.Models.Attachment>()
					.ToList()
			},
			SaveToSentItems = true,
		};

		await _userSendMail.PostAsync(messageBody, cancellationToken: cancellationToken);
	}

	protected override void Dispose(bool disposing)
	{
		if (IsDisposed) return;

		if (disposing)
		{
			_userSendMail = null;
			_graphClient?.Dispose();
			_graphClient = null;
		}

		base.Dispose(disposing);
	}

	void BeforeTokenCacheAccess(TokenCacheNotificationArgs args)
	{
		// shouldClearExistingCache replaces the in-memory cache on every access, so
		// AuthenticationData stays the one copy of the cache.
		args.TokenCache.DeserializeMsalV3(AuthenticationData, shouldClearExistingCache: true);
	}

	void AfterTokenCacheAccess(TokenCacheNotificationArgs args)
	{
		if (args.HasStateChanged)
		{
			AuthenticationData = args.TokenCache.SerializeMsalV3();
			Reauthenticated = true;
		}
	}

	static List<Microsoft.Graph.Models.Recipient> MimeKitToMicrosoftRecipients(InternetAddressList recipients)
	{
		// Blank display names become null, and only MailboxAddress entries carry an address, so a
		// GroupAddress yields a recipient with a null address.
		return recipients
			.Select(address => new Microsoft.Graph.Models.Recipient
			{
				EmailAddress = new()
				{
					Name = (!string.IsNullOrEmpty(address.Name)) ? address.Name : null,
					Address = (address as MailboxAddress)?.Address,
				}
			})
			.ToList();
	}
}
