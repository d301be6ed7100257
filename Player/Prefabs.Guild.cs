// The company-management prefabs (jobs G1 to G7): what each holds, as its saved Unity prefab would: the buttons, lists,
// texts, meters and portraits the screens fill; the rest is left to the Unity stand-in's placeholders.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static IronOath.Start.Build;

namespace IronOath.Start
{
    static partial class Prefabs
    {
        public const string GuildManagement = "Prefabs/UI/Guild/GuildManagementUi.prefab";
        public const string RosterDetails = "Prefabs/UI/Guild/RosterDetails.prefab";
        public const string RosterGear = "Prefabs/UI/Guild/RosterGear.prefab";
        public const string LevelUp = "Prefabs/UI/Screens/LevelUpScreen.prefab";
        public const string AbilityUpgrades = "Prefabs/UI/Guild/GuildCharacterAbilityUpgradesScreen.prefab";
        public const string ItemHover = "Prefabs/UI/Items/ItemDescriptionCondensedHover.prefab";
        public const string MentorSelector = "Prefabs/UI/Guild/GuildMentorSelectorScreen.prefab";
        public const string ContractNegotiations = "Prefabs/UI/Screens/ContractNegotiationsScreen.prefab";

        /// <summary>The member screens GuildManager opens (its serialized prefab links).</summary>
        static void GuildScreens(GuildManager gm)
        {
            Set(gm, "RosterDetailsScreenPrefab", Prefab(RosterDetails));
            Set(gm, "RosterEquippmentScreenPrefab", Prefab(RosterGear));
            Set(gm, "LevelupPrefab", Prefab(LevelUp));
            Set(gm, "RosterAbilityScreenPrefab", BuildRosterAbilities());
        }

        /// <summary>A member's abilities (the Abilities tab): the card, the class's six abilities (Ability1 … Ability6:
        /// a click unlocks a new one or opens its upgrade tree), the one under the pointer with its tooltip and augments,
        /// the passive, the points left, the Details and Gear tabs, the previous and next member, and Close.</summary>
        static GameObject BuildRosterAbilities()
        {
            GuildManagementAbilityScreen s = Screen<GuildManagementAbilityScreen>("RosterAbilities", null);
            Transform t = s.transform;
            Set(s, "Header", t.Find("Header").GetComponent<TextMeshProUGUI>());
            foreach (string f in new[] { "DescriptionHeader", "UpgradePoints", "AugmentsHeader", "AugmentsText" })
                Set(s, f, Tmp(t, f));
            Set(s, "RosterCard", RosterCard("Card", t).GetComponent<GuildMemberRosterCard>());
            Set(s, "SelectedSkillArt", Ability(t, "SelectedAbility"));
            Set(s, "CurrentSkillUi", AbilityTooltip(t));
            Set(s, "AbilityUpgradeScreenPrefab", Prefab(AbilityUpgrades));
            TextMeshProUGUI passive = Tmp(t, "Passive");
            passive.gameObject.AddComponent<UiElementWithTooltip>();
            Set(s, "Passive", passive);
            var icons = new AbilityIcon[6];
            for (int i = 0; i < icons.Length; i++) icons[i] = Ability(t, "Ability" + (i + 1));
            Set(s, "Icons", icons);
            GameObject change = Go("ChangeCharacter", t, true);
            Button(change.transform, "Previous", s, nameof(GuildManagementAbilityScreen.OnPrevCharacter));
            Button(change.transform, "Next", s, nameof(GuildManagementAbilityScreen.OnNextCharacter));
            Set(s, "ChangeCharacterContainer", change);
            Button(t, "Details", s, nameof(GuildManagementAbilityScreen.OnDetailsTab));
            Button(t, "Gear", s, nameof(GuildManagementAbilityScreen.OnGearTab));
            Button(t, "Close", s, nameof(BaseGuildManagementScreen.CloseButtonCallback));
            return s.gameObject;
        }

        /// <summary>An ability's icon: its art, the locked and can-be-unlocked marks, the in-use mark and its kind.</summary>
        static AbilityIcon Ability(Transform parent, string name)
        {
            AbilityIcon icon = Go(name, parent, true).AddComponent<AbilityIcon>();
            icon.Art = Image(icon.transform, "Art");
            icon.Locked = Image(icon.transform, "Locked");
            icon.UnLockedable = Image(icon.transform, "Unlockable");
            icon.IsEquippedObject = Image(icon.transform, "Equipped").gameObject;
            icon.OffensiveImage = Image(icon.transform, "Offensive").gameObject;
            icon.SupportImage = Image(icon.transform, "Support").gameObject;
            return icon;
        }

