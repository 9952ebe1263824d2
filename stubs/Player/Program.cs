// The player: what Unity's player does when it opens the game. It registers the scenes and prefabs (built in
// code, since the game's scene and prefab files were never part of the source), loads the first scene, then
// runs frames and feeds input from commands read on standard input, one a line.
using System;
using System.IO;
using UnityEngine;

namespace Player
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string scene = args.Length > 0 ? args[0] : "FirstScene";
			int level;
			Boot(scene, args.Length > 1 && int.TryParse(args[1], out level) ? level : 0);
			string line;
			while ((line = Console.In.ReadLine()) != null)
			{
				if (line.Trim() == "quit") break;
				Commands.Execute(line, Console.Out);
			}
			Host.Quit();
			return 0;
		}

		/// <summary>Starts the game with the given first scene. A scene started directly that needs the
		/// persistent managers gets them; level presets the level to play for PlayScene.</summary>
		public static void Boot(string scene, int level = 0, string persistentDataPath = null)
		{
			int seed;
			Host.Reset(int.TryParse(Environment.GetEnvironmentVariable("GAME_SEED"), out seed) ? seed : 0, persistentDataPath);
			Scenes.Register(level);
			Host.LoadFirstScene(scene);
		}
	}
}
