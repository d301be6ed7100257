/*
 * Level-up badge on a stat box: it grows to 1.25 scale under the pointer, and a click opens the
 * level-up screen for its Character, which PlayerStatsUI.SetCharacter assigns.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PlayerStatsUiLevelUpIcon : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    public BaseClass Character;
    public void OnPointerClick(PointerEventData eventData)
    {
        // Clicks only work in the dungeon outside combat; DoLevelUp itself skips those checks.
        if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON && !CombatEngineTIO.Instance.IsCombatActive)
        {
            if (Character != null && Character.HasLevelUpPointsToSpend)
            {
                DoLevelUp();
            }
        }
    }

    public void DoLevelUp()
    {
        if (Character != null && Character.HasLevelUpPointsToSpend)
        {
            GuildManager.Instance.ShowLevelUpScreen(Character);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        transform.localScale = new Vector3(1.25f, 1.25f, 1);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        transform.localScale = new Vector3(1f, 1f, 1);
    }
}