        /// <summary>An ability's description: name, rank, text, charges, range, casting time and power, each value and
        /// icon with its tooltip, its damage type's icon, and the divider.</summary>
        static AbilityToolTipUi AbilityTooltip(Transform parent)
        {
            GameObject g = Go("AbilityTooltip", parent, true);
            g.AddComponent<VerticalLayoutGroup>();
            AbilityToolTipUi tip = g.AddComponent<AbilityToolTipUi>();
            tip.NameText = Tmp(g.transform, "Name");
            tip.RankText = Tmp(g.transform, "Rank");
            tip.DescriptionText = Tmp(g.transform, "Description");
            tip.Icon = Tmp(g.transform, "DamageType");
            tip.CostValue = Tmp(g.transform, "Charges");
            tip.RangeValue = Tmp(g.transform, "Range");
            tip.CastTimeValue = Tmp(g.transform, "CastTime");
            tip.AttackPowerValue = Tmp(g.transform, "Power");
            tip.ChargesIcon = Image(g.transform, "ChargesIcon");
            tip.RangeIcon = Image(g.transform, "RangeIcon");
            tip.CastTimeIcon = Image(g.transform, "CastTimeIcon");
            tip.DamageIcon = Image(g.transform, "PowerIcon");
            foreach (Component c in new Component[] { tip.CostValue, tip.RangeValue, tip.CastTimeValue, tip.AttackPowerValue,
                tip.ChargesIcon, tip.RangeIcon, tip.CastTimeIcon, tip.DamageIcon })
                c.gameObject.AddComponent<UiElementWithTooltip>();
            tip.HexPreviewAnimator = Go("HexPreview", g.transform, true).AddComponent<Animator>();
            tip.Divider = (RectTransform)Image(g.transform, "Divider").transform;
            Set(tip, "mRectTransform", (RectTransform)g.transform);
            tip.MouseOverObject = Go("(none)", g.transform, true);   // no skill-bar slot here: left empty, as the code then reads it
            tip.MouseOverObject.SetActive(false);
            return tip;
        }

        /// <summary>The company-management window (key G): the tab buttons and the views the tab screens open in.</summary>
        static GameObject BuildGuildManagementUi()
        {
            GameObject g = Go("GuildManagementUi", null, true);
            GuildManagementUi ui = g.AddComponent<GuildManagementUi>();
            Transform t = g.transform;
            ui.Views = Go("Views", t, true).transform;
            ui.CurrentSelection = Image(t, "CurrentSelection").rectTransform;
            ui.RosterButton = Tab(t, "Roster", ui, nameof(GuildManagementUi.OnRoster));
            ui.StorageButton = Tab(t, "Storage", ui, nameof(GuildManagementUi.OnStorage));
            ui.ReputationButton = Tab(t, "Reputation", ui, nameof(GuildManagementUi.OnReputation));
            ui.CouncilButton = Tab(t, "Council", ui, nameof(GuildManagementUi.OnCouncil));
            ui.UpgradesButton = Tab(t, "Upgrades", ui, nameof(GuildManagementUi.OnUpgrades));
            ui.HistoryButton = Tab(t, "History", ui, nameof(GuildManagementUi.OnHistory));
            Button(t, "Close", ui, nameof(GuildManagementUi.OnClose));

            GuildManagementRoster roster = Screen<GuildManagementRoster>("RosterScreen", ui);
            Set(ui, "RosterScreenPrefab", roster.gameObject);
            Set(roster, "Tsr", List(roster.transform, "RosterList"));
            Set(roster, "TopHint", Hint(roster.transform, "TopHint"));
            Set(roster, "RosterCardPrefab", RosterCard("RosterCard"));
            Set(roster, "RosterDetailsScreenPrefab", Prefab(RosterDetails));
            GuildManagementStorageScreen storage = Screen<GuildManagementStorageScreen>("StorageScreen", ui);
            Set(ui, "GuildStorageScreenPrefab", storage.gameObject);
            Set(storage, "ItemsScrollRect", List(storage.transform, "Items"));
            Set(storage, "ListItemPrefab", ItemSlot<EquipScreenItemGraphic>("Item", null).gameObject);
            Set(storage, "SortHint", Hint(storage.transform, "SortHint"));
            TextWithTooltip filter = Go("FilterName", storage.transform, true).AddComponent<TextWithTooltip>();
            filter.Text = filter.gameObject.AddComponent<TextMeshProUGUI>();
            Set(storage, "FilterName", filter);
            Set(storage, "ItemDescriptionComponent", ItemDetails(storage.transform));
            Set(storage, "RepairPrefab", RepairScreen());
            foreach (string f in new[] { "All", "Weapons", "Armor", "Accessories", "Resources", "Other" })
                Button(storage.transform, f, storage, "OnFilter" + f);
            Set(ui, "GuildReputationScreenPrefab", Reputation(Screen<GuildReputationScreen>("ReputationScreen", ui)));
            Set(ui, "CouncilScreenPrefab", Screen<GuildManagementCouncil>("CouncilScreen", ui).gameObject);
            Set(ui, "HistoryScreenPrefab", History(Screen<GuildHistoryScreen>("HistoryScreen", ui)));
            Set(ui, "GuildPerkUpgradeScreenPrefab", Upgrades(Screen<GuildPerkUpgradeScreen>("UpgradesScreen", ui)));
            return g;
        }

