using System.Linq;
using IronOath.Start;
using UnityEngine;
using Xunit;

// The realm through the Player: its start-up from the shipped realm data (job W1), travel on the world map by
// clicking a city and confirming (W2), the days passing with the calendar (W3), politics at the month's end (W4),
// the cities' economy (W5) and the scourge dragon (W6).
public class RealmTests
{
    static RealmSimManager Realm => RealmSimManager.Instance;
    static WorldInfo World => WorldInfo.Instance;

    // a new campaign on the world map, once the realm has loaded
    static void NewCampaign()
    {
        Game.NewCampaign();
        Assert.True(UnityHost.RunUntil(() => Realm.WorldFinishedLoading && World.WorldMap.WorldMapIsLoaded, 500));
    }

    static string Screen() => string.Join("\n", UnityHost.ScreenTexts().Select(t => t.text));

    [Fact]
    public void W1_W2_RealmStartsAndTheCompanyTravelsToAClickedCity()
    {
        if (Isolated.Run()) return;
        NewCampaign();

        // W1: every city of the data, each with its kingdom, ruling house and faith; distances measured on the map
        Assert.Equal(9, Realm.GetCities().Count);
        foreach (string id in new[] { "NorthernHold", "Dragate", "Midland", "Westmire", "Redlands" })
            Assert.Contains(Realm.GetKingdom(id).Capital, Realm.GetKingdom(id).counties);
        CityDetails start = Realm.GetCityDetails("haestenhold"), terham = Realm.GetCityDetails("terham");
        Assert.Equal("Andil", terham.Ruler.HouseNameDisplay);
        Assert.Equal(Realm.GetCityDetails("andilon").Ruler, terham.kingdom.Capital.Ruler);
        Assert.All(Realm.GetCities(), c => Assert.NotNull(c.MajorReligion));
        float distance = Vector3.Distance(start.stageObject.transform.position, terham.stageObject.transform.position);
        Assert.Equal(distance, start.DistanceBetweenCities.Find(d => d.City == terham).Distance, 1);
        Assert.Equal(CityStatus.DESTROYED, Realm.GetCityDetails("wealden").Status);   // left in ruins by the last scourge

        // W2: click a city, the travel popup estimates the days; cancelled, nothing moves
        int day = World.CurrentDaySinceStartOfTime;
        int estimate = Mathf.RoundToInt(distance / GuildManager.Instance.Upgrades.GetDistanceWeCanTravelInDay());
        string question = "Travel to Terham? It will take about " + estimate + " days.";
        Program.Handle("/click terham");
        UnityHost.Run(5);
        Assert.Contains(question, Screen());
        Program.Handle("/key Escape");
        UnityHost.Run(5);
        Assert.DoesNotContain(question, Screen());
        Assert.Equal(day, World.CurrentDaySinceStartOfTime);
        Assert.Equal(start.stageObject.transform.position, World.PlayerMapIconTransform.position);

        // confirmed, the days pass on the way and the company arrives at the town's gate
        Program.Handle("/click terham");
        UnityHost.Run(5);
        Program.Handle("/key Return");
        Assert.True(UnityHost.RunUntil(() => !World.IsSimRunning && World.CurrentDaySinceStartOfTime > day, 3000));
        Assert.Equal(terham.stageObject.transform.position, World.PlayerMapIconTransform.position);
        Assert.InRange(World.CurrentDaySinceStartOfTime - day, estimate - 5, estimate + 1);
        UnityHost.Run(20);
        Assert.Contains(texts(), t => t.path.EndsWith("TownHubScreen(Clone)/CityNameText") && t.text == "Terham");
    }

    static (string path, string text)[] texts() => UnityHost.ScreenTexts().ToArray();

