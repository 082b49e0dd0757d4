/*
 * Leaf of the asset tree that loads one video clip from a "videos" folder below its parent's path
 * when it is constructed.
 */
using UnityEngine.Video;

namespace Fendavex.RundownExperiment.CoolStuff.AssetInfos.resources
{
    class VideosInfo : IAssetContainer
    {
        public readonly VideoClip intro_video;

        private readonly ResourcesInfo parent;

        public string Path => System.IO.Path.Combine(parent.Path, "videos");
        internal VideosInfo(UnityEngine.AssetBundle assetBundle, ResourcesInfo parent)
        {
            this.parent = parent;
            // This relies on parent being set above, since Path reads parent.Path.
            intro_video = assetBundle.LoadAsset(System.IO.Path.Combine(Path, "intro-video.mp4"), UnhollowerRuntimeLib.Il2CppType.Of<VideoClip>()).Cast<VideoClip>();
        }

        IAssetContainer IAssetContainer.ParentContainer => parent;

        IAssetContainer[] IAssetContainer.ChildrenContainers => new IAssetContainer[0];
    }
}