        /// <summary>A member's page: the card, the buttons to the contract, affinity, gear, abilities and mentor
        /// screens, and the lists of traits, ailments and history.</summary>
        static GameObject BuildRosterDetails()
        {
            GuildManagementRosterDetails d = Screen<GuildManagementRosterDetails>("RosterDetails", null);
            Transform t = d.transform;
            GuildMemberRosterCard card = RosterCard("Card", t).GetComponent<GuildMemberRosterCard>();
            Set(d, "RosterCard", card);
            TioScrollRect buttons = List(t, "Buttons");
            Set(d, "ButtonsScrollRect", buttons);
            Set(d, "ContractButton", Button(buttons.content, "Contract", d, nameof(GuildManagementRosterDetails.OnContractButton)).gameObject);
            Set(d, "AffinityButton", Button(buttons.content, "Affinity", d, nameof(GuildManagementRosterDetails.OnAffinity)).gameObject);
            Button(buttons.content, "Gear", d, nameof(GuildManagementRosterDetails.OnGearTab));
            Button(buttons.content, "Abilities", d, nameof(GuildManagementRosterDetails.OnAbilitiesTab));
            Button(buttons.content, "Mentor", d, nameof(GuildManagementRosterDetails.OnShowMentorshipScreen));
            Button(t, "Close", d, nameof(BaseGuildManagementScreen.CloseButtonCallback));
            Set(d, "MentorScreenPrefab", Prefab(MentorSelector));
            foreach (string f in new[] { "TraitsScrollRect", "AilmentsScrollRect", "HistoryRect" })
                Set(d, f, List(t, f));
            // the six core attributes are the items of the attributes list (SetCharacter hands them the character)
            TioScrollRect attributes = List(t, "AttributesScrollRect");
            Set(d, "AttributesScrollRect", attributes);
            foreach (string f in new[] { "Physique", "Finesse", "Toughness", "Conviction", "Insight", "Mind" })
                Set(d, f, Attribute<AttributeListItem>(attributes.content, f));
            foreach (string f in new[] { "HP", "Pwr", "Morale", "CritChance", "CritDmg", "Acc", "Def", "Perception", "Evasion", "Speed", "Move", "Sprint" })
                Set(d, f, Attribute<AttributeListItem>(t, f));
            return d.gameObject;
        }

