/*
 * Builds the resources subtree, then loads the version and changelog text assets from the
 * "rundownexperiment" folder below the bundle root and parses the version text, all in the
 * constructor.
 */
using Fendavex.RundownExperiment.Utilities;
using UnityEngine;

namespace Fendavex.RundownExperiment.CoolStuff.AssetInfos.resources
{
    class RundownExperimentInfo : IAssetContainer
    {
        public readonly ResourcesInfo Resources;
        public readonly TextAsset version;
        public readonly TextAsset changelog;
        public readonly VersionInfo parsedVersion;

        private readonly ResourcesBundleInfo bundle;

        public string Path => System.IO.Path.Combine(bundle.Path, "rundownexperiment");

        internal RundownExperimentInfo(AssetBundle assetBundle, ResourcesBundleInfo bundle)
        {
            // Set first because Path, used by the subtree and by every load below, reads
            // bundle.Path.
            this.bundle = bundle;
            Resources = new ResourcesInfo(assetBundle, this);
            version = assetBundle.LoadAsset(System.IO.Path.Combine(Path, "version.txt"), UnhollowerRuntimeLib.Il2CppType.Of<TextAsset>()).Cast<TextAsset>();
            Log.Warn("VERSION!");
            changelog = assetBundle.LoadAsset(System.IO.Path.Combine(Path, "changelog.txt"), UnhollowerRuntimeLib.Il2CppType.Of<TextAsset>()).Cast<TextAsset>();
            Log.Warn("CHANGELOG!");
            // Parse throws on malformed version text, which fails construction of this node and of
            // the root above it.
            parsedVersion = VersionInfo.Parse(version.text);
        }

        IAssetContainer IAssetContainer.ParentContainer => bundle;

        IAssetContainer[] IAssetContainer.ChildrenContainers => new IAssetContainer[] { Resources };
    }
}
