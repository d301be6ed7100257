// Stand-in for Unity's UI layout and container components (UnityEngine.UI layout groups, LayoutElement,
// ContentSizeFitter, LayoutRebuilder, ScrollRect, CanvasScaler, Mask): their settings are kept; the scroll
// rect's vertical position (or its scroll bar's value) moves its content for real. No automatic layout pass is run: the
// stand-in draws nothing, so child rects keep the positions code gives them.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour { }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;
        public float spacing { get => m_Spacing; set => m_Spacing = value; }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GridLayoutGroup : LayoutGroup
    {
        [SerializeField] private Vector2 m_CellSize = new Vector2(100, 100);
        [SerializeField] private Vector2 m_Spacing = Vector2.zero;
        [SerializeField] private int m_ConstraintCount = 2;
        public Vector2 cellSize { get => m_CellSize; set => m_CellSize = value; }
        public Vector2 spacing { get => m_Spacing; set => m_Spacing = value; }
        public int constraintCount { get => m_ConstraintCount; set => m_ConstraintCount = Math.Max(1, value); }
    }

    public class LayoutElement : UIBehaviour
    {
        public float preferredWidth { get; set; } = -1;
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        [SerializeField] private FitMode m_HorizontalFit;
        public FitMode horizontalFit { get => m_HorizontalFit; set => m_HorizontalFit = value; }
    }

    public static class LayoutRebuilder
    {
        /// <summary>Layout is not computed by the stand-in (see the file comment): nothing to rebuild.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private Scrollbar m_VerticalScrollbar;
        private float stored = 1f;

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
        public Scrollbar verticalScrollbar
        {
            get => m_VerticalScrollbar;
            set { Unhook(); m_VerticalScrollbar = value; if (isActiveAndEnabled) Hook(); }
        }
        public Vector2 velocity { get; set; }

        protected override void OnEnable() => Hook();
        protected override void OnDisable() => Unhook();
        private void Hook() { if (m_VerticalScrollbar != null) m_VerticalScrollbar.onValueChanged.AddListener(OnBar); }
        private void Unhook() { if (m_VerticalScrollbar != null) m_VerticalScrollbar.onValueChanged.RemoveListener(OnBar); }
        private void OnBar(float v) => verticalNormalizedPosition = v;

        /// <summary>How far the content reaches past the view vertically (0 when it fits).</summary>
        private float Hidden()
        {
            RectTransform view = m_Viewport != null ? m_Viewport : transform as RectTransform;
            if (m_Content == null || view == null) return 0f;
            return Math.Max(0f, m_Content.rect.height - view.rect.height);
        }

        /// <summary>1 = content scrolled to its top, 0 = to its bottom; moves the content and the scroll bar.</summary>
        public float verticalNormalizedPosition
        {
            get
            {
                float hidden = Hidden();
                return hidden > 0f ? Mathf.Clamp01(1f - m_Content.anchoredPosition.y / hidden) : stored;
            }
            set
            {
                value = Mathf.Clamp01(value);
                stored = value;
                float hidden = Hidden();
                if (hidden > 0f) m_Content.anchoredPosition = new Vector2(m_Content.anchoredPosition.x, (1f - value) * hidden);
                if (m_VerticalScrollbar != null) m_VerticalScrollbar.SetValueWithoutNotify(value);
            }
        }

        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
    }

    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public ScaleMode uiScaleMode { get; set; }
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
    }

    public class Mask : UIBehaviour { }
}