        /// <summary>A member's gear: the card, the four equipped slots and the stash items that member can wear.</summary>
        static GameObject BuildRosterGear()
        {
            GuildManagementRosterGear s = Screen<GuildManagementRosterGear>("RosterGear", null);
            Transform t = s.transform;
            Set(s, "RosterCard", RosterCard("Card", t).GetComponent<GuildMemberRosterCard>());
            Set(s, "ItemsScrollRect", List(t, "Items"));
            Set(s, "ListItemPrefab", ItemSlot<EquipScreenItemGraphic>("Item", null).gameObject);
            foreach (string f in new[] { "CurWeaponItem", "CurArmorItem", "CurOffhandItem", "CurOtherItem" })
                Set(s, f, ItemSlot<EquipScreenItemGraphic>(f, t));
            Set(s, "ItemDetails", ItemDetails(t));
            Set(s, "RepairPrefab", RepairScreen());
            Button(t, "Details", s, nameof(GuildManagementRosterGear.OnDetailsTab));
            Button(t, "Abilities", s, nameof(GuildManagementRosterGear.OnAbilitiesTab));
            Button(t, "Repair", s, nameof(GuildManagementRosterGear.OnRepairButtonClicked));
            Button(t, "Close", s, nameof(BaseGuildManagementScreen.CloseButtonCallback));
            return s.gameObject;
        }

        /// <summary>The level-up window (tag LevelUpScreen): the six core attributes, each with its add and undo
        /// buttons, the class's six abilities, and Close.</summary>
        static GameObject BuildLevelUpScreen()
        {
            GameObject g = Go("LevelUpScreen", null, true, "LevelUpScreen");
            LevelUpScreen s = g.AddComponent<LevelUpScreen>();
            TioScrollRect attributes = List(g.transform, "Attributes");
            Set(s, "AttributesScrollRect", attributes);
            foreach (string stat in new[] { "STR", "DEX", "CON", "CHA", "WIS", "INT" })
            {
                LevelUpAttributeListItem item = Attribute<LevelUpAttributeListItem>(attributes.content, stat);
                Button(item.transform, "Add", item, nameof(LevelUpAttributeListItem.OnAddPointButton));
                Set(item, "UndoButton", Button(item.transform, "Undo", item, nameof(LevelUpAttributeListItem.OnUndo)));
            }
            foreach (string f in new[] { "HPItem", "SpiritItem", "AtkItem", "CritChanceItem", "CritDamageItem", "AccItem", "DefItem", "EvaItem", "SpdItem", "MovItem", "PerceptionItem" })
                Set(s, f, Attribute<AttributeListItem>(g.transform, f));
            Set(s, "Portrait", Portrait(g.transform));
            Set(s, "XpMeter", Meter(g.transform, "XpMeter"));
            var icons = new AbilityIcon[6];
            for (int i = 0; i < icons.Length; i++)
                icons[i] = Go("Ability" + (i + 1), g.transform, true).AddComponent<AbilityIcon>();
            Set(s, "Icons", icons);
            s.CloseButtonGameObject = Button(g.transform, "Close", s, nameof(LevelUpScreen.CloseButton)).gameObject;
            s.AbilityUpgradeScreenPrefab = Prefab(AbilityUpgrades);
            return g;
        }

        /// <summary>A contract talk with a recruit or a member whose contract ends: the card, what they say, the offers
        /// (dialogue choices, keys 1-5) and Close once it is settled.</summary>
        static GameObject BuildContractNegotiations()
        {
            GameObject g = Go("ContractNegotiationsScreen", null, true);
            ContractNegotiationsScreen s = g.AddComponent<ContractNegotiationsScreen>();
            Set(s, "ListItemPrefab", Prefab("Prefabs/UI/Dialogue/ScriptedEvents/ScriptedEventTextChoice.prefab"));
            Set(s, "Tsr", List(g.transform, "Offers"));
            Set(s, "RosterCard", RosterCard("Card", g.transform).GetComponent<GuildMemberRosterCard>());
            Set(s, "CloseButton", Button(g.transform, "Close", s, nameof(ContractNegotiationsScreen.OnCloseButtonPressed)));
            Set(s, "RosterDetailsScreenPrefab", Prefab(RosterDetails));
            return g;
        }

