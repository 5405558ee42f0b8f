// Stand-in for UnityEngine.Debug (engine): logs to stdout; drawing is inert.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Write("", message); }
		public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogErrorFormat(string format, params object[] args) { Write("Error: ", string.Format(format, args)); }
		public static void LogException(Exception exception) { Write("Exception: ", exception); }

		/// <summary>Where log lines go; the host may redirect it (tests read it).</summary>
		public static Action<string> output = Console.WriteLine;

		static void Write(string prefix, object message)
		{
			output(prefix + (message == null ? "Null" : message.ToString()));
		}
	}
}
