// Stand-in for the Unity engine (UnityEngine): Debug, logging to Engine.Log (warnings and errors marked as such);
// isDebugBuild is false unless the host or a test turns it on.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		/// <summary> A development build? False, as in a store build; settable for the debug menu. </summary>
		public static bool isDebugBuild { get; set; }

		static string Text(object message)
		{
			return message == null ? "Null" : message.ToString();
		}

		public static void Log(object message)
		{
			Engine.Write(Text(message));
		}

		public static void Log(object message, Object context)
		{
			Engine.Write(Text(message));
		}

		public static void LogWarning(object message)
		{
			Engine.Write("Warning: " + Text(message));
		}

		public static void LogWarning(object message, Object context)
		{
			LogWarning(message);
		}

		public static void LogError(object message)
		{
			Engine.Write("Error: " + Text(message));
		}

		public static void LogError(object message, Object context)
		{
			LogError(message);
		}

		public static void LogException(Exception exception)
		{
			Engine.LogException(exception);
		}

		public static void LogException(Exception exception, Object context)
		{
			Engine.LogException(exception);
		}
	}
}
