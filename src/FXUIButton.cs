/*
 * Skins a Button that has a background Image and a child named "Text", and routes clicks to one of
 * three inspector events by mouse button. Awake caches the Image and Button before calling the
 * base Awake, because the base Awake runs OnSkinUI, and OnSkinUI uses image. OnSkinUI sets padding
 * from FXUIStyle sizes and colors the background. When a sprite is set, it adds or updates an
 * "Icon" child as the first sibling. It then either hides the text for icon-only buttons or styles
 * the text and widens the side padding.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;


[RequireComponent(typeof(Button))]
[RequireComponent(typeof(Image))]
public class FXUIButton : FXUI, IPointerClickHandler
{
    protected Image image;
    protected Button button;

    [SerializeField]
    private Sprite _sprite;

    [SerializeField]
    private bool _isIconOnly;

    [SerializeField]
    private bool _backgroundTransparent;

    [SerializeField]
    private bool _isReduced;

    [SerializeField]
    private UnityEvent _leftClick;

    [SerializeField]
    private UnityEvent _middleClick;

    [SerializeField]
    private UnityEvent _rightClick;

    [SerializeField]
    private FXSize _size = FXSize.FontDefault;


    public override void Awake()
    {
        image = GetComponent<Image>();
        button = GetComponent<Button>();

        base.Awake();
    }


    public void OnPointerClick(PointerEventData eventData)
    {
        // A button that is not interactable runs no click action, as Unity's Button.
        if (!button.interactable)
        {
            return;
        }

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

        // transform.Find returns null when there is no child named exactly "Text", and reading
        // .gameObject then throws, so the button must have such a child.
        GameObject textGameObject = transform.Find("Text").gameObject;
        Text buttonText = textGameObject.GetComponent<Text>();

        HorizontalLayoutGroup horizontalLayoutGroup = AddFindHorizontalLayoutGroup(base.gameObject);
        // Reduced buttons get top and bottom padding of the None size instead of PaddingSmall.
        if (_isReduced)
        {
            horizontalLayoutGroup.padding.top = FXUIStyle.GetSize(FXSize.None);
            horizontalLayoutGroup.padding.bottom = FXUIStyle.GetSize(FXSize.None);
        }
        else
        {
            horizontalLayoutGroup.padding.top = FXUIStyle.GetSize(FXSize.PaddingSmall);
            horizontalLayoutGroup.padding.bottom = FXUIStyle.GetSize(FXSize.PaddingSmall);
        }
        horizontalLayoutGroup.spacing = FXUIStyle.GetSize(FXSize.PaddingSmall);
        horizontalLayoutGroup.padding.left = FXUIStyle.GetSize(FXSize.PaddingSmall);
        horizontalLayoutGroup.padding.right = FXUIStyle.GetSize(FXSize.PaddingSmall);

        image.sprite = null;
        if (_backgroundTransparent)
        {
            // An alpha of 0 hides the background. The Image itself stays on the object, so the
            // button still has its graphic for pointer hits.
            image.color = new Color(0, 0, 0, 0);
        }
        else
        {
            image.color = FXUIStyle.GetColor(FXColor.ButtonDefault);
        }

        if (_sprite != null)
        {
            GameObject imageGameObject = AddFindGameObject("Icon", transform);
            imageGameObject.transform.SetAsFirstSibling();
            Image iconImage = AddFindImage(imageGameObject);
            iconImage.sprite = _sprite;
            LayoutElement iconLayoutElement = AddFindLayoutElement(imageGameObject);
            // The icon is sized to half the sprite's pixel size. For example, a 64 by 48 sprite
            // gives a 32 by 24 icon.
            iconLayoutElement.preferredHeight = _sprite.rect.height / 2;
            iconLayoutElement.preferredWidth = _sprite.rect.width / 2;
        }

        // Icon-only mode needs a sprite. Without one, the text is shown even when _isIconOnly is
        // set.
        if (_isIconOnly && _sprite != null)
        {
            textGameObject.SetActive(false);
        }
        else
        {
            // When text is shown, the side padding is widened from PaddingSmall to PaddingDefault.
            horizontalLayoutGroup.padding.left = FXUIStyle.GetSize(FXSize.PaddingDefault);
            horizontalLayoutGroup.padding.right = FXUIStyle.GetSize(FXSize.PaddingDefault);

            buttonText.font = FXUIStyle.GetFont();
            buttonText.fontSize = FXUIStyle.GetSize(_size);
            buttonText.color = FXUIStyle.GetColor(FXColor.TextDefault);
            buttonText.alignByGeometry = false;
            buttonText.resizeTextForBestFit = false;
            buttonText.horizontalOverflow = HorizontalWrapMode.Overflow;

            textGameObject.SetActive(true);
        }
    }
}
