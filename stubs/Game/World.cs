// Stand-in for more of the game's world (global, GameData, LevelGeneration, BoosterImplants): the elevator landing
// and pickup items, fog settings and the local player's fog, noise, glue projectiles, boosters, chained puzzles,
// the level layout, rundown and game set-up data blocks, and input mapping.
using System;
using System.Collections.Generic;
using Agents;
using AIGraph;
using Enemies;
using GameData;
using LevelGeneration;
using Player;
using UnityEngine;

namespace GameData
{
    public class FogSettingsDataBlock : GameDataBlockBase<FogSettingsDataBlock> { }

    public class ExpeditionData
    {
        public uint FogSettings;
    }

    public class RundownExpeditionData
    {
        public ExpeditionData Expedition = new();
    }

    public class RundownDataBlock : GameDataBlockBase<RundownDataBlock>
    {
        public List<RundownExpeditionData> TierB = new();
    }

    public class GameSetupDataBlock : GameDataBlockBase<GameSetupDataBlock>
    {
        public uint RundownIdToLoad;
    }

    public class LevelLayoutDataBlock : GameDataBlockBase<LevelLayoutDataBlock>
    {
        public List<ExpeditionZoneData> Zones = new();
    }

    public class ChainedPuzzleDataBlock : GameDataBlockBase<ChainedPuzzleDataBlock>
    {
        public bool TriggerAlarmOnActivate;
    }
}

namespace ChainedPuzzles
{
    public enum eChainedPuzzleInteraction
    {
        Activate
    }

    /// <summary>
    /// A scan of the game. Players standing in it are not in the stand-in.
    /// </summary>
    public class ChainedPuzzleInstance : MonoBehaviour
    {
        public ChainedPuzzleDataBlock Data = new();

        public Il2CppSystem.Action OnPuzzleSolved;

        public bool IsActive;

        public LG_Area m_sourceArea;

        public void AttemptInteract(eChainedPuzzleInteraction interaction) => IsActive = true;

        public void MasterActivate() => IsActive = true;
    }

    public static class ChainedPuzzleManager
    {
        public static ChainedPuzzleInstance CreatePuzzleInstance(ChainedPuzzleDataBlock data, LG_Area sourceArea, Vector3 scanStartPos, Transform parent) => Create(data, sourceArea, parent);

        public static ChainedPuzzleInstance CreatePuzzleInstance(uint puzzleDataID, LG_Area sourceArea, Vector3 scanStartPos, Transform parent) => Create(ChainedPuzzleDataBlock.GetBlock(puzzleDataID) ?? new ChainedPuzzleDataBlock { persistentID = puzzleDataID }, sourceArea, parent);

        private static ChainedPuzzleInstance Create(ChainedPuzzleDataBlock data, LG_Area sourceArea, Transform parent)
        {
            var puzzle = new GameObject("ChainedPuzzle").AddComponent<ChainedPuzzleInstance>();
            puzzle.Data = data;
            puzzle.m_sourceArea = sourceArea;
            puzzle.transform.SetParent(parent, true);
            return puzzle;
        }
    }
}

namespace BoosterImplants
{
    public enum BoosterEffect
    {
        Overdrive_I
    }

    public static class BoosterImplantManager
    {
        public static readonly List<(PlayerAgent player, BoosterEffect effect, float duration)> m_appliedEffects = new();

        public static void ApplyEffect(PlayerAgent player, BoosterEffect effect, float duration) => m_appliedEffects.Add((player, effect, duration));
    }
}

public enum NM_NoiseType
{
    Detectable
}

public struct NM_NoiseData
{
    public Agent noiseMaker;
    public Vector3 position;
    public float radiusMin;
    public float radiusMax;
    public float yScale;
    public AIG_CourseNode node;
    public NM_NoiseType type;
    public bool includeToNeightbourAreas;
    public bool raycastFirstNode;
}

public static class NoiseManager
{
    public static readonly List<NM_NoiseData> m_noises = new();

    public static void MakeNoise(NM_NoiseData noiseData) => m_noises.Add(noiseData);
}

public class LocalPlayerAgentSettings
{
    public static LocalPlayerAgentSettings Current = new();

    public FogSettingsDataBlock m_targetFogSettings;

    public float m_fogBlend;

    public void SetTargetFogSettings(FogSettingsDataBlock fog) => m_targetFogSettings = fog;

    public void UpdateBlendTowardsTargetFogSetting(float blend, bool force) => m_fogBlend = blend;
}

public static class ElevatorShaftLanding
{
    public static Transform CargoAlign = new GameObject("CargoAlign").transform;

    public static bool m_ambientAlarmPlaying = true;

    public static void StopAmbientAlarm() => m_ambientAlarmPlaying = false;
}

public class LG_PickupItem : MonoBehaviour
{
    public AIG_CourseNode SpawnNode;

    public uint m_itemID;

    public static LG_PickupItem SpawnGenericPickupItem(Transform align)
    {
        var item = new GameObject("PickupItem").AddComponent<LG_PickupItem>();
        item.transform.SetParent(align, true);
        return item;
    }

    public void SetupAsBigPickupItem(int seed, uint itemID, bool isWardenObjective) => m_itemID = itemID;
}

public struct GlueVolumeDesc
{
    public float currentScale;
    public float volume;
    public float expandVolume;
}

public static class GlueGunProjectile
{
    public static float m_volumeConst = 1f;
}

/// <summary>
/// Glue the game spawns, on an enemy or in the world; the projectiles themselves are not in the stand-in.
/// </summary>
public class ProjectileManager
{
    public static ProjectileManager Current = new();

    public readonly List<uint> m_glueGunProjectiles = new();

    public readonly List<(uint id, EnemyAgent enemy, Vector3 position)> m_glue = new();

    public static void WantToSpawnGlueOnEnemyAgent(uint projectileID, EnemyAgent enemy, int limbID, Vector3 position, GlueVolumeDesc volume)
    {
        Current.m_glueGunProjectiles.Add(projectileID);
        Current.m_glue.Add((projectileID, enemy, position));
    }

    public static void WantToSpawnStaticGlue(uint projectileID, Vector3 position, GlueVolumeDesc volume)
    {
        Current.m_glueGunProjectiles.Add(projectileID);
        Current.m_glue.Add((projectileID, null, position));
    }
}

/// <summary>
/// An action is bound to a key of UnityEngine.Input.
/// </summary>
public static class InputMapper
{
    private static KeyCode Key(InputAction action) => KeyCode.Space;

    public static string GetBindingName(InputAction action) => Key(action).ToString();

    public static bool GetButtonDown(InputAction action, InputFilter filter) => Input.GetKeyDown(Key(action));

    public static bool GetButton(InputAction action, InputFilter filter) => Input.GetKey(Key(action));
}
