/*
 * Room data for one cell: what is there and what the party knows of it. SaveData and LoadData walk
 * the fields in one fixed order, writing each list as a count followed by its items and the trap
 * as a presence flag followed by its data. TilePathObject appends its own fields after these, so
 * any change to this order shifts every later read. stageObject and secret are not saved.
 */
using System.Collections.Generic;
using Tiles.pipeline;
using UnityEngine;

/// <summary>
/// One cell of a dungeon floor's grid (TioDungeons.TileGrid): a room the party can stand on, with what happens there
/// (scripted event, dialogue, battles, trap, secret) and what the party has learned of it. TilePathObject is the
/// cell between two rooms.
/// </summary>
public class TileObject
{
    public int x;
    public int y;
    public bool occupied;

    public bool isEntrance;
    public bool? isExit = false;
    public TileVisual Visual = TileVisual.SmallHallway;
    public TileTypeClassification tileTypeClassification = TileTypeClassification.NORMAL;

    public string scriptedEventName = "";
    public string dialogueEventName = "";
    public bool showScriptedEvents = true;
    public bool DialoguePlayed;

    public bool isPotentialBattleEncounter;
    public bool potentialShrine;
    /// <summary>
    /// A tile may hold several encounters, each with its own battleEnabled flag.
    /// </summary>
    public List<BattleEncounter> battleEncounter = new List<BattleEncounter>();
    public List<string> combatRewards = new List<string>();
    public TrapObject trap;
    public SecretEvent secret;

    public bool hasPartyVisitedHere;
    public bool wasScouted;

    /// <summary>the stage prefab shown when the party enters the tile, and the object made from it</summary>
    public string tilePrefabName = "";
    public GameObject stageObject;

    public virtual void SaveData(ES2Writer writer)
    {
        writer.Write(x);
        writer.Write(y);
        writer.Write(occupied);
        writer.Write(isEntrance);
        // A null isExit is written as false, so after a load it is never null.
        writer.Write(isExit == true);
        writer.Write(Visual);
        writer.Write(tileTypeClassification);
        // Null names are saved as empty strings and load back empty rather than null.
        writer.Write(scriptedEventName ?? "");
        writer.Write(dialogueEventName ?? "");
        writer.Write(showScriptedEvents);
        writer.Write(DialoguePlayed);
        writer.Write(isPotentialBattleEncounter);
        writer.Write(potentialShrine);
        writer.Write(battleEncounter.Count);
        foreach (BattleEncounter battle in battleEncounter)
        {
            battle.SaveData(writer);
        }
        writer.Write(combatRewards.Count);
        foreach (string reward in combatRewards)
        {
            writer.Write(reward);
        }
        // The presence flag comes before the trap data so that LoadData knows whether TrapObject
        // data follows.
        writer.Write(trap != null);
        if (trap != null)
            trap.SaveData(writer);
        writer.Write(hasPartyVisitedHere);
        writer.Write(wasScouted);
        writer.Write(tilePrefabName ?? "");
    }

    public virtual void LoadData(ES2Reader reader)
    {
        x = reader.Read<int>();
        y = reader.Read<int>();
        occupied = reader.Read<bool>();
        isEntrance = reader.Read<bool>();
        isExit = reader.Read<bool>();
        Visual = reader.Read<TileVisual>();
        tileTypeClassification = reader.Read<TileTypeClassification>();
        scriptedEventName = reader.Read<string>();
        dialogueEventName = reader.Read<string>();
        showScriptedEvents = reader.Read<bool>();
        DialoguePlayed = reader.Read<bool>();
        isPotentialBattleEncounter = reader.Read<bool>();
        potentialShrine = reader.Read<bool>();
        // The lists are replaced rather than added to, so loading into a tile that was already
        // used drops its old battles and rewards.
        battleEncounter = new List<BattleEncounter>();
        int count = reader.Read<int>();
        for (int i = 0; i < count; i++)
        {
            BattleEncounter battle = new BattleEncounter();
            battle.LoadData(reader);
            battleEncounter.Add(battle);
        }
        combatRewards = new List<string>();
        count = reader.Read<int>();
        for (int i = 0; i < count; i++)
        {
            combatRewards.Add(reader.Read<string>());
        }
        // Reset before reading so that a tile saved without a trap loses any trap it held.
        trap = null;
        if (reader.Read<bool>())
        {
            trap = new TrapObject();
            trap.LoadData(reader);
        }
        hasPartyVisitedHere = reader.Read<bool>();
        wasScouted = reader.Read<bool>();
        tilePrefabName = reader.Read<string>();
    }
}
