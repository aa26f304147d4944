// Stand-in for the Unity engine (UnityEngine): Component (a part of a GameObject) and Behaviour (a component that
// can be enabled; enabling a MonoBehaviour sends OnEnable, disabling sends OnDisable).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;

		public Component()
		{
		}

		internal void CheckAlive()
		{
			if (m_Destroyed)
				throw new MissingReferenceException("The object of type '" + GetType().Name + "' has been destroyed but you are still trying to access it.");
		}

		public GameObject gameObject
		{
			get
			{
				CheckAlive();
				return m_GameObject;
			}
		}

		public Transform transform
		{
			get
			{
				CheckAlive();
				return m_GameObject != null ? m_GameObject.m_Transform : null;
			}
		}

		public string tag
		{
			get { return gameObject.tag; }
			set { gameObject.tag = value; }
		}

		public bool CompareTag(string tag)
		{
			return gameObject.CompareTag(tag);
		}

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return gameObject.GetComponent(type);
		}

		public bool TryGetComponent<T>(out T component)
		{
			return gameObject.TryGetComponent<T>(out component);
		}

		public T[] GetComponents<T>()
		{
			return gameObject.GetComponents<T>();
		}

		public Component[] GetComponents(Type type)
		{
			return gameObject.GetComponents(type);
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			return gameObject.GetComponentInChildren<T>(includeInactive);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return gameObject.GetComponentsInChildren<T>(includeInactive);
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
		{
			gameObject.GetComponentsInChildren<T>(includeInactive, result);
		}

		public T GetComponentInParent<T>(bool includeInactive = false)
		{
			return gameObject.GetComponentInParent<T>(includeInactive);
		}

		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			return gameObject.GetComponentsInParent<T>(includeInactive);
		}

		public void SendMessage(string methodName)
		{
			gameObject.SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			gameObject.SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			gameObject.SendMessage(methodName, value, options);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			gameObject.SendMessage(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			gameObject.BroadcastMessage(methodName, parameter, options);
		}
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		public Behaviour()
		{
		}

		/// <summary>
		/// In Unity, reading or setting enabled on a destroyed Behaviour throws
		/// MissingReferenceException. This stub never checks m_Destroyed here: the getter returns
		/// the flag, and the setter still changes it, while OnEnabledChanged then does nothing.
		/// </summary>
		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
					return;
				m_Enabled = value;
				Engine.OnEnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled
		{
			get { return m_Enabled && m_GameObject != null && !m_Destroyed && m_GameObject.m_ActiveInHierarchy; }
		}
	}
}
