using System.Collections.Generic;
using System.Linq;
using IronOath.Start;
using UnityEngine;
using Xunit;

// The company's own jobs through the Player: the roster and its members (G1), gear (G2), level-ups (G3), recruiting
// (G4), daily upkeep and the month's end (G5), the council (G6) and mentorship (G7); then the rules they rest on.
public class GuildTests
{
    static GuildManager GM => GuildManager.Instance;

    static BaseClass Member(string firstLast) => GM.GetRoster().First(c => c.CharacterInfo.FirstLastName == firstLast);

    [Fact]
    public void G1_RosterSortsAndAMemberTakesABonusThenIsBoughtOut()
    {
        if (Isolated.Run()) return;
        Game.NewCampaign(true);
        Game.Do("giveCoin 2000", "/key G");
        List<string> names = Game.Texts("RosterCard(Clone)/Name");
        Assert.Equal(4, names.Count);
        Game.Do("/key Tab", "/key Tab");   // sort: Available → CostHigh → ... by age
        List<BaseClass> cards = Object.FindObjectsOfType<GuildMemberRosterCard>().OrderBy(c => c.transform.GetSiblingIndex())
            .Select(c => c.Character).ToList();   // the cards' members: names may repeat
        List<int> ages = cards.Select(c => c.CharacterInfo.GetAge()).ToList();
        Assert.Equal(ages.OrderByDescending(a => a).ToList(), ages);

        // a bonus of 1000 to the youngest (loyalty under 65: +12), then a buy-out of that member's contract at 75%
        BaseClass m = cards[3];
        int gold = GM.Gold;
        float loyalty = m.Loyalty;
        Game.Do("/click RosterCard(Clone)#4", "/click Contract", "/click Give Bonus");
        Assert.Equal(new[] { "100", "500", "1000", "Cancel" }, Game.Texts("PopupButton(Clone)/Text").Select(t => t.Split('<')[0].Trim()));
        Game.Do("/click PopupButton(Clone)#3");
        Assert.Equal(gold - 1000, GM.Gold);
        Assert.Equal(loyalty + 12, m.Loyalty);
        int buyout = Utility.RoundToInt(Utility.RoundToInt(m.Contract.YearlySalaryAfterPerks / 4f * m.Contract.RemainingContractTime) * 0.75f);
        Game.Do("/click Contract", "/click Dismiss From Company", "/click PopupButton(Clone)#1");
        Assert.DoesNotContain(m, GM.GetRoster());
        Assert.Equal(3, GM.GetRoster().Count);
        Assert.Equal(gold - 1000 - buyout, GM.Gold);
        Assert.Equal(3, Game.Texts("RosterCard(Clone)/Name").Count);   // back on the roster
    }

    [Fact]
    public void G1_AnInjuredMembersCardShowsItsInjuryOnTheRosterAndThePartyScreen()
    {
        if (Isolated.Run()) return;
        Game.NewCampaign(true);
        Game.Do("applyInjury");
        BaseClass hurt = GM.GetRoster().Single(c => c.GetInjuries().Count > 0);
        string label = hurt.GetInjuries()[0].InjuryLabel;
        string log = Game.Logged(() => Game.Do("/key G"));
        Assert.Equal(4, Game.Texts("RosterCard(Clone)/Name").Count);
        var card = Object.FindObjectsOfType<GuildMemberRosterCard>().Single(c => c.Character == hurt).transform.Find("Available");
        Assert.Contains("Injury\">", card.GetComponent<TMPro.TextMeshProUGUI>().text);   // its icon, hovered: the injury
        Assert.Contains(label, card.GetComponent<LinkText>().OverrideLinkedText.Single());

        log += Game.Logged(() => Game.Do("/key Escape", "startBattle Undead", "/wait 20"));
        Assert.Equal(4, Game.Texts("PartySelectCard(Clone)/Name").Count);
        var item = Object.FindObjectsOfType<PartySelectCompactListItem>().Single(c => c.Character == hurt).transform.Find("Availability");
        Assert.Contains("Injury\">", item.GetComponent<TMPro.TextMeshProUGUI>().text);
        Assert.Contains(label, item.GetComponent<LinkText>().OverrideLinkedText.Single());
        Assert.DoesNotContain("Exception", log);
    }

