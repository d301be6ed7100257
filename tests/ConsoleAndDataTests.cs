using System.Linq;
using System.Reflection;
using FMOD.Studio;
using FMODUnity;
using IronOath.Start;
using UnityEngine;
using Xunit;

// The debug console (job C8), localisation (C9), the loot tables (C10) and audio (C13), through the Player.
public class ConsoleAndDataTests
{
    /// <summary>
    /// Sums itenCount over every entry with this id, since one item can sit in several stacks; it
    /// is 0 when the company holds none.
    /// </summary>
    static int Count(string id) => GuildManager.Instance.GuildInventoryItems.Where(i => i.uniqueID == id).Sum(i => i.itenCount);

    [Fact]
    public void C8_ConsoleCommandsRunAndAnswerAndMistakesAreReported()
    {
        if (Isolated.Run()) return;
        Game.NewCampaign(true);   // Options.json with DebugEnabled "True": the console is on
        int gold = GuildManager.Instance.Gold, lances = Count("tio_emberLance");
        int level = GuildManager.Instance.GetRoster(true)[0].CurrentCharacterLevel;

        Program.Handle("giveCoin 500");
        // The grant can arrive reduced, so only a range is checked: something was added, and never
        // more than the 500 asked for.
        Assert.InRange(GuildManager.Instance.Gold, gold + 1, gold + 500);   // less the city owners' share
        Program.Handle("giveItem tio_emberLance 2");
        Assert.Equal(lances + 2, Count("tio_emberLance"));
        // Two commands, one giving the class by name and one by number; both are expected to add a
        // member.
        Program.Handle("addPlayer guardian");
        Program.Handle("addPlayer 2");
        Assert.Equal(7, GuildManager.Instance.GetRoster().Count);
        Assert.Contains("added a Guardian to the guild", ConsoleLog.Instance.Lines);
        Program.Handle("forceLevelUp 0");
        Assert.Equal(level + 1, GuildManager.Instance.GetRoster(true)[0].CurrentCharacterLevel);

        // Gold is read again so the failing commands below are checked against the balance left by
        // the ones above.
        gold = GuildManager.Instance.Gold;
        Program.Handle("fooBar 1");
        Program.Handle("giveCoin lots");
        Program.Handle("addPlayer wizard");
        Assert.Contains("Command fooBar not found.", ConsoleLog.Instance.Lines);
        Assert.Contains(ConsoleLog.Instance.Lines, l => l.StartsWith("Command giveCoin failed"));
        Assert.Contains("unable to parse args", ConsoleLog.Instance.Lines);
        // Failed or unknown commands must leave the state alone: the gold and the roster size are
        // unchanged.
        Assert.Equal(gold, GuildManager.Instance.Gold);
        Assert.Equal(7, GuildManager.Instance.GetRoster().Count);
    }

    [Fact]
    public void C9_ScreensShowTheTermsInEnglishNotTheirKeys()
    {
        if (Isolated.Run()) return;
        Game.NewCampaign();
        Game.Do("/key G");   // the company screen, its actions in the hint bar
        Assert.Equal("Manage Roster", Game.Text("RosterScreen(Clone)/Header"));
        Assert.Equal(new[] { "Navigate", "Manage Character", "Sort", "Close" }, Game.Texts("HintBar/UiHint(Clone)/Text"));
        Game.Do("/click RosterCard(Clone)#1");   // a member's details: headers, attributes, the history's labels
        Assert.Equal("Strength", Game.Text("Physique/Text"));
        Assert.Equal("Time in Company\nMissions\nKills\nDamage Dealt", Game.Text("RosterDetails(Clone)/DetailLabels"));
        Assert.DoesNotContain(UnityHost.ScreenTexts(), t => t.text.Contains("tio_"));
    }

