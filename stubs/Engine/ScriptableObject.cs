// Stand-in for the Unity engine (UnityEngine): ScriptableObject, a data object that is not part of a scene;
// CreateInstance sends it Awake and OnEnable.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public ScriptableObject()
		{
		}

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("Instance of " + type + " couldn't be created.");
				return null;
			}
			ScriptableObject so = (ScriptableObject)Engine.NewInstance(type);
			Engine.CallScriptable(so, "Awake");
			Engine.CallScriptable(so, "OnEnable");
			return so;
		}
	}
}
