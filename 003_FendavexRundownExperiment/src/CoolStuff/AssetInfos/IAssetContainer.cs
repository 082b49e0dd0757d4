/*
 * A node in a tree of asset folders, with parent, children and path.
 */
namespace Fendavex.RundownExperiment.CoolStuff.AssetInfos
{
    interface IAssetContainer
    {
        IAssetContainer[] ChildrenContainers { get; }
        IAssetContainer ParentContainer { get; }
        string Path { get; }
    }
}
