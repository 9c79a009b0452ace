// Stand-in for Google.Apis.Gmail.v1 GmailService (the Gmail API client), with only the members
// BlackBoxEmail's BBGmailSender calls. Google can't be reached from this build: a send reports
// that no mail left by throwing.
using Google.Apis.Services;

namespace Google.Apis.Gmail.v1;

public class GmailService : IDisposable
{
	public GmailService(BaseClientService.Initializer initializer)
	{
		Initializer = initializer;
		Users = new UsersResource();
	}

	public BaseClientService.Initializer Initializer { get; }

	public UsersResource Users { get; }

	public void Dispose()
	{
		GC.SuppressFinalize(this);
	}

	/// <summary>OAuth 2.0 scopes of the Gmail API.</summary>
	public class Scope
	{
		/// <summary>Send email on the user's behalf.</summary>
		public static string GmailSend = "https://www.googleapis.com/auth/gmail.send";
	}
}

public class UsersResource
{
	public MessagesResource Messages { get; } = new();

	public class MessagesResource
	{
		public SendRequest Send(Data.Message body, string userId) => new(body, userId);

		public class SendRequest
		{
			public SendRequest(Data.Message body, string userId)
			{
				Body = body;
				UserId = userId;
			}

			public Data.Message Body { get; }

			public string UserId { get; }

			public Task<Data.Message> ExecuteAsync(CancellationToken cancellationToken = default)
			{
				cancellationToken.ThrowIfCancellationRequested();
				throw new InvalidOperationException("The Gmail API is not available in this build (stand-in); no mail was sent.");
			}
		}
	}
}
