using System.Linq;
using I2.Loc;

/// <summary>
/// Tells whether the game's texts are in Chinese (the language of the translated strings), for the texts that
/// come in a Chinese and an English version.
/// </summary>
public class LanguageManager
{
    private static LanguageManager _instance;
    public static LanguageManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LanguageManager();
            }
            return _instance;
        }
    }

    public bool HasChineseCharacters()
    {
        string sample = LocalizationManager.GetTranslation("tio_Confirm") ?? "";
        return sample.Any(c => c >= '\u4E00' && c <= '\u9FFF');
    }
}
