using System;

/// <summary>
/// The start: dotnet run --project host [-- --data DIR --seed N], then commands on standard input.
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
		}
		GameHost.Start(data, seed, Console.Out);
		GameHost.Run(Console.In);
	}
}
