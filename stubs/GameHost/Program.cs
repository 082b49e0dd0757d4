// The start: does the host's part and no more. BepInEx's chainloader loads every plug-in beside this program,
// then the game stand-in boots through its start-up states with frames ticking, and the console shows the log.
using System;
using BepInEx.IL2CPP;
using HarmonyLib;

IL2CPPChainloader.LoadPlugins(AppContext.BaseDirectory);
foreach (var method in Harmony.GetAllPatchedMethods())
{
    var owners = Harmony.GetPatchInfo(method).Owners;
    Console.WriteLine($"[Patched:   Harmony] {method.DeclaringType.FullName}.{method.Name} by {string.Join(", ", owners)}");
}
GameBoot.Boot();
Console.WriteLine($"[Message:      Game] Booted into {GameStateManager.CurrentStateName}");