        /// <summary>The mentor choice: the members able to teach (one item each; a click shows that member, Enter
        /// confirms), and End Mentorship when the member already has a mentor.</summary>
        static GameObject BuildMentorSelector()
        {
            GameObject g = Go("GuildMentorSelectorScreen", null, true);
            GuildMentorSelectorScreen s = g.AddComponent<GuildMentorSelectorScreen>();
            Set(s, "ScrollRect", List(g.transform, "Members"));
            GameObject item = Go("MentorCandidate", null, true);
            GuildMentorMemberListItem m = item.AddComponent<GuildMentorMemberListItem>();
            Set(m, "Name", Tmp(item.transform, "Name"));
            Set(m, "BG", Image(item.transform, "BG").gameObject);
            m.RT = (RectTransform)item.transform;
            Set(s, "ListItemPrefab", item);
            Set(s, "EndMentorshipButton", Button(g.transform, "EndMentorship", s, nameof(GuildMentorSelectorScreen.OnEndMentorshipButton)));
            Set(s, "Level", Level(g.transform));
            Set(s, "Portrait", Portrait(g.transform));
            return g;
        }

        /// <summary>The tavern's recruit (TownInnScreen.ListItemPrefab, job G4): name, class and age, level, yearly fee,
        /// and the details button; a click on it opens the contract talk.</summary>
        internal static GameObject Recruits(GameObject inn)
        {
            GameObject g = Go("Recruit", null, true);
            RecruitCompactListItem r = g.AddComponent<RecruitCompactListItem>();
            Set(r, "Name", Tmp(g.transform, "Name"));
            Set(r, "ExtraInfo", Tmp(g.transform, "ExtraInfo"));
            TextWithTooltip cost = Go("Cost", g.transform, true).AddComponent<TextWithTooltip>();
            cost.Text = Tmp(cost.transform, "Text");
            Set(r, "Cost", cost);
            Set(r, "Level", Level(g.transform));
            Set(r, "Portrait", Portrait(g.transform));
            Set(r, "Details", Button(g.transform, "RosterDetailsButton", r, nameof(RecruitCompactListItem.GetAdditionalInfo)).gameObject.AddComponent<UiElementWithTooltip>());
            r.RT = (RectTransform)g.transform;
            Widgets(r);   // its portrait
            Set(inn.GetComponent<TownInnScreen>(), "ListItemPrefab", r);
            return inn;
        }

        /// <summary>An ability's upgrade tree: the ability, its twelve upgrades (Tier0_0 … Tier3_1, a click unlocks one),
        /// Apply, Undo, Revert All and Close.</summary>
        static GameObject BuildAbilityUpgrades()
        {
            GameObject g = Go("GuildCharacterAbilityUpgradesScreen", null, true);
            GuildCharacterAbilityUpgradesScreen s = g.AddComponent<GuildCharacterAbilityUpgradesScreen>();
            AbilityIcon icon = Go("AbilityIcon", g.transform, true).AddComponent<AbilityIcon>();
            Set(s, "AbilityIcon", icon);
            foreach (string tier in new[] { "0_0", "0_1", "1_0", "1_1", "1_2", "1_3", "2_0", "2_1", "2_2", "2_3", "3_0", "3_1" })
            {
                AbilityUpgradeScreenItem item = Go("Tier" + tier, g.transform, true).AddComponent<AbilityUpgradeScreenItem>();
                Set(s, "Tier" + tier, item);
            }
            Set(s, "ApplyButton", Button(g.transform, "Apply", s, nameof(GuildCharacterAbilityUpgradesScreen.OnApplyButton)).gameObject);
            Set(s, "UndoButton", Button(g.transform, "Undo", s, nameof(GuildCharacterAbilityUpgradesScreen.OnUndoButton)).gameObject);
            Set(s, "RevertAllButton", Button(g.transform, "RevertAll", s, nameof(GuildCharacterAbilityUpgradesScreen.RevertAll)).gameObject);
            Button(g.transform, "Close", s, nameof(GuildCharacterAbilityUpgradesScreen.OnClose));
            return g;
        }

        /// <summary>The repair window: the item, the materials and scrap to spend (selectors), Repair and Close.</summary>
        static GameObject RepairScreen()
        {
            GameObject g = Go("RepairItemScreen", null, true);
            RepairItemScreen r = g.AddComponent<RepairItemScreen>();
            Set(r, "RepairButton", Button(g.transform, "Repair", r, nameof(RepairItemScreen.OnApply)));
            Set(r, "MatSelector", Selector(g.transform, "MatSelector"));
            Set(r, "ScrapSelector", Selector(g.transform, "ScrapSelector"));
            foreach (string f in new[] { "ItemGraphic", "RepairMat", "ScrapItem" })
                Set(r, f, ItemSlot<InvItemGraphic>(f, g.transform));
            Button(g.transform, "Close", r, nameof(RepairItemScreen.OnClose));
            return g;
        }

