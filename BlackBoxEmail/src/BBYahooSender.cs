using Google.Apis.Auth.OAuth2;
using Google.Apis.Auth.OAuth2.Flows;
using Google.Apis.Auth.OAuth2.Requests;
using Google.Apis.Auth.OAuth2.Responses;
using Google.Apis.Util;
using Google.Apis.Util.Store;
using MailKit.Net.Smtp;
using MailKit.Security;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Security.Cryptography;
using System.Text;
using System;
using System.Threading;
using Microsoft.IdentityModel.Tokens;
using System.Threading.Tasks;
using Google.Apis.Requests;
using Google.Apis.Http;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;

namespace BlackBoxEmail;

internal class BBYahooSender : Providers.BBSmtpSender
{
	const string YahooAuthorizationServerUrl = "https://api.login.yahoo.com/oauth2/request_auth";

	const string YahooTokenServerUrl = "https://api.login.yahoo.com/oauth2/get_token";

	const string YahooClientId = "YOUR_YAHOO_CLIENT_ID";

	static readonly string[] YahooScopes = ["openid", "mail-w"];

	/// <summary>
	/// Passing null makes the SMTP constructor skip reading options. The host and port are given in
	/// ConnectAsync instead.
	/// </summary>
	public BBYahooSender(object authData) : base(null)
	{
		if (authData is byte[] tokenData)
		{
			AuthenticationData = tokenData;
		}
	}

	public override async Task ConnectAsync(CancellationToken cancellationToken = default)
	{
		var dataStore = new Providers.TokenDataStore(AuthenticationData);

		var flow = new YahooAuthorizationCodeFlow(new AuthorizationCodeFlow.Initializer(YahooAuthorizationServerUrl, YahooTokenServerUrl)
		{
			ClientSecrets = new ClientSecrets { ClientId = YahooClientId },
			Scopes = YahooScopes,
			DataStore = dataStore,
		});

		var codeReceiver = new LocalServerCodeReceiver();
		var credential = await new AuthorizationCodeInstalledApp(flow, codeReceiver)
			.AuthorizeAsync("user", CancellationToken.None)
			.ConfigureAwait(false);
		await credential.GetAccessTokenForRequestAsync(cancellationToken: cancellationToken).ConfigureAwait(false);

		// Modified is set whenever the flow stores, deletes or clears data, such as a new or
		// refreshed token. Otherwise AuthenticationData stays as it was. The saved data does not
		// hold the address, so an empty Username is read again for the SMTP login below.
		if (dataStore.Modified || string.IsNullOrEmpty(Username))
		{
			using var httpClient = new HttpClient();
			var httpRequest = new HttpRequestMessage(HttpMethod.Get, $"https://api.login.yahoo.com/openid/v1/userinfo");
			httpRequest.Headers.Add("Authorization", $"Bearer {credential.Token.AccessToken}");
			var responseString = await (await httpClient.SendAsync(httpRequest, cancellationToken)).Content.ReadAsStringAsync(cancellationToken);

			var infoDict = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(responseString);
			if (infoDict != null)
			{
				// The indexer throws KeyNotFoundException if the response has no "email" key.
				Username = infoDict["email"].ToString();
			}

			if (dataStore.Modified)
			{
				AuthenticationData = dataStore.ToXmlBytes();
				Reauthenticated = true;
			}
		}

		// With Auto on port 587, MailKit upgrades the connection with STARTTLS when the server
		// offers it.
		await CogSmtpClient.ConnectAsync("smtp.mail.yahoo.com", 587, SecureSocketOptions.Auto, cancellationToken);
		var oauth2 = new SaslMechanismOAuthBearer(Username, credential.Token.AccessToken);
		await CogSmtpClient.AuthenticateAsync(oauth2, cancellationToken);
	}
}

/// <summary>
/// Implementing IPkceAuthorizationCodeFlow makes the installed-app flow call the overloads below
/// that carry a code verifier.
/// </summary>
class YahooAuthorizationCodeFlow(AuthorizationCodeFlow.Initializer initializer) : AuthorizationCodeFlow(initializer), IPkceAuthorizationCodeFlow
{
	/// <summary>"Character encoding is UTF-8, presuming the chance of a multibyte character occurring at this boundary is infinitesimal". So, 128.</summary>
	private const int CodeVerifierMaxLengthChars = 128;

	/// <summary>"A random string of at least 43 octets (and a maximum of 128), each of which must be unreserved characters." So, 32 * 3 (96).</summary>
	private const int CodeVerifierRandomNumberLengthBytes = 96;

	private const string ChallengeMethodSha256 = "S256";

