/*
 * Inspector-editable entry mapping an asset type to its row prefab.
 */
using UnityEngine;

[System.Serializable]
public class AssetPrefab
{
    public AssetType AssetType;
    public GameObject Prefab;
}
