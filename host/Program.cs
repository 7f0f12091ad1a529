// The start: runs the game from its Boot scene and reads typed commands (tap, type, wait, show, link, open, press, back) on standard input.
using System;
using UnityEngine;

public static class Program
{
	public static void Main()
	{
		var host = new GameHost();
		host.Start();
		string line;
		while ((line = Console.ReadLine()) != null) {
			var output = host.Execute(line);
			if (output.Length > 0) {
				Console.Write(output.EndsWith("\n") ? output : output + "\n");
			}
			if (Application.QuitRequested) {
				// The game quit (Application.Quit): the app ends there, as on the device.
				Environment.Exit(0);
			}
		}
		host.Settle();
		Console.Write(host.Show());
		// The app closes: the game's worker threads end with it.
		Environment.Exit(0);
	}
}