	private const string ChallengeMethodPlain = "plain";

	/// <summary>Optional. If unspecified, follows the original request.</summary>
	public string? Prompt { get; set; }

	/// <summary>Optional.</summary>
	public string? Nonce { get; set; }

	/// <inheritdoc />
	public override AuthorizationCodeRequestUrl CreateAuthorizationCodeRequest(string redirectUri)
	{
		return new YahooAuthorizationCodeRequestUrl(new Uri(AuthorizationServerUrl))
		{
			ClientId = ClientSecrets.ClientId,
			RedirectUri = redirectUri,
			Scope = string.Join(' ', Scopes),
			Nonce = Nonce,
			Prompt = Prompt
		};
	}

	/// <inheritdoc />
	public AuthorizationCodeRequestUrl CreateAuthorizationCodeRequest(string redirectUri, [NotNullWhen(true)] out string? codeVerifier)
	{
		// The cast holds because the override above always builds a
		// YahooAuthorizationCodeRequestUrl.
		var authcode = (YahooAuthorizationCodeRequestUrl)CreateAuthorizationCodeRequest(redirectUri);
		// 96 random bytes encode to exactly 128 base64url characters (96 / 3 * 4), the longest
		// verifier allowed.
		var randomNumber = new byte[CodeVerifierRandomNumberLengthBytes];
		using var generator = RandomNumberGenerator.Create();
		generator.GetBytes(randomNumber);

		// 20 bytes give a 27-character nonce, since Base64UrlEncoder drops the padding. This
		// replaces any Nonce set on the flow.
		var randomStringPad = new byte[20];
		generator.GetBytes(randomStringPad);
		authcode.Nonce = Base64UrlEncoder.Encode(randomStringPad);

		codeVerifier = Base64UrlEncoder.Encode(randomNumber);
		try
		{
			// The S256 challenge is base64url(SHA-256(verifier)). ASCII encoding is exact because
			// base64url output contains only ASCII characters.
			var challengeBytes = SHA256.HashData(Encoding.ASCII.GetBytes(codeVerifier));
			authcode.CodeChallenge = Base64UrlEncoder.Encode(challengeBytes);
			authcode.CodeChallengeMethod = ChallengeMethodSha256;
		}
		catch (TargetInvocationException)
		{
			// In the full .NET Framework, the default cryptographic functions might not be available to implement SHA-256. The use
			// of SHA-256 as the method is encouraged for security, but the use of the "plain" method is allowed by the specification.
			// https://tools.ietf.org/html/rfc7636#section-4.2
			authcode.CodeChallenge = codeVerifier;
			authcode.CodeChallengeMethod = ChallengeMethodPlain;
		}
		return authcode;
	}

	/// <inheritdoc />
	public async Task<TokenResponse> ExchangeCodeForTokenAsync(string userId, string code, string codeVerifier, string redirectUri, CancellationToken taskCancellationToken)
	{
		// The verifier must be the one made with this request's challenge, or the token server
		// rejects the code.
		var request = CreateAuthorizationCodeTokenRequest(userId, code, redirectUri);
		request.CodeVerifier = codeVerifier;
		return await ExchangeCodeForTokenAsync(userId, request, taskCancellationToken).ConfigureAwait(false);
	}
}

class YahooAuthorizationCodeRequestUrl(Uri authorizationServerUrl) : AuthorizationCodeRequestUrl(authorizationServerUrl)
{
	/// <summary>
	/// Gets or sets the "prompt" which controls whether the user is asked again
	/// to sign in or to give consent.
	/// Optional.
	/// </summary>
	[RequestParameter("prompt", RequestParameterType.Query)]
	public string? Prompt { get; set; }

	/// <summary>
	/// Gets or sets the "nonce" which is used as a simple approach to prevent replay attacks in Implicit or Hybrid flow. This value is
	/// reflected back in the ID Token. Optional.
	/// </summary>
	[RequestParameter("nonce", RequestParameterType.Query)]
	public string? Nonce { get; set; }

	/// <summary>
	/// Gets or sets the "code_challenge" used in Proof Key for Code Exchange (PKCE, https://tools.ietf.org/html/rfc7636). Optional.
	/// </summary>
	[RequestParameter("code_challenge", RequestParameterType.Query)]
	public string? CodeChallenge { get; set; }

	/// <summary>
	/// Gets or sets the "code_challenge_method" used in Proof Key for Code Exchange (PKCE, https://tools.ietf.org/html/rfc7636). Optional.
	/// </summary>
	[RequestParameter("code_challenge_method", RequestParameterType.Query)]
	public string? CodeChallengeMethod { get; set; }
}
