using UnityEngine;

/// <summary>
/// Marks a game object as spawned from an ObjectPool and remembers that pool.
/// </summary>
public class UIPooledObject : MonoBehaviour {

    /// <summary>
    /// Set by ObjectPool.GetObject. ReturnObject checks that it matches the pool being returned to.
    /// </summary>
    public ObjectPool Pool;
}
