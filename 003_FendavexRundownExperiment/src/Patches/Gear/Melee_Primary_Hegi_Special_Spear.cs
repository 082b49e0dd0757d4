/*
 * Harmony prefixes that let the melee item with persistentID 160 mark enemies through
 * ToolSyncManager.WantToTagEnemy. One runs before MeleeWeaponFirstPerson.DoAttackDamage and marks
 * the enemy behind the struck GameObject. The other runs before MWS_Push.Enter and marks each
 * living enemy near the owner that a ray reaches unobstructed. Both return void, so the game's own
 * method runs afterwards in every case.
 */
using Enemies;
using Gear;
using GameData;
using HarmonyLib;
using Player;
using Fendavex.RundownExperiment.Utilities;
using UnityEngine;

namespace Fendavex.RundownExperiment.Patches.Gear
{
    internal class MeleeWeaponFirstPerson_Patch : CustomPatch
    {
        public MeleeWeaponFirstPerson_Patch(Harmony harmony) : base(harmony, PatchType.Prefix, typeof(MeleeWeaponFirstPerson), "DoAttackDamage") {}

        public static void Invoke(MeleeWeaponFirstPerson __instance, MeleeWeaponDamageData data)
        {
            if (__instance.ItemDataBlock.persistentID == 160u)
            {
                // The damage target comes from the collider's ColliderMaterial when it has one,
                // else from an IDamageable on the same GameObject; if neither exists, agent stays
                // null and nothing is tagged.
                IDamageable target = null;
                var colliderMat = data.damageGO.GetComponent<ColliderMaterial>();
                if (colliderMat != null)
                    target = colliderMat.Damageable;
                target ??= data.damageGO.GetComponent<IDamageable>();
                var agent = target?.GetBaseAgent();
                if (agent != null)
                {
                    // TryCast yields null for agents that are not enemies, so hits on other agent
                    // types are ignored.
                    var enemy = agent.TryCast<EnemyAgent>();
                    if (enemy != null)
                    {
                        ToolSyncManager.WantToTagEnemy(enemy); 

                    }
                }
            }
        }
    }

    internal class MWS_Push_Patch : CustomPatch
    {
        public MWS_Push_Patch(Harmony harmony) : base(harmony, PatchType.Prefix, typeof(MWS_Push), "Enter") { }

        public static void Invoke(MWS_Push __instance)
        {
            if (__instance.m_weapon.ItemDataBlock.persistentID == 160u)
            {
                var pos = __instance.m_weapon.Owner.EyePosition;
                // Candidates are colliders within 10 units of the owner's eye on the bullet-ray
                // layers; an enemy with several such colliders is checked, and may be tagged, once
                // per collider.
                var colliders = Physics.OverlapSphere(pos, 10f, LayerManager.MASK_BULLETWEAPON_RAY);
                for (int i = 0; i < colliders.Length; i++)
                {
                    var collider = colliders[i];
                    var enemyAgent = collider.GetComponentInChildren<EnemyAgent>() ?? collider.GetComponentInParent<EnemyAgent>();
                    if (enemyAgent != null && enemyAgent.Alive)
                    {
                        if (Physics.Raycast(pos, (enemyAgent.EyePosition - pos).normalized , out var hit, 100f, LayerManager.MASK_BULLETWEAPON_RAY))
                        {
                            var obj = hit.collider.gameObject;
                            var tagged = obj.GetComponentInChildren<EnemyAgent>() ?? obj.GetComponentInParent<EnemyAgent>();
                            if (tagged != null)
                            {
                               // Only tag when the ray's first hit belongs to this same enemy, so
                               // one hidden behind a wall or behind another enemy is skipped.
                               if(tagged.GlobalID == enemyAgent.GlobalID)
                               {
                                    ToolSyncManager.WantToTagEnemy(tagged);
                               }
                            }
                        }
                    }
                }
            }
        }
    }
}
