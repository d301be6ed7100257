using UnityEngine;

namespace TMPro
{
    // Holds the game's two text fonts: the small one and the medium one used when the large-fonts option is on.
    public class FontContainer : MonoBehaviour
    {
        private static FontContainer _instance;

        public static FontContainer Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType(typeof(FontContainer)) as FontContainer;
                    if (_instance == null)
                    {
                        _instance = new GameObject("FontContainer").AddComponent<FontContainer>();
                    }
                }
                return _instance;
            }
        }

        public TMP_FontAsset SmallFont;
        public TMP_FontAsset MediumFont;

        // Puts every text shown in one of the game's fonts into the font the options ask for.
        public void ForceUpdateFontAssets()
        {
            TMP_FontAsset wanted = GlobalPrefabs.Instance.SystemOptions.UseLargeFonts == 1 ? MediumFont : SmallFont;
            foreach (TMP_Text text in FindObjectsOfType<TMP_Text>())
            {
                if (text.font == SmallFont || text.font == MediumFont)
                {
                    text.font = wanted;
                }
            }
        }
    }
}
