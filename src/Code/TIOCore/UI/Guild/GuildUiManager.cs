/*
 * Owns the guild hall screens: Awake finds four named child screens and hides each of them.
 * ShowUiScreen hides the previous current screen, passes the visibility flag to the market, stable
 * or infirmary screen, and makes that screen current. The civilian list takes the current screen's
 * place while it is shown, and hiding the list brings that screen back.
 */
using UnityEngine;

public class GuildUiManager : MonoBehaviour
{
    private HospitalScreen mHospitalScreen;

    private MarketScreen mMarketScreen;

    private CivilianScreen mCivilianScreen;

    private StableScreen mStableScreen;

    /// <summary>
    /// Null until ShowUiScreen picks a building screen. The civilian screen is never stored here,
    /// so closing the list can always return to the building screen.
    /// </summary>
    private BaseGuildHallUiScreen mCurrentScreen;

    public void Awake()
    {
        this.mHospitalScreen = base.transform.Find("HospitalScreen").GetComponent<HospitalScreen>();
        this.mHospitalScreen.gameObject.SetActive(false);
        this.mMarketScreen = base.transform.Find("MarketScreen").GetComponent<MarketScreen>();
        this.mMarketScreen.gameObject.SetActive(false);
        this.mStableScreen = base.transform.Find("StableScreen").GetComponent<StableScreen>();
        this.mStableScreen.gameObject.SetActive(false);
        this.mCivilianScreen = base.transform.Find("CiviliansScreen").GetComponent<CivilianScreen>();
        this.mCivilianScreen.gameObject.SetActive(false);
    }

    public void ShowCurrentScreen()
    {
        if (this.mCurrentScreen != null)
        {
            this.mCurrentScreen.OnChangeVisibility(true);
        }
    }

    public void ShowCivilianList(bool visible, JobEnum job, GuildBuildingsEnum building)
    {
        // Uses -1 as the hiring index.
        this.ShowCivilianList(visible, job, building, -1);
    }

    /// <summary>
    /// When visible is true, this deactivates the current screen, activates the civilian screen and
    /// fills its list; when false, it does the reverse and leaves the list as it is.
    /// </summary>
    public void ShowCivilianList(bool visible, JobEnum job, GuildBuildingsEnum building, int index)
    {
        if (this.mCurrentScreen != null)
        {
            this.mCurrentScreen.gameObject.SetActive(!visible);
        }
        this.mCivilianScreen.gameObject.SetActive(visible);
        if (visible)
        {
            this.mCivilianScreen.HiringEmployeeIndex = index;
            this.mCivilianScreen.UpdateCivilianList(job, building);
        }
    }

    public void ShowUiScreen(GuildBuildingsType buildingType, bool visible)
    {
        if (this.mCurrentScreen != null)
        {
            // Deactivates the old screen before switching, so an unhandled building type leaves no
            // screen active while mCurrentScreen still points at the old one.
            this.mCurrentScreen.gameObject.SetActive(false);
        }
        switch (buildingType)
        {
            case GuildBuildingsType.GUILD_MARKET:
                this.mMarketScreen.OnChangeVisibility(visible);
                this.mCurrentScreen = this.mMarketScreen;
                return;
            case GuildBuildingsType.GUILD_STABLES:
                this.mStableScreen.OnChangeVisibility(visible);
                this.mCurrentScreen = this.mStableScreen;
                return;
            default:
                if (buildingType == GuildBuildingsType.GUILD_INFIRMARY)
                {
                    this.mHospitalScreen.OnChangeVisibility(visible);
                    this.mCurrentScreen = this.mHospitalScreen;
                    return;
                }
                Debug.LogWarning("Tried to show a UI screen for a structure not set up in GuildUiManager | " + buildingType.ToString());
                return;
        }
    }
}
