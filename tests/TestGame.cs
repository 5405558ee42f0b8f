using System;
using System.IO;
using Host;
using UnityEngine;

namespace Tests
{
	/// <summary>
	/// A run of the start program for a test: a fresh engine, a temporary persistent data folder, the scenes built by
	/// start's own code, and the console commands typed as a player would. Log lines are collected in Output.
	/// </summary>
	public sealed class TestGame : IDisposable
	{
		readonly StringWriter output = new StringWriter();
		readonly string dataPath;
		readonly bool keepData;
		public readonly GameHost Host;

		/// <param name="dataFolder">An existing persistent data folder to run on (kept afterwards), as a restart would.</param>
		public TestGame(int scene = Scenes.Game, string dataFolder = null)
		{
			keepData = dataFolder != null;
			dataPath = dataFolder ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dataPath);
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
			Debug.output = line => output.WriteLine(line);
			// What the game draws at random (a new level's tempo, a new node's note...) is the same on every run.
			UnityEngine.Random.InitState(1);
			Host = new GameHost(output);
			Host.Start(scene);
		}

		public string Output { get { return output.ToString(); } }

		/// <summary>Runs console commands, one per line, and returns what they printed.</summary>
		public string Type(string commands)
		{
			int start = output.GetStringBuilder().Length;
			Host.Run(new StringReader(commands));
			return output.ToString().Substring(start);
		}

		public void Dispose()
		{
			Engine.Quit();
			Engine.Reset();
			StaticState.Restore();
			Debug.output = Console.WriteLine;
			if(!keepData) try { Directory.Delete(dataPath, true); } catch(IOException) { }
		}
	}
}
