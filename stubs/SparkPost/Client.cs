// Stand-in for the SparkPost client (Client and its Transmissions), with only the members
// BlackBoxEmail's BBSparkPostSender calls. SparkPost can't be reached from this build: a send
// reports that no mail left by throwing.
namespace SparkPost;

public class Client
{
	public Client(string apiKey)
	{
		ApiKey = apiKey;
		Transmissions = new Transmissions(this);
	}

	public string ApiKey { get; }

	public Transmissions Transmissions { get; }
}

public class Transmissions
{
	private readonly Client _client;

	public Transmissions(Client client)
	{
		_client = client;
	}

	public Task Send(Transmission transmission)
	{
		ArgumentNullException.ThrowIfNull(transmission);
		throw new InvalidOperationException("The SparkPost API is not available in this build (stand-in); no mail was sent.");
	}
}
