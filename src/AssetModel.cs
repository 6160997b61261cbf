/*
 * Abstract base for assets that carries a name, an overridable duration and an asset type that
 * Json.NET writes as the enum name. Modified raises the static OnModified event with the asset
 * wrapped in AssetEventArgs, so a single subscriber hears changes from every asset.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

[System.Serializable]
public abstract class AssetModel
{
    protected AssetModel()
    {
    }

    public string Name { get; set; }

    public virtual float Duration { get; set; }

    [JsonConverter(typeof(StringEnumConverter))]
    public AssetType AssetType { get; protected set; }

    public delegate void AssetModelEvent(object sender, AssetEventArgs e);
    public static event AssetModelEvent OnModified;
    public void Modified()
    {
        if (OnModified != null)
        {
            OnModified(this, new AssetEventArgs(this));
        }
    }
}

public class AssetEventArgs : System.EventArgs
{
    public AssetModel AssetModel;

    public AssetEventArgs()
    {
    }

    public AssetEventArgs(AssetModel assetModel)
    {
        AssetModel = assetModel;
    }
}
