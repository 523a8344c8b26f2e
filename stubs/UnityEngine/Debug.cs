// Stands in for Unity's Debug: every line goes to the console and to Engine.Log; errors and exceptions are counted
// (Engine.ErrorCount, Engine.ExceptionCount).
using System;

namespace UnityEngine
{
	enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public sealed class Debug
	{
		static void Write(LogType type, string text)
		{
			string line = (type == LogType.Log ? "" : type + ": ") + text;
			lock (Engine.Log)
			{
				if (type == LogType.Error || type == LogType.Assert) Engine.ErrorCount++;
				if (type == LogType.Exception) Engine.ExceptionCount++;
				Engine.Log.Add(line);
			}
			Console.WriteLine(line);
		}

		public static void Log(object message) { Write(LogType.Log, message?.ToString() ?? "Null"); }
		/// <summary>
		/// The context is ignored here and in the overloads below it, whereas Unity uses it to
		/// highlight that object in the editor.
		/// </summary>
		public static void Log(object message, Object context) { Log(message); }
		public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
		public static void LogWarning(object message) { Write(LogType.Warning, message?.ToString() ?? "Null"); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
		public static void LogError(object message) { Write(LogType.Error, message?.ToString() ?? "Null"); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception?.ToString() ?? "Null"); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }
		/// <summary>
		/// Draws nothing, and neither do the overloads below it; Unity draws the line in the Scene
		/// view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
	}
}
