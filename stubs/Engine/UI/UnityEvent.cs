// Stand-in for the Unity engine (UnityEngine.Events): plain events that keep their listeners and call them on Invoke.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	/// <summary> The common base of the events. </summary>
	[Serializable]
	public abstract class UnityEventBase
	{
	}

	/// <summary> An event without arguments: listeners are called in the order they were added. </summary>
	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		private List<UnityAction> m_Calls = new List<UnityAction>();

		public UnityEvent()
		{
		}

		public void AddListener(UnityAction call)
		{
			if (call == null)
				throw new ArgumentNullException(nameof(call));
			m_Calls.Add(call);
		}

		public void RemoveListener(UnityAction call)
		{
			m_Calls.RemoveAll(c => c == call);
		}

		public void RemoveAllListeners()
		{
			m_Calls.Clear();
		}

		/// <summary> Calls every listener; listeners added while it runs wait for the next Invoke. </summary>
		public void Invoke()
		{
			UnityAction[] calls = m_Calls.ToArray();
			foreach (UnityAction call in calls)
				call();
		}
	}

	/// <summary> An event with one argument. </summary>
	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		private List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();

		public UnityEvent()
		{
		}

		public void AddListener(UnityAction<T0> call)
		{
			if (call == null)
				throw new ArgumentNullException(nameof(call));
			m_Calls.Add(call);
		}

		public void RemoveListener(UnityAction<T0> call)
		{
			m_Calls.RemoveAll(c => c == call);
		}

		public void RemoveAllListeners()
		{
			m_Calls.Clear();
		}

		public void Invoke(T0 arg0)
		{
			UnityAction<T0>[] calls = m_Calls.ToArray();
			foreach (UnityAction<T0> call in calls)
				call(arg0);
		}
	}
}