    [Fact]
    public void G2_GearIsEquippedFromTheStashBreaksIsUnequippedRepairedWithMaterialsAndDiscarded()
    {
        if (Isolated.Run()) return;
        Game.NewCampaign(true);
        Game.Do("giveItem tio_brigandine", "giveItem tio_iron 6", "/key G", "/click RosterCard(Clone)#2", "/click Gear");
        BaseClass m = Member(Game.Texts("RosterGear(Clone)/Card/Name")[0]);
        Assert.Equal("tio_chainShirt", m.GetEquippedItem(ItemType.Armor).uniqueID);
        float def = m.GetCurrentSubStat(CharacterEnums.CharacterSubStats.DEF);
        Game.Do("/click Items/Viewport/Content/Item(Clone)#1");   // the brigandine from the stash
        var armor = (Equipment)m.GetEquippedItem(ItemType.Armor);
        Assert.Equal("tio_brigandine", armor.uniqueID);
        Assert.Equal(def + 2, m.GetCurrentSubStat(CharacterEnums.CharacterSubStats.DEF));   // def 8 against 6
        Assert.Contains(GM.GuildInventoryItemsNotEquipped, i => i.uniqueID == "tio_chainShirt");

        // broken (0 of 120): the pointer over it shows its wear and the repair hint; the click takes it off
        Game.Do("breakGear", "/click CurArmorItem");
        Assert.EndsWith("0/120", Game.Text("ItemDescriptionCondensedHover(Clone)/EquippedValueText"));
        Assert.Equal("Repair", Game.Text("ItemDescriptionCondensedHover(Clone)/Panel/RepairHint/Text"));
        Assert.Null(m.GetEquippedItem(ItemType.Armor));
        Assert.Contains(armor, GM.GuildInventoryItemsNotEquipped);

        // repaired from the stash (3 kinds of item of 25 places; R on it): each iron ingot restores 30, so 4 of the 6 are spent
        Game.Do("/key Escape", "/click Storage", "/wait 2", "/click Armor");
        Assert.Equal("Armor (3/25)", Game.Texts("StorageScreen(Clone)/FilterName").Single());
        Game.Do(StashItem(armor.uniqueID), "/click Cancel", "/key R");   // a click offers to discard it: not now
        Assert.Equal("4/4 Iron Ingot", Game.Texts("RepairItemScreen(Clone)/MatSelector/Text").Single());
        Game.Do("/click RepairItemScreen(Clone)/Repair");
        Assert.Equal(120f, armor.Durability.CurrentDurability);
        Assert.Equal(2, GM.GetItemFromGuildInventory("tio_iron").itenCount);

        // the chain shirt discarded
        Game.Do(StashItem("tio_chainShirt"), "/click Discard");
        Assert.DoesNotContain(GM.GuildInventoryItemsNotEquipped, i => i.uniqueID == "tio_chainShirt");
        Assert.Equal("Armor (2/25)", Game.Texts("StorageScreen(Clone)/FilterName").Single());
    }

    // a click on the stash's slot that shows the item `id`
    static string StashItem(string id) => "/click StorageScreen(Clone)/Items/Viewport/Content/Item(Clone)#" + (Object.FindObjectsOfType<EquipScreenItemGraphic>()
        .OrderBy(g => g.transform.GetSiblingIndex()).ToList().FindIndex(g => g.item?.uniqueID == id) + 1);

