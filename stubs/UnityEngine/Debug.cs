// Stand-in for Unity's Debug: the host engine is not on this machine; only what the game calls.
// Lines go to standard output (errors prefixed) and to Application.logMessageReceived.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message)
		{
			Write(message == null ? "Null" : message.ToString(), "", LogType.Log);
		}

		public static void LogError(object message)
		{
			Write(message == null ? "Null" : message.ToString(), Environment.StackTrace, LogType.Error);
		}

		// What the player loop prints for an exception thrown by a message or a coroutine.
		internal static void LogException(Exception e)
		{
			Write(e.GetType().Name + ": " + e.Message, e.StackTrace ?? "", LogType.Exception);
		}

		static void Write(string message, string stackTrace, LogType type)
		{
			if (type == LogType.Log)
				Console.WriteLine(message);
			else
				Console.WriteLine("[" + type + "] " + message + (type == LogType.Exception ? "\n" + stackTrace : ""));
			Application.RaiseLog(message, stackTrace, type);
		}
	}

	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}
}
