/*
 * Shows the guild's reputation with one city, ruling house or faction as a labeled meter, and can
 * move the world map camera to it. The item is filled by one of the three setters, and
 * LocateOnMapClicked centers on whichever stored target it finds first.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class ReputationGridListItem : GridListItem
{
    [SerializeField] private GameObject LocateButton;
    [SerializeField] private TioMeter Meter;


    private CityDetails City;
    private SimRulingHouse House;
    private WorldFactionDetails Faction;

    public void SetCity(CityDetails city)
    {
        City = city;
        Meter.SetFillPercent(city.CitizenReputationOfGuild.GetStatusString(), city.CitizenReputationOfGuild.ReputationPercent);
        // Child 2 holds the name and child 3 the kingdom, so the prefab's child order must keep
        // these positions.
        transform.GetChild(2).GetComponent<TextMeshProUGUI>().SetText(city.CityNameDisplay);
        transform.GetChild(3).GetComponent<TextMeshProUGUI>().SetText(city.kingdom.Name);
    }

    public void SetFaction(WorldFactionDetails faction)
    {
        Faction = faction;
        Meter.SetFillPercent(Faction.ReputationWithGuild.GetStatusString(), faction.ReputationWithGuild.ReputationPercent);
        transform.GetChild(3).GetComponent<TextMeshProUGUI>().SetText("");
        transform.GetChild(2).GetComponent<TextMeshProUGUI>().SetText(faction.DisplayName);
    }

    public void SetHouse(SimRulingHouse house)
    {
        House = house;
        Meter.SetFillPercent(House.GuildReputation.GetStatusString(), House.GuildReputation.ReputationPercent);
        transform.GetChild(2).GetComponent<TextMeshProUGUI>().SetText(house.HouseNameDisplay);
        // A house without a seat has no map location, so the kingdom text is cleared and the
        // locate button is hidden.
        if (house.Seat == null)
        {
            transform.GetChild(3).GetComponent<TextMeshProUGUI>().SetText("");
            LocateButton.SetActive(false);
            return;
        }
        else
        {
            transform.GetChild(3).GetComponent<TextMeshProUGUI>().SetText(house.Seat.kingdom.Name);
        }
    }

    public void LocateOnMapClicked()
    {
        WorldMap map = WorldInfo.Instance.WorldMap;
        // Targets are checked in the order city, house seat, faction. Cities and seats are looked
        // up in CityNodes by UniqueId, while a faction needs a stage object.
        if (City != null)
        {
            map.SetCameraPos(map.CityNodes[City.UniqueId].transform.position);
        }

        else if (House != null && House.Seat != null)
        {
            map.SetCameraPos(map.CityNodes[House.Seat.UniqueId].transform.position);
        }

        else if (Faction != null && Faction.StageObject != null)
        {
            map.SetCameraPos(Faction.StageObject.transform.position);
        }
    }
}
