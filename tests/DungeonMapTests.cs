using System;
using System.Linq;
using IronOath.Start;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The dungeon map (job C11) and the party's run (job C12), on one walk through the Player: a new campaign with the
// prologue goes to the Dungeon scene, whose floor TioDungeons lays out from StreamingAssets/Data/Dungeons/LevelEditor/
// Quest.CampaignPrologue.json (four rooms in a row: start, an event, a fight, the boss's event); its way out shows
// the expedition summary, then the world map.
public class DungeonMapTests
{
    // a new campaign with the debug console on, to the prologue's dungeon (or the world map), and 200 frames more
    internal static void NewCampaign(bool skipPrologue)
    {
        // The extra frames let the dungeon or world map finish laying out before the checks.
        Game.NewCampaign(true, skipPrologue);
        UnityHost.Run(200);
    }

    // the rooms from the entrance on (the map may be laid out mirrored)
    static TioDungeonTile[] Tiles() => UnityEngine.Object.FindObjectsOfType<TioDungeonTile>().OrderBy(t => t.TileObject.x * Map.MapMultiplierX).ToArray();

    static DungeonMapManager Map => TioDungeons.Instance.MapManager;

    [Fact]
    public void C11_C12_FloorFromLevelDataThePartyRunsItAndTheExpeditionSummaryLeadsToTheWorldMap()
    {
        if (Isolated.Run()) return;
        NewCampaign(false);
        TioDungeonTile[] tiles = Tiles();
        Assert.Equal(4, tiles.Length);   // the level's four rooms, in one row, two cells apart
        // Consecutive rooms, in entrance order, differ by 2 in x.
        Assert.Equal(new[] { 2, 2, 2 }, tiles.Skip(1).Select((t, i) => Mathf.Abs(t.TileObject.x - tiles[i].TileObject.x)));
        Assert.Single(tiles.Select(t => t.TileObject.y).Distinct());
        Assert.True(tiles[0].TileObject.isEntrance && Map.CurrentTile == tiles[0] && Map.IsIdle);
        Assert.Equal(new[] { true, true, false, false }, tiles.Select(t => t.IsVisible));   // fog beyond the next room
        Assert.Equal("SE.PrologueRoadside", tiles[1].TileObject.scriptedEventName);   // the quest's events on the level's numbered rooms
        Assert.Equal("SE.PrologueOutlawChief", tiles[3].TileObject.scriptedEventName);

        // C12: the four heroes hired make the party, each on a cell of its own of the 3x3 formation, running the prologue
        PartyManager party = PartyManager.Instance;
        Assert.Equal(4, party.GetCurrentParty().Count);
        // Ids are sorted on both sides so the party's order does not matter.
        Assert.Equal(GuildManager.Instance.GetRoster().Select(m => m.UNIQUE_ID.Value).OrderBy(v => v),
            party.GetCurrentParty().Select(m => m.UNIQUE_ID.Value).OrderBy(v => v));
        // Each member's position is joined into one string so that distinct cells can be counted.
        var positions = party.GetCurrentParty().Select(m => string.Join(",", party.GetCombatPos(m.UNIQUE_ID))).ToList();
        Assert.Equal(4, positions.Distinct().Count());
        Assert.Equal("Quest.CampaignPrologue", party.CurrentlActiveQuestBeingRun);
        Assert.Equal("Quest.CampaignPrologue", QuestEngine.Instance.CurrentlyActiveQuest.Quest.NodeName);
        Func<int> potions = () => party.InventoryItems.Where(i => i.uniqueID == "tio_smallHealthPotion").Sum(i => i.itenCount);
        int carried = potions();

        Program.Handle("/click MapTileNormal(Clone)#4");   // a room still in the fog takes no click
        UnityHost.Run(100);
        Assert.Same(tiles[0], Map.CurrentTile);

        Program.Handle("/click MapTileNormal(Clone)#2");
        UnityHost.Run(300);
        Assert.Same(tiles[1], Map.CurrentTile);
        Assert.True(ScriptedDialogueSceneManager.Instance.IsEventRunning);
        Assert.Contains(UnityHost.ScreenTexts(), t => t.text == "An Overturned Cart");
        // Six presses, 60 frames apart, advance the event's lines up to the choice; the count is
        // tied to the event's text.
        for (int i = 0; i < 6; i++) { UnityHost.PressKey("Space"); UnityHost.Run(60); }
        Program.Handle("/click TextChoice0");   // search the cart
        UnityHost.Run(300);
        for (int i = 0; i < 4; i++) { UnityHost.PressKey("Space"); UnityHost.Run(60); }
        Assert.False(ScriptedDialogueSceneManager.Instance.IsEventRunning);
        Assert.True(tiles[1].TileObject.hasPartyVisitedHere && tiles[2].IsVisible && !tiles[3].IsVisible);
        Assert.Equal(carried + 1, potions());   // the flask found joins the run's inventory
        // The run's gear is recorded now, to check later that it returns to the company's storage.
        var gear = party.InventoryItems.Where(i => !(i is ConsumableEquipment)).Select(i => i.uniqueID).ToList();
        int equipment = party.InventoryItems.OfType<Equipment>().Count();

        // the expedition summary: the party's four cards; then the objectives, the items found, the flasks refunded
        // for coin and each piece of gear's wear
        Program.Handle("DungeonComplete");   // the console's shortcut past the fight and the boss: the exit opens
        UnityHost.Run(100);
        Program.Handle("/click ExitDungeon(Clone)/Exit");
        UnityHost.Run(100);
        Assert.Equal("Expedition Summary", Game.Text("ExpeditionSummary(Clone)/Header"));
        Assert.Equal(party.GetCurrentParty().Select(m => m.CharacterInfo.FirstLastName).OrderBy(n => n),
            Game.Texts("PartyListScreen/Tsr/Content/SummaryCard(Clone)/Name").OrderBy(n => n));
        int gold = GuildManager.Instance.Gold;
        Program.Handle("/click ExpeditionSummary(Clone)/Continue");
        UnityHost.Run(100);
        Assert.Empty(Game.Texts("SummaryCard(Clone)/Name"));
        Assert.Equal(new[] { "Success" }, Game.Texts("ObjectiveList/Content/Objective(Clone)/Details"));
        Assert.EndsWith("Clear the fort road of outlaws", Game.Text("ObjectiveList/Content/Objective(Clone)/Text"));
        // A ninth slot exists even though nothing was found, since the grid always shows nine.
        Assert.NotNull(Program.FindActive("ItemsList/Content/Item(Clone)#9"));   // none found here, in a grid of nine slots
        // The refund row counts the flasks carried plus the one found in the cart.
        Assert.Equal("x" + (carried + 1), Game.Text("RefundList/Content/RefundRow(Clone)/Container/RefundedItemText"));
        Assert.True(int.Parse(Game.Text("RefundList/Content/RefundRow(Clone)/Container/ExchangedIntoItemText")) > 0);
        Assert.True(GuildManager.Instance.Gold > gold);
        // There is one wear row for each piece of equipment the party holds.
        Assert.Equal(equipment, Game.Texts("BreakdownList/Content/RefundRow(Clone)/Container/CurDurabilityText").Count);
        Program.Handle("/click ExpeditionSummary(Clone)/Continue");
        UnityHost.Run(600);

        Assert.Equal("WorldMap", SceneManager.GetActiveScene().name);
        Assert.Equal(WorldState.WORLD_MAP, GameSceneManager.Instance.CurrentWorldState);
        Assert.Empty(party.InventoryItems);   // the run's gear goes back to the company's storage
        foreach (string id in gear)
            Assert.Contains(GuildManager.Instance.GuildInventoryItems, i => i.uniqueID == id);
        Assert.Equal(4, GuildManager.Instance.GetRoster().Count);
    }

    [Fact]
    public void C12_TheSummaryClickedThroughAtOnceStillLeadsToTheWorldMap()
    {
        if (Isolated.Run()) return;
        NewCampaign(false);
        // with a full stack of flasks carried, the cart's flask is the run's only loot: still there, unrefunded, when the
        // summary is clicked through at once
        Game.Do("giveItem tio_smallHealthPotion 98");
        Game.WalkToTheCart();
        Game.Do("DungeonComplete", "/wait 100", "/click ExitDungeon(Clone)/Exit", "/wait 100", "/click ExpeditionSummary(Clone)/Continue");
        // The second Continue follows the first with no wait in between; no exception may be
        // logged.
        Assert.DoesNotContain("Exception", Game.Logged(() => Game.Do("/click ExpeditionSummary(Clone)/Continue", "/wait 600")));
        Assert.Equal("WorldMap", SceneManager.GetActiveScene().name);
    }
}
