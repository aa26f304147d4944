using System;
using UnityEngine;

/// <summary>
/// Small helpers that the scene builders use to lay out objects as a scene file would hold them.
/// </summary>
public static class SceneKit
{
	/// <summary> A new object under parent (null for the scene root), with the given components. </summary>
	public static GameObject Obj(string name, Transform parent, params Type[] components)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.SetParent(parent, false);
		foreach (Type type in components)
			go.AddComponent(type);
		return go;
	}

	/// <summary> A new object under parent that carries component T, returned. </summary>
	public static T Add<T>(string name, Transform parent) where T : Component
	{
		GameObject go = Obj(name, parent);
		T component = go.GetComponent<T>();
		return component != null ? component : go.AddComponent<T>();
	}

	/// <summary> A new UI object (RectTransform) under parent that carries component T, returned. </summary>
	public static T Ui<T>(string name, Transform parent) where T : Component
	{
		GameObject go = Obj(name, parent, typeof(RectTransform));
		T component = go.GetComponent<T>();
		return component != null ? component : go.AddComponent<T>();
	}

	/// <summary> A prefab: an object that gets no messages until it is instantiated. </summary>
	public static GameObject Prefab(string name, params Type[] components)
	{
		GameObject go = Obj(name, null, components);
		Engine.MakePrefab(go);
		return go;
	}
}
