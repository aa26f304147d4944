// Stand-in for the Unity engine (UnityEngine): Instantiate's copying. The whole hierarchy is cloned; every reference
// to an object or component inside it is pointed at its clone. Engine types (namespace UnityEngine...) copy all their
// instance fields (arrays, collections and engine-class values deep-copied); game scripts copy the fields Unity
// serializes (public or [SerializeField], not [NonSerialized]/static/readonly, of serializable types); other fields
// keep what the constructor gave.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		const int MaxDepth = 10;

		sealed class FieldPlan
		{
			public FieldInfo[] Fields;
			public bool Engine;
		}

		sealed class Context
		{
			public readonly Dictionary<object, object> Map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			public readonly Dictionary<object, object> Copies = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			public readonly List<KeyValuePair<Component, Component>> Pairs = new List<KeyValuePair<Component, Component>>();
		}

		static readonly Dictionary<Type, FieldPlan> s_Plans = new Dictionary<Type, FieldPlan>();
		static readonly Dictionary<Type, bool> s_SerializableTypes = new Dictionary<Type, bool>();
		static readonly Dictionary<Type, bool> s_PlainStructs = new Dictionary<Type, bool>();

		public static Object Instantiate(Object original, Transform parent, bool worldStays, bool hasPose, Vector3 pos, Quaternion rot)
		{
			if (Object.IsNullOrDestroyed(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcRoot = original as GameObject;
			if (srcRoot == null && original is Component comp)
				srcRoot = comp.m_GameObject;
			if (srcRoot == null)
				return CloneLoose(original);

			Context ctx = new Context();
			GameObject clone;
			Engine.s_Suspend++;
			try
			{
				clone = CloneStructure(srcRoot, ctx);
				Engine.UpdateActiveFlags(clone);
				foreach (KeyValuePair<Component, Component> pair in ctx.Pairs)
					CopyComponent(pair.Key, pair.Value, ctx);
				clone.m_Name = srcRoot.m_Name + "(Clone)";
				Transform src = srcRoot.m_Transform;
				Transform t = clone.m_Transform;
				if (parent != null)
				{
					if (hasPose)
					{
						t.SetParent(parent, false);
						t.position = pos;
						t.rotation = rot;
					}
					else if (worldStays)
					{
						Vector3 worldPos = src.position;
						Quaternion worldRot = src.rotation;
						Vector3 worldScale = src.lossyScale;
						t.SetParent(parent, false);
						t.position = worldPos;
						t.rotation = worldRot;
						Vector3 ps = parent.lossyScale;
						t.localScale = new Vector3(ps.x != 0f ? worldScale.x / ps.x : 0f, ps.y != 0f ? worldScale.y / ps.y : 0f, ps.z != 0f ? worldScale.z / ps.z : 0f);
					}
					else
					{
						t.SetParent(parent, false);
					}
				}
				else if (hasPose)
				{
					t.localPosition = pos;
					t.localRotation = rot;
				}
				else if (src.m_Parent != null)
				{
					// A clone of a child object, made without a parent, stays where the original is in the world.
					t.localPosition = src.position;
					t.localRotation = src.rotation;
					t.localScale = src.lossyScale;
				}
			}
			finally
			{
				Engine.s_Suspend--;
			}
			if (!clone.m_IsPrefab && !Engine.Suspended && clone.m_ActiveInHierarchy)
				Engine.ActivateHierarchy(clone);
			if (original is GameObject)
				return clone;
			return (Object)ctx.Map[original];
		}

		static GameObject CloneStructure(GameObject src, Context ctx)
		{
			GameObject dst = new GameObject(src.m_Name, src.m_Transform.GetType(), true);
			dst.m_Tag = src.m_Tag;
			dst.m_Layer = src.m_Layer;
			dst.isStatic = src.isStatic;
			dst.m_ActiveSelf = src.m_ActiveSelf;
			ctx.Map[src] = dst;
			ctx.Map[src.m_Transform] = dst.m_Transform;
			ctx.Pairs.Add(new KeyValuePair<Component, Component>(src.m_Transform, dst.m_Transform));
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed)
					continue;
				Component d = Engine.CreateComponent(dst, c.GetType());
				ctx.Map[c] = d;
				ctx.Pairs.Add(new KeyValuePair<Component, Component>(c, d));
			}
			foreach (Transform child in src.m_Transform.m_Children)
			{
				GameObject childClone = CloneStructure(child.m_GameObject, ctx);
				childClone.m_Transform.m_Parent = dst.m_Transform;
				dst.m_Transform.m_Children.Add(childClone.m_Transform);
			}
			return dst;
		}

		static void CopyComponent(Component src, Component dst, Context ctx)
		{
			Transform st = src as Transform;
			if (st != null)
			{
				Transform dt = (Transform)dst;
				dt.m_LocalPosition = st.m_LocalPosition;
				dt.m_LocalRotation = st.m_LocalRotation;
				dt.m_LocalScale = st.m_LocalScale;
			}
			Behaviour sb = src as Behaviour;
			if (sb != null)
				((Behaviour)dst).m_Enabled = sb.m_Enabled;
			CopyFields(src, dst, src.GetType(), ctx, 0);
		}

		/// <summary> Objects that are not in a scene (materials, meshes, scriptable objects...): a field copy. </summary>
		static Object CloneLoose(Object original)
		{
			Context ctx = new Context();
			Object clone = (Object)Engine.NewInstance(original.GetType());
			ctx.Map[original] = clone;
			CopyFields(original, clone, original.GetType(), ctx, 0);
			clone.m_Name = original.m_Name + "(Clone)";
			ScriptableObject so = clone as ScriptableObject;
			if (so != null)
			{
				Engine.CallScriptable(so, "Awake");
				Engine.CallScriptable(so, "OnEnable");
			}
			return clone;
		}

		static bool IsCoreType(Type t)
		{
			return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
				|| t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(GameObject) || t == typeof(ScriptableObject);
		}

		internal static bool IsEngineType(Type t)
		{
			string ns = t.Namespace;
			return ns != null && (ns == "UnityEngine" || ns.StartsWith("UnityEngine.", StringComparison.Ordinal));
		}

		static void CopyFields(object src, object dst, Type type, Context ctx, int depth)
		{
			for (Type t = type; t != null && !IsCoreType(t); t = t.BaseType)
			{
				FieldPlan plan = PlanFor(t);
				foreach (FieldInfo f in plan.Fields)
				{
					object value = f.GetValue(src);
					f.SetValue(dst, CopyValue(value, f.FieldType, plan.Engine, ctx, depth));
				}
			}
		}

		/// <summary> The fields of one declaring type that a clone takes over. </summary>
		static FieldPlan PlanFor(Type t)
		{
			FieldPlan plan;
			if (s_Plans.TryGetValue(t, out plan))
				return plan;
			plan = new FieldPlan();
			plan.Engine = IsEngineType(t);
			List<FieldInfo> list = new List<FieldInfo>();
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (f.IsLiteral)
					continue;
				// An engine type takes every instance field, runtime state included. A cloned
				// AudioSource therefore keeps the original's play state, and a cloned Animator
				// keeps its parameters and the state last played. A clone in Unity starts from its
				// serialized settings instead.
				if (plan.Engine)
				{
					list.Add(f);
					continue;
				}
				if (f.IsInitOnly || f.IsNotSerialized)
					continue;
				if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
					continue;
				if (!IsSerializableType(f.FieldType))
					continue;
				list.Add(f);
			}
			plan.Fields = list.ToArray();
			s_Plans[t] = plan;
			return plan;
		}

		static bool IsList(Type t)
		{
			return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
		}

		/// <summary> Would Unity serialize a script's field of this type? </summary>
		static bool IsSerializableType(Type t)
		{
			bool result;
			if (s_SerializableTypes.TryGetValue(t, out result))
				return result;
			s_SerializableTypes[t] = false;
			result = ComputeSerializable(t);
			s_SerializableTypes[t] = result;
			return result;
		}

		static bool ComputeSerializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string))
				return t != typeof(IntPtr) && t != typeof(UIntPtr);
			if (typeof(Object).IsAssignableFrom(t))
				return true;
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer || t.IsInterface || t.IsAbstract)
				return false;
			if (t.IsArray)
			{
				Type e = t.GetElementType();
				return t.GetArrayRank() == 1 && !e.IsArray && !IsList(e) && IsSerializableType(e);
			}
			if (IsList(t))
			{
				Type e = t.GetGenericArguments()[0];
				return !e.IsArray && !IsList(e) && IsSerializableType(e);
			}
			// Every type in the UnityEngine namespaces counts as serializable here, so a script
			// field of any such type is copied. Unity serializes only some of those types.
			if (IsEngineType(t))
				return true;
			string ns = t.Namespace;
			if (ns != null && (ns == "System" || ns.StartsWith("System.", StringComparison.Ordinal)))
				return false;
			if (t.IsGenericTypeDefinition)
				return false;
			return (t.Attributes & TypeAttributes.Serializable) != 0;
		}

		/// <summary> A struct with no reference inside, copied as it is. </summary>
		static bool IsPlainStruct(Type t)
		{
			bool plain;
			if (s_PlainStructs.TryGetValue(t, out plain))
				return plain;
			s_PlainStructs[t] = true;
			plain = true;
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				Type ft = f.FieldType;
				if (ft.IsPrimitive || ft.IsEnum || ft.IsPointer)
					continue;
				if (ft.IsValueType && IsPlainStruct(ft))
					continue;
				plain = false;
				break;
			}
			s_PlainStructs[t] = plain;
			return plain;
		}

		/// <summary> The value a clone's field gets: references into the hierarchy remapped, the rest copied by rule. </summary>
		static object CopyValue(object value, Type declared, bool engine, Context ctx, int depth)
		{
			if (value == null)
				return engine ? null : NullAsUnityReadsIt(declared);
			Object o = value as Object;
			if (o != null)
			{
				object mapped;
				return ctx.Map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string)
				return value;
			Delegate d = value as Delegate;
			if (d != null)
				return Rebind(d, ctx);
			if (t.IsValueType)
			{
				if (IsPlainStruct(t))
					return value;
				CopyFields(value, value, t, ctx, depth + 1);
				return value;
			}
			if (depth >= MaxDepth)
				return engine ? value : null;
			object copy;
			if (engine && ctx.Copies.TryGetValue(value, out copy))
				return copy;
			if (t.IsArray)
			{
				Array source = (Array)value;
				if (source.Rank != 1)
					return value;
				Type element = t.GetElementType();
				Array target = Array.CreateInstance(element, source.Length);
				if (engine)
					ctx.Copies[value] = target;
				bool plain = element.IsPrimitive || element.IsEnum || element == typeof(string) || (element.IsValueType && IsPlainStruct(element));
				if (plain)
				{
					Array.Copy(source, target, source.Length);
				}
				else
				{
					for (int i = 0; i < source.Length; i++)
						target.SetValue(CopyValue(source.GetValue(i), element, engine, ctx, depth + 1), i);
				}
				return target;
			}
			if (t.IsGenericType)
			{
				Type def = t.GetGenericTypeDefinition();
				if (def == typeof(List<>))
				{
					IList source = (IList)value;
					IList target = (IList)Activator.CreateInstance(t, source.Count);
					if (engine)
						ctx.Copies[value] = target;
					Type element = t.GetGenericArguments()[0];
					foreach (object item in source)
						target.Add(CopyValue(item, element, engine, ctx, depth + 1));
					return target;
				}
				if (engine && def == typeof(Dictionary<,>))
				{
					IDictionary source = (IDictionary)value;
					IDictionary target = (IDictionary)Activator.CreateInstance(t);
					ctx.Copies[value] = target;
					Type[] args = t.GetGenericArguments();
					foreach (DictionaryEntry entry in source)
						target[CopyValue(entry.Key, args[0], true, ctx, depth + 1)] = CopyValue(entry.Value, args[1], true, ctx, depth + 1);
					return target;
				}
				if (engine && def == typeof(HashSet<>))
				{
					object target = Activator.CreateInstance(t);
					ctx.Copies[value] = target;
					MethodInfo add = t.GetMethod("Add");
					Type element = t.GetGenericArguments()[0];
					foreach (object item in (IEnumerable)value)
						add.Invoke(target, new object[] { CopyValue(item, element, true, ctx, depth + 1) });
					return target;
				}
			}
			bool deep = IsEngineType(t) || (!engine && IsSerializableType(t));
			if (!deep)
				return value;
			object clone = Engine.NewInstance(t);
			if (engine)
				ctx.Copies[value] = clone;
			CopyFields(value, clone, t, ctx, depth + 1);
			return clone;
		}

		/// <summary> Unity never leaves a serialized string, array, list or serializable class null. </summary>
		static object NullAsUnityReadsIt(Type declared)
		{
			if (declared == typeof(string))
				return "";
			if (typeof(Object).IsAssignableFrom(declared) || declared.IsInterface || declared.IsAbstract)
				return null;
			if (declared.IsArray)
				return Array.CreateInstance(declared.GetElementType(), 0);
			if (IsList(declared))
				return Activator.CreateInstance(declared);
			if (!declared.IsValueType && IsSerializableType(declared) && !typeof(Delegate).IsAssignableFrom(declared))
			{
				try
				{
					return Activator.CreateInstance(declared, true);
				}
				catch (Exception)
				{
					return null;
				}
			}
			return null;
		}

		/// <summary> A delegate whose target is inside the cloned hierarchy now calls the clone. </summary>
		static Delegate Rebind(Delegate d, Context ctx)
		{
			Delegate[] list = d.GetInvocationList();
			bool any = false;
			foreach (Delegate x in list)
				if (x.Target is Object o && ctx.Map.ContainsKey(o))
					any = true;
			if (!any)
				return d;
			Delegate result = null;
			foreach (Delegate x in list)
			{
				Delegate next = x;
				object mapped;
				if (x.Target is Object o && ctx.Map.TryGetValue(o, out mapped))
				{
					try
					{
						next = Delegate.CreateDelegate(x.GetType(), mapped, x.Method);
					}
					catch (ArgumentException)
					{
						next = x;
					}
				}
				result = Delegate.Combine(result, next);
			}
			return result;
		}
	}
}
