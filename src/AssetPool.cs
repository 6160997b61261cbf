/// <summary>
/// Pairs an asset type with the object pool that supplies rows for it.
/// </summary>
public class AssetPool
{
    public AssetType AssetType;
    public ObjectPool ObjectPool;

    public AssetPool(AssetType assetType, ObjectPool objectPool)
    {
        this.AssetType = assetType;
        this.ObjectPool = objectPool;
    }
}
