// Stand-in for UnityEngine.Debug: messages go to standard output as "[Log] …", "[Warning] …", "[Error] …" and are
// kept in Debug.Logged for tests; DrawLine draws nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Debug
	{
		public static readonly List<string> Logged = new List<string>();

		public static void ClearLog()
		{
			Logged.Clear();
		}

		static void Write(string kind, object message)
		{
			string line = "[" + kind + "] " + (message == null ? "Null" : message.ToString());
			Logged.Add(line);
			Console.WriteLine(line);
		}

		public static void Log(object message)
		{
			Write("Log", message);
		}

		public static void Log(object message, Object context)
		{
			Write("Log", message);
		}

		public static void LogWarning(object message)
		{
			Write("Warning", message);
		}

		public static void LogWarning(object message, Object context)
		{
			Write("Warning", message);
		}

		public static void LogError(object message)
		{
			Write("Error", message);
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color)
		{
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
		{
		}
	}
}
