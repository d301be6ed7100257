/*
 * Keeps a dungeon time meter. Actions add pips, and each time the meter fills, the party loses
 * spirit and gains a random time modifier, shown first in a popup and then as an icon. AdvanceTime
 * turns an action into a pip count, and SetTimer starts AnimateTime. AnimateTime waits for any
 * earlier fill animation, fills the mask, rolls the meter over at most once per call and only then
 * commits CurrentTime. The popup is handed this component; AnimateInNewTimeMod flies the mod's
 * icon into IconsContainer, and DoTimeModEffects applies the mod's one-off effect and ends the
 * popup-blocking state. SaveData and LoadData must use the same field order.
 */
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DungeonTime: MonoBehaviour
{
    /// <summary>
    /// Counts mods granted by meter rollovers; AnimateTime raises it in step with NumRotations,
    /// which is why LoadData restores both from this one saved value.
    /// </summary>
    private int NextModIndex;
    /// <summary>
    /// Full meters completed; displayed as a Roman numeral of this value plus one.
    /// </summary>
    private int NumRotations;
    /// <summary>
    /// Pips needed to fill the meter once; Awake replaces the inspector value with the difficulty
    /// setting, and each LOST_TIME mod lowers it by one.
    /// </summary>
    public int NumPipsPerMod = 20;
    /// <summary>
    /// Running total of every pip added in AnimateTime; JustRested leaves it untouched and resets
    /// only CurrentTime and the meter.
    /// </summary>
    public int NumPipsSinceLastCamp;
    /// <summary>
    /// AnimateTime commits this only at the end of its animation, so it still holds the old value
    /// while a fill is playing.
    /// </summary>
    public int CurrentTime { get; private set; }
    [SerializeField]
    private CanvasGroup CanvasGroup;
    [SerializeField]
    private Transform IconsContainer;
    [SerializeField]
    private TextMeshProUGUI RotationsText;
    [SerializeField]
    private TextMeshProUGUI PipsText;
    [SerializeField]
    private Image MeterMask;
    [SerializeField]
    private UiElementWithTooltip Tooltip;
    public bool IsAnimating { get { return this.AnimatingTimePips; } }
    private bool AnimatingTimePips;
    /// <summary>
    /// Set when a mod popup is created and cleared a frame after DoTimeModEffects finishes;
    /// IsBlockingInput reports it.
    /// </summary>
    private bool TimeModPopupShowing;
    /// <summary>
    /// A granted mod is added here before its icon exists, so RT stays null until
    /// _animateInNewTimeMod sets it; SignalModIsRemoved keeps entries in the list with Active
    /// false.
    /// </summary>
    public List<TimePartyModifierCached> ActiveTimeMods = new List<TimePartyModifierCached>();
    public NewTimeModPop TimeModPopup;

    /// <summary>
    /// Starts hidden with an empty meter, and takes pips-per-mod from the difficulty options before
    /// the first text update.
    /// </summary>
    public void Awake()
    {
        this.CanvasGroup.alpha = 0f;
        this.CurrentTime = 0;
        this.NumPipsSinceLastCamp = 0;
        this.NumRotations = 0;
        this.MeterMask.fillAmount = 0f;
        this.NumPipsPerMod = SystemsManager.Instance.DifficultyOptions.TimeModFrequency;
        this.Tooltip.SetTooltip(LocalizationManager.GetTranslation("tio_tooltipTimeMeterDesc", true, 0, true, false, null, null));
        this.UpdateText();
    }

    /// <summary>
    /// Empties the current meter after a rest; NumRotations, NextModIndex and NumPipsSinceLastCamp
    /// keep their values.
    /// </summary>
    public void JustRested()
    {
        this.CurrentTime = 0;
        this.MeterMask.fillAmount = 0f;
        this.UpdateText();
    }

    /// <summary>
    /// Hides the meter at once and stops it catching clicks during combat.
    /// </summary>
    public void OnCombatStart()
    {
        this.CanvasGroup.alpha = 0f;
        this.CanvasGroup.blocksRaycasts = false;
        this.CanvasGroup.interactable = false;
    }

    public void OnCombatEnd()
    {
        this.CanvasGroup.alpha = 1f;
        this.CanvasGroup.blocksRaycasts = true;
        this.CanvasGroup.interactable = true;
    }

    private void UpdateText()
    {
        // NumRotations counts completed meters, so the first meter shows I; from 15 rollovers on,
        // the label shows *.
        this.RotationsText.SetText(this.ConvertToRomanNumeral(this.NumRotations + 1));
        this.PipsText.SetText(this.CurrentTime.ToString() + "/" + this.NumPipsPerMod);
    }

    public void SetVisible(bool vis)
    {
        // Outside a dungeon the meter is faded out whatever the caller asked.
        if (TioDungeons.Instance.NotInADungeon)
        {
            vis = false;
        }
        // Raycast blocking switches at once while the alpha fades over one second, so a meter that
        // is fading out already lets clicks through.
        this.CanvasGroup.blocksRaycasts = vis;
        base.StartCoroutine(this.AnimateAlpha(vis));
    }

    private IEnumerator AnimateAlpha(bool vis)
    {
        TinyTween.FloatTween animation = new TinyTween.FloatTween();
        // Fades from the current alpha, so a new fade continues from wherever the last one left
        // the group.
        animation.Start(this.CanvasGroup.alpha, vis ? 1 : 0, 1f, TinyTween.ScaleFuncs.Linear);
        while (animation.State == TinyTween.TweenState.Running)
        {
            animation.Update(Time.deltaTime);
            this.CanvasGroup.alpha = animation.CurrentValue;
            yield return 0;
        }
        yield break;
    }

    public void AdvanceTime(TimeActionEnum action)
    {
        this.AdvanceTime(action, 1f);
    }

    public void AdvanceTime(TimeActionEnum action, float modifier)
    {
        int num = 0;
        switch (action)
        {
            case TimeActionEnum.MoveTile:
                // HUNGER drains 2 spirit from each living party member per tile moved; the
                // HasTimeMod check also plays the icon's Extra animation.
                if (this.HasTimeMod(TimePartyModEnum.HUNGER))
                {
                    foreach (BaseClass character in PartyManager.Instance.GetCurrentAliveParty(false, true))
                    {
                        character.ModifySpirit(-2, false);
                    }
                }
                // Each action costs one pip scaled by modifier and rounded, so the default
                // modifier of 1 adds 1 pip.
                num += Utility.RoundToInt(1f * modifier);
                break;
            case TimeActionEnum.Combat:
                num += Utility.RoundToInt(1f * modifier);
                break;
            case TimeActionEnum.Search:
                num += Utility.RoundToInt(1f * modifier);
                break;
            case TimeActionEnum.Trap:
                num += Utility.RoundToInt(1f * modifier);
                break;
            case TimeActionEnum.Scouting:
                num += Utility.RoundToInt(1f * modifier);
                break;
            case TimeActionEnum.Event:
                num += Utility.RoundToInt(1f * modifier);
                break;
            case TimeActionEnum.ForceToNextMod:
                // Adds exactly the pips left on the meter, e.g. 20 - 13 = 7, so the fill reaches 1
                // and a mod is granted with nothing carried over.
                num = this.NumPipsPerMod - this.CurrentTime;
                break;
        }
        this.SetTimer(num);
    }

    public static int GetTimeByAmount(int amount)
    {
        return amount;
    }

    /// <summary>
    /// Adds amount pips as an Event: the amount becomes the modifier on the one-pip Event cost, so
    /// 4 adds 4 pips.
    /// </summary>
    public void AdvanceTimeByAmount(int amount)
    {
        int modifier = DungeonTime.GetTimeByAmount(amount);
        this.AdvanceTime(TimeActionEnum.Event, (float)modifier);
    }

    /// <summary>
    /// Covers 1 to 15 only; any other value, including 0 and negatives, yields *.
    /// </summary>
    private string ConvertToRomanNumeral(int num)
    {
        if (num == 1)
        {
            return "I";
        }
        if (num == 2)
        {
            return "II";
        }
        if (num == 3)
        {
            return "III";
        }
        if (num == 4)
        {
            return "IV";
        }
        if (num == 5)
        {
            return "V";
        }
        if (num == 6)
        {
            return "VI";
        }
        if (num == 7)
        {
            return "VII";
        }
        if (num == 8)
        {
            return "VIII";
        }
        if (num == 9)
        {
            return "IX";
        }
        if (num == 10)
        {
            return "X";
        }
        if (num == 11)
        {
            return "XI";
        }
        if (num == 12)
        {
            return "XII";
        }
        if (num == 13)
        {
            return "XIII";
        }
        if (num == 14)
        {
            return "XIV";
        }
        if (num == 15)
        {
            return "XV";
        }
        return "*";
    }

    /// <summary>
    /// Input stays blocked while a mod popup is referenced or showing, or while the camera is
    /// running an effect or zooming.
    /// </summary>
    public bool IsBlockingInput()
    {
        CameraEffects effects = CameraAnimManager.Instance.Effects;
        return this.TimeModPopup != null || effects.AreWeDoingEffect() || effects.IsZooming || this.TimeModPopupShowing;
    }

    /// <summary>
    /// Each call starts its own coroutine; the wait loop in AnimateTime runs them one at a time, so
    /// their pips add up rather than overwrite each other.
    /// </summary>
    public void SetTimer(int timeToAdd)
    {
        base.StartCoroutine(this.AnimateTime(timeToAdd));
    }

    private IEnumerator AnimateTime(int timeToAdd)
    {
        // Waiting before CurrentTime is read makes a queued call build on the value the previous
        // animation committed.
        while (this.AnimatingTimePips)
        {
            yield return 0;
        }
        int targetTime = this.CurrentTime + timeToAdd;
        this.NumPipsSinceLastCamp += timeToAdd;
        this.AnimatingTimePips = true;
        // Target fill as a fraction of the meter; 1 or more means this call completes the meter.
        float target = (float)targetTime / (float)this.NumPipsPerMod;
        // Caps the text at full while overflowing, so it shows 20/20 rather than 21/20.
        if ((double)target >= 1.0)
            PipsText.SetText(NumPipsPerMod + "/" + NumPipsPerMod);
        else
            UpdateText();
        float newAmount = MeterMask.fillAmount;
        // Fills at 0.4 of the meter per second, so a full meter takes 2.5 s. When target is below
        // 1, the loop stops just past target, and the fill is snapped back to target afterwards.
        while ((double)MeterMask.fillAmount <= (double)target)
        {
            newAmount += 0.4f * Time.deltaTime;
            MeterMask.fillAmount = newAmount;
            // Rollover: wait, grant the next mod, wait, then restart the meter with the overflow.
            // With 20 pips, CurrentTime 18 plus 3 gives targetTime 21 and target 1.05; after the
            // rollover target is 0.05 and targetTime is 1, so the meter ends at 1/20.
            if ((double)MeterMask.fillAmount >= 1.0)
            {
                yield return new WaitForSeconds(1f);
                DungeonTime dungeonTime = this;
                int index = NextModIndex;
                dungeonTime.NextModIndex = index + 1;
                GiveTimeMod(index);
                yield return new WaitForSeconds(1f);
                ++this.NumRotations;
                MeterMask.fillAmount = 0f;
                newAmount = 0f;
                --target;
                targetTime -= NumPipsPerMod;
                UpdateText();
                // The loop stops after one rollover, so a single call grants at most one mod
                // however many pips it adds.
                break;
            }
            yield return null;
        }
        // Snaps the fill to the exact target and commits the time before releasing the animation
        // lock.
        MeterMask.fillAmount = target;
        PipsText.SetText(targetTime + "/" + NumPipsPerMod);
        CurrentTime = targetTime;
        UpdateText();
        this.AnimatingTimePips = false;
    }

    /// <summary>
    /// Costs each living party member 10 spirit, picks a random mod, opens the unlock popup and
    /// records the mod as active at once; nothing happens outside a dungeon.
    /// </summary>
    public void GiveTimeMod(int index)
    {
        if (!TioDungeons.Instance.NotInADungeon)
        {
            foreach (BaseClass baseClass in PartyManager.Instance.GetCurrentAliveParty(true, true))
                baseClass.ModifySpirit(-10, false);
            this.TimeModPopupShowing = true;
            TimePartyModifierCached mod = DynamicDataManager.Instance.GetRandomTimeMod();
            this.TimeModPopup = UnityEngine.Object.Instantiate<GameObject>(Loader.Instance.LoadAsset("Prefabs/UI/Dungeon/TimeModUnlock.prefab")).GetComponent<NewTimeModPop>();
            this.TimeModPopup.transform.SetAsFirstSibling();
            this.TimeModPopup.SetTimeMod(mod, this, false);
            this.ActiveTimeMods.Add(mod);
        }
    }

    /// <summary>
    /// Grants a chosen mod through the same popup, with no spirit cost and without advancing
    /// NextModIndex or NumRotations.
    /// </summary>
    public void ForceSpecificTimeMod(TimePartyModEnum mod)
    {
        if (!TioDungeons.Instance.NotInADungeon)
        {
            TimePartyModifierCached mod1 = new TimePartyModifierCached()
            {
                ModEnum = mod
            };
            this.TimeModPopupShowing = true;
            this.TimeModPopup = UnityEngine.Object.Instantiate<GameObject>(Loader.Instance.LoadAsset("Prefabs/UI/Dungeon/TimeModUnlock.prefab")).GetComponent<NewTimeModPop>();
            this.TimeModPopup.transform.SetAsFirstSibling();
            this.TimeModPopup.SetTimeMod(mod1, this, false);
            this.ActiveTimeMods.Add(mod1);
        }
    }

    /// <summary>
    /// Plays Extra on every active icon of this mod kind; entries whose icon is not yet placed (RT
    /// null) or has no Animator only log.
    /// </summary>
    public void SignalModWasUsed(TimePartyModEnum mod)
    {
        for (int index = 0; index < this.ActiveTimeMods.Count; ++index)
        {
            if (this.ActiveTimeMods[index].Active && this.ActiveTimeMods[index].ModEnum == mod)
            {
                if (this.ActiveTimeMods[index].RT == null)
                {
                    UnityEngine.Debug.Log(("Tried to signal a time mod was used but RT was null " + mod.ToString()));
                }
                else if (this.ActiveTimeMods[index].RT.TryGetComponent<Animator>(out Animator _))
                {
                    this.ActiveTimeMods[index].RT.GetComponentInChildren<Animator>().SetTrigger("Extra");
                }
                else
                {
                    UnityEngine.Debug.Log(("Tried to signal a time mod was used but Animator was null " + mod.ToString()));
                }
            }
        }
    }

    /// <summary>
    /// Only the first active entry of this kind plays Exit and is deactivated, so with two copies
    /// of the same mod one stays in force; the entry itself is kept in the list.
    /// </summary>
    public void SignalModIsRemoved(TimePartyModEnum mod)
    {
        for (int index = 0; index < this.ActiveTimeMods.Count; ++index)
        {
            if (this.ActiveTimeMods[index].Active && this.ActiveTimeMods[index].ModEnum == mod)
            {
                this.ActiveTimeMods[index].RT.GetComponentInChildren<Animator>().SetTrigger("Exit");
                this.ActiveTimeMods[index].Active = false;
                break;
            }
        }
    }

    public void AnimateInNewTimeMod(Transform newMod, TimePartyModifierCached mod)
    {
        newMod.gameObject.name = "Mod" + (object)this.ActiveTimeMods.Count;
        this.StartCoroutine(this._animateInNewTimeMod(newMod, mod));
    }

    private IEnumerator _animateInNewTimeMod(Transform newMod, TimePartyModifierCached mod)
    {
        // Linking RT here is what lets SignalModWasUsed and SignalModIsRemoved animate this icon.
        mod.RT = newMod.GetComponent<RectTransform>();
        Transform transform = this.IconsContainer;
        // Each icon already in the container pushes the landing spot 72 units further left: with 2
        // icons y is -144, and the icon lands at x -322, y 40.
        float y = (float)-((int)this.IconsContainer.childCount * 72);
        if (transform != null)
        {
            // Reparenting to the container's parent while keeping world position stops the icon
            // jumping during the flight; it joins the container only on arrival.
            newMod.SetParent(transform.parent, true);
            newMod.gameObject.AddComponent<UiElementWithTooltip>().SetTooltip(DynamicDataManager.Instance.GetTimeMod(mod.ModEnum).Name + "\n\n" + mod.PlainText);
            TinyTween.Vector3Tween modPos = new TinyTween.Vector3Tween();
            modPos.Start(newMod.transform.localPosition, Vector3.zero + new Vector3(y - 144f - 34f, 40f, 0.0f), 0.8f, TinyTween.ScaleFuncs.CubicEaseInOut);
            while (modPos.State == TinyTween.TweenState.Running)
            {
                modPos.Update(Time.deltaTime);
                newMod.transform.localPosition = modPos.CurrentValue;
                // Scale peaks at twice the normal size halfway through the flight and returns to
                // normal on arrival; progress 0.25 and 0.75 both give scale 1.5.
                float valThisFrame = modPos.CurrentTime / modPos.Duration;
                float num = 0.0f;
                if ((double)valThisFrame <= 0.5)
                    num = valThisFrame;
                else if ((double)valThisFrame > 0.5)
                    num = 0.5f - (valThisFrame - 0.5f);
                newMod.transform.localScale = new Vector3(1f + num * 2f, 1f + num * 2f, 1f);
                yield return null;
            }
            newMod.SetParent(transform, false);
        }
        // The newest icon goes first in the container, the same order that LoadData rebuilds.
        newMod.SetAsFirstSibling();
        newMod.transform.localScale = Vector3.one;
        // Effects apply only once the icon has landed, and TimeModPopupShowing is cleared after
        // them.
        this.StartCoroutine(this.DoTimeModEffects(mod));
    }

    private IEnumerator DoTimeModEffects(TimePartyModifierCached mod)
    {
        switch (mod.ModEnum)
        {
            // Adds an undead wave to at most one random tile that already holds an encounter whose
            // first battle is not enabled, skipping the current tile.
            case TimePartyModEnum.DEAD_WALK:
                List<TileObject> tileObjectList1 = new List<TileObject>((IEnumerable<TileObject>)TioDungeons.Instance.GetOccupiedTiles());
                Utility.Shuffle<TileObject>((IList<TileObject>)tileObjectList1);
                foreach (TileObject tileObject in tileObjectList1)
                {
                    if (tileObject.battleEncounter.Count > 0 && !tileObject.battleEncounter[0].battleEnabled
                        && tileObject != TioDungeons.Instance.MapManager.CurrentTile.TileObject)
                    {
                        BattleEncounter battleEncounter = new BattleEncounter();
                        battleEncounter.AddEnemyId(EnemyIds.Skeleton, EnemyVariantType.Normal);
                        battleEncounter.AddEnemyId(EnemyIds.RisenGhoul, EnemyVariantType.Normal);
                        battleEncounter.AddEnemyId(EnemyIds.RisenFamiliar, EnemyVariantType.Normal);
                        tileObject.battleEncounter.Add(battleEncounter);
                        break;
                    }
                }
                break;
            case TimePartyModEnum.RANDOM_ENCOUNTER:
                List<TileObject> tileObjectList2 = new List<TileObject>();
                for (int index = 0; index < TioDungeons.Instance.OccupiedTiles.Count; ++index)
                {
                    TileObject occupiedTile = TioDungeons.Instance.OccupiedTiles[index];
                    // Candidates are plain occupied tiles: not the current tile, the entrance or
                    // the exit, with no event, encounter, secret or trap.
                    if (TioDungeons.Instance.MapManager.CurrentTile.TileObject != occupiedTile && !occupiedTile.isEntrance
                        && (occupiedTile.dialogueEventName == "" && occupiedTile.scriptedEventName == "" && occupiedTile.battleEncounter.Count == 0)
                        && occupiedTile.isExit == false && occupiedTile.secret == null && occupiedTile.trap == null)
                        tileObjectList2.Add(occupiedTile);
                }
                // Needs an active quest to pick the enemy group; with no candidate tile or no
                // quest, the mod has no map effect.
                if (tileObjectList2.Count > 0 && QuestEngine.Instance.CurrentlyActiveQuest != null)
                {
                    TileObject tileObject = tileObjectList2[UnityEngine.Random.Range(0, tileObjectList2.Count)];
                    BattleEncounter battleEncounter = new BattleEncounter();
                    battleEncounter.SetEnemies(CombatEncounterManager.Instance.GetEncounter(QuestEngine.Instance.CurrentlyActiveQuest.EnemyCategoryGroup, false).enemies, new List<EnemyVariantType>());
                    tileObject.battleEncounter.Add(battleEncounter);
                    TioDungeonTile mapTile = TioDungeons.Instance.MapManager.GetMapTile(tileObject);
                    // The event icon is shown only on tiles the party has visited or scouted, so
                    // the new fight stays hidden on unseen tiles.
                    if (tileObject.hasPartyVisitedHere || tileObject.wasScouted)
                        mapTile.EventIcon.ShowIcon(tileObject, true);
                }
                break;
            case TimePartyModEnum.LOST_TIME:
                // Each LOST_TIME shortens every later meter by one pip, e.g. 20 to 19; the change
                // persists through NumPipsPerMod in SaveData.
                --this.NumPipsPerMod;
                this.UpdateText();
                break;
            case TimePartyModEnum.DEATH_MARCH:
                // A second DEATH_MARCH is dropped from the list and its icon destroyed, so only
                // one icon stays shown, but its damage below still applies.
                if (this.ActiveTimeMods.FindAll((Predicate<TimePartyModifierCached>)(d => d.ModEnum == TimePartyModEnum.DEATH_MARCH)).Count > 1)
                {
                    this.ActiveTimeMods.Remove(mod);
                    UnityEngine.Object.Destroy((UnityEngine.Object)mod.RT.gameObject);
                }
                foreach (BaseClass character in PartyManager.Instance.GetCurrentAliveParty(false, true))
                {
                    // Each living member loses a fifth of max HP (50 max HP loses 10), and their
                    // stats panel is refreshed.
                    character.ModifyHP(Utility.RoundToInt((float)-character.GetMaxSubStat(CharacterEnums.CharacterSubStats.HP) * 0.2f), false);
                    CombatEngineTIO.Instance.UpdatePlayerStatsUI(character);
                    CombatEngineTIO.Instance.GetPlayerStatsUI(character).OnTakeDamage();
                }
                break;
        }
        // Input unblocks only after the end of the frame.
        yield return new WaitForEndOfFrame();
        this.TimeModPopupShowing = false;
    }

    public bool HasTimeMod(TimePartyModEnum mod)
    {
        // Only active entries count; a hit also plays the icon's Extra animation, so each query
        // doubles as visual feedback.
        bool flag = this.ActiveTimeMods.FirstOrDefault<TimePartyModifierCached>((Func<TimePartyModifierCached, bool>)(d => d.ModEnum == mod && d.Active)) != null;
        if (flag)
            this.SignalModWasUsed(mod);
        return flag;
    }

    public int NumHasTimeMod(TimePartyModEnum mod)
    {
        // Counts stacked active copies of a mod, e.g. two HUNGER entries give 2, with the same
        // animation side effect as HasTimeMod.
        int count = this.ActiveTimeMods.FindAll((Predicate<TimePartyModifierCached>)(d => d.ModEnum == mod && d.Active)).Count;
        if (count > 0)
            this.SignalModWasUsed(mod);
        return count;
    }

    /// <summary>
    /// The field order here must match LoadData exactly; each mod writes its own block between the
    /// count and CurrentTime.
    /// </summary>
    public void SaveData(ES2Writer writer)
    {
        writer.Write<int>(this.NextModIndex);
        writer.Write<int>(this.NumPipsPerMod);
        writer.Write<int>(this.ActiveTimeMods.Count);
        using (List<TimePartyModifierCached>.Enumerator enumerator = this.ActiveTimeMods.GetEnumerator())
        {
            while (enumerator.MoveNext())
                enumerator.Current.SaveData(writer);
        }
        writer.Write<int>(this.CurrentTime);
        writer.Write<int>(this.NumPipsSinceLastCamp);
    }

    public void LoadData(ES2Reader reader)
    {
        this.NextModIndex = reader.Read<int>();
        // Rotations are not saved; they are rebuilt from NextModIndex, since both rise together on
        // each rollover.
        this.NumRotations = this.NextModIndex;
        this.NumPipsPerMod = reader.Read<int>();
        int num = reader.Read<int>();
        // Icons are rebuilt straight into the container without the fly-in and without
        // DoTimeModEffects, so one-off effects are not reapplied on load.
        for (int index = 0; index < num; ++index)
        {
            TimePartyModifierCached mod = new TimePartyModifierCached();
            mod.LoadData(reader);
            this.ActiveTimeMods.Add(mod);
            GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(Loader.Instance.LoadAsset("Prefabs/UI/Dungeon/TimeModIcon/TimeModIcon.prefab"));
            mod.RT = gameObject.GetComponent<RectTransform>();
            gameObject.GetComponent<Image>().enabled = true;
            TimePartyModifier timeMod = DynamicDataManager.Instance.GetTimeMod(mod.ModEnum);
            Sprite sprite = Loader.Instance.LoadSpriteAsset("Art/UI/timeModIcons/" + timeMod.Image + ".png", BundleEnum.UiArt);
            gameObject.transform.GetChild(0).GetComponent<Image>().overrideSprite = sprite;
            gameObject.transform.SetParent(this.IconsContainer);
            gameObject.transform.SetAsFirstSibling();
            gameObject.transform.localScale = Vector3.one;
            gameObject.AddComponent<UiElementWithTooltip>().SetTooltip(DynamicDataManager.Instance.GetTimeMod(mod.ModEnum).Name + "\n\n" + mod.PlainText);
        }
        this.CurrentTime = reader.Read<int>();
        this.NumPipsSinceLastCamp = reader.Read<int>();
        // Restores the meter from the saved time; 5 of 20 pips fills a quarter.
        this.MeterMask.fillAmount = (float)this.CurrentTime / (float)this.NumPipsPerMod;
        this.PipsText.SetText(this.CurrentTime + "/" + this.NumPipsPerMod);
        this.UpdateText();
    }
}
