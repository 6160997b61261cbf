/*
 * Turns on pixel-perfect rendering for the parent Canvas on Awake. Each time this RectTransform's
 * size changes, it schedules the inspector-assigned event for 0.01 s later.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class RectTransformChanged : MonoBehaviour
{
    [SerializeField]
    private UnityEvent _rectTransformDimensionsChange;

    void Awake()
    {
        Canvas canvas = GetComponentInParent<Canvas>();

        if (canvas != null)
        {
            canvas.pixelPerfect = true;
        }
    }

    void OnRectTransformDimensionsChange()
    {

        Invoke("WaitAndRefresh", 0.01f);
    }

    void WaitAndRefresh()
    {
        _rectTransformDimensionsChange.Invoke();
    }
}
