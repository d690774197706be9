using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts on an empty world with its own saved-data folder.</summary>
public abstract class GameTest : IDisposable
{
	protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
		ServeGame();
		EngineLoop.Reset();
		PhotonCloud.Reset();
	}

	static string serverUrl;

	// The game server stand-in serves the tests of this process on a free loopback port, named
	// through GAME_SERVER_URL when the tests load: compiling a test's constructor may already read
	// ConfigFile's URLs from it. Each test starts the server empty.
	[System.Runtime.CompilerServices.ModuleInitializer]
	internal static void NameTheServer()
	{
		var free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/");
		free.Stop();
	}

	static void ServeGame()
	{
		if (serverUrl == null)
		{
			serverUrl = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			GameServer.Start(serverUrl);
		}
		GameServer.Reset();
	}

	public virtual void Dispose()
	{
		EngineLoop.Reset();
		PhotonCloud.Reset();
		if (Directory.Exists(dataDir)) Directory.Delete(dataDir, true);
	}
}
