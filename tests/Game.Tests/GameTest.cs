using System;
using System.IO;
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
		EngineLoop.Reset();
		PhotonCloud.Reset();
	}

	public virtual void Dispose()
	{
		EngineLoop.Reset();
		PhotonCloud.Reset();
		if (Directory.Exists(dataDir)) Directory.Delete(dataDir, true);
	}
}