    [Fact]
    public void C10_LootTablesGiveItemsByClassRarityAndShop()
    {
        if (Isolated.Run()) return;
        Game.NewCampaign(true);
        LootManager loot = DynamicDataManager.Instance.LootManager;
        // Two draws of each kind; every common weapon must also be marked lootable.
        for (int i = 0; i < 2; i++)
        {
            WeaponEquipment weapon = loot.GetRandomWeaponByTier(RarityTier.Common);
            Assert.True(weapon.rarity == RarityTier.Common && weapon.lootable);
            Assert.Equal(RarityTier.Common, loot.GetRandomArmorByTier(RarityTier.Common).rarity);
        }
        for (int i = 0; i < 20; i++)   // a rare one of any type, where the rolled type has none of that rarity
        {
            Assert.Equal(RarityTier.Rare, loot.GetRandomWeaponByTier(RarityTier.Rare).rarity);
            Assert.Equal(RarityTier.Rare, loot.GetRandomArmorByTier(RarityTier.Rare).rarity);
        }
        // a town's trade goods at their own prices (the table's), not all at the sell-for-more mark-up
        var goods = loot.GetRegionalResources(RealmSimManager.Instance.GetCityDetails("haestenhold"), false, true);
        Assert.NotEmpty(goods);
        // A multiplier of 1 means the table's own price is used unchanged.
        Assert.All(goods, g => Assert.Equal(1f, g.PriceMultiplier));
        WeaponEquipment lance = loot.GetWeaponForClass("Pyrolancer", RarityTier.Common);
        Assert.Equal("tio_ironLance", lance.uniqueID);   // the class's own common weapon, a copy of the table's
        // Each call returns a new copy, so changing a weapon handed out never changes the table's
        // entry.
        Assert.NotSame(lance, loot.GetWeaponForClass("Pyrolancer", RarityTier.Common));
        // A class with no weapon in the table gives null, as does an id that matches no item.
        Assert.Null(loot.GetWeaponForClass("Wizard", RarityTier.Common));
        Assert.Null(loot.GetCopyOfItem("tio_noSuchItem"));

        var shop = loot.GetWeaponIds(4, true);   // a merchant sells only what can be bought
        Assert.Contains("tio_ironLance", shop);
        Assert.DoesNotContain("tio_emberLance", shop);
        // The same first argument without the flag also lists items that cannot be bought.
        Assert.Contains("tio_emberLance", loot.GetWeaponIds(4, false));

        foreach (BaseClass hero in GuildManager.Instance.GetRoster())   // the heroes' starting gear
            Assert.Contains(hero.GetEquippedItems(), i => i is WeaponEquipment);
    }

    [Fact]
    public void C13_MusicAndVolumesReachTheAudioDevice()
    {
        if (Isolated.Run()) return;
        string data = Game.NewDataFolder();
        System.IO.File.WriteAllText(System.IO.Path.Combine(data, "Options.json"), "{ MUSIC: \"80\", SFX: \"40\", MASTER_VOLUME: \"50\", FPS: \"60\" }");
        Game.BootToMainMenu(data: data);

        RuntimeManager.GetBus("bus:/Music").getVolume(out float music);
        RuntimeManager.GetBus("bus:/SFX").getVolume(out float sfx);
        // Music: 80 gives 0.8, times master 0.5, times 0.5 gives 0.2. SFX: 0.4 × 0.5 × 0.5 = 0.1.
        // Both are compared to three decimals.
        Assert.Equal(0.8f * 0.5f * 0.5f, music, 3);   // option × master, at most half volume
        Assert.Equal(0.4f * 0.5f * 0.5f, sfx, 3);

        // The private field CurMusic is read by reflection, so renaming it breaks this test only
        // at run time.
        var current = (EventInstance)typeof(FModSounds).GetField("CurMusic", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(FModSounds.Instance);
        current.getDescription(out EventDescription description);
        description.getPath(out string path);
        current.getPlaybackState(out PLAYBACK_STATE state);
        Assert.Equal("event:/" + FModEvents.TheIronOathTheme, path);   // the theme, found in the shipped bank by its name
        Assert.Equal(PLAYBACK_STATE.PLAYING, state);
    }
}
