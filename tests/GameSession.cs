using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One start of the game through the host, in a save folder of its own. The game keeps its state in
/// statics, as it does on a phone where every start is a new process, so each start sets them back to
/// their first values before the host loads the scene.
/// </summary>
public sealed class GameSession : IDisposable
{
	public readonly string Data;
	readonly StringWriter log = new StringWriter();
	int read;

	public GameSession(string data = null, int seed = 1)
	{
		Data = data ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Restart(seed);
	}

	/// <summary> A profile past the tutorial (edit changes it further), saved and started again. </summary>
	public static GameSession PastTutorial(int seed = 1, Action edit = null)
	{
		GameSession game = new GameSession(seed: seed);
		game.Do("wait 4");
		Var.tutorialCompleted = true;
		edit?.Invoke();
		Var.SaveData();
		game.Restart(seed);
		game.Do("wait 4");
		return game;
	}

	/// <summary> Quits and starts the game again on the same save folder. </summary>
	public void Restart(int seed = 1)
	{
		Engine.Reset();
		Application.persistentDataPath = Path.GetFullPath(Data);
		ResetStatics(typeof(Var).Assembly);
		UnityEngine.Purchasing.UnityPurchasing.approvePurchases = false;
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		GameHost.Start(Data, seed, log);
	}

	/// <summary> Runs host commands and returns what they printed. </summary>
	public string Do(params string[] commands)
	{
		foreach (string command in commands)
			GameHost.Execute(command);
		return Printed();
	}

	/// <summary> What was printed since the last call. </summary>
	public string Printed()
	{
		string all = log.ToString();
		string part = all.Substring(read);
		read = all.Length;
		return part;
	}

	public string Log => log.ToString();

	/// <summary> Runs frames until the condition holds, at most the given seconds of game time. </summary>
	public bool RunUntil(Func<bool> condition, float seconds)
	{
		for (int frame = 0; frame < seconds * 60; frame++)
		{
			if (condition())
				return true;
			Engine.Frame();
		}
		return condition();
	}

	static Dictionary<FieldInfo, object> firstValues;

	/// <summary>
	/// Puts every static field of the game back to the value it had before the first start (the
	/// runtime runs a type's initializer once a process, so the first values are kept aside).
	/// </summary>
	static void ResetStatics(Assembly assembly)
	{
		if (firstValues == null)
		{
			firstValues = new Dictionary<FieldInfo, object>();
			foreach (Type type in assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition))
			{
				RuntimeHelpers.RunClassConstructor(type.TypeHandle);
				foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!field.IsLiteral && !field.IsInitOnly)
						firstValues[field] = Copy(field.GetValue(null));
				}
			}
		}
		foreach (KeyValuePair<FieldInfo, object> first in firstValues)
			first.Key.SetValue(null, Copy(first.Value));
		// The save file's path is made from the data folder when Var is first used.
		Var.savePath = Application.persistentDataPath + "/saveData.bin";
	}

	static object Copy(object value)
	{
		if (value is Array array)
			return array.Clone();
		if (value is ICollection && value.GetType().IsGenericType)
			return Activator.CreateInstance(value.GetType(), value);
		return value;
	}

	public void Dispose()
	{
		Engine.Reset();
		try
		{
			Directory.Delete(Data, true);
		}
		catch (IOException)
		{
		}
	}
}
