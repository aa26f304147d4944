using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part: loads the scene "Game", runs its frames and passes the player's touches,
/// keys and button taps on, one command a line.
/// </summary>
public static class GameHost
{
	static TextWriter output = Console.Out;

	public static void Start(string dataFolder, int seed, TextWriter writer)
	{
		output = writer;
		Directory.CreateDirectory(dataFolder);
		Application.persistentDataPath = Path.GetFullPath(dataFolder);
		UnityEngine.Random.InitState(seed);
		Engine.Log = line => output.WriteLine(line);
		Engine.SetMousePosition(new Vector3(Screen.width * 0.5f, Screen.height * 0.3f, 0));
		GameScene.Register();
		Engine.LoadSceneNow("Game");
		Engine.Frame();
	}

	public static void Run(TextReader input)
	{
		string line;
		while ((line = input.ReadLine()) != null)
		{
			if (!Execute(line))
				break;
		}
		// The user leaves the app: the game saves on the pause.
		Engine.SendApplicationFocus(false);
		Engine.SendApplicationPause(true);
	}

	/// <summary> Runs one command; false once it is quit. </summary>
	public static bool Execute(string line)
	{
		string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#"))
			return true;
		output.WriteLine("> " + line.Trim());
		switch (words[0])
		{
			case "wait":
				Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
				break;
			case "hold":
				Engine.SetTouch(true);
				Engine.Frame();
				break;
			case "release":
				Engine.SetTouch(false);
				Engine.Frame();
				break;
			case "drag":
				Engine.SetMousePosition(Input.mousePosition + new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), 0, 0));
				Engine.Frame();
				break;
			case "key":
				Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
				Engine.Frame();
				break;
			case "tap":
				Tap(words[1], words[2], words.Length > 3 ? string.Join(" ", words.Skip(3)) : null);
				Engine.Frame();
				break;
			case "show":
				output.WriteLine(Show());
				break;
			case "text":
				output.WriteLine(TextOf(words[1]));
				break;
			case "offline":
			case "online":
				Application.internetReachability = words[0] == "online" ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
				break;
			case "quit":
				return false;
			default:
				output.WriteLine("unknown command: " + words[0]);
				break;
		}
		return true;
	}

	/// <summary> What a button wired to OBJECT's METHOD does when it is pressed. </summary>
	public static void Tap(string objectName, string methodName, string argument)
	{
		GameObject target = objectName.Contains('#') ? Nth(objectName) : GameObject.Find(objectName);
		if (target == null)
		{
			output.WriteLine("no active object " + objectName);
			return;
		}
		foreach (MonoBehaviour behaviour in target.GetComponents<MonoBehaviour>())
		{
			MethodInfo method = behaviour.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
				.FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == (argument == null ? 0 : 1));
			if (method == null)
				continue;
			object[] arguments = argument == null ? new object[0] : new[] { Convert(argument, method.GetParameters()[0].ParameterType) };
			try
			{
				method.Invoke(behaviour, arguments);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			return;
		}
		output.WriteLine("no public " + methodName + " on " + objectName);
	}

	static object Convert(string value, Type type)
	{
		if (type.IsEnum)
			return Enum.Parse(type, value, true);
		if (typeof(UnityEngine.Object).IsAssignableFrom(type))
		{
			GameObject found = GameObject.Find(value);
			return type == typeof(GameObject) ? found : (object)found?.GetComponent(type);
		}
		return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
	}

	/// <summary> Game state, open screens, currencies, level, boat, and the player's race. </summary>
	public static string Show()
	{
		string screens = MenuScreen.screens == null ? "" : string.Join(",", MenuScreen.screens.Where(s => s && s.open).Select(s => s.name));
		string line = "state=" + (The.gameLogic ? The.gameLogic.gameState.ToString() : "none")
			+ (The.gameLogic && The.gameLogic.gameState == GameState.GameOver ? "/" + The.gameLogic.gameOverType : "")
			+ " screens=" + screens
			+ " coins=" + Var.totalScore.ToString("F0", CultureInfo.InvariantCulture)
			+ " gems=" + Var.secondCurrency
			+ " level=" + Var.startingLevel
			+ " boat=" + Var.selectedShipName;
		if (The.player)
		{
			line += " place=" + The.player.racePosition
				+ " z=" + The.player.transform.position.z.ToString("F1", CultureInfo.InvariantCulture)
				+ " speed=" + The.player.speed.ToString("F1", CultureInfo.InvariantCulture);
			// A boat on trial (or not yet saved as chosen) differs from the saved choice.
			if (The.player.currentSkin && The.player.currentSkin.name != Var.selectedShipName)
				line += " skin=" + The.player.currentSkin.name;
		}
		return line;
	}

	/// <summary> NAME#N: the Nth active object of that name, for copies of one template (the store's cards). </summary>
	static GameObject Nth(string name)
	{
		int hash = name.LastIndexOf('#');
		return UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => g.name == name.Substring(0, hash))
			.Skip(int.Parse(name.Substring(hash + 1)) - 1).FirstOrDefault();
	}

	/// <summary> The text that the named object (or NAME#N) shows (inactive objects too). </summary>
	public static string TextOf(string objectName)
	{
		Text text = objectName.Contains('#') ? Nth(objectName)?.GetComponent<Text>() : UnityEngine.Object.FindObjectsOfType<Text>(true).FirstOrDefault(t => t.name == objectName)
			?? UnityEngine.Object.FindObjectsOfType<Text>(true).FirstOrDefault(t => t.transform.parent && t.transform.parent.name == objectName);
		return text == null ? "no text " + objectName : objectName + ": " + text.text;
	}
}
