/*
 * Packets that implement this contract report the pCustomPlayer they came from.
 */
using Fendavex.RundownExperiment.Utils.CustomSNet.Shared;

namespace Fendavex.RundownExperiment.Utils.CustomSNet;

public interface ICustomPacket
{
	pCustomPlayer GetSource();
}
