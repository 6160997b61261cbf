/*
 * Builds a separator oriented by _isHorizontal. It has an optional one-pixel "Line" child in the
 * style line color, inside a layout group that pads it on both sides when _isSpacer is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class FXUISpacer : FXUI
{
    [SerializeField] private bool _isHorizontal;
    [SerializeField] private bool _isSpacer = true;
    [SerializeField] private bool _isDivider = true;

    public FXUISpacer()
    {

    }

    public override void Awake()
    {
        base.Awake();
    }

    protected override void OnSkinUI()
    {
        base.OnSkinUI();

        if (_isDivider)
        {
            GameObject lineObj = AddFindGameObject("Line", transform);
            Image lineImg = AddFindImage(lineObj);
            lineImg.color = FXUIStyle.GetColor(FXColor.Line);
            LayoutElement le = AddFindLayoutElement(lineObj);
            le.preferredWidth = 1f;
            le.preferredHeight = 1f;

            // A non-horizontal divider stays 1 wide and stretches in height, giving a vertical
            // line. A horizontal one stretches in width instead.
            if (!_isHorizontal)
            {
                le.flexibleHeight = 1f;
            }
            else
            {
                le.flexibleWidth = 1f;
            }
        }
        else
        {
            RemoveGameObject("Line", transform);
        }

        if(!_isHorizontal)
        {
            // The opposite layout group is removed first, so toggling _isHorizontal leaves just
            // one group on the object.
            RemoveVerticalLayoutObject(gameObject);
            HorizontalLayoutGroup hlg = AddFindHorizontalLayoutGroup(gameObject);
            // With _isSpacer off, padding from an earlier pass is left as it was, not reset to
            // zero.
            if(_isSpacer)
            {
                hlg.padding.left = FXUIStyle.GetSize(FXSize.PaddingSmall);
                hlg.padding.right = FXUIStyle.GetSize(FXSize.PaddingSmall);
            }     
        }
        else
        {
            RemoveHorizontalLayoutObject(gameObject);
            VerticalLayoutGroup vlg = AddFindVerticalLayoutGroup(gameObject);
            if (_isSpacer)
            {
                vlg.padding.top = FXUIStyle.GetSize(FXSize.PaddingSmall);
                vlg.padding.bottom = FXUIStyle.GetSize(FXSize.PaddingSmall);
            }
        }
    }
}
