/*
 * Loads the bundle named resources from the AssetBundles folder under the configured custom path,
 * logs each asset name as a warning and wraps it in Resources. The static constructor runs Load on
 * first use, so calling the empty Init triggers it.
 */
using System.IO;
using Fendavex.RundownExperiment.CoolStuff.AssetInfos;
using Fendavex.RundownExperiment.Utilities;
using MTFO.Managers;
using UnityEngine;

namespace Fendavex.RundownExperiment.CoolStuff;

internal static class CustomAssetLoader
{
    private static AssetBundle m_resources;

    internal static ResourcesBundleInfo Resources { get; set; }

    static CustomAssetLoader()
    {
        Load();
    }

    public static void Load()
    {
        var folder = Path.Combine(ConfigManager.CustomPath, "AssetBundles");

        m_resources = AssetBundle.LoadFromFile(Path.Combine(folder, "resources"));

        foreach (var resource in m_resources.GetAllAssetNames())
        {
            Log.Warn(resource);
        }
        
        Resources = new ResourcesBundleInfo(m_resources);
    }

    public static void Init()
    {
    }

    public static void Unload()
    {
        // Passing true also destroys objects already loaded from the bundle.
        m_resources?.Unload(true);
        m_resources = null!;
    }
}
