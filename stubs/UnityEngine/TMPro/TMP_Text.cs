// Stand-in for TextMeshPro (namespace TMPro): TMP_Text / TextMeshProUGUI / TextMeshPro keep their text and
// settings; SetText formats its numbers as TMP does ({0}, {0:2} = two decimals); textInfo is worked out from
// the text (rich text tags and <link> runs parsed, tags not counted). Nothing is drawn: preferred sizes use
// the plain measure of the UI stand-in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// Text components that keep their text and settings while nothing is drawn: setting text marks
    /// textInfo stale, and the next read of textInfo reparses the text, dropping rich text tags and
    /// collecting link runs. This alignment enum has only four members, numbered 0 to 3, whereas
    /// TMP's alignment values combine horizontal and vertical flags.
    /// </summary>
    public enum TextAlignmentOptions
    {
        TopLeft, Center, Right, MidlineLeft
    }

    [Flags] public enum TMP_VertexDataUpdateFlags { None = 0, Vertices = 1, Uv0 = 2, Uv2 = 4, Uv4 = 8, Colors32 = 16, All = 255 }

    /// <summary>A TMP font: only a name-holding asset here (no glyphs are rendered).</summary>
    public class TMP_FontAsset : ScriptableObject { }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        private TMP_TextInfo info;
        private bool infoDirty = true;

        public virtual string text
        {
            get => m_text;
            set { m_text = value ?? ""; infoDirty = true; }
        }

        public TMP_FontAsset font { get; set; }
        public float fontSize { get; set; } = 36f;
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        public int maxVisibleCharacters { get; set; } = 99999;
        public float lineSpacing { get; set; }
        public Vector4 margin { get; set; }

        public float alpha
        {
            get => color.a;
            set { Color c = color; c.a = value; color = c; }
        }

        public void SetText(string sourceText) => text = sourceText;
        public void SetText(string sourceText, float arg0) => text = Format(sourceText, arg0, 0f, 0f);
        public void SetText(string sourceText, float arg0, float arg1) => text = Format(sourceText, arg0, arg1, 0f);
        public void SetText(string sourceText, float arg0, float arg1, float arg2) => text = Format(sourceText, arg0, arg1, arg2);

        /// <summary>Replaces {i} (and {i:d}, d decimal places) by the i-th number.</summary>
        private static string Format(string src, float a0, float a1, float a2)
        {
            if (src == null) return "";
            float[] args = { a0, a1, a2 };
            var sb = new StringBuilder();
            for (int i = 0; i < src.Length; i++)
            {
                int close = src[i] == '{' ? src.IndexOf('}', i) : -1;
                if (close > i + 1)
                {
                    string[] parts = src.Substring(i + 1, close - i - 1).Split(':');
                    if (int.TryParse(parts[0], out int k) && k >= 0 && k < 3)
                    {
                        int dec = parts.Length > 1 && int.TryParse(parts[1], out int d) ? d : 0;
                        sb.Append(args[k].ToString(dec > 0 ? "F" + dec : "0", CultureInfo.InvariantCulture));
                        i = close;
                        continue;
                    }
                }
                sb.Append(src[i]);
            }
            return sb.ToString();
        }

        public TMP_TextInfo textInfo
        {
            get { if (infoDirty || info == null) ForceMeshUpdate(); return info; }
        }

        /// <summary>Rebuilds textInfo from the current text.</summary>
        public void ForceMeshUpdate()
        {
            info = TMP_TextInfo.Parse(m_text);
            infoDirty = false;
        }
        /// <summary>
        /// Both overloads have empty bodies here because there is no mesh; in TMP they push edited
        /// vertex data, such as colors32, to the mesh.
        /// </summary>
        public void UpdateVertexData() { }
        public void UpdateVertexData(TMP_VertexDataUpdateFlags flags) { }

        public float preferredWidth => TextMetrics.Width(m_text, fontSize);
        public float preferredHeight => TextMetrics.Height(m_text, fontSize);
        public Vector2 GetPreferredValues() => new Vector2(preferredWidth, preferredHeight);

        /// <summary>The text as it shows: tags removed, cut at maxVisibleCharacters.</summary>
        internal string VisibleText
        {
            get
            {
                string s = TextMetrics.StripTags(m_text);
                return maxVisibleCharacters < s.Length ? s.Substring(0, Math.Max(0, maxVisibleCharacters)) : s;
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text { }
    public class TextMeshPro : TMP_Text { }

    public class TMP_TextInfo
    {
        public int characterCount, wordCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
        public TMP_MeshInfo[] meshInfo = new TMP_MeshInfo[0];

        internal static TMP_TextInfo Parse(string raw)
        {
            var chars = new StringBuilder();
            var links = new List<TMP_LinkInfo>();
            raw ??= "";
            int linkStart = -1;
            for (int i = 0; i < raw.Length; i++)
            {
                if (raw[i] == '<')
                {
                    int end = raw.IndexOf('>', i);
                    string tag = end > i ? raw.Substring(i + 1, end - i - 1) : null;
                    if (tag != null && TextMetrics.IsTag(tag))
                    {
                        if (tag.StartsWith("link", StringComparison.OrdinalIgnoreCase))
                        {
                            linkStart = chars.Length;
                        }
                        else if (tag.Equals("/link", StringComparison.OrdinalIgnoreCase) && linkStart >= 0)
                        {
                            links.Add(new TMP_LinkInfo(chars.ToString(linkStart, chars.Length - linkStart), linkStart));
                            linkStart = -1;
                        }
                        i = end;
                        continue;
                    }
                }
                chars.Append(raw[i]);
            }
            string s = chars.ToString();
            var ti = new TMP_TextInfo
            {
                characterCount = s.Length,
                wordCount = s.Split(new[] { ' ', '\n', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries).Length,
                linkInfo = links.ToArray(),
                characterInfo = new TMP_CharacterInfo[s.Length],
                meshInfo = new[] { new TMP_MeshInfo { colors32 = new Color32[s.Length * 4] } },
            };
            for (int i = 0; i < s.Length; i++)
                ti.characterInfo[i] = new TMP_CharacterInfo
                {
                    character = s[i], isVisible = !char.IsWhiteSpace(s[i]), materialReferenceIndex = 0, vertexIndex = i * 4
                };
            return ti;
        }
    }

    public struct TMP_CharacterInfo
    {
        public char character;
        public bool isVisible;
        public int materialReferenceIndex;
        public int vertexIndex;
    }

    public struct TMP_MeshInfo
    {
        public Color32[] colors32;
    }

    public struct TMP_LinkInfo
    {
        private readonly string linkText;
        public int linkTextfirstCharacterIndex;
        public int linkTextLength;

        internal TMP_LinkInfo(string linkText, int first)
        {
            this.linkText = linkText;
            linkTextfirstCharacterIndex = first; linkTextLength = linkText.Length;
        }
        public string GetLinkText() => linkText ?? "";
    }

    /// <summary>Pointer-to-text queries: no pointer is ever over the stand-in's text.</summary>
    public static class TMP_TextUtilities
    {
        /// <summary>
        /// Both give fixed results, whereas TMP tests the screen position against the laid-out
        /// characters or the rect's corners.
        /// </summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera) => -1;
        public static bool IsIntersectingRectTransform(RectTransform rectTransform, Vector3 position, Camera camera) => false;
    }
}
