/*
 * Fills one quest-contract entry from a CachedQuest and accepts the contract when it is selected.
 * SetQuest writes the name, skull difficulty, rewards, intro text and a details line, and marks
 * whether the giver is a citizen or a noble. OnSelect refuses with a popup once the guild's
 * contract cap is reached; otherwise it starts the intro event, starts a coroutine that attaches
 * the quest to the scripted-scene panel once that panel exists, closes the popup and removes the
 * quest from the faction or hub listing.
 */
using System.Linq;
using TIO;
using TMPro;
using UnityEngine;

public class QuestContractButton : GridListItem
{
    [SerializeField] private TextMeshProUGUI Name = null;
    [SerializeField] private TextMeshProUGUI Difficulty = null;
    [SerializeField] private TextMeshProUGUI Rewards = null;
    [SerializeField] private TextMeshProUGUI Details = null;
    [SerializeField] private TextMeshProUGUI Description = null;
    private CachedQuest Quest = null;
    [SerializeField] 
    private GameObject HouseImage;
    [SerializeField] 
    private GameObject CityImage;

    public GenPop Popup;
    public InTownHubScreen Screen;
    public WorldFactionDetails Faction;

    public void SetQuest(CachedQuest quest, QuestGiverLoc loc)
    {
        Quest = quest;

        Difficulty.SetText(Utility.GetDifficultySkulls(quest.Difficulty));

        // Both markers are cleared first because the switch lights at most one; any location other
        // than Citizen or Noble leaves both hidden.
        CityImage.SetActive(false);
        HouseImage.SetActive(false);

        switch(loc)
        {
            case QuestGiverLoc.Citizen:
                CityImage.SetActive(true);
                break;
            case QuestGiverLoc.Noble:
                HouseImage.SetActive(true);
                break;
        }

        Name.SetText(ScriptedSceneUiPanel.ParseText(quest.Name, quest));
        Rewards.SetText(Utility.CoinAbbrev + quest.Rewards.goldReward + " " + Utility.RenownIcon + quest.Rewards.xpReward);
        // The "[creature]" placeholder in the intro is replaced by the descriptor for the quest's
        // enemy group.
        string description = quest.Quest.QuestIntro.Replace("[creature]", CombatEncounterManager.Instance.GetCombatGroupnameDescriptor(quest.EnemyCategoryGroup));
        Description.SetText(description);
        // A city takes precedence over a noble house; with neither, only the days until expiry are
        // shown.
        if (Quest.CityAssociatedWithQuest != null)
        {
            Details.SetText(Utility.ReputationIcon + Quest.CityAssociatedWithQuest.CityNameDisplay + " " + Utility.LocationIcon + Quest.KingdomAssociatedWithQuest.Name + " " + Utility.TimeCostIcon + Quest.DaysUntilExpiring);
        }
        else if( Quest.HouseAssociatedWithQuest != null )
        {
            Details.SetText(Utility.ReputationIcon + Quest.HouseAssociatedWithQuest.HouseNameDisplay + " " + Utility.LocationIcon + Quest.KingdomAssociatedWithQuest.Name + " " + Utility.TimeCostIcon + Quest.DaysUntilExpiring);
        }
        else
        {
            Details.SetText(Utility.TimeCostIcon + Quest.DaysUntilExpiring);
        }
        
    }

    public override void OnSelect()
    {
        base.OnSelect();
        var questList = GuildManager.Instance.GetAllActiveQuests();
        // Only active quests whose node name does not contain "Campaign" (case-sensitive) count
        // toward the cap; with a cap of 3 and 3 such quests, the popup is shown and nothing else
        // happens.
        var questsNotInGuildRequests = (questList.ToList()).FindAll(d => d.Quest.NodeName.Contains("Campaign") == false).Count;
        if (questsNotInGuildRequests >= GuildManager.Instance.Upgrades.GetTotalContractsWeCanTakeOn())
        {
            var pop = PopupManager.Instance.SpawnSimpleGenPop("Too Many Contracts", "You have the maximum number of contracts you can accept at this time. Cancel a contract or complete one first.", true);
            pop.AddOkButton();
            pop.Show(true);
            return;
        }
        ScriptedDialogueSceneManager.Instance.ShowScriptedEvent(Quest.Quest.IntroEvent);
        StartCoroutine(_setupQuest());
        Popup.Shutdown();
        // A set Faction receives the removal; Screen is used only when Faction is null.
        if (Faction != null)
        {
            Faction.RemoveQuest(Quest.Quest);
        } else
        {
            Screen.RemoveQuest(Quest.Quest);
        }
    }
    private System.Collections.IEnumerator _setupQuest()
    {
        // Polls once per frame, because the scripted-scene panel may not exist yet right after the
        // intro event is asked to show.
        while(TIO.Quests.QuestAndDialogueLoader.Instance.GetCurrentScriptedSceneUiPanel() == null)
        {
            yield return null;
        }
        TIO.Quests.QuestAndDialogueLoader.Instance.GetCurrentScriptedSceneUiPanel().AssociatedQuest = Quest;
    }
}
