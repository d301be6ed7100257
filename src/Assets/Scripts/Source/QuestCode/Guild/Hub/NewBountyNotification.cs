/*
 * Bounty variant of the quest notification: a click opens the hub screen's bounty view instead of
 * the contract popup.
 */
using System.Collections.Generic;
using TinyTween;
using UnityEngine;
using UnityEngine.EventSystems;

public class NewBountyNotification : NewQuestNotification, IPointerClickHandler
{
    /// <summary>
    /// Copies the bounties into a list of Quest but does not store them or change the badge count.
    /// </summary>
    public void SetQuest(List<BountyQuest> quests, QuestGiverLoc loc)
    {
        List<Quest> convertedQuests = new List<Quest>();
        foreach (BountyQuest q in quests)
        {
            convertedQuests.Add(q);
        }
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        Screen.OnBountyButtonClicked();
    }
}