        /// <summary>The item's tooltip shown while the pointer is over its slot: its panel, texts, the repair hints
        /// (on the panel: SetItem sets their text while the repair materials' container is still hidden) and that container.</summary>
        static GameObject BuildItemHover()
        {
            GameObject g = Go("ItemDescriptionCondensedHover", null, true);
            ItemDescriptionCondensedHover h = g.AddComponent<ItemDescriptionCondensedHover>();
            Transform panel = Go("Panel", g.transform, true).transform;
            h.RepairContainer = Go("RepairContainer", panel, true);
            h.RepairHint = Hint(panel, "RepairHint");
            h.AltRepairHint = Hint(panel, "AltRepairHint");
            GameObject item = Go("Item", panel, true);
            InvItemGraphic slot = item.AddComponent<InvItemGraphic>();
            Set(slot, "Icon", Image(item.transform, "Icon"));
            Set(slot, "Count", Tmp(item.transform, "Count"));
            slot.BrokenIcon = Image(item.transform, "BrokenIcon").gameObject;
            Set(h, "ItemGraphic", slot);
            return g;
        }

        /// <summary>The description of the item under the pointer, with its slot and repair button.</summary>
        static ItemDescriptionDetailsComponent ItemDetails(Transform parent)
        {
            GameObject g = Go("ItemDetails", parent, true);
            ItemDescriptionDetailsComponent d = g.AddComponent<ItemDescriptionDetailsComponent>();
            d.ItemGraphic = ItemSlot<InvItemGraphic>("Item", g.transform);
            return d;
        }

        /// <summary>An item's slot: its icon, count, rarity frames and broken mark.</summary>
        internal static T ItemSlot<T>(string name, Transform parent) where T : InvItemGraphic
        {
            GameObject g = Go(name, parent, true);
            g.AddComponent<CanvasGroup>();
            T slot = g.AddComponent<T>();
            Set(slot, "Icon", Image(g.transform, "Icon"));
            Set(slot, "Count", Tmp(g.transform, "Count"));
            slot.BrokenIcon = Image(g.transform, "BrokenIcon").gameObject;
            foreach (string f in new[] { "RarityCommon", "RarityRare", "RarityEpic", "RarityLegendary", "RarityMasterwork" })
                Set(slot, f, Go(f, g.transform, true));
            slot.RT = (RectTransform)g.transform;
            slot.TooltipPrefab = Prefab(ItemHover);
            return slot;
        }

        /// <summary>A line of a member's attributes: its name, value and bonus, with their tooltips.</summary>
        static T Attribute<T>(Transform parent, string name) where T : SimpleListItem
        {
            GameObject g = Go(name, parent, true);
            T item = g.AddComponent<T>();
            Set(item, "Text", Tmp(g.transform, "Text"));
            Set(item, "Value", Tmp(g.transform, "Value"));
            if (item is AttributeListItem)
            {
                Set(item, "Bonus", Tmp(g.transform, "Bonus"));
                foreach (string f in new[] { "Tooltip", "LabelTooltip", "IconTooltip" })
                    Set(item, f, Go(f, g.transform, true).AddComponent<UiElementWithTooltip>());
            }
            else
                foreach (string f in new[] { "Tooltip1", "Tooltip2" })
                    Set(item, f, Go(f, g.transform, true).AddComponent<UiElementWithTooltip>());
            item.RT = (RectTransform)g.transform;
            return item;
        }

        /// <summary>A meter (XP): its text, the bar and its fill.</summary>
        internal static TioMeter Meter(Transform parent, string name)
        {
            TioMeter m = Go(name, parent, true).AddComponent<TioMeter>();
            Set(m, "Text", Tmp(m.transform, "Text"));
            foreach (string f in new[] { "Fill", "Rect", "FillAnim" }) Set(m, f, Go(f, m.transform, true).transform);
            return m;
        }

        static CharacterLevelObject Level(Transform parent)
        {
            CharacterLevelObject level = Go("Level", parent, true).AddComponent<CharacterLevelObject>();
            Set(level, "Level", Tmp(level.transform, "Text"));
            return level;
        }

