// Stand-in for Unity's UI graphics (UnityEngine.UI Graphic, MaskableGraphic, Image, RawImage, Text) and
// GraphicRaycaster: they keep their values (sprite, colour, fill, text...); nothing is drawn. Preferred sizes
// are worked out plainly from the sprite or the text.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual bool raycastTarget { get; set; } = true;
        public virtual Material material { get; set; }
        public virtual Texture mainTexture => null;
        public RectTransform rectTransform => transform as RectTransform;
        /// <summary>Nothing is drawn, so nothing waits to be redrawn.</summary>
        public virtual void SetAllDirty() { }
        public virtual void SetNativeSize() { }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {

        [SerializeField] private Sprite m_Sprite;
        private Sprite m_OverrideSprite;
        private float m_FillAmount = 1f;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        /// <summary>Shown instead of sprite while set.</summary>
        public Sprite overrideSprite { get => m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; set => m_OverrideSprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        public override Texture mainTexture => overrideSprite != null ? overrideSprite.texture : null;

        public float preferredWidth => overrideSprite != null ? overrideSprite.rect.width : 0f;
        public float preferredHeight => overrideSprite != null ? overrideSprite.rect.height : 0f;

        /// <summary>Sizes the rect to the sprite's pixel size.</summary>
        public override void SetNativeSize()
        {
            if (overrideSprite != null && rectTransform != null)
                rectTransform.sizeDelta = new Vector2(preferredWidth, preferredHeight);
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;
        public Texture texture { get => m_Texture; set => m_Texture = value; }
        public override Texture mainTexture => m_Texture;

        public override void SetNativeSize()
        {
            if (m_Texture != null && rectTransform != null)
                rectTransform.sizeDelta = new Vector2(m_Texture.width, m_Texture.height);
        }
    }

    /// <summary>Legacy UI text.</summary>
    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public int fontSize { get; set; } = 14;
        public float lineSpacing { get; set; } = 1f;

        public float preferredWidth => TextMetrics.Width(m_Text, fontSize);
        public float preferredHeight => TextMetrics.Height(m_Text, fontSize, lineSpacing);
    }

    /// <summary>Plain text measure shared by the text stand-ins: a glyph is half the font size wide, a line
    /// 1.2 font sizes high; rich text tags take no room.</summary>
    internal static class TextMetrics
    {
        public static string StripTags(string s)
        {
            if (string.IsNullOrEmpty(s)) return "";
            var sb = new System.Text.StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '<')
                {
                    int end = s.IndexOf('>', i);
                    if (end > i && IsTag(s.Substring(i + 1, end - i - 1))) { i = end; continue; }
                }
                sb.Append(s[i]);
            }
            return sb.ToString();
        }

        internal static bool IsTag(string inner)
        {
            if (inner.Length == 0) return false;
            string n = inner.TrimStart('/', '#');
            int k = 0;
            while (k < n.Length && (char.IsLetter(n[k]) || n[k] == '-')) k++;
            return k > 0 || inner[0] == '#' || inner == "/";
        }

        public static float Width(string text, float fontSize)
        {
            float w = 0f;
            foreach (string line in StripTags(text).Split('\n')) w = Math.Max(w, line.Length * fontSize * 0.5f);
            return w;
        }

        public static float Height(string text, float fontSize, float lineSpacing = 1f)
        {
            string s = StripTags(text);
            if (s.Length == 0) return 0f;
            return s.Split('\n').Length * fontSize * 1.2f * lineSpacing;
        }
    }

    /// <summary>Finds the UI graphics under a screen point: the stand-in has no pointer over its UI, so none.</summary>
    public class GraphicRaycaster : BaseRaycaster
    {
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) { }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
    }
}
