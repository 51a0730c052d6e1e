// The start: does the engine's part for the game's scripts, playing the game from the commands on
// standard input, one a line, to its end.
using System;

Host host = new Host();
for (string line = Console.ReadLine(); line != null; line = Console.ReadLine()) host.Run(line);
