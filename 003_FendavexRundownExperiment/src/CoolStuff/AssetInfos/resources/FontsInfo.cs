/*
 * Leaf of the asset tree: when constructed, it loads one TMP font asset from a "fonts" folder
 * under its parent's path, and it has no children.
 */
using TMPro;

namespace Fendavex.RundownExperiment.CoolStuff.AssetInfos.resources
{
    class FontsInfo : IAssetContainer
    {
        public readonly TMP_FontAsset stardosstencil_bold_sdf;

        private readonly ResourcesInfo parent;

        public string Path => System.IO.Path.Combine(parent.Path, "fonts");
        internal FontsInfo(UnityEngine.AssetBundle assetBundle, ResourcesInfo parent)
        {
            this.parent = parent;
            // Path reads parent, so the parent field must be set before this load.
            stardosstencil_bold_sdf = assetBundle.LoadAsset(System.IO.Path.Combine(Path, "stardosstencil-bold sdf.asset"), UnhollowerRuntimeLib.Il2CppType.Of<TMP_FontAsset>()).Cast<TMP_FontAsset>();
        }

        IAssetContainer IAssetContainer.ParentContainer => parent;

        IAssetContainer[] IAssetContainer.ChildrenContainers => new IAssetContainer[0];
    }
}
