/// <summary>
/// Option values with their defaults, plus two lookups that turn the integer camera speed settings
/// into multipliers. Indices 0 to 5 map to 0.75 through 2.0 in steps of 0.25, so the default index
/// of 2 yields 1.25. Any other index, such as -1 or 6, falls through to 1.0 instead of failing. The
/// world and battle lookups use the same table, so the two settings are interpreted identically.
/// The remaining fields are plain values that callers read directly.
/// </summary>
public class GameOptionsJsonObject
{
    public string System = "PC";
    public float SFX = 50;
    public float MUSIC = 50;
    public float MASTER_VOLUME = 100;
    public bool ViolentDeaths = true;
    public int TextSpeed = 3;
    public bool DEBUG_ShowEventId = false;
    public float CombatSpeed = 1;    
    public bool TutorialMessages = true;    
    public int CameraSpeedWorld = 2;
    public int CameraSpeedBattle = 2;    
    public int RequireWindowFocus = 1;
    public string Directory = "Data";

    public float GetCameraSpeedWorldUsable()
    {
        switch (CameraSpeedWorld)
        {
            case 0:
                return .75f;
            case 1:
                return 1f;
            case 2:
                return 1.25f;
            case 3:
                return 1.5f;
            case 4:
                return 1.75f;
            case 5:
                return 2f;
            default:
                return 1f;
        }
    }
    public float GetCameraSpeedBattleUsable()
    {
        switch (CameraSpeedBattle)
        {
            case 0:
                return .75f;
            case 1:
                return 1f;
            case 2:
                return 1.25f;
            case 3:
                return 1.5f;
            case 4:
                return 1.75f;
            case 5:
                return 2f;
            default:
                return 1f;
        }
    }
    public int VFX = 1;
    public int FPS = 60;
    public bool ScreenShake = true;
    public bool DebugEnabled = false;
    public int UseLargeFonts = 0;
    public int PanToOnTurn;
    public int Bloom;
    public int VSync;
    public int PixelArt;
}
