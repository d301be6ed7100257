/*
 * Builds the text of the house map legend: one colored marker per faction, with the liege house
 * name and any vassal houses. Colors come from the border fill of each liege's seat, and factions
 * whose seat has no border are left out. The panel hides itself on Awake, and UpdateText must be
 * called to fill it. A note about red war lines is added when any war is active.
 */
using UnityEngine;
using TMPro;
using Globals;
using System;
using I2.Loc;

public class HouseMapLegend : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI Text;

    public void Awake()
    {
        gameObject.SetActive(false);
    }

    public void UpdateText()
    {
        string label = "";
        for (int i = 0; i < SimHouseDataManager.Instance.Factions.Count; i++)
        {
            SimFaction faction = SimHouseDataManager.Instance.Factions[i];
            try
            {
                // Each faction is wrapped in its own try, so a failure logs an error and the loop
                // carries on with the next faction. Text already appended for the failing faction
                // stays in the label.
                if (faction.Liege.Seat.stageObject.Border != null)
                {
                    Color col = faction.Liege.Seat.stageObject.Border.ArtFill.color;
                    // Alpha is forced to 1 so the legend marker is opaque even if the map fill is
                    // translucent.
                    col.a = 1;
                    if (faction.Vassals.Count > 0)
                    {
                        // With vassals Ash and Elm the entry reads "o Sovereign - House X", then a
                        // new line with "   Vassal Houses - Ash, Elm".
                        label += GlobalStyles.ColoredTextWithTags("o", col) + " Sovereign - House " + faction.Liege.HouseNameDisplay + "\n";
                        label += "   Vassal Houses - ";
                        for (int j = 0; j < faction.Vassals.Count; j++)
                        {
                            SimRulingHouse house = faction.Vassals[j];
                            label += house.HouseNameDisplay;
                            if (j < faction.Vassals.Count - 1)
                                label += ", ";
                        }

                        // A blank line separates entries, and none is added after the last
                        // faction.
                        if (i < SimHouseDataManager.Instance.Factions.Count - 1)
                            label += "\n\n";
                    }
                    else
                    {
                        label += GlobalStyles.ColoredTextWithTags("o", col) + " House " + faction.Liege.HouseNameDisplay + "\n";
                        if (i < SimHouseDataManager.Instance.Factions.Count - 1)
                            label += "\n";
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Something went wrong with the map legend : " +ex.Message);
            }
        }

        // One active war is enough to add the note.
        var war = RealmSimManager.Instance.ActiveWars.Find(d => d.WarActive);
        if (war != null)
            label += "\n\nSolid <color=red>red</color> line denotes Kingdoms at war.";

        Text.SetText(label);
    }
}
