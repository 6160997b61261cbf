using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// This is a very basic object pool for the purposes of re-using ui game
/// objects which can be costly to create and destroy at runtime.
/// To use, simply do:
///     GameObject poolObject = Pool.GetObject() instead of Instantiate(prefab);
///     Pool.ReturnObject(obj) instead of Destroy(obj);
/// </summary>
public class ObjectPool : MonoBehaviour {

    /// <summary>
    /// Used only when the stack is empty. Changing it later does not affect instances already in
    /// the pool.
    /// </summary>
    public GameObject Prefab;

    /// <summary>
    /// A stack which will be used to keep the inactive instances.
    /// </summary>
    private Stack<GameObject> _inactiveInstances = new Stack<GameObject>();

    /// <summary>
    /// Gets an unused or new object from the pool.
    /// </summary>
    /// <returns>The object.</returns>
    public GameObject GetObject() {
        GameObject spawnedGameObject;

        // We first check to see if there are any inactive instances
        // available to be used, if so, we'll take the last one.
        if (_inactiveInstances.Count > 0) {
            // The most recently returned instance is reused first.
            spawnedGameObject = _inactiveInstances.Pop();
        }
        // Otherwise, we'll have to spawn a new instance and add it to our pool.
        else {
            spawnedGameObject = GameObject.Instantiate(Prefab);
            // Tags the instance with its pool, so ReturnObject can recognise objects from other
            // pools.
            var pooled = spawnedGameObject.AddComponent<UIPooledObject>();
            pooled.Pool = this;
        }

        // The object shouldn't have a parent on spawn, and should be active.
        spawnedGameObject.transform.SetParent(null,false);
        // Activated after unparenting, so OnEnable runs with the object at the scene root. The
        // caller must parent it wherever it belongs.
        spawnedGameObject.SetActive(true);

        // Finally, return the instance for use.
        return spawnedGameObject;
    }

    /// <summary>
    /// Returns an object to the pool.
    /// </summary>
    /// <param name="toReturn">Object to return.</param>
    public void ReturnObject(GameObject toReturn) {
        var pooledObject = toReturn.GetComponent<UIPooledObject>();

        // Only objects spawned by this pool are kept. Anything else is destroyed, so the stack
        // never holds foreign objects.
        if (pooledObject != null && pooledObject.Pool == this) {
            // First, parent the object to this.
            toReturn.transform.SetParent(this.transform, false);

            // Then, set it inactive, add it to the inactive stack for future use.
            toReturn.SetActive(false);
            // While inactive it stays parented to the pool, so it survives and moves along with
            // the pool's GameObject.
            _inactiveInstances.Push(toReturn);
        }
        else {
            Debug.LogWarning(toReturn.name + " was returned to a pool it wasn't spawned from! Destroying.");
            GameObject.Destroy(toReturn);
        }
    }
}
