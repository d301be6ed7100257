/*
 * Fills a faction's overhead label from its WorldFactionStageObject data: flag images, reputation
 * meter, contract count and display name. It places the label 80 units above the given world
 * position, then refreshes the mission turn-in and event icons.
 */
using UnityEngine;
using TMPro;

public class FactionOverheadText : OverheadText
{
	public override void SetText(TravelDestinationObj td, Vector3 worldPos)
	{
		travelDest = td;
		string name = travelDest.Name;
		string troopsAvailableForDefense = "";
		// td must be a WorldFactionStageObject, because the cast result is dereferenced directly.
		WorldFactionStageObject factionObj = travelDest as WorldFactionStageObject;
		name = factionObj.Data.DisplayName; //its a faction, not a castle
		HouseFlag.overrideSprite = factionObj.GetFactionFlagImage();
		HouseFlagSmall.overrideSprite = factionObj.GetFactionFlagImage();
		Kingdom.SetText("");
		HouseMeter.SetFillPercent(factionObj.Data.ReputationWithGuild.GetStatusString(), factionObj.Data.ReputationWithGuild.ReputationPercent);
		Contracts.SetText("Contracts Available: " + factionObj.Data.Quests.Count);
		WorldPos = worldPos + new Vector3(0, 80);
		Text.SetText(name + troopsAvailableForDefense);
		CityName.SetText(name + troopsAvailableForDefense);
		BG.sizeDelta = new Vector2(Text.preferredWidth + 14, BG.sizeDelta.y);
		UpdateMissionTurnInIcons(travelDest.UniqueId);
		UpdateEventIcons();
	}
}
