// The start: builds the scene, runs its first frame, then one typed command a line until the input ends.
using System;

Scene.Build();
Scene.Frames(1);
Console.WriteLine(Scene.Screen());
for (string line; (line = Console.ReadLine()) != null;)
    Scene.Run(line);
