// The start: builds the scene, then reads typed commands, one a line, and prints the screen after each.
using System;

var host = new Host();
Console.WriteLine(host.Screen());
string line;
while ((line = Console.ReadLine()) != null)
{
    Console.WriteLine("> " + line);
    bool running = host.Execute(line);
    Console.WriteLine(host.Screen());
    if (!running) break;
}