    [Fact]
    public void W3_W4_W5_DaysTurnTheCalendarRunPoliticsAndTheEconomy()
    {
        if (Isolated.Run()) return;
        NewCampaign();
        var months = 0;
        EventManager.Instance.OnEndOfMonth += () => months++;
        CityDetails terham = Realm.GetCityDetails("terham");
        RulerPerson oldRuler = terham.Ruler.PersonInCharge;
        oldRuler.Deathday = World.CurrentDaySinceStartOfTime;   // the ruler dies of old age at the month's end
        float grain = terham.CityResources.GetResource(ResourceId.Grain).ResourceCur;
        int month = World.CurrentMonth, year = World.CurrentYear;

        bool grainMoved = false;   // W5: the cities use and produce their goods day by day
        System.Action day = () => { Realm.SimulateDay(); grainMoved |= terham.CityResources.GetResource(ResourceId.Grain).ResourceCur != grain; };
        for (int i = 0; i < 30; i++) day();   // W3: a year is 4 months of 30 days
        // W4: the ruler died at the month's end; the succession is under way in the house's cities
        Assert.Equal(CauseOfDeath.NATURAL_CAUSES, oldRuler.CauseOfDeath);
        Assert.Contains(World.GetActiveRegionalEvents("terham"), e => e.EventData.EventId == RegionalWorldEventEnum.Succession);

        for (int i = 30; i < 120; i++) day();
        UnityHost.Run(5);
        Assert.Equal(4, months);
        Assert.Equal(month, World.CurrentMonth);
        Assert.Equal(year + 1, World.CurrentYear);
        Assert.EndsWith("Year " + (year + 1), World.GetDateString());
        // regional events were started in the cities over the year (only Wealden's ruins at the start)
        Assert.True(Realm.GetCities().Count(c => World.GetActiveRegionalEvents(c.UniqueId).Count > 0) > 1);

        Assert.True(grainMoved);
        // and a city short of grain buys it from a city that has plenty: goods one way, wealth the other
        CityDetails andilon = Realm.GetCityDetails("andilon");
        ResourceTracker need = terham.GetResource(ResourceId.Grain), stock = andilon.GetResource(ResourceId.Grain);
        need.ResourceCur = 0;
        stock.ResourceCur = stock.ResourceMax;
        float wealth = andilon.GetResource(ResourceId.Wealth).ResourceCur;
        terham.CityResources.RequestTradeDeal(ResourceId.Grain, andilon, 1f);
        Assert.True(need.ResourceCur > 0);
        Assert.Equal(stock.ResourceMax - need.ResourceCur, stock.ResourceCur, 2);
        Assert.True(andilon.GetResource(ResourceId.Wealth).ResourceCur > wealth);

        // W4: an opinion that runs out goes, and only it (the diplomacy opinion is renewed, the others stay)
        SimHouseReputationData rep = SimHouseDataManager.Instance.HouseRep[Realm.GetCityDetails("haestenhold").Ruler.UNIQUE_ID][terham.Ruler.UNIQUE_ID];
        rep.AddOpinionMod(OpinionModifierEnum.DiplomacyOpinion).LastDay = World.CurrentDaySinceStartOfTime;
        rep.AddOpinionMod(OpinionModifierEnum.HighFoodStores);
        rep.UpdateLogic();
        Assert.True(rep.HasOpinion(OpinionModifierEnum.HighFoodStores));
        Assert.True(rep.HasOpinion(OpinionModifierEnum.DiplomacyOpinion));
    }

    [Fact]
    public void W4_AHouseARevoltBringsToPowerOutlivesASaveAndTheSpymastersMonthsEnd()
    {
        if (Isolated.Run()) return;
        Game.NewCampaign(debugConsole: true);
        Assert.True(UnityHost.RunUntil(() => Realm.WorldFinishedLoading && World.WorldMap.WorldMapIsLoaded, 500));
        Game.Do("giveCoin 100000");   // the council stays paid
        Assert.NotNull(GuildManager.Instance.GuildCouncil.Spymaster);
        CityDetails terham = Realm.GetCityDetails("terham");
        SimRulingHouse andil = terham.Ruler;
        // the citizens turn on House Andil (as the Yarn command does): unrest, then a revolt puts a new house in power
        TIO.Quests.QuestAndDialogueLoader.Instance.AddCitizenToRulerOpinion("terham", "-100", "999");
        int reports = GuildManager.Instance.MonthlyReports.Count;
        for (int i = 0; i < 120 && terham.Ruler == andil; i++)
        {
            Realm.SimulateDay();   // a month's end with the spymaster among these days
            UnityHost.Step();
        }
        SimRulingHouse rebels = terham.Ruler;
        Assert.NotEqual(andil, rebels);
        Assert.DoesNotContain(rebels.UNIQUE_ID, new[] { "houseHaest", "houseDragan", "houseAndil", "houseMire", "houseTyros" });
        Assert.Equal(terham.MajorReligion.ReligionName, rebels.PersonInCharge.ReligionName);   // raised by the city, of its faith
        Assert.True(GuildManager.Instance.MonthlyReports.Count > reports);

        // saved, and continued from the title menu: the new house rules Terham again, with its opinion of every liege
        UnityHost.Run(30);
        if (Program.FindActive("Button0") != null) Game.Do("/click Button0");
        Game.Do("/key Escape", "/click Save", "/click New Save", "/click Quit", "/click 退出至主菜单");
        Assert.True(UnityHost.RunUntil(() => Program.FindActive("Mainmenu") != null, 1500));
        UnityHost.Run(50);
        Game.Do("/click Continue");
        Assert.True(UnityHost.RunUntil(() => !SaveLoadManager.Instance.IsCurrentlyLoadingFile && World != null && World.WorldMap.WorldMapIsLoaded, 3000));
        terham = Realm.GetCityDetails("terham");
        Assert.Equal(rebels.HouseNameDisplay, terham.Ruler.HouseNameDisplay);
        Assert.Equal(rebels.UNIQUE_ID, terham.Ruler.UNIQUE_ID);

        // the next month's end: the spymaster weighs every pair of lieges and the report is made
        reports = GuildManager.Instance.MonthlyReports.Count;
        for (int i = 0; i < 30; i++) Realm.SimulateDay();
        Assert.Equal(reports + 1, GuildManager.Instance.MonthlyReports.Count);
        Assert.NotEqual("", GuildManager.Instance.MonthlyReports.Last().SpymasterSuggestion);

        // to the title and a new campaign, whose realm has no such house: the cities and houses of the realms left
        // behind no longer take its month's end
        UnityHost.Run(30);
        if (Program.FindActive("Button0") != null) Game.Do("/click Button0");
        Game.Do("/key Escape", "/click Quit", "/click 退出至主菜单");
        Assert.True(UnityHost.RunUntil(() => Program.FindActive("Mainmenu") != null, 1500));
        UnityHost.Run(50);
        Game.StartCampaign();
        Assert.True(UnityHost.RunUntil(() => Realm.WorldFinishedLoading && World.WorldMap.WorldMapIsLoaded, 500));
        for (int i = 0; i < 30; i++) Realm.SimulateDay();
    }

