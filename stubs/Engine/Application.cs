// Stand-in for the Unity engine (UnityEngine): Application, an Android phone. OpenURL logs the address and, like a
// phone leaving for another app and coming back, sends OnApplicationFocus(false), OnApplicationPause(true), then
// OnApplicationPause(false) and OnApplicationFocus(true).
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16,
		WebGLPlayer = 17
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}

	public static class Application
	{
		static string s_PersistentDataPath = Path.Combine(Path.GetTempPath(), "UnityPersistentData");

		/// <summary> The folder for saved data (PlayerPrefs, saves); the host and tests set it. </summary>
		public static string persistentDataPath
		{
			get { return s_PersistentDataPath; }
			set { s_PersistentDataPath = value; }
		}

		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.Android; }
		}

		public static bool isEditor
		{
			get { return false; }
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		public static int targetFrameRate { get; set; } = -1;

		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		public static void OpenURL(string url)
		{
			Engine.Write("OpenURL: " + url);
			Engine.SendAwayAndBack();
		}

		public static void Quit()
		{
			Engine.Write("Application.Quit");
		}
	}
}
