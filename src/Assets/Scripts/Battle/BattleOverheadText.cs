/*
 * Shows a floating label over a battle on the world map. SetBattle fills in the title, start date,
 * the two houses and an "ongoing" status, and UpdateBattleResults later swaps in the outcome and
 * end date once the battle has a result. ShowFrame moves the label above its travel destination,
 * hides or shows it through the frame's CanvasGroup alpha, and refreshes the result, so an outcome
 * appears the next time the label is shown. The frame height is recomputed after each text change
 * because the results text can wrap to several lines.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BattleOverheadText : OverheadText
{
    [SerializeField]
    TextMeshProUGUI Year = null,Fighters = null, BattleResults = null;
    BattleObject battle;
    public override void SetText(TravelDestinationObj td, Vector3 worldPos)
    {
        travelDest = td;
        // Offsets the label by (-20, 110) from the given position; ShowFrame later replaces this
        // with a (0, 110) offset from the destination's own position whenever a destination is
        // set.
        WorldPos = worldPos + new Vector3(-20,110);
    }
    public void SetBattle(BattleObject bo)
    {
        battle = bo;
        Text.SetText("Battle For " + bo.BattleArea.Data.CityNameDisplay);
        Year.SetText("Started on " + Utility.GetDateSimpleString(bo.StartDate));
        Fighters.SetText("House " + bo.AttackerName + " " + Utility.BattleIcon + " House " + bo.DefenderName);
        BattleResults.SetText("Battle ongoing...");
        _updateFrameSize();
    }
    public void UpdateBattleResults()
    {
        // Nothing changes until SetBattle has supplied a battle and that battle carries a result
        // other than NONE, so the ongoing text stays in place while fighting continues.
        if(battle != null && battle.Result != BattleResult.NONE )
        {
            string result = "";
            switch (battle.Result)
            {
                case BattleResult.AWAY_TEAM_WIN:
                // WAR_ENDED is worded the same as an attacker victory: the attacker claims the
                // city.
                case BattleResult.WAR_ENDED:
                    result += "House " + battle.AttackerName + " won the battle and laid claim to the city of " + battle.BattleArea.Data.CityNameDisplay;
                    break;
                case BattleResult.HOME_TEAM_WIN:
                    result += "House " + battle.DefenderName + " won the battle and retained their claim over the city of " + battle.BattleArea.Data.CityNameDisplay;
                    break;
                // A tie keeps the defender's claim, like a home win, but uses different wording.
                case BattleResult.TIE:
                    result += "Neither side was victorious in the battle, however, House " + battle.DefenderName + " has retained their claim over the city of " + battle.BattleArea.Data.CityNameDisplay;
                    break;
            }
            BattleResults.SetText(result);
            Year.SetText("Concluded on " + Utility.GetDateSimpleString(battle.EndDate));

            _updateFrameSize();
        }
    }
    private void _updateFrameSize()
    {
        // Keeps the current width and sets the height to a fixed 120 plus the results text's
        // preferred height; a results block needing 48 units gives a 168-unit frame.
        Frame.rectTransform.sizeDelta = new Vector2(Frame.rectTransform.sizeDelta.x, 120 + BattleResults.preferredHeight);
    }
    public override void ShowFrame(bool vis)
    {
        if (travelDest != null)
            WorldPos = travelDest.transform.position + new Vector3(0, 110);

        // Visibility only changes the CanvasGroup alpha; the GameObject itself is not deactivated.
        Frame.GetComponent<CanvasGroup>().alpha = vis ? 1 : 0;
        UpdateBattleResults();
    }

    protected override void UpdateMissionTurnInIcons(string location)
    {
        
    }
    public override void LateUpdate()
    {
        base.LateUpdate();
    }
}
