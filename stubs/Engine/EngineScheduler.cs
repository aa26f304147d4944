// Stand-in for the Unity engine (UnityEngine): the engine's running of coroutines and of Invoke/InvokeRepeating.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static partial class Engine
	{
		sealed class InvokeEntry
		{
			public MonoBehaviour Owner;
			public string Method;
			public double Due;
			public float Rate;
			public int CreatedFrame;
			public bool Cancelled;
		}

		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		static long s_FixedPasses;

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			GameObject go = owner.m_GameObject;
			if (owner.m_Destroyed || go == null || go.m_IsPrefab || !go.m_ActiveInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + (go != null ? go.m_Name : owner.m_Name) + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(owner, routine, methodName);
			if (owner.m_Coroutines == null)
				owner.m_Coroutines = new List<Coroutine>();
			owner.m_Coroutines.Add(c);
			s_Coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutine(Coroutine c)
		{
			if (c.m_Done)
				return;
			c.m_Done = true;
			if (c.m_Owner.m_Coroutines != null)
				c.m_Owner.m_Coroutines.Remove(c);
		}

		internal static void StopAllCoroutines(MonoBehaviour mb)
		{
			if (mb.m_Coroutines == null || mb.m_Coroutines.Count == 0)
				return;
			foreach (Coroutine c in mb.m_Coroutines.ToArray())
				c.m_Done = true;
			mb.m_Coroutines.Clear();
		}

		static void Finish(Coroutine c)
		{
			StopCoroutine(c);
			List<Coroutine> waiters = c.m_Waiters;
			c.m_Waiters = null;
			if (waiters != null)
				foreach (Coroutine w in waiters)
					if (!w.m_Done && w.m_Wait == Coroutine.Wait.Other)
						Step(w);
		}

		/// <summary> Runs the coroutine on to its next yield and notes what it waits for. </summary>
		static void Step(Coroutine c)
		{
			c.m_Wait = Coroutine.Wait.Running;
			while (true)
			{
				if (c.m_Done)
					return;
				IEnumerator top = c.m_Stack[c.m_Stack.Count - 1];
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					LogException(e);
					StopCoroutine(c);
					return;
				}
				if (c.m_Done)
					return;
				if (!moved)
				{
					c.m_Stack.RemoveAt(c.m_Stack.Count - 1);
					if (c.m_Stack.Count == 0)
					{
						Finish(c);
						return;
					}
					continue;
				}
				object y = top.Current;
				if (y == null)
				{
					c.m_Wait = Coroutine.Wait.NextFrame;
					c.m_YieldFrame = Time.s_FrameCount;
					return;
				}
				WaitForSeconds wait = y as WaitForSeconds;
				if (wait != null)
				{
					c.m_Wait = Coroutine.Wait.Seconds;
					c.m_YieldFrame = Time.s_FrameCount;
					c.m_ResumeAt = (s_InFixed ? Time.s_FixedTime : Time.s_Time) + wait.m_Seconds;
					return;
				}
				if (y is WaitForFixedUpdate)
				{
					c.m_Wait = Coroutine.Wait.FixedUpdate;
					c.m_YieldFixedPass = s_FixedPasses;
					return;
				}
				Coroutine other = y as Coroutine;
				if (other != null)
				{
					if (other.m_Done)
						continue;
					c.m_Wait = Coroutine.Wait.Other;
					if (other.m_Waiters == null)
						other.m_Waiters = new List<Coroutine>();
					other.m_Waiters.Add(c);
					return;
				}
				IEnumerator nested = y as IEnumerator;
				if (nested != null)
				{
					c.m_Stack.Add(nested);
					continue;
				}
				// An object of any type not handled above resumes on the next frame in this stub;
				// Unity instead holds WaitForEndOfFrame until the end of the current frame and an
				// AsyncOperation until it completes.
				c.m_Wait = Coroutine.Wait.NextFrame;
				c.m_YieldFrame = Time.s_FrameCount;
				return;
			}
		}

		/// <summary> Resumes the coroutines waiting for a frame or for seconds of game time. </summary>
		static void CoroutinePass()
		{
			int n = s_Coroutines.Count;
			for (int i = 0; i < n; i++)
			{
				Coroutine c = s_Coroutines[i];
				if (c.m_Done)
					continue;
				if (c.m_Wait == Coroutine.Wait.NextFrame && c.m_YieldFrame < Time.s_FrameCount)
					Step(c);
				else if (c.m_Wait == Coroutine.Wait.Seconds && c.m_YieldFrame < Time.s_FrameCount && Time.s_Time >= c.m_ResumeAt)
					Step(c);
			}
			s_Coroutines.RemoveAll(x => x.m_Done);
		}

		/// <summary> Resumes the coroutines waiting for a fixed step (after the step's physics). </summary>
		static void FixedCoroutinePass()
		{
			s_FixedPasses++;
			int n = s_Coroutines.Count;
			for (int i = 0; i < n; i++)
			{
				Coroutine c = s_Coroutines[i];
				if (!c.m_Done && c.m_Wait == Coroutine.Wait.FixedUpdate && c.m_YieldFixedPass < s_FixedPasses)
					Step(c);
			}
		}

		// ---- invoke ----

		internal static void AddInvoke(MonoBehaviour owner, string methodName, float time, float repeatRate)
		{
			if (owner.m_Destroyed)
				return;
			InvokeEntry e = new InvokeEntry();
			e.Owner = owner;
			e.Method = methodName;
			e.Due = Time.s_Time + Math.Max(0f, time);
			e.Rate = repeatRate;
			e.CreatedFrame = Time.s_FrameCount;
			s_Invokes.Add(e);
		}

		internal static void CancelInvoke(MonoBehaviour owner, string methodName)
		{
			foreach (InvokeEntry e in s_Invokes)
				if (ReferenceEquals(e.Owner, owner) && (methodName == null || e.Method == methodName))
					e.Cancelled = true;
		}

		internal static bool IsInvoking(MonoBehaviour owner, string methodName)
		{
			foreach (InvokeEntry e in s_Invokes)
				if (!e.Cancelled && ReferenceEquals(e.Owner, owner) && (methodName == null || e.Method == methodName))
					return true;
			return false;
		}

		/// <summary> Calls the Invokes that are due (game time; a timeScale of 0 holds them). </summary>
		static void InvokePass()
		{
			int n = s_Invokes.Count;
			for (int i = 0; i < n; i++)
			{
				InvokeEntry e = s_Invokes[i];
				if (e.Cancelled)
					continue;
				if (e.Owner.m_Destroyed)
				{
					e.Cancelled = true;
					continue;
				}
				if (e.CreatedFrame >= Time.s_FrameCount || Time.s_Time < e.Due)
					continue;
				if (e.Rate > 0f)
					e.Due += e.Rate;
				else
					e.Cancelled = true;
				MethodInfo method = e.Owner.Info.FindMethod(e.Method, 0);
				if (method == null || method.GetParameters().Length != 0)
				{
					Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called.");
					e.Cancelled = true;
					continue;
				}
				CallMessage(e.Owner, method, null);
			}
			s_Invokes.RemoveAll(x => x.Cancelled);
		}
	}
}