    [Fact]
    public void G3_ALevelUpSpendsAttributePointsUpToTwentyAndUnlocksAnAbilityUpgrade()
    {
        if (Isolated.Run()) return;
        Game.NewCampaign(true);
        var m = (PlayerBaseClass)GM.GetRoster()[1];
        m.AddXp(GuildManager.GetXpForLevel(m.CurrentCharacterLevel + 1) - m.XP, true);   // as a won battle hands out XP
        UnityHost.Run(1);
        Assert.NotNull(Program.FindActive("LevelUpScreen(Clone)"));
        Assert.Equal(2, m.AttributePointsAvailable);
        CharacterStatObject str = m.GetCoreStat(CharacterEnums.CharacterStats.STR), con = m.GetCoreStat(CharacterEnums.CharacterStats.CON);
        float baseStr = str.BaseValue;
        Game.Do("/click STR/Add", "/click STR/Add", "/click STR/Add");   // the third is refused: two points to spend
        Assert.Equal(baseStr + 2, str.BaseValue);
        Assert.Equal((baseStr + 2).ToString(), Game.Texts("STR/Value").Single());
        Game.Do("/click STR/Undo");
        Assert.Equal(baseStr, str.BaseValue);
        con.SetStartingValue(19);
        Game.Do("/click CON/Add", "/click CON/Add");   // no attribute rises above 20
        Assert.Equal(20f, con.BaseValue);

        // an upgrade of the first ability: tier 0 takes one of the two ability points
        PlayerSkill skill = m.GetPlayerSkills()[0];
        Game.Do("/click Ability1", "/click Tier0_0", "/click GuildCharacterAbilityUpgradesScreen(Clone)/Apply");
        Assert.True(skill.UpgradeData.GetUpgrade(0, 0).IsUnlocked);
        Assert.Equal(1, m.AbilityUpgradePoints);
        Game.Do("/click LevelUpScreen(Clone)/Close", "/click Close menu");   // a point left: the screen asks first
        Assert.Null(Program.FindActive("LevelUpScreen(Clone)"));
        Assert.Equal(1, m.AttributePointsAvailable);

        // the ability point left, spent from the company screen's Abilities tab on the first ability's other tier-0 upgrade
        Game.Do("/key G");
        int card = Object.FindObjectsOfType<GuildMemberRosterCard>().OrderBy(c => c.transform.GetSiblingIndex()).ToList().FindIndex(c => c.Character == m);
        Game.Do("/click RosterCard(Clone)#" + (card + 1), "/click Abilities");
        Assert.EndsWith("Upgrade Points : 1", Game.Text("RosterAbilities(Clone)/UpgradePoints"));
        Game.Do("/click RosterAbilities(Clone)/Ability1", "/click Tier0_1", "/click GuildCharacterAbilityUpgradesScreen(Clone)/Apply");
        Assert.True(skill.UpgradeData.GetUpgrade(0, 1).IsUnlocked);
        Assert.Equal(0, m.AbilityUpgradePoints);
        Assert.EndsWith("Upgrade Points : 0", Game.Text("RosterAbilities(Clone)/UpgradePoints"));
    }

    [Fact]
    public void G4_ARecruitAtTheTavernSignsForYearsWithABonusUntilTheRosterIsFull()
    {
        if (Isolated.Run()) return;
        Game.NewCampaign(true);
        Game.Do("giveCoin 1000", "/click haestenhold", "/wait 5", "/click EnterCity", "/wait 60", "/click Tavern", "/wait 5", "/click RecruitNewMember", "/wait 50");
        int gold = GM.Gold;
        BaseClass recruit = GuildManager.Instance.GetCurrentCity().PotentialRecruits[0];
        int baseSalary = CharacterContract.CalculateBaseSalary(recruit);
        Game.Do("/click Recruit(Clone)#1");
        List<string> offers = Game.Texts("Offers/Viewport/Content/ScriptedEventTextChoice(Clone)");
        Assert.Equal(3, offers.Count);
        Assert.Equal(baseSalary + " for 1 year.", offers[0].Split('<')[0]);
        Assert.Equal("I'll have to think it over.", offers[2]);
        Game.Do("/click ContractNegotiationsScreen(Clone)/Offers/Viewport/Content/ScriptedEventTextChoice(Clone)#2");   // years, with a sign-on bonus
        int bonus = (int)Mathf.Round(Utility.RoundToInt(baseSalary * 0.4f) / 10f) * 10;
        Assert.Contains(recruit, GM.GetRoster());
        Assert.Equal(gold - bonus, GM.Gold);
        Assert.InRange(recruit.Contract.RemainingContractTime, 12, 20);
        Assert.InRange(recruit.Contract.YearlySalaryBase, Utility.RoundToInt(baseSalary * 0.75f), Utility.RoundToInt(baseSalary * 0.8f));
        Assert.Equal(40f, recruit.Loyalty);
        Assert.DoesNotContain(recruit, GuildManager.Instance.GetCurrentCity().PotentialRecruits);

        // a full roster: the tavern says so and opens no talk
        Game.Do("/click Close", "addPlayer 3");
        Assert.Equal(GM.Upgrades.GetRosterCapacity(), GM.GetRoster().Count);
        Game.Do("/click Recruit(Clone)#1");
        Assert.Contains("You are at the limit of troops your company can sustain currently.", Game.Texts("Popup(Clone)/Panel/Text"));
        Assert.Null(Program.FindActive("ContractNegotiationsScreen(Clone)"));
    }

