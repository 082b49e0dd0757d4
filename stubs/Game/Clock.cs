// Stand-in for the game's clock, layer masks, serials and tool sync (global namespace).
using System.Collections.Generic;
using Enemies;
using UnityEngine;

public static class Clock
{
    public static float Time => UnityEngine.Time.time;

    public static float Delta => UnityEngine.Time.deltaTime;
}

public static class LayerManager
{
    public static int MASK_BULLETWEAPON_RAY = -1;

    public static int MASK_VALID_FOR_DECALS = -1;
}

/// <summary>
/// Code words and addresses drawn from the session seed.
/// </summary>
public static class SerialGenerator
{
    private static readonly string[] words = { "alpha", "breach", "cipher", "delta", "ember", "fuse", "glyph", "harbor", "ion", "jolt", "kernel", "lumen" };

    public static string GetCodeWord() => words[LevelGeneration.Builder.SessionSeedRandom.Range(0, words.Length, "SerialGenerator.GetCodeWord")];

    public static string GetIpAddress()
    {
        var random = LevelGeneration.Builder.SessionSeedRandom;
        return $"{random.Range(1, 255, "ip")}.{random.Range(0, 255, "ip")}.{random.Range(0, 255, "ip")}.{random.Range(1, 255, "ip")}";
    }
}

public static class ToolSyncManager
{
    /// <summary>
    /// The enemies tagged, in order.
    /// </summary>
    public static readonly List<EnemyAgent> m_taggedEnemies = new();

    public static void WantToTagEnemy(EnemyAgent enemy) => m_taggedEnemies.Add(enemy);
}
