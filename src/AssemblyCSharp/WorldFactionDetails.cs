/*
 * Holds one faction's display data, guild reputation, kingdom link, world-map object and the
 * quests offered at its hub. UpdateQuests fills the list only for ids containing "vanguard": it
 * adds the fixed Vanguard quests for the kingdom's capital, then draws up to two repeatable
 * Vanguard quests that pass a duplicate check, an active-quest check and a regional-activity
 * check.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;

public class WorldFactionDetails
{
	public string DisplayName = "";

	public string UniqueId = "";

	public string FlagName = "";

	public GuildReputation ReputationWithGuild = new GuildReputation();

	public List<Quest> Quests = new List<Quest>();

	public WorldFactionStageObject StageObject;

	public Kingdom Kingdom;

	public void RemoveQuest(Quest q)
	{
		Quests.Remove(q);
	}

	public void UpdateQuests()
	{
		bool flag = true;
		if (UniqueId.ToLowerInvariant().Contains("vanguard"))
		{
			List<WorldEventsMissionsGeneratedEnum> eventRelatedMissionsToRegion = GuildManager.Instance.GetEventRelatedMissionsToRegion(null);
			foreach (Quest item in QuestEngine.Instance.GetQuestByLoc(QuestGiverLoc.Vanguard, null, flag, Kingdom.Capital.UniqueId, new List<WorldEventsMissionsGeneratedEnum>
			{
				WorldEventsMissionsGeneratedEnum.Vanguard
			}))
			{
				if (!Quests.Contains(item))
				{
					Quests.Add(item);
				}
			}
			// With fewer than three regional events, five generic mission types are appended as a
			// matching pool; one event becomes six entries.
			if (eventRelatedMissionsToRegion.Count < 3)
			{
				List<WorldEventsMissionsGeneratedEnum> list = new List<WorldEventsMissionsGeneratedEnum>
				{
					WorldEventsMissionsGeneratedEnum.TransportGoods,
					WorldEventsMissionsGeneratedEnum.TransportPeople,
					WorldEventsMissionsGeneratedEnum.FindItem,
					WorldEventsMissionsGeneratedEnum.FindPerson,
					WorldEventsMissionsGeneratedEnum.RetrieveStolenGoods
				};
				Utility.Shuffle(list);
				eventRelatedMissionsToRegion.AddRange(list);
			}
			Utility.Shuffle(eventRelatedMissionsToRegion);
			IList<CachedQuest> allActiveQuests = GuildManager.Instance.GetAllActiveQuests();
			int num = 0;
			// Two draws; a null or already listed draw uses up its slot without a retry.
			for (int i = 0; i < 2; i++)
			{
				Quest repeatableQuestByType = QuestEngine.Instance.GetRepeatableQuestByType(WorldEventsMissionsGeneratedEnum.Vanguard, RepeatableQuestVariant.Common);
				if (repeatableQuestByType == null || Quests.Contains(repeatableQuestByType))
				{
					continue;
				}
				// A quest already active in the guild is redrawn without using the slot (i is
				// decremented) for consecutive hits 1 to 5; the sixth uses the slot. Only a draw
				// reaching the requirement check resets num.
				if (allActiveQuests.FirstOrDefault((CachedQuest q) => q.Quest.NodeName == repeatableQuestByType.NodeName) != null)
				{
					num++;
					if (num > 5)
					{
						continue;
					}
					i--;
				}
				else
				{
					num = 0;
					bool flag2 = true;
					List<WorldEventsMissionsGeneratedEnum> requiredRegionalActivity = repeatableQuestByType.RequiredRegionalActivity;
					// Without OnlyNeed1RegionalEvent every required activity must be in the event
					// list; with it, any one suffices. An empty requirement list leaves flag2
					// true, so the quest is added.
					foreach (WorldEventsMissionsGeneratedEnum item2 in requiredRegionalActivity)
					{
						if (!eventRelatedMissionsToRegion.Contains(item2))
						{
							flag2 = false;
							if (repeatableQuestByType.OnlyNeed1RegionalEvent)
							{
								continue;
							}
							break;
						}
						if (repeatableQuestByType.OnlyNeed1RegionalEvent)
						{
							flag2 = true;
							break;
						}
					}
					if (flag2)
					{
						Quests.Add(repeatableQuestByType);
					}
				}
			}
		}
	}
}
