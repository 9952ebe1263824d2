using System;
using System.IO;
using Player;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>Starts the game through the player, as `dotnet run --project stubs/Player -- SCENE LEVEL` does,
	/// in the repository root (Assets/Resources) with a fresh data folder.</summary>
	public sealed class GameRun : IDisposable
	{
		public static readonly string Root = FindRoot();
		public readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

		public GameRun(string scene = null, int level = 0)
		{
			Directory.SetCurrentDirectory(Root);
			if (scene != null) Start(scene, level);
		}

		public void Start(string scene, int level = 0)
		{
			Program.Boot(scene, level, DataPath);
		}

		// The build output may be outside the repository (--artifacts-path): then this file's own folder is the start.
		static string FindRoot([System.Runtime.CompilerServices.CallerFilePath] string source = null)
		{
			string dir = AppContext.BaseDirectory;
			while (dir != null && !File.Exists(Path.Combine(dir, "Game.sln"))) dir = Path.GetDirectoryName(dir);
			return dir ?? Path.GetFullPath(Path.Combine(Path.GetDirectoryName(source), "..", ".."));
		}

		public string Do(string commands)
		{
			StringWriter output = new StringWriter();
			foreach (string line in commands.Split('\n')) Commands.Execute(line, output);
			return output.ToString();
		}

		public T Find<T>(string path) where T : Component
		{
			GameObject go = Commands.Find(path);
			Assert.True(go != null, "no object " + path);
			return go.GetComponent<T>();
		}

		public void Dispose()
		{
			Host.Reset();
			try { Directory.Delete(DataPath, true); } catch (IOException) { }
		}
	}
}
