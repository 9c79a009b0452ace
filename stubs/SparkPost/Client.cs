// Stand-in for the SparkPost client (Client and its Transmissions), with only the members
// BlackBoxEmail's BBSparkPostSender calls. SparkPost can't be reached from this build: each
// transmission is kept as a message file (JSON: from, reply-to, subject, text, html, attachments,
// recipients with their type) in the outbox under the user's local application data folder
// ("SparkPost stand-in\Outbox").
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SparkPost;

public class Client
{
	public Client(string apiKey)
	{
		Transmissions = new Transmissions(this);
	}

	public Transmissions Transmissions { get; }
}

public class Transmissions
{
	private static readonly JsonSerializerOptions FileOptions = new() { WriteIndented = true, Converters = { new JsonStringEnumConverter() } };

	private readonly Client _client;

	public Transmissions(Client client)
	{
		_client = client;
	}

	private static string OutboxPath => Path.Combine(
		Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SparkPost stand-in", "Outbox");

	public async Task<SendTransmissionResponse> Send(Transmission transmission)
	{
		ArgumentNullException.ThrowIfNull(transmission);
		var response = new SendTransmissionResponse
		{
			Id = $"{DateTime.Now:yyyyMMdd-HHmmss-fff}-{Guid.NewGuid():N}",
		};

		Directory.CreateDirectory(OutboxPath);
		await System.IO.File.WriteAllTextAsync(Path.Combine(OutboxPath, response.Id + ".json"), JsonSerializer.Serialize(transmission, FileOptions));
		return response;
	}
}

public class SendTransmissionResponse
{
	public string Id { get; set; }
}
