// The start: does the host's part and no more. The release server the version check asks is served from the
// release folder beside this program; BepInEx's chainloader loads every plug-in beside this program; the game
// stand-in boots through its start-up states with frames ticking; the player presses a key now and then until the
// game shows its rundown; the console shows the log.
using System;
using System.IO;
using System.Threading;
using BepInEx.IL2CPP;
using HarmonyLib;
using UnityEngine;

ReleaseServer.Serve(Path.Combine(AppContext.BaseDirectory, "release"));
ReleaseServer.Redirect("https://raw.githubusercontent.com/");

IL2CPPChainloader.LoadPlugins(AppContext.BaseDirectory);
foreach (var method in Harmony.GetAllPatchedMethods())
{
    var owners = Harmony.GetPatchInfo(method).Owners;
    Console.WriteLine($"[Patched:   Harmony] {method.DeclaringType.FullName}.{method.Name} by {string.Join(", ", owners)}");
}
GameBoot.Boot();
for (int frame = 0; frame < 3000 && FocusStateManager.CurrentPage != eCM_MenuPage.RundownOverlay; frame++)
{
    if (frame % 60 == 0)
    {
        Input.PressKey(KeyCode.Space);
    }
    else if (frame % 60 == 1)
    {
        Input.ReleaseKey(KeyCode.Space);
    }
    GameBoot.Frames(1);
    Thread.Sleep(1);
}
Console.WriteLine($"[Message:      Game] Booted into {GameStateManager.CurrentStateName}, menu page {FocusStateManager.CurrentPage}");
