/*
 * Middle node of the asset tree: it builds the icons, videos and fonts containers from the same
 * bundle, in that order, and each derives its path from this node's "resources" folder and loads
 * its assets at once.
 */
using UnityEngine;

namespace Fendavex.RundownExperiment.CoolStuff.AssetInfos.resources
{
    class ResourcesInfo : IAssetContainer
    {
        public readonly IconsInfo Icons;
        public readonly VideosInfo Videos;
        public readonly FontsInfo Fonts;

        private readonly RundownExperimentInfo parent;

        public string Path => System.IO.Path.Combine(parent.Path, "resources");

        internal ResourcesInfo(AssetBundle assetBundle, RundownExperimentInfo parent)
        {
            this.parent = parent;
            // The parent field is set first because each child reads this Path, which reads
            // parent.Path.
            Icons = new IconsInfo(assetBundle, this);
            Videos = new VideosInfo(assetBundle, this);
            Fonts = new FontsInfo(assetBundle, this);
        }

        IAssetContainer IAssetContainer.ParentContainer => parent;
        IAssetContainer[] IAssetContainer.ChildrenContainers => new IAssetContainer[]
        { Icons, Videos, Fonts};
    }
}
