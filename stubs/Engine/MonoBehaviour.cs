// Stand-in for the Unity engine (UnityEngine): MonoBehaviour, the base of the game's scripts: its messages (Awake,
// OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy...) are found by name and sent by the
// engine; coroutines, Invoke and InvokeRepeating run on the engine's frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken;
		internal bool m_EnabledSent;
		internal bool m_Started;
		internal bool m_StartQueued;
		internal Engine.MessageInfo m_Info;
		internal Action m_UpdateCall;
		internal Action m_FixedUpdateCall;
		internal Action m_LateUpdateCall;
		internal List<Coroutine> m_Coroutines;

		public MonoBehaviour()
		{
		}

		internal Engine.MessageInfo Info
		{
			get
			{
				if (m_Info == null)
					m_Info = Engine.MessageInfo.For(GetType());
				return m_Info;
			}
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}

		// ---- coroutines ----

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
				throw new NullReferenceException("routine is null");
			return Engine.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo method = Info.FindMethod(methodName, value != null ? 1 : 0);
			if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator routine;
			try
			{
				object[] args = method.GetParameters().Length == 0 ? null : new object[] { value };
				routine = (IEnumerator)method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
			catch (Exception e)
			{
				Engine.LogException(e);
				return null;
			}
			return Engine.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			if (routine == null || m_Coroutines == null)
				return;
			foreach (Coroutine c in m_Coroutines.ToArray())
				if (ReferenceEquals(c.m_Routine, routine))
					Engine.StopCoroutine(c);
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine == null || m_Coroutines == null || !ReferenceEquals(routine.m_Owner, this))
				return;
			Engine.StopCoroutine(routine);
		}

		public void StopCoroutine(string methodName)
		{
			if (m_Coroutines == null)
				return;
			foreach (Coroutine c in m_Coroutines.ToArray())
				if (c.m_MethodName == methodName)
					Engine.StopCoroutine(c);
		}

		public void StopAllCoroutines()
		{
			Engine.StopAllCoroutines(this);
		}

		// ---- invoke ----

		/// <summary> Calls the method of that name after time seconds of game time. </summary>
		public void Invoke(string methodName, float time)
		{
			Engine.AddInvoke(this, methodName, time, -1f);
		}

		/// <summary> Calls the method after time seconds, then every repeatRate seconds (game time). </summary>
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Engine.AddInvoke(this, methodName, time, repeatRate);
		}

		public void CancelInvoke()
		{
			Engine.CancelInvoke(this, null);
		}

		public void CancelInvoke(string methodName)
		{
			Engine.CancelInvoke(this, methodName);
		}

		public bool IsInvoking()
		{
			return Engine.IsInvoking(this, null);
		}

		public bool IsInvoking(string methodName)
		{
			return Engine.IsInvoking(this, methodName);
		}
	}
}
