using System;
using UnityEngine;

// The host: registers the scenes, loads the menu (unless the input starts with a load) and plays stdin.
public static class Program {
	public static int Main() {
		string data = Environment.GetEnvironmentVariable("EXAMPLE_DATA");
		if (!string.IsNullOrEmpty(data)) Application.persistentDataPath = data;
		UnityEngine.Random.seed = 1; // a fixed seed, so a run repeats
		Scenes.RegisterAll();
		Player p = new Player();
		bool started = false;
		for (string line; (line = Console.ReadLine()) != null; ) {
			string l = line.Trim();
			if (!started && l.Length > 0 && !l.StartsWith("#")) {
				started = true;
				if (!l.StartsWith("load ")) p.Run("load menu");
			}
			p.Run(line);
		}
		if (!started) p.Run("load menu");
		if (p.Failed) Console.Error.WriteLine(Player.Exceptions + " exception(s)");
		return p.Failed ? 1 : 0;
	}
}
