/*
 * Base component for the skinned UI elements. Subclasses override OnSkinUI to restyle their own
 * objects. OnSkinUI runs on Awake, and it also runs on enable and disable, but only in the editor
 * outside play mode, so style edits show without entering play mode. The protected helpers find or
 * create child objects and layout components and reset them to neutral values: zero padding and
 * spacing, middle-left alignment, no flexible size and no sprite. Subclasses then apply their own
 * style sizes on top. Awake also records the outermost RetinaScaler above this object, if there is
 * one.
 */
using UnityEngine;
using UnityEngine.UI;


[ExecuteInEditMode]
public class FXUI : MonoBehaviour
{
    public string Tooltip;

    protected RetinaScaler retinaScaler;

    private CursorManager _cursorManagerInstance;
    public CursorManager CursorManagerInstance
    {
        get
        {
            // Fetched on first use and cached. The getter keeps asking the manager on every read
            // while the cached value is still null.
            if (_cursorManagerInstance == null)
            {
                _cursorManagerInstance = CursorManager.Instance;
            }
            return _cursorManagerInstance;
        }
    }


    public virtual void Awake()
    {
        // Skinning runs before retinaScaler is looked up, so an OnSkinUI override cannot yet use
        // that field during Awake.
        OnSkinUI();

        RetinaScaler[] retinaScalers = GetComponentsInParent<RetinaScaler>();
        if (retinaScalers.Length > 0)
        {
            // GetComponentsInParent lists this object first and then its ancestors upward, so the
            // last entry is the topmost RetinaScaler.
            retinaScaler = retinaScalers[retinaScalers.Length - 1];
        }
    }

    public void OnEnable()
    {
        // These checks limit this call to edit mode, where ExecuteInEditMode makes the callback
        // fire. In play mode, skinning happens once, in Awake.
        if (Application.isEditor && !Application.isPlaying)
        {
            OnSkinUI();
        }
    }

    public void OnDisable()
    {
        if (Application.isEditor && !Application.isPlaying)
        {
            OnSkinUI();
        }
    }

    protected virtual void OnSkinUI()
    {

    }

    public virtual void Update()
    {

    }


    protected void RemoveGameObject(string name, Transform parent)
    {
        if (parent.Find(name) != null)
        {
            GameObject childGameObject = parent.Find(name).gameObject;
            // DestroyImmediate is used because this code also runs in edit mode, where the
            // deferred Destroy is not allowed. Only the first direct child with that name is
            // removed.
            DestroyImmediate(childGameObject);
        }
    }

    protected GameObject AddFindGameObject(string name, Transform parent)
    {
        GameObject gameObject;
        if (parent.Find(name) == null)
        {
            // A child is created only when none has this name, so repeated skinning passes reuse
            // the same child instead of stacking duplicates.
            gameObject = new GameObject();
            gameObject.name = name;
            gameObject.transform.parent = parent.transform;
        }
        else
        {
            gameObject = parent.Find(name).gameObject;
        }
        return gameObject;
    }


    protected void RemoveVerticalLayoutObject(GameObject gameObject)
    {
        VerticalLayoutGroup verticalLayoutGroup = gameObject.GetComponent<VerticalLayoutGroup>();
        if (verticalLayoutGroup != null)
        {
            DestroyImmediate(verticalLayoutGroup);
        }
    }

    protected ContentSizeFitter AddContentSizeFitter(GameObject gameObject)
    {
        ContentSizeFitter contentSizeFitter = gameObject.GetComponent<ContentSizeFitter>();
        if (contentSizeFitter == null)
        {
            contentSizeFitter = gameObject.AddComponent<ContentSizeFitter>();
        }
        return contentSizeFitter;
    }

    protected VerticalLayoutGroup AddFindVerticalLayoutGroup(GameObject gameObject)
    {
        VerticalLayoutGroup verticalLayoutGroup = gameObject.GetComponent<VerticalLayoutGroup>();
        if (verticalLayoutGroup == null)
        {
            verticalLayoutGroup = gameObject.AddComponent<VerticalLayoutGroup>();
        }
        // These settings are reset on every call, whether the group was found or newly added, so
        // callers must set their own padding and spacing after calling this.
        verticalLayoutGroup.childAlignment = TextAnchor.MiddleLeft;
        verticalLayoutGroup.childControlWidth = true;
        verticalLayoutGroup.childControlHeight = true;
        verticalLayoutGroup.childForceExpandWidth = false;
        verticalLayoutGroup.childForceExpandHeight = false;
        verticalLayoutGroup.padding.top = 0;
        verticalLayoutGroup.padding.bottom = 0;
        verticalLayoutGroup.padding.left = 0;
        verticalLayoutGroup.padding.right = 0;
        verticalLayoutGroup.spacing = 0;

        return verticalLayoutGroup;
    }


    protected void RemoveHorizontalLayoutObject(GameObject gameObject)
    {
        HorizontalLayoutGroup horizontalLayoutGroup = gameObject.GetComponent<HorizontalLayoutGroup>();
        if (horizontalLayoutGroup != null)
        {
            DestroyImmediate(horizontalLayoutGroup);
        }
    }

    protected HorizontalLayoutGroup AddFindHorizontalLayoutGroup(GameObject gameObject)
    {
        HorizontalLayoutGroup horizontalLayoutGroup = gameObject.GetComponent<HorizontalLayoutGroup>();
        if (horizontalLayoutGroup == null)
        {
            horizontalLayoutGroup = gameObject.AddComponent<HorizontalLayoutGroup>();
        }
        horizontalLayoutGroup.childAlignment = TextAnchor.MiddleLeft;
        horizontalLayoutGroup.childControlWidth = true;
        horizontalLayoutGroup.childControlHeight = true;
        horizontalLayoutGroup.childForceExpandWidth = false;
        horizontalLayoutGroup.childForceExpandHeight = false;
        horizontalLayoutGroup.padding.top = 0;
        horizontalLayoutGroup.padding.bottom = 0;
        horizontalLayoutGroup.padding.left = 0;
        horizontalLayoutGroup.padding.right = 0;
        horizontalLayoutGroup.spacing = 0;

        return horizontalLayoutGroup;
    }


    protected void RemoveLayoutElement(GameObject gameObject)
    {
        LayoutElement layoutElement = gameObject.GetComponent<LayoutElement>();
        if (layoutElement != null)
        {
            DestroyImmediate(layoutElement);
        }
    }

    protected LayoutElement AddFindLayoutElement(GameObject gameObject)
    {
        LayoutElement layoutElement = gameObject.GetComponent<LayoutElement>();
        if (layoutElement == null)
        {
            layoutElement = gameObject.AddComponent<LayoutElement>();
        }
        // Only the flexible sizes are zeroed. Preferred and minimum sizes keep whatever values
        // they had.
        layoutElement.flexibleHeight = 0;
        layoutElement.flexibleWidth = 0;

        return layoutElement;
    }


    protected void RemoveImage(GameObject gameObject)
    {
        Image image = gameObject.GetComponent<Image>();
        if (image != null)
        {
            DestroyImmediate(image);
        }
    }

    protected Image AddFindImage(GameObject gameObject)
    {
        Image image = gameObject.GetComponent<Image>();
        if (image == null)
        {
            image = gameObject.AddComponent<Image>();
        }
        // The sprite is cleared even on an Image that already existed, so callers assign the
        // sprite afterward.
        image.sprite = null;

        return image;
    }


    public static bool IsOdd(int value)
    {
        // This uses != 0 rather than == 1 so that negative odd values, whose remainder is -1, also
        // count. IsOdd(-3) returns true.
        return value % 2 != 0;
    }
}
