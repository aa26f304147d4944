// Stand-in for the Unity engine (UnityEngine): Engine is what the host and the tests drive in place of the Unity
// player: it loads scenes built in code, runs frames (fixed steps with physics, Update, coroutines, LateUpdate),
// passes input on and says where the log goes. Not a Unity class.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class Engine
	{
		/// <summary> Where Debug.Log, LogWarning, LogError, print and logged exceptions go. </summary>
		public static Action<string> Log = Console.WriteLine;

		/// <summary> Called once a frame after Update, coroutines and Invokes, before LateUpdate. </summary>
		public static event Action Updated;

		/// <summary> Real seconds in one frame. </summary>
		internal const float FrameSeconds = 1f / 60f;

		internal static bool s_InFixed;
		static bool s_InFrame;
		static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
		static readonly List<string> s_SceneOrder = new List<string>();
		static string s_PendingScene;
		internal static string s_ActiveScene = "";

		internal static void Write(string text)
		{
			Action<string> log = Log;
			if (log != null)
				log(text);
		}

		// ---- scenes ----

		/// <summary> Names a scene and the code that builds it (as loading it from the scene file would). </summary>
		public static void RegisterScene(string name, Action build)
		{
			if (!s_Scenes.ContainsKey(name))
				s_SceneOrder.Add(name);
			s_Scenes[name] = build;
		}

		internal static string SceneName(int buildIndex)
		{
			return buildIndex >= 0 && buildIndex < s_SceneOrder.Count ? s_SceneOrder[buildIndex] : null;
		}

		internal static int SceneIndex(string name)
		{
			return s_SceneOrder.IndexOf(name);
		}

		internal static void QueueSceneLoad(string name)
		{
			if (!s_Scenes.ContainsKey(name))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
				return;
			}
			s_PendingScene = name;
		}

		/// <summary>
		/// Ends every object of the scene (not DontDestroyOnLoad ones) with OnDisable and OnDestroy, builds the scene
		/// again with no messages while it is built, then sends Awake and OnEnable to the scripts of active objects.
		/// </summary>
		public static void LoadSceneNow(string name)
		{
			Action build;
			if (!s_Scenes.TryGetValue(name, out build))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
				return;
			}
			s_PendingScene = null;
			List<GameObject> roots = new List<GameObject>();
			foreach (GameObject go in s_AllObjects.ToList())
				if (go.m_Transform.m_Parent == null && !go.m_DontDestroy)
					roots.Add(go);
			foreach (GameObject go in roots)
				if (go.m_IsPrefab)
					DestroyNow(go, false);
			foreach (GameObject go in roots)
				if (!go.m_Destroyed)
					DestroyNow(go, true);
			s_PendingDestroys.RemoveAll(p => p.Key.m_Destroyed);
			s_ActiveScene = name;
			s_LoadingList.Clear();
			s_Loading = true;
			try
			{
				build();
			}
			catch (Exception e)
			{
				LogException(e);
			}
			finally
			{
				s_Loading = false;
			}
			Component[] created = s_LoadingList.ToArray();
			s_LoadingList.Clear();
			foreach (Component c in created)
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed || mb.m_GameObject == null || mb.m_GameObject.m_IsPrefab)
					continue;
				if (mb.m_GameObject.m_ActiveInHierarchy)
					AwakeAndEnable(mb);
			}
		}

		// ---- frames ----

		/// <summary>
		/// One frame of 1/60 s real time: input edges, Start, fixed steps (FixedUpdate, physics, WaitForFixedUpdate),
		/// Update, coroutines, Invokes, Updated, LateUpdate, destroys that are due, a queued scene load.
		/// </summary>
		public static void Frame()
		{
			if (s_InFrame)
				throw new InvalidOperationException("Engine.Frame was called from inside a frame.");
			s_InFrame = true;
			try
			{
				Time.BeginFrame(FrameSeconds);
				Input.BeginFrame();
				RunStarts();
				while (Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time)
				{
					Time.s_FixedTime += Time.fixedDeltaTime;
					s_InFixed = true;
					try
					{
						RunStarts();
						Walk(s_FixedUpdateRoster, 0);
						try
						{
							Physics.Simulate(Time.fixedDeltaTime);
						}
						catch (Exception e)
						{
							LogException(e);
						}
						FixedCoroutinePass();
					}
					finally
					{
						s_InFixed = false;
					}
					ProcessDestroys();
				}
				RunStarts();
				Walk(s_UpdateRoster, 1);
				CoroutinePass();
				InvokePass();
				Action updated = Updated;
				if (updated != null)
				{
					foreach (Delegate d in updated.GetInvocationList())
					{
						try
						{
							((Action)d)();
						}
						catch (Exception e)
						{
							LogException(e);
						}
					}
				}
				Walk(s_LateUpdateRoster, 2);
				ProcessDestroys();
			}
			finally
			{
				s_InFixed = false;
				s_InFrame = false;
			}
			if (s_PendingScene != null)
			{
				string scene = s_PendingScene;
				s_PendingScene = null;
				LoadSceneNow(scene);
			}
		}

		/// <summary> Sends FixedUpdate (0), Update (1) or LateUpdate (2) to the enabled, started scripts. </summary>
		static void Walk(Roster<MonoBehaviour> roster, int which)
		{
			roster.BeginWalk();
			try
			{
				int n = roster.Count;
				for (int i = 0; i < n; i++)
				{
					MonoBehaviour mb = roster[i];
					if (mb == null || !mb.m_Started || !mb.m_EnabledSent)
						continue;
					Action call = which == 0 ? mb.m_FixedUpdateCall : which == 1 ? mb.m_UpdateCall : mb.m_LateUpdateCall;
					if (call != null)
					{
						try
						{
							call();
						}
						catch (Exception e)
						{
							LogException(e);
						}
					}
					else
					{
						MessageInfo info = mb.Info;
						CallMessage(mb, which == 0 ? info.FixedUpdate : which == 1 ? info.Update : info.LateUpdate, null);
					}
				}
			}
			finally
			{
				roster.EndWalk();
			}
		}

		/// <summary> Runs frames for that many seconds of real time (60 frames a second). </summary>
		public static void Run(float seconds)
		{
			int frames = (int)Math.Round(seconds / FrameSeconds);
			for (int i = 0; i < frames; i++)
				Frame();
		}

		// ---- prefabs ----

		/// <summary> go and its hierarchy become a prefab: no messages, not found; Instantiate makes live copies. </summary>
		public static void MakePrefab(GameObject go)
		{
			if (Object.IsNullOrDestroyed(go))
				return;
			MakePrefabInternal(go);
		}

		// ---- application events ----

		/// <summary> OnApplicationPause(paused) to every enabled script on an active object. </summary>
		public static void SendApplicationPause(bool paused)
		{
			SendToRoster(s_PauseRoster, true, paused);
		}

		/// <summary> OnApplicationFocus(focus) likewise. </summary>
		public static void SendApplicationFocus(bool focus)
		{
			SendToRoster(s_FocusRoster, false, focus);
		}

		/// <summary> Another screen comes over the app and goes: focus lost, paused, resumed, focus back. </summary>
		internal static void SendAwayAndBack()
		{
			SendApplicationFocus(false);
			SendApplicationPause(true);
			SendApplicationPause(false);
			SendApplicationFocus(true);
		}

		// ---- tests ----

		/// <summary>
		/// For tests: every object goes (DontDestroyOnLoad ones and prefabs too, with no messages), time starts at 0
		/// (timeScale 1, fixedDeltaTime 0.02), input is cleared and PlayerPrefs are read again from the file.
		/// Updated handlers and registered scenes stay.
		/// </summary>
		public static void Reset()
		{
			foreach (GameObject go in s_AllObjects.ToList())
			{
				go.m_Destroyed = true;
				foreach (Component c in go.m_Components)
				{
					c.m_Destroyed = true;
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null)
					{
						mb.m_EnabledSent = false;
						if (mb.m_Coroutines != null)
							mb.m_Coroutines.Clear();
					}
				}
			}
			s_AllObjects.Clear();
			s_Buckets.Clear();
			s_FindCache.Clear();
			s_FixedUpdateRoster.Clear();
			s_UpdateRoster.Clear();
			s_LateUpdateRoster.Clear();
			s_PauseRoster.Clear();
			s_FocusRoster.Clear();
			s_StartQueue.Clear();
			s_StartSpare.Clear();
			s_PendingDestroys.Clear();
			s_LoadingList.Clear();
			foreach (Coroutine c in s_Coroutines)
				c.m_Done = true;
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_FixedPasses = 0;
			s_PendingScene = null;
			s_Loading = false;
			s_Suspend = 0;
			s_InFixed = false;
			s_ActiveScene = "";
			Time.Reset();
			Input.Reset();
			PlayerPrefs.Reload();
		}

		// ---- input ----

		/// <summary> The touch (mouse button 0) goes down or up; each change shows in its own frame. </summary>
		public static void SetTouch(bool down)
		{
			Input.QueueTouch(down);
		}

		public static void SetMousePosition(Vector3 p)
		{
			Input.s_MousePosition = p;
		}

		/// <summary> A key press: GetKeyDown and GetKey are true for the next frame. </summary>
		public static void PressKey(KeyCode k)
		{
			Input.s_PendingKeys.Add(k);
		}

		public static void SetAxis(string name, float v)
		{
			Input.s_Axes[name] = v;
		}
	}
}
