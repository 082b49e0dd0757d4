/*
 * A postfix on SNet_GlobalManager.OnPlayerEvent that tells WeaponManager when a player's agent
 * spawns (Internal_OnCreate) or is about to despawn (Internal_OnDestroy); other player events are
 * ignored.
 */
using HarmonyLib;
using Fendavex.RundownExperiment.Utilities;
using Fendavex.RundownExperiment.Weapons;
using SNetwork;

namespace Fendavex.RundownExperiment.Patches.SNet
{ 
    internal class SNet_GlobalManagerPatch : CustomPatch
    {
        public SNet_GlobalManagerPatch(Harmony harmony) : base(harmony, PatchType.Postfix, typeof(SNet_GlobalManager), nameof(SNet_GlobalManager.OnPlayerEvent)) 
        {
        }

        public static void Invoke(SNet_Player player, SNet_PlayerEvent playerEvent)
        {
            if (playerEvent == SNet_PlayerEvent.PLAYER_AGENT_SPAWNED)
            {
                // TryCast yields null when PlayerAgent is not a Player.PlayerAgent, and the event
                // is then dropped without reaching WeaponManager.
                var agent = player.PlayerAgent.TryCast<Player.PlayerAgent>();
                if(agent != null)
                {
                    WeaponManager.Internal_OnCreate(agent); 
                }
            }
            else if(playerEvent == SNet_PlayerEvent.PLAYER_AGENT_INDICATE_DESPAWN)
            {
                var agent = player.PlayerAgent.TryCast<Player.PlayerAgent>();
                if (agent != null)
                {
                    WeaponManager.Internal_OnDestroy(agent);
                }
            }
        }
    }
}