    /// <summary>Days pass as the world's day tick runs them (travel, rest), to the next first of the month.</summary>
    static int ToMonthsEnd()
    {
        int days = 0;
        do { WorldInfo.Instance.AdvanceDay(); days++; } while (WorldInfo.Instance.CurrentDay != 1);
        UnityHost.Run(5);
        return days;
    }

    static int CouncilCost()
    {
        GuildCouncil c = GM.GuildCouncil;
        return (c.Battlemaster?.CostPerMonth ?? 0) + (c.Emissary?.CostPerMonth ?? 0) + (c.Spymaster?.CostPerMonth ?? 0);
    }

    [Fact]
    public void G5_DaysChargeUpkeepAndTheMonthsEndPaysSalariesAndRenewsAnEndingContract()
    {
        if (Isolated.Run()) return;
        Game.NewCampaign(true);
        Game.Do("giveCoin 3000");
        BaseClass ending = GM.GetRoster()[2];
        ending.Contract.RemainingContractTime = 1;   // a contract in its last month
        int gold = GM.Gold;
        WorldInfo.Instance.AdvanceDay();
        Assert.Equal(gold - GM.GetDailyUpkeepCost(), GM.Gold);   // 4 members: 4 / 3 = 1 a day
        Assert.Equal(1, GM.GetDailyUpkeepCost());

        int salaries = GM.GetRoster().Where(c => (c.Contract.RemainingContractTime - 1) % 4 == 0).Sum(c => c.Contract.YearlySalaryAfterPerks);
        int council = CouncilCost(), reports = GM.MonthlyReports.Count, before = GM.Gold;
        int days = ToMonthsEnd();
        GuildMonthlyReportData report = GM.MonthlyReports.Last();
        Assert.Equal(reports + 1, GM.MonthlyReports.Count);
        Assert.Equal(salaries, report.SalaryCosts);
        Assert.Equal(days, report.DailyUpkeep);   // the first day, and all but the last (its upkeep opens the new month)
        Assert.Equal(before - days - salaries - council, GM.Gold);

        // the ended contract: its renewal talk, 12 months at 5% more
        Assert.Equal("Here are my new contract terms I'd like you to look over.", Game.Texts("ContractNegotiationsScreen(Clone)/Dialogue").Single());
        int salary = ending.Contract.YearlySalaryBase;
        Game.Do("/key 1");
        Assert.Equal(12, ending.Contract.RemainingContractTime);
        Assert.True(ending.Contract.YearlySalaryBase >= Utility.RoundToInt(salary * 1.05f));
        Assert.Contains(ending, GM.GetRoster());
    }

    [Fact]
    public void G5_UnpaidMembersLoseLoyaltyAndLeaveAndTheUnpaidCouncilToo()
    {
        if (Isolated.Run()) return;
        Game.NewCampaign(true);
        BaseClass unpaid = GM.GetRoster()[3];
        unpaid.Contract.RemainingContractTime = 5;   // the yearly salary falls due at this month's end
        Game.Do("giveCoin -" + GM.Gold);
        Assert.Equal(40f, unpaid.Loyalty);
        ToMonthsEnd();
        Assert.Equal(0f, unpaid.Loyalty);   // 40 less: nothing left, so the member goes
        Assert.StartsWith("What's going on with my money?", Game.Texts("ContractNegotiationsScreen(Clone)/Dialogue").Single());
        Assert.Equal("I'm sorry to see you go", Game.Texts("Offers/Viewport/Content/ScriptedEventTextChoice(Clone)").Single());
        Game.Do("/key 1");
        Assert.DoesNotContain(unpaid, GM.GetRoster());
        Assert.Null(GM.GuildCouncil.Battlemaster);   // the council, unpaid too, has left
        Assert.Contains(NotificationManager.Instance.Notifications, n => n.Text.Contains("has left the council, as the company could not pay"));
    }

