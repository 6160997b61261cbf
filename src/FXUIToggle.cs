/*
 * Skins a Toggle built from child objects named Background, Background/Checkmark and Label. It
 * lays them out in a row and sizes the box to the icon size. It uses the inspector sprites or
 * falls back to the style defaults, then either hides the label or styles its text. OnSkinUI
 * caches the two images, and Update then keeps their enabled states matched to the toggle's isOn
 * value.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class FXUIToggle : FXUI {

    protected Toggle toggle;
    protected Image imageOn;
    protected Image imageOff;

    [SerializeField]
    private Sprite _spriteOn;

    [SerializeField]
    private Sprite _spriteOff;

    [SerializeField]
    private bool _isIconOnly = false;

    [SerializeField]
    private FXSize _size = FXSize.FontDefault;

    public override void Awake(){
        toggle = GetComponent<Toggle>();
        base.Awake();
    }

    protected override void OnSkinUI(){
        base.OnSkinUI();

        // Transform.Find returns null for a missing child, so a toggle that lacks these exact
        // paths throws here.
        var background = transform.Find("Background").gameObject;
        var checkmark = transform.Find("Background/Checkmark").gameObject;
        var label = transform.Find("Label").gameObject;

        imageOff = background.GetComponent<Image>();
        imageOn = checkmark.GetComponent<Image>();

        var text = label.GetComponent<Text>();


        // Padding and spacing start at 4 on every side; the branch below that keeps the label
        // widens left and right to 8.
        var horizontalLayout = AddFindHorizontalLayoutGroup(gameObject);
        horizontalLayout.padding.top = FXUIStyle.GetSize(FXSize.PaddingSmall);
        horizontalLayout.padding.bottom = FXUIStyle.GetSize(FXSize.PaddingSmall);
        horizontalLayout.padding.left = FXUIStyle.GetSize(FXSize.PaddingSmall);
        horizontalLayout.padding.right = FXUIStyle.GetSize(FXSize.PaddingSmall);
        horizontalLayout.spacing = FXUIStyle.GetSize(FXSize.PaddingSmall);

        var backgroundLayoutElement = AddFindLayoutElement(background);
        backgroundLayoutElement.preferredHeight = FXUIStyle.GetSize(FXSize.Icon);
        backgroundLayoutElement.preferredWidth = FXUIStyle.GetSize(FXSize.Icon);

        // The checkmark is sized to the same 16 by 16 as the background box, so the on image
        // covers the off image.
        checkmark.GetComponent<RectTransform>().sizeDelta = new Vector2(FXUIStyle.GetSize(FXSize.Icon), FXUIStyle.GetSize(FXSize.Icon));

        if (_spriteOff != null){
            imageOff.sprite = _spriteOff;
        }else{
            imageOff.sprite = FXUIStyle.GetToggleOffSprite();
        }

        if (_spriteOn != null){
            imageOn.sprite = _spriteOn;
        }else{
            imageOn.sprite = FXUIStyle.GetToggleOnSprite();
        }

        if (_isIconOnly){
            // Icon-only toggles keep the smaller 4-pixel side padding.
            label.SetActive(false);
        }else{
            horizontalLayout.padding.left = FXUIStyle.GetSize(FXSize.PaddingDefault);
            horizontalLayout.padding.right = FXUIStyle.GetSize(FXSize.PaddingDefault);
            
            text.font = FXUIStyle.GetFont();
            text.fontSize = FXUIStyle.GetSize(_size);
            text.color = FXUIStyle.GetColor(FXColor.TextDefault);
            text.alignByGeometry = false;
            text.resizeTextForBestFit = false;
            text.horizontalOverflow = HorizontalWrapMode.Overflow;

            label.SetActive(true);
        }
    }

    public override void Update(){
        base.Update();

        // The images are out of step when the off image shows while the toggle is on, or is hidden
        // while it is off; only then are both images flipped, so frames that already match write
        // nothing.
        if (imageOff.enabled == toggle.isOn){
            // Responding to a possible reskin
            if (toggle.isOn){
                imageOff.enabled = false;
                imageOn.enabled = true;
            }else{
                imageOff.enabled = true;
                imageOn.enabled = false;
            }
        }
    }
}
