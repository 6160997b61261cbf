/*
 * Skins a Unity Slider with style colors and a line-height or icon-height layout. It raises
 * onEndDrag when a pointer press on it is released. Sprite clearing and rect rewrites run only
 * when their inspector flags are set, so prefabs with their own art or layout keep it. Colors are
 * applied in every case.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

[RequireComponent(typeof(Slider))]
public class FXUISlider : FXUI, IPointerUpHandler
{
    protected Slider slider;
    [HideInInspector] public Slider Slider { get { return slider; } }

    public UnityEvent onEndDrag;

    [SerializeField] private bool _isReduced = false;
    [SerializeField] private bool _doOverrideImages = false;
    [SerializeField] private bool _doOverrideTransforms = false;

    public FXUISlider()
    {

    }

    public override void Awake()
    {
        slider = GetComponent<Slider>();
        base.Awake();
    }

    /// <summary>
    /// Fires for any mouse button, including a release after a plain click with no drag.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        onEndDrag.Invoke();
    }

    protected override void OnSkinUI()
    {
        base.OnSkinUI();

        // Needs the standard slider child names. A missing child makes .gameObject throw.
        GameObject handleSlideArea = transform.Find("Handle Slide Area").gameObject;
        GameObject handle = transform.Find("Handle Slide Area/Handle").gameObject;
        GameObject background = transform.Find("Background").gameObject;
        GameObject fillArea = transform.Find("Fill Area").gameObject;
        GameObject fill = fillArea.transform.Find("Fill").gameObject;

        LayoutElement le = AddFindLayoutElement(gameObject);
        le.flexibleWidth = 1f;
        le.flexibleHeight = 0;
        le.preferredHeight = FXUIStyle.GetSize(FXSize.LineHeight);

        if (_isReduced)
        {
            le.preferredHeight = FXUIStyle.GetSize(FXSize.Icon);
        }

        RectTransform handleSlideAreaRT = handleSlideArea.GetComponent<RectTransform>();
        if(_doOverrideTransforms)
        {
            handleSlideAreaRT.offsetMin = new Vector2(0f, 0f);
            handleSlideAreaRT.offsetMax = new Vector2(0f, 0f);
        }

        RectTransform handleT = handle.GetComponent<RectTransform>();
        // diff is the room left above and below an icon-sized handle. With LineHeight 24 and Icon
        // 16, diff is 8, so the handle gets offsetMin (-8, 4) and offsetMax (8, -4). That is 16
        // wide, with 4 free above and below. In reduced mode diff is 0 and the handle fills the
        // height. Integer division turns an odd diff of 7 into 3 on each side.
        int diff = (int)le.preferredHeight - FXUIStyle.GetSize(FXSize.Icon);
        if(_doOverrideTransforms)
        {
            handleT.offsetMin = new Vector2(-(FXUIStyle.GetSize(FXSize.Icon) / 2), diff / 2);
            handleT.offsetMax = new Vector2(FXUIStyle.GetSize(FXSize.Icon) / 2, -(diff/ 2));
        }
        

        Image backgroundImg = background.GetComponent<Image>();
        Image fillImg = fill.GetComponent<Image>();

        RectTransform fillT = fill.GetComponent<RectTransform>();
        if(_doOverrideTransforms)
        {
            fillT.offsetMin = new Vector2(0f, 0f);
            fillT.offsetMax = new Vector2(0f, 0f);
        }

        if (_doOverrideImages)
        {
            backgroundImg.sprite = null;
            fillImg.sprite = null;
        }

        backgroundImg.color = FXUIStyle.GetColor(FXColor.FillPanelMinus1);
        fillImg.color = FXUIStyle.GetColor(FXColor.FillLighten);

        RectTransform backgroundRT = background.GetComponent<RectTransform>();
        if(_doOverrideTransforms)
        {
            backgroundRT.anchorMin = new Vector2(0f, 0f);
            backgroundRT.anchorMax = new Vector2(1f, 1f);
        }

        RectTransform fillAreaRT = fillArea.GetComponent<RectTransform>();
        if(_doOverrideTransforms)
        {
            fillAreaRT.offsetMin = new Vector2(0f, 0f);
            fillAreaRT.offsetMax = new Vector2(0f, 0f);
            fillAreaRT.anchorMin = new Vector2(0f, 0f);
            fillAreaRT.anchorMax = new Vector2(1f, 1f);
        }

        Image handleImg = handle.GetComponent<Image>();
        if (_doOverrideImages)
        {
            // The handle gets the style sprite but is then deactivated, so with image override on,
            // no handle is shown.
            handleImg.sprite = FXUIStyle.GetSliderHandle();
            handleImg.gameObject.SetActive(false);
        }
    }
}
