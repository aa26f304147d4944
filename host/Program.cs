using System;

/// <summary>
/// The start: dotnet run --project host [-- --data DIR --seed N --debug 1], then commands on standard input
/// (--debug 1: a development build, so the debug menu can be set up).
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		string data = "data";
		int seed = 1;
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--data")
				data = args[i + 1];
			else if (args[i] == "--seed")
				seed = int.Parse(args[i + 1]);
			else if (args[i] == "--debug")
				UnityEngine.Debug.isDebugBuild = args[i + 1] == "1";
		}
		GameHost.Start(data, seed, Console.Out);
		GameHost.Run(Console.In);
	}
}
