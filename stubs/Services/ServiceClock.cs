// Stand-in plumbing shared by the service stand-ins (no vendor of its own): what the real SDKs answer
// later (ads, consent, store, sign-in) is queued here and delivered on the engine's next frame (the first
// frame after Time.frameCount of the call), from UnityEngine.Engine.Updated, which also drives LeanTween. A hidden DontDestroyOnLoad object ("~Services")
// marks one run of the app: when Engine.Reset destroys it, the stand-ins forget what they held in
// memory and drop their queued answers, as SDKs do when an app starts again.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace StubServices
{
	internal static class ServiceClock
	{
		struct Answer
		{
			internal int frame;
			internal Action action;
		}

		static readonly List<Answer> queue = new List<Answer>();
		static GameObject anchor;
		static bool hooked;

		/// <summary>Raised when the app was started again (Engine.Reset): stand-ins clear their state.</summary>
		internal static event Action Restarted;

		/// <summary>Notices an app restart; every stand-in calls it before it touches its state.</summary>
		internal static void Check()
		{
			if (!hooked)
			{
				hooked = true;
				Engine.Updated += OnUpdated;
			}
			if (object.ReferenceEquals(anchor, null))
			{
				anchor = MakeAnchor();
				return;
			}
			if (anchor == null)
			{
				queue.Clear();
				anchor = MakeAnchor();
				if (Restarted != null)
					Restarted();
			}
		}

		/// <summary>Runs the action on the engine's next frame.</summary>
		internal static void NextFrame(Action action)
		{
			Check();
			Answer answer = new Answer();
			answer.frame = Time.frameCount;
			answer.action = action;
			queue.Add(answer);
		}

		/// <summary>Runs a callback of the game, logging its exception as the engine does, so the frame goes on.</summary>
		internal static void Run(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				LogException(e);
			}
		}

		internal static void LogException(Exception e)
		{
			Debug.LogException(e);
		}

		static GameObject MakeAnchor()
		{
			GameObject go = new GameObject("~Services");
			UnityEngine.Object.DontDestroyOnLoad(go);
			return go;
		}

		static void OnUpdated()
		{
			Check();
			LeanTween.UpdateTweens();
			if (queue.Count == 0)
				return;
			// Answers asked for during this frame, also by the ones run now, wait for the next one.
			int frame = Time.frameCount;
			List<Action> due = new List<Action>();
			queue.RemoveAll(answer =>
			{
				if (answer.frame >= frame)
					return false;
				due.Add(answer.action);
				return true;
			});
			foreach (Action action in due)
				Run(action);
		}
	}
}
