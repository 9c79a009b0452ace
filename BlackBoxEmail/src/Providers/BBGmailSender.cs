/*
 * Sends mail through the Gmail API with an OAuth token kept in AuthenticationData. ConnectAsync
 * wraps the saved bytes in a TokenDataStore and lets the Google authorization broker reuse or
 * renew the token. When the store changed, it saves the new bytes and fetches the account address.
 * It then builds the GmailService that SendEmailAsync needs, so SendEmailAsync throws until
 * ConnectAsync has run.
 */
using Google.Apis.Auth.OAuth2;
using Google.Apis.Gmail.v1;
using Google.Apis.Gmail.v1.Data;
using Google.Apis.Oauth2.v2;
using Google.Apis.Services;
using Microsoft.IdentityModel.Tokens;

namespace BlackBoxEmail.Providers;

public class BBGmailSender : BlackBoxSender
{
	const string GmailClientId = "YOUR_GMAIL_CLIENT_ID";

	const string GmailClientSecret = "YOUR_GMAIL_CLIENT_SECRET";

	const string GmailAppName = "BlackBoxEmail";

	/// <summary>
	/// The broker stores the token under this key, so it must stay the same across runs for saved
	/// data to be found.
	/// </summary>
	const string GmailStorageUserName = "user";

	static readonly string[] GmailScopes = [GmailService.Scope.GmailSend, Oauth2Service.Scope.UserinfoEmail];

	GmailService? _gmailService;

	public BBGmailSender(object authData)
	{
		if (authData is byte[] tokenData)
		{
			AuthenticationData = tokenData;
		}
	}

	public override async Task ConnectAsync(CancellationToken cancellationToken = default)
	{
		var gmailStore = new TokenDataStore(AuthenticationData);
		var gmailCredential = await GoogleWebAuthorizationBroker.AuthorizeAsync(new ClientSecrets
		{
			ClientId = GmailClientId,
			ClientSecret = GmailClientSecret
		}, GmailScopes, GmailStorageUserName, cancellationToken, gmailStore);

		// Username is only looked up when the token changed, so a sender built from unchanged
		// saved data keeps an empty Username.
		if (gmailStore.Modified)
		{
			Reauthenticated = true;
			AuthenticationData = gmailStore.ToXmlBytes();

			var initializer = new BaseClientService.Initializer
			{
				HttpClientInitializer = gmailCredential,
				ApplicationName = GmailAppName
			};
			using var oAuthService = new Oauth2Service(initializer);
			var userEmail = await oAuthService.Userinfo.Get().ExecuteAsync(cancellationToken);
			Username = userEmail.Email;
		}

		_gmailService = new GmailService(new BaseClientService.Initializer
		{
			HttpClientInitializer = gmailCredential,
			ApplicationName = GmailAppName
		});
	}

	public override Task DisconnectAsync(CancellationToken cancellationToken = default)
	{
		return Task.CompletedTask;
	}

	public override async Task SendEmailAsync(MimeMessage message, CancellationToken cancellationToken = default)
	{
		if (_gmailService is null)
		{
			throw new Exception("Cannot send emails with Gmail before authenticating");
		}

		using var memoryStream = new MemoryStream();
		await message.WriteToAsync(memoryStream, cancellationToken);

		var gmailMessage = new Message
		{
			Raw = Base64UrlEncoder.Encode(memoryStream.ToArray())
		};

		// "me" stands for the account the token belongs to.
		await _gmailService.Users.Messages.Send(gmailMessage, "me").ExecuteAsync(cancellationToken);
	}

	protected override void Dispose(bool disposing)
	{
		if (IsDisposed) return;

		if (disposing)
		{
			_gmailService?.Dispose();
			_gmailService = null;
		}

		base.Dispose(disposing);
	}
}
