// Stand-in for UnityEngine.Debug: the log goes to the console (Console.Out), debug drawing does nothing.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static bool isDebugBuild { get { return true; } }

		static string Text(object message)
		{
			return message == null ? "Null" : message.ToString();
		}

		public static void Log(object message)
		{
			Console.Out.WriteLine(Text(message));
		}

		public static void LogWarning(object message)
		{
			Console.Out.WriteLine("Warning: " + Text(message));
		}

		public static void LogError(object message)
		{
			Console.Out.WriteLine("Error: " + Text(message));
		}

		public static void LogException(Exception exception)
		{
			Console.Out.WriteLine("Exception: " + exception);
		}

		public static void Assert(bool condition)
		{
			if (!condition)
				LogError("Assertion failed");
		}

		public static void Assert(bool condition, object message)
		{
			if (!condition)
				LogError("Assertion failed: " + Text(message));
		}

		/// <summary>
		/// Draws nothing here, while Unity draws the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color)
		{
		}
	}
}
