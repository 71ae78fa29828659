// The host's part: what the Unity player does for the client, as a console program. It creates the
// Init object and ticks the player loop at 30 frames a second for the frames given (default 300).
using System.Threading;
using UnityEngine;

int frames = args.Length > 0 ? int.Parse(args[0]) : 300;

new GameObject("Init").AddComponent<ETModel.Init>();
for (int i = 0; i < frames; ++i)
{
    Player.Tick(1f / 30);
    Thread.Sleep(33);
}
Player.Quit();
