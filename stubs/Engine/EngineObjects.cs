// Stand-in for the Unity engine (UnityEngine): the engine's own book-keeping of objects and components: the lists of
// live objects, messages found by name (cached per type), activation, enabling, Start, destruction and prefabs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static partial class Engine
	{
		/// <summary> An ordered set that can be walked by index while items come and go (gone items leave holes). </summary>
		internal sealed class Roster<T> where T : class
		{
			T[] m_Items = new T[16];
			int m_Count;
			int m_Holes;
			int m_Walking;
			readonly Dictionary<T, int> m_Index = new Dictionary<T, int>(ReferenceEqualityComparer.Instance);

			public int Count { get { return m_Count; } }
			public int Live { get { return m_Index.Count; } }
			public T this[int i] { get { return m_Items[i]; } }

			public bool Contains(T item)
			{
				return m_Index.ContainsKey(item);
			}

			public void Add(T item)
			{
				if (m_Index.ContainsKey(item))
					return;
				if (m_Count == m_Items.Length)
				{
					if (m_Walking == 0 && m_Holes > m_Count / 4)
						Compact();
					if (m_Count == m_Items.Length)
						Array.Resize(ref m_Items, m_Items.Length * 2);
				}
				m_Items[m_Count] = item;
				m_Index[item] = m_Count;
				m_Count++;
			}

			public void Remove(T item)
			{
				int i;
				if (m_Index.Remove(item, out i))
				{
					m_Items[i] = null;
					m_Holes++;
				}
			}

			public void BeginWalk()
			{
				if (m_Walking == 0 && m_Holes > 0)
					Compact();
				m_Walking++;
			}

			public void EndWalk()
			{
				m_Walking--;
			}

			public void Clear()
			{
				Array.Clear(m_Items, 0, m_Count);
				m_Count = 0;
				m_Holes = 0;
				m_Index.Clear();
			}

			public List<T> ToList()
			{
				List<T> list = new List<T>(m_Index.Count);
				for (int i = 0; i < m_Count; i++)
					if (m_Items[i] != null)
						list.Add(m_Items[i]);
				return list;
			}

			void Compact()
			{
				int j = 0;
				for (int i = 0; i < m_Count; i++)
				{
					T item = m_Items[i];
					if (item == null)
						continue;
					m_Items[j] = item;
					m_Index[item] = j;
					j++;
				}
				Array.Clear(m_Items, j, m_Count - j);
				m_Count = j;
				m_Holes = 0;
			}
		}

		/// <summary> A script type's messages, found by name whatever their access (the most derived one wins). </summary>
		internal sealed class MessageInfo
		{
			static readonly Dictionary<Type, MessageInfo> s_Cache = new Dictionary<Type, MessageInfo>();

			readonly Type m_Type;
			readonly Dictionary<string, MethodInfo[]> m_ByName = new Dictionary<string, MethodInfo[]>();
			public readonly MethodInfo Awake;
			public readonly MethodInfo OnEnable;
			public readonly MethodInfo Start;
			public readonly MethodInfo FixedUpdate;
			public readonly MethodInfo Update;
			public readonly MethodInfo LateUpdate;
			public readonly MethodInfo OnDisable;
			public readonly MethodInfo OnDestroy;
			public readonly MethodInfo OnApplicationPause;
			public readonly MethodInfo OnApplicationFocus;

			MessageInfo(Type type)
			{
				m_Type = type;
				Awake = FindMethod("Awake", 0);
				OnEnable = FindMethod("OnEnable", 0);
				Start = FindMethod("Start", 0);
				FixedUpdate = FindMethod("FixedUpdate", 0);
				Update = FindMethod("Update", 0);
				LateUpdate = FindMethod("LateUpdate", 0);
				OnDisable = FindMethod("OnDisable", 0);
				OnDestroy = FindMethod("OnDestroy", 0);
				OnApplicationPause = FindMethod("OnApplicationPause", 1);
				OnApplicationFocus = FindMethod("OnApplicationFocus", 1);
			}

			public static MessageInfo For(Type type)
			{
				MessageInfo info;
				if (!s_Cache.TryGetValue(type, out info))
				{
					info = new MessageInfo(type);
					s_Cache[type] = info;
				}
				return info;
			}

			static bool IsEngineBase(Type t)
			{
				return t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object)
					|| t == typeof(ScriptableObject) || t == typeof(object);
			}

			/// <summary> The methods of that name in the most derived script class that declares one. </summary>
			public MethodInfo[] Methods(string name)
			{
				MethodInfo[] found;
				if (m_ByName.TryGetValue(name, out found))
					return found;
				found = new MethodInfo[0];
				for (Type t = m_Type; t != null && !IsEngineBase(t); t = t.BaseType)
				{
					List<MethodInfo> list = new List<MethodInfo>();
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
							list.Add(m);
					if (list.Count > 0)
					{
						found = list.ToArray();
						break;
					}
				}
				m_ByName[name] = found;
				return found;
			}

			/// <summary> The method of that name taking argCount arguments if there is one, else the other form. </summary>
			public MethodInfo FindMethod(string name, int argCount)
			{
				MethodInfo[] methods = Methods(name);
				MethodInfo other = null;
				foreach (MethodInfo m in methods)
				{
					if (m.GetParameters().Length == argCount)
						return m;
					other = m;
				}
				return other;
			}
		}

		// ---- registries ----

		internal static bool s_Loading;
		internal static int s_Suspend;
		static readonly List<Component> s_LoadingList = new List<Component>();
		static readonly Roster<GameObject> s_AllObjects = new Roster<GameObject>();
		static readonly Dictionary<Type, Roster<Component>> s_Buckets = new Dictionary<Type, Roster<Component>>();
		static readonly Dictionary<Type, Roster<Component>[]> s_FindCache = new Dictionary<Type, Roster<Component>[]>();
		static readonly Roster<MonoBehaviour> s_FixedUpdateRoster = new Roster<MonoBehaviour>();
		static readonly Roster<MonoBehaviour> s_UpdateRoster = new Roster<MonoBehaviour>();
		static readonly Roster<MonoBehaviour> s_LateUpdateRoster = new Roster<MonoBehaviour>();
		static readonly Roster<MonoBehaviour> s_PauseRoster = new Roster<MonoBehaviour>();
		static readonly Roster<MonoBehaviour> s_FocusRoster = new Roster<MonoBehaviour>();
		static List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
		static List<MonoBehaviour> s_StartSpare = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, double>> s_PendingDestroys = new List<KeyValuePair<Object, double>>();

		/// <summary> No messages now: a scene is being loaded, or a clone being made. </summary>
		internal static bool Suspended
		{
			get { return s_Loading || s_Suspend > 0; }
		}

		static void Register(Component c)
		{
			Roster<Component> bucket;
			Type type = c.GetType();
			if (!s_Buckets.TryGetValue(type, out bucket))
			{
				bucket = new Roster<Component>();
				s_Buckets[type] = bucket;
				s_FindCache.Clear();
			}
			bucket.Add(c);
		}

		static void Unregister(Component c)
		{
			Roster<Component> bucket;
			if (s_Buckets.TryGetValue(c.GetType(), out bucket))
				bucket.Remove(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
				RemoveFromRosters(mb);
		}

		internal static object NewInstance(Type type)
		{
			try
			{
				return Activator.CreateInstance(type, true);
			}
			catch (TargetInvocationException e)
			{
				LogException(e.InnerException ?? e);
				return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
			}
			catch (MissingMethodException)
			{
				return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
			}
		}

		internal static void InitGameObject(GameObject go, Type transformType)
		{
			Transform t = (Transform)NewInstance(transformType);
			t.m_GameObject = go;
			go.m_Transform = t;
			go.m_Components.Add(t);
			s_AllObjects.Add(go);
			Register(t);
		}

		/// <summary> A new component of that type on go, registered, with no messages yet. </summary>
		internal static Component CreateComponent(GameObject go, Type type)
		{
			Component c = (Component)NewInstance(type);
			c.m_GameObject = go;
			go.m_Components.Add(c);
			if (!go.m_IsPrefab)
			{
				Register(c);
				if (s_Loading)
					s_LoadingList.Add(c);
			}
			return c;
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type == null || !typeof(Component).IsAssignableFrom(type))
			{
				Debug.LogError("AddComponent asking for invalid type " + type);
				return null;
			}
			if (type.IsAbstract || type.IsInterface)
			{
				Debug.LogError("Cannot add component of type '" + type.Name + "' because it is abstract.");
				return null;
			}
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type needed in new Type[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (needed != null && go.GetComponent(needed) == null)
						AddComponent(go, needed);
			}
			if (typeof(Transform).IsAssignableFrom(type))
				return ReplaceTransform(go, type);
			Component c = CreateComponent(go, type);
			if (!Suspended && !go.m_IsPrefab && go.m_ActiveInHierarchy && c is MonoBehaviour mb)
				AwakeAndEnable(mb);
			return c;
		}

		static Transform ReplaceTransform(GameObject go, Type type)
		{
			Transform old = go.m_Transform;
			if (type.IsInstanceOfType(old))
				return old;
			Transform t = (Transform)NewInstance(type);
			t.m_GameObject = go;
			t.TakeOver(old);
			go.m_Components[0] = t;
			go.m_Transform = t;
			Unregister(old);
			old.m_Destroyed = true;
			if (!go.m_IsPrefab)
				Register(t);
			return t;
		}

		// ---- activity ----

		internal static void UpdateActiveFlags(GameObject go)
		{
			Transform parent = go.m_Transform.m_Parent;
			go.m_ActiveInHierarchy = go.m_ActiveSelf && (parent == null || parent.m_GameObject.m_ActiveInHierarchy);
			List<Transform> children = go.m_Transform.m_Children;
			for (int i = 0; i < children.Count; i++)
				UpdateActiveFlags(children[i].m_GameObject);
		}

		internal static void CollectHierarchy(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			List<Transform> children = go.m_Transform.m_Children;
			for (int i = 0; i < children.Count; i++)
				CollectHierarchy(children[i].m_GameObject, list);
		}

		internal static void OnActiveChanged(GameObject go, bool nowActive)
		{
			if (Suspended || go.m_IsPrefab)
				return;
			if (nowActive)
				ActivateHierarchy(go);
			else
				DeactivateHierarchy(go);
		}

		internal static void OnParentChanged(Transform t, bool wasActive)
		{
			GameObject go = t.m_GameObject;
			Transform parent = t.m_Parent;
			if (parent != null && parent.m_GameObject.m_IsPrefab && !go.m_IsPrefab)
				MakePrefabInternal(go);
			UpdateActiveFlags(go);
			if (wasActive != go.m_ActiveInHierarchy)
				OnActiveChanged(go, go.m_ActiveInHierarchy);
		}

		/// <summary> Awake (first time) and OnEnable for every script of the objects now active in this hierarchy. </summary>
		internal static void ActivateHierarchy(GameObject root)
		{
			List<GameObject> all = new List<GameObject>();
			CollectHierarchy(root, all);
			foreach (GameObject go in all)
			{
				if (go.m_Destroyed || !go.m_ActiveInHierarchy || go.m_IsPrefab)
					continue;
				foreach (Component c in go.m_Components.ToArray())
					if (c is MonoBehaviour mb)
						AwakeAndEnable(mb);
			}
		}

		/// <summary> OnDisable for the enabled scripts of the objects now inactive; their coroutines stop. </summary>
		static void DeactivateHierarchy(GameObject root)
		{
			List<GameObject> all = new List<GameObject>();
			CollectHierarchy(root, all);
			foreach (GameObject go in all)
			{
				if (go.m_ActiveInHierarchy)
					continue;
				foreach (Component c in go.m_Components.ToArray())
				{
					if (c is MonoBehaviour mb)
					{
						StopAllCoroutines(mb);
						DisableBehaviour(mb);
					}
				}
			}
		}

		internal static void OnEnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || mb.m_GameObject == null || mb.m_Destroyed || Suspended || mb.m_GameObject.m_IsPrefab)
				return;
			if (!mb.m_GameObject.m_ActiveInHierarchy || !mb.m_Awoken)
				return;
			if (mb.m_Enabled)
				EnableBehaviour(mb);
			else
				DisableBehaviour(mb);
		}

		internal static void AwakeAndEnable(MonoBehaviour mb)
		{
			if (mb.m_Destroyed || mb.m_Destroying)
				return;
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				CallMessage(mb, mb.Info.Awake, null);
				if (mb.m_Destroyed || mb.m_Destroying)
					return;
			}
			if (mb.m_Enabled && mb.m_GameObject.m_ActiveInHierarchy)
				EnableBehaviour(mb);
		}

		static void EnableBehaviour(MonoBehaviour mb)
		{
			if (mb.m_EnabledSent || mb.m_Destroyed || mb.m_Destroying)
				return;
			mb.m_EnabledSent = true;
			MessageInfo info = mb.Info;
			if (info.FixedUpdate != null)
			{
				if (mb.m_FixedUpdateCall == null)
					mb.m_FixedUpdateCall = MakeCall(mb, info.FixedUpdate);
				s_FixedUpdateRoster.Add(mb);
			}
			if (info.Update != null)
			{
				if (mb.m_UpdateCall == null)
					mb.m_UpdateCall = MakeCall(mb, info.Update);
				s_UpdateRoster.Add(mb);
			}
			if (info.LateUpdate != null)
			{
				if (mb.m_LateUpdateCall == null)
					mb.m_LateUpdateCall = MakeCall(mb, info.LateUpdate);
				s_LateUpdateRoster.Add(mb);
			}
			if (info.OnApplicationPause != null)
				s_PauseRoster.Add(mb);
			if (info.OnApplicationFocus != null)
				s_FocusRoster.Add(mb);
			if (!mb.m_Started && !mb.m_StartQueued)
			{
				mb.m_StartQueued = true;
				s_StartQueue.Add(mb);
			}
			CallMessage(mb, info.OnEnable, null);
		}

		static void DisableBehaviour(MonoBehaviour mb)
		{
			if (!mb.m_EnabledSent)
				return;
			mb.m_EnabledSent = false;
			RemoveFromRosters(mb);
			CallMessage(mb, mb.Info.OnDisable, null);
		}

		static void RemoveFromRosters(MonoBehaviour mb)
		{
			s_FixedUpdateRoster.Remove(mb);
			s_UpdateRoster.Remove(mb);
			s_LateUpdateRoster.Remove(mb);
			s_PauseRoster.Remove(mb);
			s_FocusRoster.Remove(mb);
		}

		/// <summary> A fast call for a void, parameterless message; null when it must go through reflection. </summary>
		static Action MakeCall(MonoBehaviour mb, MethodInfo method)
		{
			if (method.ReturnType != typeof(void) || method.GetParameters().Length != 0)
				return null;
			try
			{
				return (Action)Delegate.CreateDelegate(typeof(Action), mb, method);
			}
			catch (ArgumentException)
			{
				return null;
			}
		}

		/// <summary> Start for the scripts enabled since the last time, before their first update. </summary>
		static void RunStarts()
		{
			int rounds = 0;
			while (s_StartQueue.Count > 0 && rounds++ < 100)
			{
				List<MonoBehaviour> batch = s_StartQueue;
				s_StartQueue = s_StartSpare;
				s_StartSpare = batch;
				for (int i = 0; i < batch.Count; i++)
				{
					MonoBehaviour mb = batch[i];
					mb.m_StartQueued = false;
					if (mb.m_Destroyed || mb.m_Destroying || mb.m_Started || !mb.m_EnabledSent)
						continue;
					mb.m_Started = true;
					CallMessage(mb, mb.Info.Start, null);
				}
				batch.Clear();
			}
		}

		// ---- calling ----

		/// <summary> Calls a message (with arg when it takes one); one returning IEnumerator runs as a coroutine. </summary>
		internal static void CallMessage(MonoBehaviour mb, MethodInfo method, object arg)
		{
			if (method == null)
				return;
			object result;
			try
			{
				ParameterInfo[] ps = method.GetParameters();
				object[] args = null;
				if (ps.Length == 1)
				{
					object value = arg;
					Type pt = ps[0].ParameterType;
					if (value == null && pt.IsValueType)
						value = Activator.CreateInstance(pt);
					args = new object[] { value };
				}
				result = method.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
			catch (Exception e)
			{
				LogException(e);
				return;
			}
			// Unity runs only some messages, such as Start, as coroutines and reports a script
			// error for others such as Update. Here the result of any message is started as a
			// coroutine when it is an IEnumerator and the object is still active in the hierarchy.
			IEnumerator routine = result as IEnumerator;
			if (routine != null && !mb.m_Destroyed)
			{
				if (mb.m_GameObject != null && mb.m_GameObject.m_ActiveInHierarchy)
					StartCoroutine(mb, routine, null);
			}
		}

		internal static int SendMessageTo(GameObject go, string methodName, object value)
		{
			if (go.m_IsPrefab || !go.m_ActiveInHierarchy)
				return 0;
			int receivers = 0;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed)
					continue;
				MethodInfo[] methods = mb.Info.Methods(methodName);
				if (methods.Length == 0)
					continue;
				MethodInfo chosen = null;
				foreach (MethodInfo m in methods)
				{
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 1 && (value == null || ps[0].ParameterType.IsInstanceOfType(value)))
					{
						chosen = m;
						break;
					}
				}
				if (chosen == null)
				{
					foreach (MethodInfo m in methods)
						if (m.GetParameters().Length == 0)
							chosen = m;
				}
				if (chosen == null)
				{
					Debug.LogError("Failed to call function " + methodName + " of class " + mb.GetType().Name + ": the argument does not fit.");
					continue;
				}
				receivers++;
				CallMessage(mb, chosen, value);
			}
			return receivers;
		}

		internal static void SendToRoster(Roster<MonoBehaviour> roster, bool pause, object arg)
		{
			List<MonoBehaviour> list = roster.ToList();
			foreach (MonoBehaviour mb in list)
			{
				if (mb.m_Destroyed || !mb.m_EnabledSent)
					continue;
				CallMessage(mb, pause ? mb.Info.OnApplicationPause : mb.Info.OnApplicationFocus, arg);
			}
		}

		/// <summary> Logs "Exception: Type: message" and the top of the stack, as the engine's console does. </summary>
		internal static void LogException(Exception e)
		{
			while (e is TargetInvocationException && e.InnerException != null)
				e = e.InnerException;
			// Unity's console shows the exception type and message with nothing before them. This
			// stub puts "Exception: " ahead of that line, then adds at most two stack lines.
			string text = "Exception: " + e.GetType().Name + ": " + e.Message;
			string stack = e.StackTrace;
			if (!string.IsNullOrEmpty(stack))
			{
				string[] lines = stack.Split('\n');
				text += "\n  " + lines[0].Trim();
				if (lines[0].Contains(" UnityEngine."))
				{
					// Thrown inside the engine: the caller in the game says more.
					foreach (string line in lines)
					{
						if (!line.Contains(" UnityEngine.") && line.Trim().Length > 0)
						{
							text += "\n  " + line.Trim();
							break;
						}
					}
				}
			}
			Write(text);
		}

		// ---- destruction ----

		internal static void QueueDestroy(Object obj, float delay)
		{
			s_PendingDestroys.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + Math.Max(0f, delay)));
		}

		/// <summary> Destroys what is due: every plain Destroy, and the delayed ones whose time has come. </summary>
		static void ProcessDestroys()
		{
			int rounds = 0;
			bool any = true;
			while (any && rounds++ < 20)
			{
				any = false;
				for (int i = 0; i < s_PendingDestroys.Count; i++)
				{
					KeyValuePair<Object, double> entry = s_PendingDestroys[i];
					if (entry.Value > Time.s_Time && !entry.Key.m_Destroyed)
						continue;
					s_PendingDestroys.RemoveAt(i);
					i--;
					if (!entry.Key.m_Destroyed)
					{
						any = true;
						DestroyNow(entry.Key, true);
					}
				}
			}
		}

		/// <summary> Ends an object now: OnDisable then OnDestroy (scripts that had Awake), then it is null. </summary>
		internal static void DestroyNow(Object obj, bool sendMessages)
		{
			if (obj.m_Destroyed || obj.m_Destroying)
				return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				DestroyGameObject(go, sendMessages);
				return;
			}
			Component c = obj as Component;
			if (c != null)
			{
				if (c is Transform)
				{
					Debug.LogError("Can't destroy Transform component of '" + c.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
					return;
				}
				c.m_Destroying = true;
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && sendMessages && c.m_GameObject != null && !c.m_GameObject.m_IsPrefab)
				{
					DisableBehaviour(mb);
					if (mb.m_Awoken)
						CallMessage(mb, mb.Info.OnDestroy, null);
				}
				if (c.m_GameObject != null)
					c.m_GameObject.m_Components.Remove(c);
				EndComponent(c);
				return;
			}
			ScriptableObject so = obj as ScriptableObject;
			obj.m_Destroying = true;
			if (so != null && sendMessages)
			{
				CallScriptable(so, "OnDisable");
				CallScriptable(so, "OnDestroy");
			}
			obj.m_Destroyed = true;
		}

		static void DestroyGameObject(GameObject root, bool sendMessages)
		{
			List<GameObject> all = new List<GameObject>();
			CollectHierarchy(root, all);
			foreach (GameObject go in all)
			{
				go.m_Destroying = true;
				foreach (Component c in go.m_Components)
					c.m_Destroying = true;
			}
			if (sendMessages && !root.m_IsPrefab)
			{
				foreach (GameObject go in all)
					foreach (Component c in go.m_Components.ToArray())
						if (c is MonoBehaviour mb)
						{
							StopAllCoroutines(mb);
							DisableBehaviour(mb);
						}
				foreach (GameObject go in all)
					foreach (Component c in go.m_Components.ToArray())
						if (c is MonoBehaviour mb && mb.m_Awoken)
							CallMessage(mb, mb.Info.OnDestroy, null);
			}
			Transform parent = root.m_Transform.m_Parent;
			if (parent != null)
				parent.m_Children.Remove(root.m_Transform);
			foreach (GameObject go in all)
			{
				go.m_Destroyed = true;
				s_AllObjects.Remove(go);
				foreach (Component c in go.m_Components)
					EndComponent(c);
			}
		}

		static void EndComponent(Component c)
		{
			c.m_Destroyed = true;
			Unregister(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				mb.m_EnabledSent = false;
				StopAllCoroutines(mb);
				CancelInvoke(mb, null);
			}
		}

		internal static void CallScriptable(ScriptableObject so, string message)
		{
			MethodInfo m = MessageInfo.For(so.GetType()).FindMethod(message, 0);
			if (m == null)
				return;
			try
			{
				m.Invoke(so, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new object[] { null }, null);
			}
			catch (Exception e)
			{
				LogException(e);
			}
		}

		// ---- prefabs ----

		static void MakePrefabInternal(GameObject root)
		{
			List<GameObject> all = new List<GameObject>();
			CollectHierarchy(root, all);
			foreach (GameObject go in all)
			{
				go.m_IsPrefab = true;
				foreach (Component c in go.m_Components)
				{
					Unregister(c);
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null)
					{
						mb.m_EnabledSent = false;
						StopAllCoroutines(mb);
						CancelInvoke(mb, null);
					}
				}
			}
		}

		// ---- finding ----

		/// <summary> Live (not prefab, not destroyed) objects of that type, active ones unless includeInactive. </summary>
		internal static List<Object> FindLive(Type type, bool includeInactive, bool firstOnly)
		{
			List<Object> result = new List<Object>();
			if (type == typeof(GameObject) || type == typeof(Object))
			{
				for (int i = 0; i < s_AllObjects.Count; i++)
				{
					GameObject go = s_AllObjects[i];
					if (go == null || go.m_Destroyed || go.m_IsPrefab || (!includeInactive && !go.m_ActiveInHierarchy))
						continue;
					result.Add(go);
					if (firstOnly)
						return result;
				}
				if (type == typeof(GameObject))
					return result;
			}
			Roster<Component>[] buckets;
			if (!s_FindCache.TryGetValue(type, out buckets))
			{
				List<Roster<Component>> list = new List<Roster<Component>>();
				foreach (KeyValuePair<Type, Roster<Component>> pair in s_Buckets)
					if (type.IsAssignableFrom(pair.Key))
						list.Add(pair.Value);
				buckets = list.ToArray();
				s_FindCache[type] = buckets;
			}
			foreach (Roster<Component> bucket in buckets)
			{
				for (int i = 0; i < bucket.Count; i++)
				{
					Component c = bucket[i];
					if (c == null || c.m_Destroyed || c.m_GameObject == null || c.m_GameObject.m_IsPrefab)
						continue;
					if (!includeInactive && !c.m_GameObject.m_ActiveInHierarchy)
						continue;
					result.Add(c);
					if (firstOnly)
						return result;
				}
			}
			return result;
		}

		internal static GameObject FindGameObject(string name)
		{
			string[] parts = name.Split('/');
			bool rooted = name.StartsWith("/");
			List<string> segments = new List<string>();
			foreach (string p in parts)
				if (p.Length > 0)
					segments.Add(p);
			if (segments.Count == 0)
				return null;
			string last = segments[segments.Count - 1];
			for (int i = 0; i < s_AllObjects.Count; i++)
			{
				GameObject go = s_AllObjects[i];
				if (go == null || go.m_Destroyed || go.m_IsPrefab || !go.m_ActiveInHierarchy || go.m_Name != last)
					continue;
				Transform t = go.m_Transform;
				bool match = true;
				for (int s = segments.Count - 2; s >= 0; s--)
				{
					t = t.m_Parent;
					if (t == null || t.m_GameObject.m_Name != segments[s])
					{
						match = false;
						break;
					}
				}
				if (match && rooted && t.m_Parent != null)
					match = false;
				if (match)
					return go;
			}
			return null;
		}
	}
}
