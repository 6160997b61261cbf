using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour where T : Component
{
    private static T instance;

    public static T Instance
    {
        get
        {
            // On first use, finds an existing T in the loaded scenes. If there is none, creates a
            // GameObject named after T to host one.
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
                if (instance == null)
                {
                    GameObject hostGameObject = new GameObject();
                    hostGameObject.name = typeof(T).Name;
                    instance = hostGameObject.AddComponent<T>();
                }
            }
            return instance;
        }
    }

    public virtual void Awake()
    {
        // The first instance to wake, or the one Instance already found, keeps the role and survives
        // scene loads. Any other instance destroys its whole GameObject.
        if (instance == null || instance == this as T)
        {
            instance = this as T;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
