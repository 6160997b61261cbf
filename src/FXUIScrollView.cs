/*
 * Skins a Unity ScrollRect and forwards pointer clicks to inspector-assigned events, one per mouse
 * button. The skin pass colors the panel background and clears the viewport sprite. It also
 * ensures each existing scrollbar carries an FXUIScrollbar and lets the content grow vertically
 * with its children.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Image))]
[RequireComponent(typeof(ScrollRect))]
public class FXUIScrollView : FXUI, IPointerClickHandler
{
    protected ScrollRect scrollRect;
    protected Image image;

    [SerializeField] private UnityEvent _leftClick;
    [SerializeField] private UnityEvent _middleClick;
    [SerializeField] private UnityEvent _rightClick;

    public FXUIScrollView()
    {

    }

    public override void Awake()
    {
        scrollRect = GetComponent<ScrollRect>();
        image = GetComponent<Image>();
        base.Awake();
    }

    /// <summary>
    /// Each of the three buttons invokes only its own event.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if(eventData.button == PointerEventData.InputButton.Left)
        {
            _leftClick.Invoke();
        }
        else if(eventData.button == PointerEventData.InputButton.Middle)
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

        image.sprite = null;
        image.color = FXUIStyle.GetColor(FXColor.FillPanel);

        // Requires children "Viewport" and "Viewport/Content". A missing one makes .gameObject
        // throw.
        GameObject viewport = transform.Find("Viewport").gameObject;
        GameObject content = transform.Find("Viewport/Content").gameObject;

        if(viewport.GetComponent<Image>() != null)
        {
            Image viewportComp = viewport.GetComponent<Image>();
            // Only the sprite is cleared; the viewport Image itself stays in place.
            viewportComp.sprite = null;
        }

        if(transform.Find("Scrollbar Horizontal") != null)
        {
            GameObject scrollbarH = transform.Find("Scrollbar Horizontal").gameObject;
            FXUIScrollbar scrollbarHScript = scrollbarH.GetComponent<FXUIScrollbar>();
            // FXUIScrollbar is added only when absent, so repeated skin passes do not stack
            // duplicates on one scrollbar.
            if (scrollbarHScript == null)
            {
                scrollbarHScript = scrollbarH.AddComponent<FXUIScrollbar>();
            }            
        }

        if (transform.Find("Scrollbar Vertical") != null)
        {
            GameObject scrollbarV = transform.Find("Scrollbar Vertical").gameObject;
            FXUIScrollbar scrollbarVScript = scrollbarV.GetComponent<FXUIScrollbar>();
            if (scrollbarVScript == null)
            {
                scrollbarVScript = scrollbarV.AddComponent<FXUIScrollbar>();
            }
        }

        // The vertical layout stacks the children, and the fitter sets Content's height to their
        // preferred total. The scroll range therefore tracks what is inside, while the width is
        // left to the anchors.
        AddFindVerticalLayoutGroup(content);
        ContentSizeFitter contentSizeFitter = content.GetComponent<ContentSizeFitter>();
        if(contentSizeFitter == null)
        {
            contentSizeFitter = content.AddComponent<ContentSizeFitter>();
        }
        contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
        contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

        // Clamped movement with no inertia stops scrolling exactly at the content edges. The value
        // 25 sets how far each wheel step moves.
        scrollRect.movementType = ScrollRect.MovementType.Clamped;
        scrollRect.inertia = false;
        scrollRect.scrollSensitivity = 25f;
    }
}
