using UnityEngine;

namespace Globals
{
    /// <summary>
    /// The game's text colours (as 0xRRGGBB ints for rich-text tags, or as Colors) and the helper that wraps text in a colour tag.
    /// </summary>
    public static class GlobalStyles
    {
        public static int MainColorInt = 0xE8DCC2;
        public static int LightColor = 0xF4EEDD;
        public static int LightBlueColor = 0x4A9DB5;
        public static int SecondaryColor = 0xD2A85A;
        public static int DarkElementColor = 0x9C8460;

        public static Color MainColor { get { return Utility.HexToColor(MainColorInt); } }
        public static Color ColorRed { get { return Utility.HexToColor(0xC8413A); } }
        public static Color CodexLinkHoverColor { get { return Utility.HexToColor(LightBlueColor); } }

        public static string ColoredTextWithTags(string text, int color)
        {
            return "<color=#" + color.ToString("X6") + ">" + text + "</color>";
        }

        public static string ColoredTextWithTags(string text, Color color)
        {
            return "<color=" + Utility.ColorToHex(color) + ">" + text + "</color>";
        }
    }
}
