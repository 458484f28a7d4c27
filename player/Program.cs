// The start: plays the Unity player's part. Opens the scene `main` (or the one named on the command
// line, e.g. `create`), then reads one command a line from standard input.
using System;

var player = new GamePlayer(Console.Out);
player.Start(args.Length > 0 ? args[0] : "main");
string line;
while ((line = Console.ReadLine()) != null && player.Execute(line)) { }
