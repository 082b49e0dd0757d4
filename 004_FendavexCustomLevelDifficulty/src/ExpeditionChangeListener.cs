/*
 * Polls the game state each frame. While a level is generating, it copies the active expedition's
 * tier and index into GameInfo and strips banned gear whenever that pair differs from the last one
 * seen. Leaving the generating state clears the tracked pair, so the next generation always
 * triggers a refresh, even for the same expedition. A single instance lives on a GameObject that
 * survives scene loads.
 */
using Fendavex.CustomLevelDifficulty.Data;
using System;
using MTFO.Managers;
using Newtonsoft.Json;

namespace Fendavex.CustomLevelDifficulty;

using UnityEngine;

public class ExpeditionChangeListener : MonoBehaviour
{
    // Marker for "no expedition tracked yet"
    private const eRundownTier NoTier = (eRundownTier)99;

    private static ExpeditionChangeListener instance;

    // Keep track of values
    private int expIndex = 0;
    private eRundownTier tier = NoTier;

    /// <summary>
    /// IL2CPP-injected components are constructed from a native pointer, so this constructor must
    /// stay.
    /// </summary>
    public ExpeditionChangeListener(IntPtr value) : base(value) { }

    // Update function that runs every game frame
    private void Update()
    {
        if (GameStateManager.CurrentStateName == eGameStateName.Generating)
        {
            bool firstRun = tier == NoTier;
            var data = RundownManager.GetActiveExpeditionData();
            if (!firstRun && this.tier == data.tier && this.expIndex == data.expeditionIndex) { return; }

            GameInfo.ExpeditionIndex = data.expeditionIndex;
            GameInfo.Tier = data.tier;

            this.tier = data.tier;
            this.expIndex = data.expeditionIndex;

            Console.WriteLine($"> Current Expedition Changed (Tier: {(int)this.tier}, ExpIndex: {this.expIndex})");

            GameInfo.RemoveBannedGear();
        }
        else
        {
            this.tier = NoTier;
            this.expIndex = -1;
        }
    }

    public static void Create()
    {
        if (instance == null)
        {
            Console.WriteLine("> Creating shitass");
            GameObject obj = new GameObject();
            instance = obj.AddComponent<ExpeditionChangeListener>();
            GameObject.DontDestroyOnLoad(obj);
        }
    }
}
