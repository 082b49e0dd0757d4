/*
 * Root of the asset tree: it has no parent, its path is "assets", and constructing it builds and
 * loads the whole tree from one bundle, starting with its single child.
 */
using Fendavex.RundownExperiment.CoolStuff.AssetInfos.resources;
using UnityEngine;

namespace Fendavex.RundownExperiment.CoolStuff.AssetInfos
{
    class ResourcesBundleInfo : IAssetContainer
    {
        public readonly RundownExperimentInfo RundownExperiment;

        IAssetContainer IAssetContainer.ParentContainer => null;

        IAssetContainer[] IAssetContainer.ChildrenContainers => new IAssetContainer[] { RundownExperiment };

        public string Path => "assets";

        internal ResourcesBundleInfo(AssetBundle assetBundle)
        {
            RundownExperiment = new RundownExperimentInfo(assetBundle, this);
        }
    }
}