        /// <summary>An inactive object holding a T: a link the saved prefab leaves empty, set by the code later.</summary>
        static T None<T>(Transform parent) where T : Component
        {
            GameObject g = Go("(none)", parent, true);
            g.SetActive(false);
            return g.AddComponent<T>();
        }

        /// <summary>A member's portrait: its image layers, face to apparel.</summary>
        internal static TioPortraits Portrait(Transform parent)
        {
            GameObject g = Go("Portrait", parent, true);
            TioPortraits p = g.AddComponent<TioPortraits>();
            foreach (string f in new[] { "Background", "Face", "Aging", "Eyes", "Scars", "Tattoos", "Eyebrows", "Hair", "Apparel", "FacialHair", "ApparelTop" })
                Set(p, f, Image(g.transform, f));
            Set(p, "Group", g.AddComponent<CanvasGroup>());
            return p;
        }

        static GuildMenuButton Tab(Transform parent, string name, GuildManagementUi ui, string method)
        {
            Button b = Button(parent, name, ui, method);
            GameObject g = b.gameObject;
            UnityEngine.Object.DestroyImmediate(b);
            return g.AddComponent<GuildMenuButton>();
        }

        /// <summary>A tab screen: its own object with the screen and its hint tabs (Q, E); its link to the window is the
        /// one its OnEnable finds (GetComponentInParent).</summary>
        static T Screen<T>(string name, GuildManagementUi ui) where T : BaseGuildManagementScreen
        {
            GameObject g = Go(name, null, true);
            T s = g.AddComponent<T>();
            s.GuildManagementUiScreen = ui;
            Tmp(g.transform, "Header");
            GameObject tabs = Go("Tabs", g.transform, true);
            TioTabs tt = tabs.AddComponent<TioTabs>();
            Set(tt, "LeftHint", Hint(tabs.transform, "PrevTab"));
            Set(tt, "RightHint", Hint(tabs.transform, "NextTab"));
            Set(s, "Tabs", tt);
            return s;
        }

        /// <summary>A scrolling list (TioScrollRect) with its viewport and its content, where the list's items go.</summary>
        static TioScrollRect List(Transform parent, string name)
        {
            GameObject g = Go(name, parent, true);
            TioScrollRect sr = g.AddComponent<TioScrollRect>();
            sr.viewport = (RectTransform)Go("Viewport", g.transform, true).transform;
            sr.content = (RectTransform)Go("Content", sr.viewport, true).transform;
            return sr;
        }

        /// <summary>An input hint: the key's icon, and the key's name when there is no icon.</summary>
        internal static UiHintObject Hint(Transform parent, string name)
        {
            GameObject g = Go(name, parent, true);
            UiHintObject h = g.AddComponent<UiHintObject>();
            g.AddComponent<LayoutElement>();
            h.Image = Image(g.transform, "Icon");
            Tmp(g.transform, "Text");
            h.Fallback = Tmp(g.transform, "Key");
            return h;
        }

        /// <summary>A member's card in the roster: name, class and age, availability, salary and loyalty, level.</summary>
        static GameObject RosterCard(string name, Transform parent = null)
        {
            GameObject g = Go(name, parent, true);
            GuildMemberRosterCard card = g.AddComponent<GuildMemberRosterCard>();
            foreach (string f in new[] { "Name", "ExtraInfo", "Available", "Injuries", "CostAndLoyalty", "ClassIcon" })
                Set(card, f, Tmp(g.transform, f));
            card.transform.Find("CostAndLoyalty").gameObject.AddComponent<UiElementWithTooltip>();
            card.transform.Find("Available").gameObject.AddComponent<LinkText>();   // the injuries' icons, hovered
            Set(card, "InjuriesLinkText", card.transform.Find("Injuries").gameObject.AddComponent<LinkText>());
            Set(card, "XpMeter", Meter(g.transform, "XpMeter"));
            Set(card, "Portrait", Portrait(g.transform));
            Set(card, "LevelUpIcon", Image(g.transform, "LevelUpIcon").gameObject.AddComponent<PlayerStatsUiLevelUpIcon>());
            Set(card, "EditButton", Button(g.transform, "Edit", card, nameof(GuildMemberRosterCard.OnEditButton)));
            card.RT = (RectTransform)g.transform;
            return g;
        }
    }
}