    [Fact]
    public void G6_TheCouncilTeachesATraitSendsTheEmissaryOffAndIsPaidMonthly()
    {
        if (Isolated.Run()) return;
        Game.NewCampaign(true);
        Game.Do("giveCoin 3000");
        GuildCouncilBattlemaster bm = GM.GuildCouncil.Battlemaster;
        Assert.NotNull(bm);
        Assert.NotNull(GM.GuildCouncil.Emissary);
        BaseClass m = GM.GetRoster()[1];
        int traits = m.GetTraits().Count;
        Game.Do("BattlemasterTeachTrait 1 Combat");   // no such trait category: the console says so
        Assert.Empty(bm.CharactersLearningTraits);
        Game.Do("BattlemasterTeachTrait 1 Development", "SendEmissaryToCity andilon");
        Assert.True(bm.IsLearningTrait(m));
        int lastDay = bm.CharactersLearningTraits[0].LastDay;
        Assert.StartsWith("Improving relations with the city Andilon and will return in ", GM.GuildCouncil.Emissary.GetCurrentTaskInfo());
        int council = CouncilCost();
        Assert.True(council > 0);
        while (WorldInfo.Instance.CurrentDaySinceStartOfTime < lastDay)
        {
            int before = GM.Gold;
            WorldInfo.Instance.AdvanceDay();
            if (WorldInfo.Instance.CurrentDay == 1)   // the council's monthly pay, with the day's upkeep and salaries due
                Assert.Equal(before - GM.GetDailyUpkeepCost() - council - GM.MonthlyReports.Last().SalaryCosts, GM.Gold);
        }
        Assert.False(bm.IsLearningTrait(m));
        Assert.Equal(traits + 1, m.GetTraits().Count);

        // the discipline task (the council screen's second battlemaster task) works a personality trait off by its
        // last day, and the member leaves the list
        BaseClass d = GM.GetRoster().First(c => c.GetPersonalityTraits().Count > 0);
        CharacterTrait trait = d.GetPersonalityTraits()[0];
        bm.AddCharacterRemovingTrait(d, trait);
        lastDay = bm.CharactersRemovingTraits[0].LastDay;
        while (WorldInfo.Instance.CurrentDaySinceStartOfTime < lastDay)
            WorldInfo.Instance.AdvanceDay();
        Assert.False(bm.IsRemovingTrait(d));
        Assert.False(d.HasTrait(trait));
    }

    [Fact]
    public void G7_AMentorChosenOnTheRosterRaisesTheStudentsXp()
    {
        if (Isolated.Run()) return;
        Game.NewCampaign(true);
        Game.Do("forceLevelUp 0", "/key G");   // Euric, 38, reaches level 5: old and able enough to teach
        BaseClass mentor = GM.GetRoster(true)[0];
        List<string> names = Game.Texts("RosterCard(Clone)/Name");
        BaseClass student = Member(names.Last());
        float rate = GM.GetXpRate() * (student.AreWeRested() ? 1.25f : 1f) * (student.FatigueDays > 0 ? 0.75f : 1f);
        int xp = student.XP;
        student.AddXp(100, false);
        Assert.Equal(Utility.RoundToInt(100 * rate), student.XP - xp);

        Game.Do("/click RosterCard(Clone)#" + names.Count, "/click Mentor");
        Assert.Equal(new[] { mentor.CharacterInfo.FirstLastName }, Game.Texts("MentorCandidate(Clone)/Name"));
        Game.Do("/click MentorCandidate(Clone)", "/key Return");
        Assert.True(student.HasMentor);
        Assert.Same(mentor, GM.ActiveMentorshipsStudent[student.UNIQUE_ID].Mentor);
        xp = student.XP;
        student.AddXp(100, false);
        bool together = PartyManager.Instance.GetCurrentAliveParty(true, true).Contains(mentor);
        Assert.Equal(Utility.RoundToInt(100 * rate * (together ? 1.25f : 1f) * 1.1f), student.XP - xp);

        Game.Do("/click Mentor");   // a second mentor is refused
        Assert.StartsWith("This character is already someone's mentor", Game.Texts("Popup(Clone)/Panel/Text").Single());
    }
}
