// Stand-in for the game's weapons (Gear, GameData): items held in first person, bullet weapons and shotguns (local
// and synced) with their archetype data, melee weapons and their states, and the weapon ray cast through the
// physics stand-in. Effects, audio and animation are not in the stand-in.
using System;
using Agents;
using GameData;
using Player;
using UnityEngine;

namespace GameData
{
    public enum eWeaponFireMode
    {
        Semi,
        Burst,
        Auto
    }

    public class ArchetypeDataBlock : GameDataBlockBase<ArchetypeDataBlock>
    {
        public eWeaponFireMode FireMode;
        public float Damage;
        public float PrecisionDamageMulti = 1f;
        public float StaggerDamageMulti = 1f;
        public Vector2 DamageFalloff = new(10f, 20f);
        public int ShotgunBulletCount = 1;
        public float ShotgunConeSize;
        public float ShotgunBulletSpread;
        public float ShotDelay = 0.1f;
    }
}

public class Item : MonoBehaviour
{
    public ItemDataBlock ItemDataBlock;
}

public class ItemEquippable : Item
{
    public PlayerAgent Owner;

    public FirstPersonItemHolder FPItemHolder;
}

public class Weapon : ItemEquippable
{
    public static bool SuperWeapons;

    public float MaxRayDist = 100f;

    public class WeaponHitData
    {
        public PlayerAgent owner;
        public Vector2 damageFalloff;
        public Vector3 fireDir;
        public bool hasFireDir;
        public Vector3 fireAtPos;
        public float maxRayDist;
        public float angOffsetX;
        public float angOffsetY;
        public float randomSpread;
        public float damage;
        public float staggerMulti;
        public float precisionMulti;
        public RaycastHit rayHit;
    }

    /// <summary>
    /// Casts the weapon's ray from the origin (or the align's position) along the fire direction (or the align's
    /// forward, or toward fireAtPos).
    /// </summary>
    public static bool CastWeaponRay(Transform alignTransform, ref WeaponHitData weaponRayData, Vector3 originPos, int altRayCastMask = -1)
    {
        var dir = weaponRayData.fireDir != Vector3.zero ? weaponRayData.fireDir : weaponRayData.hasFireDir ? (weaponRayData.fireAtPos - originPos).normalized : alignTransform.forward;
        return Physics.Raycast(originPos, dir, out weaponRayData.rayHit, weaponRayData.maxRayDist > 0f ? weaponRayData.maxRayDist : 100f, altRayCastMask);
    }

    public static bool CastWeaponRay(Transform alignTransform, ref WeaponHitData weaponRayData, int altRayCastMask = -1) => CastWeaponRay(alignTransform, ref weaponRayData, alignTransform.position, altRayCastMask);
}

namespace Gear
{
    public class BulletWeaponArchetype : Il2CppSystem.Object
    {
        public ArchetypeDataBlock m_archetypeData;
        public BulletWeapon m_weapon;
        public PlayerAgent m_owner;
        public bool m_fireHeld;
        public bool m_firePressed;

        public BulletWeaponArchetype(IntPtr pointer) : base(pointer) { }

        public BulletWeaponArchetype(ArchetypeDataBlock archetypeData) => m_archetypeData = archetypeData;

        public void Setup(BulletWeapon weapon) => m_weapon = weapon;

        public void SetOwner(PlayerAgent owner) => m_owner = owner;

        public float ShotDelay() => m_archetypeData.ShotDelay;

        public void OnWield() { }
        public void OnUnWield() { }
        public void OnStartFiring() { }
        public void OnStopFiring() { }
        public void OnFireShot() { }
        public void OnFireShotEmptyClip() { }
        public bool BurstIsDone() => true;
        public bool PreFireCheck() => true;
    }

    public class WeaponAudioData
    {
        public bool TriggerAutoAudioForEachShot;

        public uint eventClick;
    }

    public class ShellCasingData
    {
        public int ShellCasingType;
    }

    public class FX_Pooled
    {
        public void Play(Transform parent, Vector3 position, Quaternion rotation) { }
    }

    public class FX_Pool
    {
        public FX_Pooled AquireEffect() => new();
    }

    public class Animator : MonoBehaviour
    {
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer) { }
    }

    public class BulletWeapon : Weapon
    {
        public static float s_falloffMin = 0.1f;
        public static FX_Pool s_tracerPool = new();

        public ArchetypeDataBlock ArchetypeData;
        public BulletWeaponArchetype m_archeType;
        public int m_clip;
        public float m_lastFireTime;
        public Transform MuzzleAlign;
        public Transform ShellEjectAlign;
        public WeaponAudioData AudioData = new();
        public ShellCasingData ShellCasingData;
        public ParticleSystem m_muzzleFlash;
        public Il2CppSystem.Collections.Generic.List<Animator> m_itemPartAnimators = new();
        public float m_segmentSize;

        /// <summary>
        /// A shot takes a round and makes the owner's weapon noise.
        /// </summary>
        public virtual void Fire(bool resetRecoilSimilarity)
        {
            m_clip--;
            if (Owner != null)
            {
                Owner.Noise = Agent.NoiseType.Weapon;
            }
        }

        public void OnWield() { }

        public void OnUnWield() { }

        public void SetupArchetype() => m_archeType = new BulletWeaponArchetype(ArchetypeData);

        public void UpdateRTPCForDelay() { }

        public void TriggerAutoFireStartAudio() { }

        public void TriggerAutoFireEndAudio() { }

        public void TriggerAudio(uint eventID) { }

        public void TriggerFireAnimSequence() { }

        public void ApplyRecoil(bool resetSimilarity) { }

        public void ApplyFireFeedback() { }

        public void UpdateAmmoStatus() { }
    }

    public class BulletWeaponSynced : BulletWeapon
    {
        public override void Fire(bool resetRecoilSimilarity) => m_clip--;
    }

    public class Shotgun : BulletWeapon
    {
        public override void Fire(bool resetRecoilSimilarity) => m_clip--;
    }

    public class ShotgunSynced : BulletWeaponSynced
    {
        public override void Fire(bool resetRecoilSimilarity) => m_clip--;
    }

    public class RifleWeapon : BulletWeapon { }

    public class RifleWeaponSynced : BulletWeaponSynced { }

    public class MeleeWeaponDamageData
    {
        public GameObject damageGO;
    }

    public class MeleeWeaponFirstPerson : ItemEquippable
    {
        public bool DEBUG_ENABLED;

        public GameObject GearPartHolder;

        public void DoAttackDamage(MeleeWeaponDamageData data, bool isPush) { }
    }

    public class MWS_Push
    {
        public MeleeWeaponFirstPerson m_weapon;

        public void Enter() { }
    }

    public class MWS_AttackHit
    {
        public MeleeWeaponFirstPerson m_weapon;

        public void Exit() { }
    }

    public static class WeaponShellManager
    {
        public static void EjectShell(int shellType, Vector3 position, Quaternion rotation, Vector3 forward) { }
    }
}
