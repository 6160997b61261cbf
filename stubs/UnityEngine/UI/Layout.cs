// Stands in for Unity's layout components, Mask and CanvasScaler. Once a frame, before rendering would happen, the horizontal and
// vertical layout groups lay out their children by Unity's rule in its plainest form (sizes from LayoutElement min/preferred/flexible
// values and nested groups' totals; each child gets its preferred size, the space left goes to the flexible ones) and a
// ContentSizeFitter sizes its object to its preferred size. Text and images have no size of their own; there is no scaling.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class HorizontalOrVerticalLayoutGroup : UIBehaviour
    {
        [SerializeField] RectOffset m_Padding = new RectOffset();
        [SerializeField] TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;
        [SerializeField] float m_Spacing;
        /// <summary>
        /// Unity's childScaleWidth, childScaleHeight and reverseArrangement options are absent, so
        /// child scale never enters these sizes.
        /// </summary>
        [SerializeField] bool m_ChildForceExpandWidth = true, m_ChildForceExpandHeight = true, m_ChildControlWidth = true, m_ChildControlHeight = true;

        public RectOffset padding { get => m_Padding; set => m_Padding = value; }
        public TextAnchor childAlignment { get => m_ChildAlignment; set => m_ChildAlignment = value; }
        public float spacing { get => m_Spacing; set => m_Spacing = value; }
        public bool childForceExpandWidth { get => m_ChildForceExpandWidth; set => m_ChildForceExpandWidth = value; }
        public bool childForceExpandHeight { get => m_ChildForceExpandHeight; set => m_ChildForceExpandHeight = value; }
        public bool childControlWidth { get => m_ChildControlWidth; set => m_ChildControlWidth = value; }
        public bool childControlHeight { get => m_ChildControlHeight; set => m_ChildControlHeight = value; }

        internal abstract bool IsVertical { get; }

        /// <summary>The layout pass of a frame: every active object from the roots down, fitter first, then its group's children.</summary>
        internal static void LayoutAll()
        {
            foreach (GameObject root in Host.RootObjects) Layout(root.transform);
        }

        static void Layout(Transform t)
        {
            if (!t.gameObject.activeSelf) return;
            if (t is RectTransform rt)
            {
                ContentSizeFitter fitter = t.GetComponent<ContentSizeFitter>();
                if (fitter != null && fitter.isActiveAndEnabled)
                    for (int axis = 0; axis < 2; axis++)
                    {
                        ContentSizeFitter.FitMode fit = axis == 0 ? fitter.horizontalFit : fitter.verticalFit;
                        if (fit == ContentSizeFitter.FitMode.Unconstrained) continue;
                        Sizes(rt, axis, out float min, out float preferred, out _);
                        rt.SetSizeAlongAxis(axis, fit == ContentSizeFitter.FitMode.MinSize ? min : preferred);
                    }
                Group(rt)?.SetChildren();
            }
            foreach (Transform child in t._children.ToArray()) Layout(child);
        }

        static HorizontalOrVerticalLayoutGroup Group(RectTransform rt)
        {
            HorizontalOrVerticalLayoutGroup group = rt.GetComponent<HorizontalOrVerticalLayoutGroup>();
            return group != null && group.isActiveAndEnabled ? group : null;
        }

        static float Axis(Vector2 v, int axis) => axis == 0 ? v.x : v.y;

        /// <summary>An object's min, preferred and flexible size along axis: a LayoutElement's set values win over its group's totals.</summary>
        static void Sizes(RectTransform rt, int axis, out float min, out float preferred, out float flexible)
        {
            min = preferred = flexible = 0;
            Group(rt)?.Totals(axis, out min, out preferred, out flexible);
            LayoutElement le = rt.GetComponent<LayoutElement>();
            if (le != null && le.isActiveAndEnabled)
            {
                float m = axis == 0 ? le.minWidth : le.minHeight, p = axis == 0 ? le.preferredWidth : le.preferredHeight, f = axis == 0 ? le.flexibleWidth : le.flexibleHeight;
                if (m >= 0) min = m;
                if (p >= 0) preferred = p;
                if (f >= 0) flexible = f;
            }
            preferred = Mathf.Max(min, preferred);
        }

        List<RectTransform> Children()
        {
            List<RectTransform> list = new List<RectTransform>();
            foreach (Transform t in transform._children)
            {
                LayoutElement le = t.GetComponent<LayoutElement>();
                if (t is RectTransform rt && t.gameObject.activeSelf && !(le != null && le.isActiveAndEnabled && le.ignoreLayout)) list.Add(rt);
            }
            return list;
        }

        void ChildSizes(RectTransform child, int axis, out float min, out float preferred, out float flexible)
        {
            if (axis == 0 ? m_ChildControlWidth : m_ChildControlHeight) Sizes(child, axis, out min, out preferred, out flexible);
            else { min = preferred = Axis(child.sizeDelta, axis); flexible = 0; }
            if (axis == 0 ? m_ChildForceExpandWidth : m_ChildForceExpandHeight) flexible = Mathf.Max(flexible, 1);
        }

        float Padding(int axis) => axis == 0 ? m_Padding.left + m_Padding.right : m_Padding.top + m_Padding.bottom;
        float Alignment(int axis) => (axis == 0 ? (int)m_ChildAlignment % 3 : (int)m_ChildAlignment / 3) * 0.5f;

        /// <summary>The group's own sizes: along its direction the sum of its children's and the spacing, across it the largest; with padding.</summary>
        void Totals(int axis, out float min, out float preferred, out float flexible)
        {
            bool along = IsVertical == (axis == 1);
            min = preferred = Padding(axis);
            flexible = 0;
            List<RectTransform> children = Children();
            foreach (RectTransform child in children)
            {
                ChildSizes(child, axis, out float cMin, out float cPreferred, out float cFlexible);
                if (along) { min += cMin + m_Spacing; preferred += cPreferred + m_Spacing; flexible += cFlexible; }
                else { min = Mathf.Max(min, cMin + Padding(axis)); preferred = Mathf.Max(preferred, cPreferred + Padding(axis)); flexible = Mathf.Max(flexible, cFlexible); }
            }
            if (along && children.Count > 0) { min -= m_Spacing; preferred -= m_Spacing; }
            preferred = Mathf.Max(min, preferred);
        }

        void SetChildren()
        {
            RectTransform rt = (RectTransform)transform;
            for (int axis = 0; axis < 2; axis++)
            {
                bool control = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
                float size = Axis(rt.rect.size, axis), start = axis == 0 ? m_Padding.left : m_Padding.top;
                if (IsVertical != (axis == 1))
                {
                    foreach (RectTransform child in Children())
                    {
                        ChildSizes(child, axis, out float min, out float preferred, out float flexible);
                        float space = control ? Mathf.Clamp(size - Padding(axis), min, flexible > 0 ? size : preferred) : Axis(child.sizeDelta, axis);
                        child.SetInsetAndSize(axis, start + (size - Padding(axis) - space) * Alignment(axis), space);
                    }
                    continue;
                }
                Totals(axis, out float totalMin, out float totalPreferred, out float totalFlexible);
                float pos = start, perFlexible = 0, surplus = size - totalPreferred;
                if (surplus > 0 && totalFlexible == 0) pos = start + surplus * Alignment(axis);
                else if (surplus > 0) perFlexible = surplus / totalFlexible;
                float lerp = totalMin != totalPreferred ? Mathf.Clamp01((size - totalMin) / (totalPreferred - totalMin)) : 0;
                foreach (RectTransform child in Children())
                {
                    ChildSizes(child, axis, out float min, out float preferred, out float flexible);
                    float childSize = min + (preferred - min) * lerp + flexible * perFlexible;
                    float own = control ? childSize : Axis(child.sizeDelta, axis);
                    child.SetInsetAndSize(axis, pos + (childSize - own) * Alignment(axis), own);
                    pos += childSize + m_Spacing;
                }
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { internal override bool IsVertical => false; }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { internal override bool IsVertical => true; }

    /// <summary>
    /// Unity's layoutPriority is missing; an enabled element here always outranks the group, as
    /// Unity's default priority of 1 does.
    /// </summary>
    public class LayoutElement : UIBehaviour
    {
        [SerializeField] bool m_IgnoreLayout;
        [SerializeField] float m_MinWidth = -1, m_MinHeight = -1, m_PreferredWidth = -1, m_PreferredHeight = -1, m_FlexibleWidth = -1, m_FlexibleHeight = -1;

        public virtual bool ignoreLayout { get => m_IgnoreLayout; set => m_IgnoreLayout = value; }
        public virtual float minWidth { get => m_MinWidth; set => m_MinWidth = value; }
        public virtual float minHeight { get => m_MinHeight; set => m_MinHeight = value; }
        public virtual float preferredWidth { get => m_PreferredWidth; set => m_PreferredWidth = value; }
        public virtual float preferredHeight { get => m_PreferredHeight; set => m_PreferredHeight = value; }
        public virtual float flexibleWidth { get => m_FlexibleWidth; set => m_FlexibleWidth = value; }
        public virtual float flexibleHeight { get => m_FlexibleHeight; set => m_FlexibleHeight = value; }
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        [SerializeField] FitMode m_HorizontalFit, m_VerticalFit;

        public FitMode horizontalFit { get => m_HorizontalFit; set => m_HorizontalFit = value; }
        public FitMode verticalFit { get => m_VerticalFit; set => m_VerticalFit = value; }
    }

    /// <summary>
    /// This does nothing here; Unity's Mask clips its children's drawing to its graphic.
    /// </summary>
    public class Mask : UIBehaviour { }

    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        [SerializeField] float m_ScaleFactor = 1, m_ReferencePixelsPerUnit = 100;

        public float scaleFactor { get => m_ScaleFactor; set => m_ScaleFactor = value; }
        public float referencePixelsPerUnit { get => m_ReferencePixelsPerUnit; set => m_ReferencePixelsPerUnit = value; }
    }
}