    [Fact]
    public void W4_G5_AHouseFoundedAtTheYearsEndLeavesEveryHouseItsMonthAndYear()
    {
        if (Isolated.Run()) return;
        Game.NewCampaign(debugConsole: true);   // F5 passes a day (the debug console's day skip), a frame each
        Assert.True(UnityHost.RunUntil(() => Realm.WorldFinishedLoading && World.WorldMap.WorldMapIsLoaded, 500));
        while (World.CurrentMonth != WorldInfo.MONTHS_IN_YEAR || World.CurrentDay != WorldInfo.DAYS_IN_MONTH) Game.Do("/key F5");
        var houses = SimHouseDataManager.Instance.Houses.Values.ToList();
        foreach (SimRulingHouse h in houses) h.GuildReputation.SetReputation(-10);   // a month's end takes each back a point
        CityDetails terham = Realm.GetCityDetails("terham");
        SimRulingHouse andil = terham.Ruler;
        string log = Game.Logged(() =>
        {
            Game.Do("/key F5");   // the new year: its and the month's ends go over the houses a frame each
            // Terham rises with its troops away: the revolt wins the next day, and founds a house in those frames
            terham.ChangeCityStatus(CityStatus.REVOLTING, 99999);
            terham.GetMilitaryUnits(1f);
            Game.Do("/key F5", "/wait 30");
        });
        Assert.NotEqual(andil, terham.Ruler);
        Assert.DoesNotContain("Collection was modified", log);
        Assert.All(houses, h => Assert.Equal(-9, h.GuildReputation.Reputation));
        // the year's end posts a bounty for every ruling house that thinks nothing of the company, the new one too
        Assert.All(SimHouseDataManager.Instance.Houses.Values.Where(h => h.Seat != null),
            h => Assert.Contains(Realm.BountiesManager.Bounties, b => b.BountyCreator == h.HouseNameDisplay));
    }

    [Fact]
    public void W6_TheScourgeAttacksACityAndEnds()
    {
        if (Isolated.Run()) return;
        NewCampaign();
        ScourgeDragonManager scourge = Realm.ScourgeDragonManager;
        Assert.Equal(ScourgeWorldState.None, scourge.WorldState);

        scourge.ForceScourge("terham");   // as the Yarn command <<ForceScourge terham>> does
        Assert.True(UnityHost.RunUntil(() => !World.WorldMap._animatingScourgeAttackCamera
            && World.GetActiveRegionalEvents("terham").Any(e => e.EventData.EventId == RegionalWorldEventEnum.DragonAttack), 3000));
        Assert.Equal(ScourgeWorldState.ScourgeActive, scourge.WorldState);
        Assert.Contains(NotificationManager.Instance.Notifications, n => n.Text == "The dragon has attacked Terham");
        Realm.SimulateDay();   // the next day every city lives under the scourge
        Assert.All(Realm.GetCities(), c => Assert.Contains(World.GetActiveRegionalEvents(c.UniqueId), e => e.EventData.EventId == RegionalWorldEventEnum.Scourge));

        CityDetails terham = Realm.GetCityDetails("terham");
        // the second attack, 25 to 30 days later, goes to a neighbour of Terham; then the scourge is over
        for (int i = 0; i < 30 && scourge.WorldState == ScourgeWorldState.ScourgeActive && !World.WorldMap._animatingScourgeAttackCamera; i++)
        {
            Realm.SimulateDay();
            UnityHost.Step();
        }
        Assert.True(UnityHost.RunUntil(() => scourge.WorldState != ScourgeWorldState.ScourgeActive, 3000));
        Assert.Contains(terham.NeighborCities, c => World.GetActiveRegionalEvents(c.UniqueId).Any(e => e.EventData.EventId == RegionalWorldEventEnum.DragonAttack));
        Assert.Equal(ScourgeWorldState.PostScourge, scourge.WorldState);   // the next day every city lives after it
        Realm.SimulateDay();
        Assert.All(Realm.GetCities(), c => Assert.Equal(new[] { RegionalWorldEventEnum.PostScourge }, World.GetActiveRegionalEvents(c.UniqueId)
            .Select(e => e.EventData.EventId).Where(e => e == RegionalWorldEventEnum.Scourge || e == RegionalWorldEventEnum.PostScourge)));
    }
}
