/*
 * Applies the shared FXUIStyle font, size and color, plus the anchor and wrap mode chosen in the
 * inspector, to the required Text component whenever the UI is skinned.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class FXUIText : FXUI {

    protected Text text;

    [SerializeField]
    private HorizontalWrapMode _horizontalWrapMode = HorizontalWrapMode.Overflow;

    [SerializeField]
    private FXSize _size = FXSize.FontDefault;

    [SerializeField]
    private FXColor _color = FXColor.TextDefault;

    [SerializeField]
    private TextAnchor _anchor = TextAnchor.MiddleLeft;

    public override void Awake(){
        // Caches the Text before base.Awake runs, so the field is set before any base setup.
        text = GetComponent<Text>();
        base.Awake();
    }

    protected override void OnSkinUI(){
        base.OnSkinUI();

        text.font = FXUIStyle.GetFont();
        text.fontSize = FXUIStyle.GetSize(_size);
        text.color = FXUIStyle.GetColor(_color);
        text.alignment = _anchor;
        text.alignByGeometry = false;
        text.resizeTextForBestFit = false;
        text.horizontalOverflow = _horizontalWrapMode;
    }
}
