using System.Collections.Generic;
using System.Linq;
using IronOath.Start;
using UnityEngine;
using Xunit;

// A realm war's battles on the world map (job W4): once a house presses its claim, the battle's label shows over the
// contested city while it is fought, and its outcome once it is over.
public class RealmBattleTests
{
    /// <summary>
    /// Read on each use, so a new campaign's instance is always the one used.
    /// </summary>
    static RealmSimManager realm => RealmSimManager.Instance;

    // On a new campaign's world map the Northern Hold's king presses a claim on Terham, as a house does once wars
    // are allowed (one to four years in); the war's build-up runs to the eve of its first battle, fought there. F5
    // passes a day (the debug console's day skip), a frame each.
    static WarObject WarOnTerham()
    {
        Game.NewCampaign(debugConsole: true);
        // The world map must be loaded, as the battle is shown and clicked there.
        Assert.True(UnityHost.RunUntil(() => realm.WorldFinishedLoading && WorldInfo.Instance.WorldMap.WorldMapIsLoaded, 500));
        CityDetails terham = realm.GetCityDetails("terham");
        SimRulingHouse attacker = realm.GetCityDetails("haestenhold").Ruler;
        // The claim is built by hand and added to the king's own claims before he starts the war
        // on it.
        var claim = new SimClaimToLand { ClaimedArea = terham, PersonWithClaim = attacker.PersonInCharge.UniqueId, ClaimType = ClaimToLandType.DYNASTIC };
        attacker.PersonInCharge.Claims.Add(claim);
        attacker.StartAWar(new List<SimClaimToLand> { claim }, terham.Ruler.Faction.Liege);
        // Single: no war is active on a new campaign. The loop below stops once today + 1 reaches
        // NextBattleDay; with NextBattleDay 40 it stops on day 39, so the next F5 starts the
        // battle.
        WarObject war = Assert.Single(realm.ActiveWars);
        while (WorldInfo.Instance.CurrentDaySinceStartOfTime + 1 < war.NextBattleDay) Game.Do("/key F5");
        return war;
    }

    [Fact]
    public void W4_ARealmBattleShowsItsLabelAndThenItsOutcome()
    {
        if (Isolated.Run()) return;
        WarObject war = WarOnTerham();
        // a war the king may wage: he thinks ill of House Andil, as of the houses his claims are made on
        SimHouseDataManager.Instance.HouseRep[war.Attacker.UNIQUE_ID][war.Defender.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.MurderedMyKin);
        // Only with this opinion is the attacker allowed to wage this war.
        Assert.True(war.Attacker.CanWeGoToWarWithHouse(war.Defender, false));
        Game.Do("/key F5");
        BattleObject battle = Assert.Single(war.Battles);
        UnityHost.Run(5);
        Assert.Equal("Battle For Terham", Game.Text("UiTop/BattleOverheadText(Clone)/Text"));
        // While the battle is fought only the label shows; the results frame is empty.
        Assert.Empty(Game.Texts("BattleOverheadText(Clone)/Frame/BattleResults"));   // the frame shows once it is over

        // At most 30 days, stopping as soon as the battle has a result; the next assertion fails
        // if it is still going.
        for (int i = 0; i < 30 && battle.Result == BattleResult.ACTIVE; i++)
        {
            realm.SimulateDay();
            UnityHost.Step();
        }
        Assert.NotEqual(BattleResult.ACTIVE, battle.Result);
        // the pointer over the battlefield shows the outcome (the click then offers to travel there)
        Assert.True(UnityHost.Click(Program.FindActive("Battle(Clone)")));
        Assert.EndsWith("the city of Terham", Game.Text("BattleOverheadText(Clone)/Frame/BattleResults"));
        Assert.StartsWith("Concluded on ", Game.Text("BattleOverheadText(Clone)/Frame/Year"));
        string fighters = Game.Text("BattleOverheadText(Clone)/Frame/Fighters");
        Assert.StartsWith("House Haest", fighters);
        Assert.EndsWith("House Andil", fighters);
    }

    [Fact]
    public void W4_ABattleOverTheDayAfterItStartsShowsItsOutcome()
    {
        if (Isolated.Run()) return;
        WarObject war = WarOnTerham();
        // the attacker's troops are away (its cities' garrisons gone) when its first battle starts: it is over the next
        // day, the next frame
        foreach (CityDetails city in war.Attacker.Faction.GetCitiesInFaction()) city.GetMilitaryUnits(1f);
        // Two days: the battle starts on the first and ends on the second; the log of both is kept
        // for the exception check.
        string log = Game.Logged(() => Game.Do("/key F5", "/key F5", "/wait 5"));
        BattleObject battle = Assert.Single(war.Battles);
        // With the attacker's garrisons taken away, the defender, as home team, wins.
        Assert.Equal(BattleResult.HOME_TEAM_WIN, battle.Result);
        Assert.DoesNotContain("Exception", log);
        Assert.True(UnityHost.Click(Program.FindActive("Battle(Clone)")));
        Assert.Equal("House Andil won the battle and retained their claim over the city of Terham", Game.Text("BattleOverheadText(Clone)/Frame/BattleResults"));
    }
}
