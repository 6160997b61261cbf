/*
 * Applies style-defined padding and spacing to a horizontal or vertical layout group on the same
 * object. Each side is chosen in the inspector as an FXSize.
 */
using UnityEngine;
using UnityEngine.UI;

public class FXUIPadding : FXUI
{
    [SerializeField] private FXSize _paddingTop = FXSize.PaddingSmall;
    [SerializeField] private FXSize _paddingBottom = FXSize.PaddingSmall;
    [SerializeField] private FXSize _paddingLeft = FXSize.PaddingSmall;
    [SerializeField] private FXSize _paddingRight = FXSize.PaddingSmall;
    [SerializeField] private FXSize _spacing = FXSize.PaddingSmall;

    public FXUIPadding()
    {

    }

    public override void Awake()
    {
        base.Awake();
    }

    protected override void OnSkinUI()
    {
        base.OnSkinUI();

        // If both groups exist, the horizontal one takes precedence. If neither exists, only the
        // base skinning runs.
        if(GetComponent<HorizontalLayoutGroup>() != null)
        {
            HorizontalLayoutGroup hlg = GetComponent<HorizontalLayoutGroup>();
            // Each FXSize is resolved through FXUIStyle on every OnSkinUI call, so a style change
            // alters the padding without editing this component.
            hlg.padding.top = FXUIStyle.GetSize(_paddingTop);
            hlg.padding.bottom = FXUIStyle.GetSize(_paddingBottom);
            hlg.padding.left = FXUIStyle.GetSize(_paddingLeft);
            hlg.padding.right = FXUIStyle.GetSize(_paddingRight);
            hlg.spacing = FXUIStyle.GetSize(_spacing);

        }

        else if (GetComponent<VerticalLayoutGroup>() != null)
        {
            VerticalLayoutGroup vlg = GetComponent<VerticalLayoutGroup>();
            vlg.padding.top = FXUIStyle.GetSize(_paddingTop);
            vlg.padding.bottom = FXUIStyle.GetSize(_paddingBottom);
            vlg.padding.left = FXUIStyle.GetSize(_paddingLeft);
            vlg.padding.right = FXUIStyle.GetSize(_paddingRight);
            vlg.spacing = FXUIStyle.GetSize(_spacing);
        }
    }
}
