using System.Reflection;
using System.Runtime.CompilerServices;
using Galteza.Data.Common;
using Galteza.Data.CustomData;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Xunit;

namespace Program.Tests.DocumentManager;

/// <summary>
/// WelraBex as its windows reach the document manager (GaltezaBaseViewModel.SendCallIpcToDocumentWindow):
/// the document manager runs (its mutex is held), and WelraBex's App, as App.GetIoC finds it, hands out
/// an IPC block of the test's own, which Received reads as the document manager's listener does.
/// Tests that use it share the collection "Application and connection statics": Application.Current
/// and StaticData's connection are one for the process.
/// </summary>
sealed class DocumentManagerRunning : IDisposable
{
	const string DocumentManagerMutex = "WelraBex-{4F4AF75C-BC78-4170-AED1-05CD3858D425}";

	readonly CogIpcManager _sent;
	readonly CogIpcManager _listener;
	readonly Mutex _running;
	readonly FieldInfo _applicationCurrent;
	readonly string _name;

	public DocumentManagerRunning()
	{
		_name = "document-manager-" + Guid.NewGuid().ToString("N");
		_sent = new CogIpcManager(_name, 5000);
		_listener = new CogIpcManager(_name, 5000);
		_sent.Open();
		_listener.Open();
		_running = new Mutex(false, DocumentManagerMutex);

		var app = RuntimeHelpers.GetUninitializedObject(Type.GetType("WelraBex.App, WelraBex", true)!);
		app.GetType().GetProperty("AppHost", BindingFlags.NonPublic | BindingFlags.Instance)!
			.SetValue(app, new Host(new ServiceCollection().AddSingleton(_sent).BuildServiceProvider()));
		_applicationCurrent = Type.GetType("System.Windows.Application, PresentationFramework", true)!.GetField("current")!;
		_applicationCurrent.SetValue(null, app);
	}

	/// <summary>The messages sent so far, in order.</summary>
	public List<DocumentDataForIpc> Received()
	{
		var messages = new List<DocumentDataForIpc>();
		while (_listener.ReadIpcBytes() == 0)
		{
			var message = new DocumentDataForIpc();
			Assert.True(message.FromByteArray(_listener._readBuffer));
			messages.Add(message);
		}

		return messages;
	}

	public void Dispose()
	{
		_applicationCurrent.SetValue(null, null);
		_running.Dispose();
		_sent.Dispose();
		_listener.Dispose();
		// Off Windows the block is a file in the temp folder (CogIpcManager).
		File.Delete(Path.Combine(Path.GetTempPath(), _name + ".ipc"));
	}

	sealed class Host(IServiceProvider services) : IHost
	{
		public IServiceProvider Services => services;

		public Task StartAsync(CancellationToken cancellationToken = default) => Task.CompletedTask;

		public Task StopAsync(CancellationToken cancellationToken = default) => Task.CompletedTask;

		public void Dispose()
		{
		}
	}
}
