/*
 * Lists the ships for hire at a city's port as clickable rows, then the port's destinations for
 * the chosen ship, and starts the voyage when a destination is picked. The flow goes InitView,
 * then BoatClicked from a ship button, then EmbarkOnBoat from a destination button. Each step
 * clears the previous rows through ShutdownView, and every spawned button is tracked in Buttons so
 * it can be destroyed later. Embarking charges the ship's cost, sets the travel speed, starts
 * pathing to the destination and destroys the enclosing town hub screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PortView : TownScreenBase
{
    protected override string BgTextureLoc { get { return GlobalPrefabs.Instance.DATA_FOLDER + "UI/CityBackgrounds/portBg0"; } }

    /// <summary>
    /// Holds every button currently shown, whether ship rows or destination rows, so ShutdownView
    /// can destroy them before the next set is built.
    /// </summary>
    private List<PopupButtonObject> Buttons = new List<PopupButtonObject>();
    public void InitView(CityDetails city)
    {
        // Clears any rows already shown so that calling InitView again does not stack a second
        // list.
        ShutdownView();
        for (int i = 0; i < city.Port.CurrentShips.Count; i++)
        {
            PopupButtonObject x = Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Popup/PopupButton.prefab"), Vector3.zero, Quaternion.identity).GetComponent<PopupButtonObject>();
            x.transform.SetParent(transform, false);
            x.SetText(city.Port.CurrentShips[i].Data.Name + "  |  " + city.Port.CurrentShips[i].Data.Description);
            // Anchoring both corners at the top-left makes anchoredPosition an offset from the
            // panel's top-left corner.
            x.gameObject.GetComponent<RectTransform>().anchorMin = new Vector2(0f, 1f);
            x.gameObject.GetComponent<RectTransform>().anchorMax = new Vector2(0f, 1f);
            x.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(1000f, 30f);
            x.GetComponentInChildren<TMPro.TextMeshProUGUI>().alignment = TMPro.TextAlignmentOptions.MidlineLeft;
            // Rows are 60 units apart, starting 150 below the top: i = 0 sits at y -150 and i = 1
            // at y -210.
            x.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector3(20f, -60 * i - 150);

            {
                // The loop variable i is shared by every iteration, so a lambda that read
                // CurrentShips[i] would see its final value; these per-iteration copies bind each
                // button to its own ship.
                ShipsToHire tmp = city.Port.CurrentShips[i];
                PortCity tmp2 = city.Port;
                x.SetCallback(() => BoatClicked(tmp, tmp2));
            }
            Buttons.Add(x);
        }
    }

    /// <summary>
    /// Replaces the ship rows with one row per port destination, laid out the same way; every row
    /// shows the chosen ship's cost.
    /// </summary>
    private void BoatClicked(ShipsToHire ship, PortCity port)
    {
        ShutdownView();
        for (int i = 0; i < port.Destinations.Count; i++)
        {
            PopupButtonObject x = Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Popup/PopupButton.prefab"), Vector3.zero, Quaternion.identity).GetComponent<PopupButtonObject>();
            x.transform.SetParent(transform, false);
            x.SetText(port.Destinations[i].CityNameDisplay + " [Cost : " + ship.Data.Cost + Utility.CoinAbbrev + "]");
            x.gameObject.GetComponent<RectTransform>().anchorMin = new Vector2(0f, 1f);
            x.gameObject.GetComponent<RectTransform>().anchorMax = new Vector2(0f, 1f);
            x.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(1000f, 30f);
            x.GetComponentInChildren<TMPro.TextMeshProUGUI>().alignment = TMPro.TextAlignmentOptions.MidlineLeft;
            x.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector3(20f, -60 * i - 150);

            {
                // Per-iteration copies so each callback keeps its own destination rather than the
                // loop's final index.
                CityDetails tmp = port.Destinations[i];
                ShipsToHire tmp2 = ship;
                x.SetCallback(() => EmbarkOnBoat(tmp2, tmp));
            }
            Buttons.Add(x);
        }
    }

    /// <summary>
    /// Looks up the destination's map node by UniqueId and expects it to be a CityStageObject,
    /// because the path is requested from that node.
    /// </summary>
    private void EmbarkOnBoat(ShipsToHire ship, CityDetails cityDetails)
    {
        CityStageObject tmpCity = WorldInfo.Instance.WorldMap.CityNodes[cityDetails.UniqueId] as CityStageObject;
        RealmSimManager.Instance.SetPlayerMovementSpeed(ship.Data.Speed);
        // The cast to int truncates toward zero, so a fractional cost of 12.7 charges 12 gold.
        GuildManager.Instance.ModifyGold((int)-ship.Data.Cost, GuildManager.GoldOriginType.TravelCosts);
        ship.TimesUsed++;
        tmpCity.TryToFindPathToDestination(false);
        // Closing the whole TownHubScreen that contains this view returns control to the world map
        // while the party travels.
        Destroy(GetComponentInParent<TownHubScreen>().gameObject);
    }

    /// <summary>
    /// Calls Shutdown on each button before destroying its GameObject, then starts a fresh list so
    /// stale references are not kept.
    /// </summary>
    public void ShutdownView()
    {
        for (int i = 0; i < Buttons.Count; i++)
        {
            Buttons[i].Shutdown();
            Destroy(Buttons[i].gameObject);
        }

        Buttons = new List<PopupButtonObject>();
    }
}
