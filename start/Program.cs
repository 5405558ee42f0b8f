using System;

namespace Host
{
	/// <summary>The start: builds the game's scenes, then runs the player's commands from stdin, one per line.</summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			var host = new GameHost(Console.Out);
			host.Start();
			host.Run(Console.In);
			UnityEngine.Engine.Quit();
			return 0;
		}
	}
}
