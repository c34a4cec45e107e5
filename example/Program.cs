// The start, in the Unity player's place: registers the lab scene as build index 0, loads it and
// runs its frames in real time, 50 a second, passing R, Space, O and C typed on the console to
// Input, until Ctrl+C.
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

SceneManager.scenesInBuild = new Action[] { LabScene.Build };
SceneManager.LoadScene(0);
var clock = Stopwatch.StartNew();
for (long frame = 1; ; frame++)
{
    while (!Console.IsInputRedirected && Console.KeyAvailable)
    {
        // Unity's key codes for letters and space are their lower-case characters.
        Input.Press((KeyCode)char.ToLowerInvariant(Console.ReadKey(true).KeyChar));
    }
    PlayerLoop.Frame();
    long wait = frame * 20 - clock.ElapsedMilliseconds;
    if (wait > 0)
        Thread.Sleep((int)wait);
}
