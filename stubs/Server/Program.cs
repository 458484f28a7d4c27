// Stands in for the game's score/level server: starts GameServer at GAME_SERVER_URL (default http://127.0.0.1:8080/) until Ctrl+C.
using System;
using System.Threading;
using GameServerStandIn;

var url = Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://127.0.0.1:8080/";
var uri = new Uri(url);
// Bound to loopback whatever host the address names.
var prefix = "http://127.0.0.1:" + uri.Port + "/";
var listener = GameServer.Start(prefix);
Console.WriteLine("game server stand-in listening on " + prefix);
var stop = new ManualResetEventSlim();
Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };
stop.Wait();
listener.Stop();
