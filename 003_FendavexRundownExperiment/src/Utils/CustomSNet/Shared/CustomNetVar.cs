/*
 * Packet-friendly references to replicators and players. pCustomReplicator stores a replicator key
 * plus one, so zero means no replicator. pCustomPlayer wraps it and resolves a PlayerAgent through
 * the replicator's PlayerSync supplier.
 */
using System.Linq;
using Agents;
using Player;
using SNetwork;

namespace Fendavex.RundownExperiment.Utils.CustomSNet.Shared;

public struct pCustomReplicator
{
    // keyPlusOne > 0 = valid
    public ushort keyPlusOne;

    public bool TryGetID(out ReplicatorWrapper rep)
    {
        // IsValid is not checked here; a stored 0 looks up key 65535, because the subtraction
        // happens in int before the cast.
        return ReplicatorWrapper.TryGetWrapper((ushort)(keyPlusOne-1), out rep);
    }
    
    public void SetID(ReplicatorWrapper rep)
    {
        if (rep != null)
            keyPlusOne = (ushort)(rep.Key + 1);
        else
        {
            ConsoleDebug.WriteLine("REPLICATOR WAS NULL AAAAAAAA");
            keyPlusOne = 0;
        }
    }

    public bool IsValid() => keyPlusOne > 0;
}

public struct pCustomPlayer
{
    public pCustomReplicator pRep;

    public bool TryGet(out PlayerAgent comp)
    {
        // Get replicator wrapper
        if (pRep.TryGetID(out var wrapper) && wrapper != null && wrapper.ReplicatorSupplier != null)
        {
            // Get agent
            var playerSync = wrapper.ReplicatorSupplier.TryCast<PlayerSync>();
            if (playerSync != null)
            {
                comp = playerSync.m_agent;
                return comp != null;
            }
        }

        comp = null;
        return false;
    }

    public void Set(PlayerAgent comp)
    {
        if (comp != null)
        {
            // Creating the wrapper here registers the player's replicator, so from then on the
            // patched hooks handle its packets.
            var wrapper = ReplicatorWrapper.GetOrCreateWrapper(comp.m_replicator);
            pRep.SetID(wrapper);
        }
        else
        {
            ConsoleDebug.WriteLine("> PLAYER WAS NULLLLLLLL");
            pRep.SetID(null);
        }
    }
}
