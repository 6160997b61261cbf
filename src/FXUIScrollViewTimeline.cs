/*
 * Variant of FXUIScrollView that runs the base skin pass, then removes both scrollbars and
 * stretches itself and its viewport to fill their parents. The content is pinned to the top-left,
 * with a starting width of 512 and a height driven by its children.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
[RequireComponent(typeof(Image))]
public class FXUIScrollViewTimeline : FXUIScrollView
{
    public FXUIScrollViewTimeline()
    {

    }

    public override void Awake()
    {
        // Caches the same components as the base Awake, which runs next and fetches them again.
        scrollRect = GetComponent<ScrollRect>();
        image = GetComponent<Image>();
        base.Awake();
    }

    protected override void OnSkinUI()
    {
        base.OnSkinUI();

        // This runs after base.OnSkinUI, so the scrollbars the base pass just gave an
        // FXUIScrollbar are deleted here.
        RemoveGameObject("Scrollbar Horizontal", transform);
        RemoveGameObject("Scrollbar Vertical", transform);

        RectTransform scrollRectTransform = gameObject.GetComponent<RectTransform>();
        scrollRectTransform.anchorMin = new Vector2(0f, 0f);
        scrollRectTransform.anchorMax = new Vector2(1f, 1f);
        scrollRectTransform.pivot = new Vector2(0.5f, 0.5f);
        scrollRectTransform.offsetMin = new Vector2(0f, 0f);
        scrollRectTransform.offsetMax = new Vector2(0f, 0f);

        GameObject viewportObj = transform.Find("Viewport").gameObject;
        RectTransform viewportTransform = viewportObj.GetComponent<RectTransform>();
        viewportTransform.pivot = new Vector2(0.5f, 0.5f);
        viewportTransform.offsetMin = new Vector2(0f, 0f);
        viewportTransform.offsetMax = new Vector2(0f, 0f);

        GameObject content = transform.Find("Viewport/Content").gameObject;
        RectTransform contentTransform = content.GetComponent<RectTransform>();
        // With both anchors at the top-left corner, size equals offsetMax minus offsetMin. That
        // gives 512 wide and 0 high until the ContentSizeFitter below replaces the height.
        contentTransform.anchorMin = new Vector2(0f, 1f);
        contentTransform.anchorMax = new Vector2(0f, 1f);
        contentTransform.pivot = new Vector2(0f, 1f);
        contentTransform.offsetMin = new Vector2(0f, 0f);
        contentTransform.offsetMax = new Vector2(512f, 0f);

        VerticalLayoutGroup vlg = AddFindVerticalLayoutGroup(content);
        // Children stretch to the content's width but keep their preferred heights, stacking from
        // the top-left.
        vlg.childControlWidth = true;
        vlg.childControlHeight = true;
        vlg.childForceExpandWidth = true;
        vlg.childForceExpandHeight = false;
        vlg.childAlignment = TextAnchor.UpperLeft;
        ContentSizeFitter contentSizeFitter = content.GetComponent<ContentSizeFitter>();

        if (contentSizeFitter == null)
        {
            contentSizeFitter = content.AddComponent<ContentSizeFitter>();
        }
        contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
        contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
    }
}
