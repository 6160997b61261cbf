/*
 * A filled panel that forwards left, middle and right clicks to inspector events. On each skin
 * pass, it colors its Image with the FXUIStyle color chosen in _fillColor. There is no
 * interactable check, so every click event that arrives invokes the matching event.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;


public class FXUIFill : FXUI, IPointerClickHandler
{
    [SerializeField]
    private FXColor _fillColor = FXColor.FillPanel;

    [SerializeField]
    private UnityEvent _leftClick;

    [SerializeField]
    private UnityEvent _middleClick;

    [SerializeField]
    private UnityEvent _rightClick;

    public override void Awake()
    {
        base.Awake();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            _leftClick.Invoke();
        }
        else if (eventData.button == PointerEventData.InputButton.Middle)
        {
            _middleClick.Invoke();
        }
        else if (eventData.button == PointerEventData.InputButton.Right)
        {
            _rightClick.Invoke();
        }
    }

    protected override void OnSkinUI()
    {
        base.OnSkinUI();

        Image image = GetComponent<Image>();
        if (image == null)
        {
            // No Image is required on this object, so one is added when missing. OnSkinUI runs
            // from Awake, so the Image exists from then on.
            image = gameObject.AddComponent<Image>();
        }
        image.color = FXUIStyle.GetColor(_fillColor);
    }
}
