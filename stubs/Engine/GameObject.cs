// Stand-in for the Unity engine (UnityEngine): GameObject, a named object in the scene with a Transform, components,
// a tag, a layer and an active state (its own and in the hierarchy).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public sealed class GameObject : Object
	{
		internal Transform m_Transform;
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal bool m_ActiveInHierarchy = true;
		internal bool m_IsPrefab;
		internal bool m_DontDestroy;
		internal string m_Tag = "Untagged";
		internal int m_Layer;
		bool m_IsStatic;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			m_Name = name ?? "";
			Engine.InitGameObject(this, typeof(Transform));
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			if (components != null)
				foreach (Type type in components)
					AddComponent(type);
		}

		internal GameObject(string name, Type transformType, bool internalCtor)
		{
			m_Name = name ?? "";
			Engine.InitGameObject(this, transformType);
		}

		void CheckAlive()
		{
			if (m_Destroyed)
				throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
		}

		public Transform transform
		{
			get
			{
				CheckAlive();
				return m_Transform;
			}
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		/// <summary>
		/// Unlike Unity, which throws MissingReferenceException on a destroyed object, tag, layer,
		/// isStatic, activeSelf and activeInHierarchy here keep answering after destruction, with
		/// activeInHierarchy giving false.
		/// </summary>
		public string tag
		{
			get { return m_Tag; }
			// Any non-empty string is accepted here, while Unity rejects a tag that is not defined
			// in its tag list; null or empty becomes "Untagged" in this stub.
			set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
		}

		public bool CompareTag(string tag)
		{
			return m_Tag == tag;
		}

		public int layer
		{
			get { return m_Layer; }
			set
			{
				if (value < 0 || value > 31)
				{
					Debug.LogError("A game object can only be in one layer. The layer needs to be in the range [0...31]");
					return;
				}
				m_Layer = value;
			}
		}

		public bool isStatic
		{
			get { return m_IsStatic; }
			set { m_IsStatic = value; }
		}

		public bool activeSelf
		{
			get { return m_ActiveSelf; }
		}

		public bool activeInHierarchy
		{
			get { return m_ActiveInHierarchy && !m_Destroyed; }
		}

		public void SetActive(bool value)
		{
			CheckAlive();
			if (m_ActiveSelf == value)
				return;
			bool was = m_ActiveInHierarchy;
			m_ActiveSelf = value;
			Engine.UpdateActiveFlags(this);
			if (was != m_ActiveInHierarchy)
				Engine.OnActiveChanged(this, m_ActiveInHierarchy);
		}

		// ---- components ----

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			CheckAlive();
			return Engine.AddComponent(this, componentType);
		}

		public T GetComponent<T>()
		{
			CheckAlive();
			List<Component> list = m_Components;
			for (int i = 0; i < list.Count; i++)
				if (list[i] is T found)
					return found;
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			CheckAlive();
			List<Component> list = m_Components;
			for (int i = 0; i < list.Count; i++)
				if (type.IsInstanceOfType(list[i]))
					return list[i];
			return null;
		}

		public bool TryGetComponent<T>(out T component)
		{
			component = GetComponent<T>();
			return component != null && !(component is Object o && o.m_Destroyed);
		}

		public T[] GetComponents<T>()
		{
			CheckAlive();
			List<T> result = new List<T>();
			foreach (Component c in m_Components)
				if (c is T found)
					result.Add(found);
			return result.ToArray();
		}

		public Component[] GetComponents(Type type)
		{
			CheckAlive();
			List<Component> result = new List<Component>();
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c))
					result.Add(c);
			return result.ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			CheckAlive();
			return FindInChildren<T>(this, includeInactive);
		}

		static T FindInChildren<T>(GameObject go, bool includeInactive)
		{
			if (!includeInactive && !go.m_ActiveInHierarchy)
				return default(T);
			foreach (Component c in go.m_Components)
				if (c is T found)
					return found;
			List<Transform> children = go.m_Transform.m_Children;
			for (int i = 0; i < children.Count; i++)
			{
				T found = FindInChildren<T>(children[i].m_GameObject, includeInactive);
				if (found != null)
					return found;
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> result = new List<T>();
			GetComponentsInChildren<T>(includeInactive, result);
			return result.ToArray();
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
		{
			CheckAlive();
			result.Clear();
			CollectInChildren(this, includeInactive, result);
		}

		static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> result)
		{
			if (!includeInactive && !go.m_ActiveInHierarchy)
				return;
			foreach (Component c in go.m_Components)
				if (c is T found)
					result.Add(found);
			List<Transform> children = go.m_Transform.m_Children;
			for (int i = 0; i < children.Count; i++)
				CollectInChildren(children[i].m_GameObject, includeInactive, result);
		}

		public T GetComponentInParent<T>(bool includeInactive = false)
		{
			CheckAlive();
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				GameObject go = t.m_GameObject;
				if (!includeInactive && !go.m_ActiveInHierarchy)
					continue;
				foreach (Component c in go.m_Components)
					if (c is T found)
						return found;
			}
			return default(T);
		}

		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			CheckAlive();
			List<T> result = new List<T>();
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				GameObject go = t.m_GameObject;
				if (!includeInactive && !go.m_ActiveInHierarchy)
					continue;
				foreach (Component c in go.m_Components)
					if (c is T found)
						result.Add(found);
			}
			return result.ToArray();
		}

		// ---- messages ----

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		/// <summary> Calls the method of that name, whatever its access, on every MonoBehaviour of this object. </summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			CheckAlive();
			int receivers = Engine.SendMessageTo(this, methodName, value);
			if (receivers == 0 && options == SendMessageOptions.RequireReceiver && m_ActiveInHierarchy && !m_IsPrefab)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName)
		{
			BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, options);
		}

		/// <summary> SendMessage to this object and every object below it. </summary>
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			CheckAlive();
			List<GameObject> all = new List<GameObject>();
			Engine.CollectHierarchy(this, all);
			int receivers = 0;
			foreach (GameObject go in all)
				if (!go.m_Destroyed)
					receivers += Engine.SendMessageTo(go, methodName, parameter);
			if (receivers == 0 && options == SendMessageOptions.RequireReceiver && m_ActiveInHierarchy && !m_IsPrefab)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		// ---- find ----

		/// <summary> An active object by name, or by path ("a/b", "/root/a"). </summary>
		public static GameObject Find(string name)
		{
			if (name == null)
				throw new ArgumentNullException(nameof(name));
			return Engine.FindGameObject(name);
		}
	}
}
