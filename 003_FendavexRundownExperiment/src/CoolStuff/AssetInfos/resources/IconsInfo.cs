/*
 * Leaf of the asset tree that loads one sprite from an "icons" folder under its parent's path when
 * it is built.
 */
using UnityEngine;

namespace Fendavex.RundownExperiment.CoolStuff.AssetInfos.resources
{
    class IconsInfo : IAssetContainer
    {
        public readonly Sprite loading_circle;

        private readonly ResourcesInfo parent;

        public string Path => System.IO.Path.Combine(parent.Path, "icons");

        internal IconsInfo(AssetBundle assetBundle, ResourcesInfo parent)
        {
            this.parent = parent;
            // Path reads parent.Path, so parent must already be set before this load.
            loading_circle = assetBundle.LoadAsset(System.IO.Path.Combine(Path, "loading-circle.png"), UnhollowerRuntimeLib.Il2CppType.Of<Sprite>()).Cast<Sprite>();
        }

        IAssetContainer IAssetContainer.ParentContainer => parent;

        IAssetContainer[] IAssetContainer.ChildrenContainers => new IAssetContainer[0];
    }
}
