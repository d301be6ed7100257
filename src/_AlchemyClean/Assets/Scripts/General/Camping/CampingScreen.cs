/*
 * Runs the camp screen in two phases. During setup the player toggles up to two lookouts and picks
 * incense within a point budget. Each change recomputes the remaining points, the effect
 * summaries, the time pips and the disruption text through UpdateIncenseTimeText and
 * UpdateDetailsText. The first press of the begin button ends setup and starts the DoRest
 * coroutine, with a confirmation first if no incense is picked. DoRest may drop a narcoleptic
 * lookout, applies each incense's primary effect to the alive party and its secondary effect to
 * all but the lookouts, then turns the button into a finish button. The second press clears
 * lookout-related time mods, ends the rest and destroys the screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using UnityEngine.Serialization;
using TMPro;
using TIO;
using I2.Loc;

public class CampingScreen : InputHandlerBase
{
    /// <summary>
    /// Kept in selection order, which is also the order DoRest applies effects in; ChooseIncense
    /// toggles entries, so the same incense is never added twice through it.
    /// </summary>
    public List<CampingIncense> IncenseSelected = new List<CampingIncense>();
    /// <summary>
    /// Cleared once the rest starts, after which OnWatchSelected ignores clicks.
    /// </summary>
    public bool InSetupPhase = true;

    public Button BeginCampButton;
    [SerializeField]
    private TioScrollRect LookoutList, IncenseList;

    [SerializeField]
    private TextMeshProUGUI Header, CampLengthText,
        LookoutText, EffectsOfIncenseText, SecondaryEffectsOfIncenseText,
        CampingButtonText, EffectsOfIncenseHeader, SecondaryEffectsOfIncenseHeader, IncenseHeaderText,
        IncenseTimeText, DetailsText;

    [SerializeField]
    private UiHintObject HintLeftBtn, HintRightBtn;

    [SerializeField]
    private PlayerStatsCampingUI[] Portraits;

    [SerializeField]
    private GameObject IncenseAnimHighlight, IncenseAnimDefault;

    [SerializeField]
    private UiElementWithTooltip IncenseTooltip, PrimaryHeaderTooltip, SecondaryHeaderTooltip;

    [SerializeField]
    private CanvasGroup FaderGroup;

    /// <summary>
    /// Lookout slots, where null means empty. Characters in either slot are left out of secondary
    /// incense effects and counted in the disruption text.
    /// </summary>
    public BaseClass Lookout0;
    public BaseClass Lookout1;
    
    /// <summary>
    /// Filled from the children of TimePipsTransform in OnEnable and recoloured by UpdateTimePips.
    /// </summary>
    List<Image> TimePips = new List<Image>();
    /// <summary>
    /// Incense budget, set in OnEnable to 15 plus the guild's camp upgrade amount;
    /// IncensePointsUsed is the sum of the selected costs, recomputed by UpdateIncenseTimeText.
    /// </summary>
    public int IncensePoints;
    public int IncensePointsUsed;
    int TotalTimeCost;

    [SerializeField]
    private Transform TimePipsTransform;
    [SerializeField]
    private Animator TimeRemainingAnimator;

    public GameObject IncensePopupPrefab;
    /// <summary>
    /// At most one selection popup exists at a time; this holds it until DestroyIncensePop clears
    /// it.
    /// </summary>
    private GameObject CampingIncenseSelectionPop;
    /// <summary>
    /// False during setup; DoRest sets it after resting, so the next press of the begin button
    /// closes the camp instead of starting the rest.
    /// </summary>
    private bool CloseOnContinue;
    /// <summary>
    /// Returns the portrait showing bc, or null when no portrait holds that character.
    /// </summary>
    public PlayerStatsCampingUI GetPortrait(BaseClass bc)
    {
        return Portraits.FirstOrDefault(d => d.mCharacter == bc)
            ;
    }
    public override void OnEnable()
    {
        base.OnEnable();

        FModSounds.Instance.PlayMusic(FModEvents.CampingTheme);

        // With no upgrade bonus the budget is 15 points, for example three incenses costing 5
        // each.
        IncensePoints = 15 + GuildManager.Instance.Upgrades.ExtendedCampAmount();

        IncenseTooltip.SetTooltip("Modify incense");
        PrimaryHeaderTooltip.SetTooltip("Primary effects of incense are applied to your entire party");
        SecondaryHeaderTooltip.SetTooltip("Those on lookout do not receive secondary effects from incense.");

        Header.SetText(ScriptLocalization.tio_CampingHeader);
        EffectsOfIncenseHeader.SetText(ScriptLocalization.tio_CampingPrimaryEffectsHeader);
        SecondaryEffectsOfIncenseHeader.SetText(ScriptLocalization.tio_CampingSecondaryEffectsHeader);
        CampingButtonText.SetText(ScriptLocalization.tio_BeginCampingButton);

        EffectsOfIncenseText.SetText("");
        SecondaryEffectsOfIncenseText.SetText("");

        // No lookout has been picked when the screen opens, so the count argument is "0";
        // UpdateDetailsText later passes the real count.
        DetailsText.SetText(LocalizationManager.GetTranslation("tio_CampDisruptChance", RestingManager.Instance.GetChanceOfAmbush().ToString(), "0", "2"));

        HintLeftBtn.SetHint("PrevTab");
        HintRightBtn.SetHint("NextTab");

        // Pips must be collected before UpdateIncenseTimeText, which recolours them.
        foreach (Transform t in TimePipsTransform)
        {
            TimePips.Add(t.GetComponent<Image>());
        }
        UpdateIncenseTimeText();

        IList<BaseClass> pcs = PartyManager.Instance.GetCurrentAliveParty();

        // Alive members fill portraits in order and the leftover portraits are hidden, so the
        // party must not outnumber Portraits.
        for (int i = 0; i < pcs.Count; i++)
        {
            Portraits[i].SetCharacter(pcs[i]);
        }
        for (int i = pcs.Count; i < Portraits.Length; i++)
        {
            Portraits[i].gameObject.SetActive(false);
        }

        // The blur applied here is undone in OnDisable.
        CameraAnimManager.Instance.Effects.DoBlur();
        Loader.Instance.FadeIn();

        // The first alive member is passed to the event, so the alive party must not be empty
        // here.
        EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.OPEN_CAMPSITE, PartyManager.Instance.GetCurrentAliveParty()[0]);
        DynamicDialogueManager.Instance.PlayDialogue();
    }

    void UpdateDetailsText()
    {
        // numLookouts counts the filled slots, from 0 to 2.
        var ambushChance = RestingManager.Instance.GetChanceOfAmbush();
        var numLookouts = 0;
        if (Lookout0 != null)
        {
            numLookouts++;
        }
        if (Lookout1 != null)
        {
            numLookouts++;
        }

        DetailsText.SetText(LocalizationManager.GetTranslation("tio_CampDisruptChance", ambushChance.ToString(), numLookouts.ToString(), "2"));
    }

    public void OnWatchSelected(BaseClass character)
    {
        if (!InSetupPhase)
        {
            return;
        }

        // Heavy Eyes blocks every lookout change, removals included, and shows a popup naming the
        // mod instead.
        if (TioDungeons.Instance.MapManager.DungeonTime.HasTimeMod(TimePartyModEnum.HEAVY_EYES))
        {
            var mod = DynamicDataManager.Instance.GetTimeMod(TimePartyModEnum.HEAVY_EYES);
            var g1 = PopupManager.Instance.SpawnSimpleGenPop("Unable To Be Placed On Lookout", "The Time Modifier \"" + mod.Name + "\" is preventing anyone from being put on lookout for the time being.");
            g1.AddOkButton();
            g1.Show();
        }
        else
        {
            // A click toggles: an unassigned character fills the first free slot, an assigned one
            // leaves its slot, and a third character with both slots full changes nothing. For
            // example, with A in slot 0 and B in slot 1, clicking A empties slot 0, and clicking A
            // again puts A back in slot 0.
            if (Lookout0 == null && Lookout1 != character)
            {
                Lookout0 = character;
                UpdateDetailsText();
            }
            else if (Lookout1 == null && Lookout0 != character)
            {
                Lookout1 = character;
                UpdateDetailsText();
            }
            else if (Lookout0 == character)
            {
                Lookout0 = null;
                UpdateDetailsText();
            }
            else if (Lookout1 == character)
            {
                Lookout1 = null;
                UpdateDetailsText();
            }
            else
            {
                UpdateDetailsText();
            }
        }
    }

    /// <summary>
    /// Sums PointCost over the selection, giving 0 when nothing is selected.
    /// </summary>
    int GetTotalPointCostOfIncenseSelected()
    {
        var pps = 0;
        foreach (var inc in IncenseSelected)
        {
            pps += inc.PointCost;
        }

        return pps;
    }
    /// <summary>
    /// Central refresh, run after any incense or lookout change.
    /// </summary>
    public void UpdateIncenseTimeText()
    {
        IncensePointsUsed = GetTotalPointCostOfIncenseSelected();
        
        // A negative remainder disables the begin button and shows the number in red; zero or more
        // enables it.
        var remaining = IncensePoints - IncensePointsUsed;

        if (remaining < 0)
        {
            BeginCampButton.interactable = false;
            IncenseTimeText.SetText(LocalizationManager.GetTranslation("tio_CampingUnspentTime", "<color=red>" + remaining + "</color>"));
        }
        else
        {
            BeginCampButton.interactable = true;
            IncenseTimeText.SetText(LocalizationManager.GetTranslation("tio_CampingUnspentTime", remaining.ToString()));
        }
        // Each selected incense adds one line to each effect list, and an empty list shows "---".
        string primary = "";
        string secondary = "";
        foreach (var inc in IncenseSelected)
        {
            primary += inc.GetPrimaryEffectDescription() + "\n";
            secondary += inc.GetSecondaryEffectDescription() + "\n";
        }

        if (primary == "")
        {
            primary = "---";
        }

        if (secondary == "")
        {
            secondary = "---";
        }

        EffectsOfIncenseText.SetText(primary);
        SecondaryEffectsOfIncenseText.SetText(secondary);

        UpdateTimePips();
        UpdateDetailsText();
    }

    protected override void OnDisable()
    {
        // The popup is parented to the canvas rather than to this screen, so it has to be removed
        // explicitly when the screen closes.
        DestroyIncensePop();
        CameraAnimManager.Instance.Effects.UnDoBlur();
        base.OnDisable();
    }
    public void IncenseEnter()
    {
        IncenseAnimHighlight.SetActive(true);
        IncenseAnimDefault.SetActive(false);
    }
    public void IncenseExit()
    {
        
        IncenseAnimHighlight.SetActive(false);
        IncenseAnimDefault.SetActive(true);
    }
    public void IncenseClick()
    {
        // Opens the popup only if none is open, so repeated clicks do nothing.
        if (CampingIncenseSelectionPop == null)
        {
            IncenseAnimHighlight.SetActive(true);
            IncenseAnimDefault.SetActive(false);
            GameObject canvasObj = GameObject.Find("Canvas");

            // The popup is parented to the object named "Canvas" and anchored at its origin. It
            // receives this screen as Screen before BuildLists runs.
            GameObject pop = Instantiate(IncensePopupPrefab, new Vector3(), Quaternion.identity, canvasObj.transform);

            pop.GetComponent<RectTransform>().anchoredPosition = new Vector2();
            pop.GetComponent<CampingIncenseSelectionPop>().Screen = this;
            pop.GetComponent<CampingIncenseSelectionPop>().BuildLists();
            CampingIncenseSelectionPop = pop;
        }
    }

    public void DestroyIncensePop()
    {
        if (CampingIncenseSelectionPop != null)
        {
            Destroy(CampingIncenseSelectionPop);
            CampingIncenseSelectionPop = null;
        }
    }

    /// <summary>
    /// Sets a slot directly, with no Heavy Eyes or duplicate check, then refreshes every camp text.
    /// Index 0 sets slot 0 and any other value sets slot 1.
    /// </summary>
    public void ChooseLookout(int index, BaseClass character)
    {
        if (index == 0)
        {
            Lookout0 = character;
        }
        else
        {
            Lookout1 = character;
        }
        UpdateIncenseTimeText();
    }

    /// <summary>
    /// Toggles an incense and returns whether it is selected afterwards. Adding is refused when it
    /// would exceed the budget: with 15 points, 10 already used and a cost of 6, 16 &gt; 15, so the
    /// incense is not added, the time display plays its "Extra" animation and the method returns
    /// false.
    /// </summary>
    public bool ChooseIncense(CampingIncense incense)
    {
        FModSounds.Instance.PlayOneShot(FModEvents.Toggle);
        var isOn = true;
        if (IncenseSelected.Contains(incense))
        {
            IncenseSelected.Remove(incense);
            UpdateIncenseTimeText();
            isOn = false;
        }
        else if (GetTotalPointCostOfIncenseSelected() + incense.PointCost <= IncensePoints)
        {
            IncenseSelected.Add(incense);
            UpdateIncenseTimeText();
            isOn = true;
        }
        else
        {
            TimeRemainingAnimator.SetTrigger("Extra");
            isOn = false;
        }

        _UpdatePortraitPreviewInfo();

        return isOn;
    }

    private void _UpdatePortraitPreviewInfo()
    {
    }

    public void OnBeginCampButton()
    {
        // On the setup press with no incense picked, the player is asked first: No closes the
        // popup, and Yes closes it and proceeds. Once CloseOnContinue is set, every press goes
        // straight to OnBeginCampButton2.
        if (IncenseSelected.Count == 0 && !CloseOnContinue)
        {
            var g1 = PopupManager.Instance.SpawnSimpleGenPop("No Incense Selected", "Are you sure you want to camp without using any incense?");

            g1.AddButton("No", () =>
            {
                g1.Shutdown();
            });

            g1.AddButton("Yes", () =>
            {
                g1.Shutdown();
                OnBeginCampButton2();
            });

            g1.Show();
        }
        else
        {
            OnBeginCampButton2();
        }
    }

    private void OnBeginCampButton2()
    {
        DestroyIncensePop();

        if (CloseOnContinue)
        {
            // Finish press: clears the lookout-related time mods, resets the count of pips since
            // the last camp, ends the rest and destroys the screen.
            TioDungeons.Instance.MapManager.DungeonTime.SignalModIsRemoved(TimePartyModEnum.ON_THE_LOOKOUT);
            TioDungeons.Instance.MapManager.DungeonTime.SignalModIsRemoved(TimePartyModEnum.HEAVY_EYES);

            TioDungeons.Instance.MapManager.DungeonTime.NumPipsSinceLastCamp = 0;
            TioDungeons.Instance.ShowHints(true);
            RestingManager.Instance.EndRest();
            Destroy(this.gameObject);
        }
        else
        {
            // Setup press: removes the hunger mod, locks setup and hides the button until DoRest
            // shows it again with a new label.
            TioDungeons.Instance.MapManager.DungeonTime.SignalModIsRemoved(TimePartyModEnum.HUNGER);

            InSetupPhase = false;
            BeginCampButton.gameObject.SetActive(false);
            BeginCampButton.GetComponentInChildren<TextMeshProUGUI>().SetText(ScriptLocalization.tio_CampingBtnUsed);
            if (IncenseSelected.Count > 0)
            {
                FModSounds.Instance.PlayOneShot(FModEvents.LightIncense);
            }
            StartCoroutine(DoRest());
        }
    }

    /// <summary>
    /// Shows the narcolepsy popup for bc and yields every frame until pop compares equal to null,
    /// so DoRest pauses for that whole time.
    /// </summary>
    IEnumerator FellAsleepPop(BaseClass bc)
    {
        var pop = PopupManager.Instance.SpawnSimpleGenPop("Narcolepsy", bc.CharacterInfo.FirstLastName + " was unable to stay awake and has fallen asleep while on watch.");
        pop.AddOkButton();
        pop.Show();

        while (pop != null)
        {
            yield return null;
        }
    }

    IEnumerator DoRest()
    {
        // Waits for any active conversation to finish, such as one started in OnEnable, then
        // pauses 0.6 seconds.
        while (ConversationManager.Instance.DialogueActive)
        {
            yield return null;
        }
        yield return new WaitForSeconds(.6f);
        // Random.Range(0, 100) on ints yields 0 to 99, so a result below 50 gives a narcoleptic
        // lookout a 50% chance to fall asleep. The slot is cleared before incense is applied, so
        // that character then receives secondary effects like the rest of the party.
        if (Lookout0 != null && Lookout0.HasTrait(CharacterTrait.Narcolepsy) && Random.Range(0, 100) < 50)
        {
            var b = Lookout0;
            Lookout0 = null;
            ChooseLookout(0, null);
            yield return FellAsleepPop(b);
        }

        if (Lookout1 != null && Lookout1.HasTrait(CharacterTrait.Narcolepsy) && Random.Range(0, 100) < 50)
        {
            var b = Lookout1;
            Lookout1 = null;
            ChooseLookout(1, null);
            yield return FellAsleepPop(b);
        }

        // For each incense in selection order, the primary effect runs first and then the
        // secondary effect.
        foreach (var inc in IncenseSelected)
        {
            DoIncenseEffects(inc.PrimaryEffect, true);
            DoIncenseEffects(inc.SecondaryEffect, false);
        }
        yield return new WaitForSeconds(.5f);
        // After resting, the button returns as the finish button and the fader shows and blocks
        // clicks beneath it.
        TioDungeons.Instance.MapManager.DungeonTime.JustRested();
        CloseOnContinue = true;
        BeginCampButton.gameObject.SetActive(true);
        BeginCampButton.GetComponentInChildren<TextMeshProUGUI>().SetText(ScriptLocalization.tio_CampingBtnFinished);
        FaderGroup.alpha = 1;
        FaderGroup.blocksRaycasts = true;
        RestingManager.Instance.PlayEvent("camping");
    }

    public List<CampingIncense> GetAvailableIncense()
    {
        // Returns, as a new list, only the incense whose Unlocked is true.
        var climb = RestingManager.Instance.AllIncense.Where(x => x.Unlocked);
        return climb.ToList();
    }
    
    private void UpdateTimePips()
    {
        // Pip i is drawn opaque white when i < TotalTimeCost and faint brown otherwise; for
        // example, a cost of 3 lights pips 0, 1 and 2.
        for(int i = 0; i < TimePips.Count; i++)
        {
            if (i < TotalTimeCost)
            {
                TimePips[i].color = new Color(1, 1, 1, 1);
            }
            else
            {
                TimePips[i].color = new Color(0.5188679f, 0.4510913f, 0.4087309f, .15f);
            }
        }
    }

    void DoIncenseEffects(IncenseEffectEnum incense, bool isPrimary)
    {
        // Works on a copy of the alive party. Primary effects reach every member, while for
        // secondary effects both lookouts are removed first. Percentage heals scale max HP, for
        // example 50% of 90 is 45 before Utility.RoundToInt. Cases that cast to PlayerBaseClass
        // require every affected member to be one.
        List<BaseClass> affected = PartyManager.Instance.GetCurrentAliveParty().ToList();
        if (!isPrimary)
        {
            affected.Remove(Lookout0);
            affected.Remove(Lookout1);
        }

        switch(incense)
        {
            case IncenseEffectEnum.LargeHealthAndMoraleRecovery:
                {
                    foreach (BaseClass bc in affected)
                    {
                        bc.HealSelf(Utility.RoundToInt(bc.GetMaxSubStat(CharacterEnums.CharacterSubStats.HP) * .5f));
                        bc.ModifySpirit(25);
                    }
                    break;
                }
            case IncenseEffectEnum.LargeHealthRecovery:
                {
                    foreach (BaseClass bc in affected)
                    {
                        bc.HealSelf(Utility.RoundToInt(bc.GetMaxSubStat(CharacterEnums.CharacterSubStats.HP) * .5f));
                    }
                    break;
                }
            case IncenseEffectEnum.MediumHealthRecovery:
                {
                    foreach (BaseClass bc in affected)
                    {
                        bc.HealSelf(Utility.RoundToInt(bc.GetMaxSubStat(CharacterEnums.CharacterSubStats.HP) * .25f));
                    }
                    break;
                }
            case IncenseEffectEnum.LowHealthRecovery:
                {
                    foreach (BaseClass bc in affected)
                    {
                        bc.HealSelf(Utility.RoundToInt(bc.GetMaxSubStat(CharacterEnums.CharacterSubStats.HP) * .1f));
                    }
                    break;
                }
            case IncenseEffectEnum.LargeSpiritRecovery:
                {
                    foreach (BaseClass bc in affected)
                    {
                        bc.ModifySpirit(35);
                    }
                    break;
                }
            case IncenseEffectEnum.MediumSpiritRecovery:
                {
                    foreach (BaseClass bc in affected)
                    {
                        bc.ModifySpirit(20);
                    }
                    break;
                }
            case IncenseEffectEnum.LowSpiritRecovery:
                {
                    foreach (BaseClass bc in affected)
                    {
                        bc.ModifySpirit(10);
                    }
                    break;
                }
            case IncenseEffectEnum.BonusGoldForRestOfDungeon:
                {
                    // These dungeon-wide values are assigned, not multiplied, so a second copy of
                    // the same effect changes nothing further; the same holds for
                    // BonusResourceDrops and NextEncounterEnemiesHpReducedToX.
                    TioDungeons.Instance.BonusGoldMultiplier = 1.25f;
                    break;
                }
            case IncenseEffectEnum.BonusXpForRestOfDungeon:
                {
                    TioDungeons.Instance.BonusXpMultiplier = 1.1f;
                    break;
                }
            case IncenseEffectEnum.GainHealthPerCombatCleared:
                {
                    foreach (BaseClass bc in affected)
                    {
                        // Heals 25 HP per entry in CombatEncounters; for example, 3 entries heal
                        // 75.
                        bc.HealSelf(25 * CombatEngineTIO.Instance.CombatEncounters.Count);
                    }
                    break;
                }
            case IncenseEffectEnum.IncreaseResourceDropRate:
                {
                    TioDungeons.Instance.BonusResourceDrops = 1f;
                    break;
                }
            case IncenseEffectEnum.Lose25PercentOfMaxHp:
                {
                    foreach (BaseClass bc in affected)
                    {
                        // Passes a negative amount, so each member loses a quarter of max HP, for
                        // example 25 of 100.
                        bc.ModifyHP(Utility.RoundToInt(-bc.GetMaxSubStat(CharacterEnums.CharacterSubStats.HP) * .25f));
                    }
                    break;
                }
            case IncenseEffectEnum.RevealDestination:
                {
                    // Does nothing when the map has no exit tile; otherwise it updates the exit
                    // tile's connections and shows its event icon.
                    TioDungeonTile endGoal = TioDungeons.Instance.MapManager.GetExitTile();
                    if (endGoal != null)
                    {
                        endGoal.UpdateConnections(true, true);
                        endGoal.EventIcon.ShowIcon(endGoal.TileObject);
                    }
                    break;
                }
            case IncenseEffectEnum.MediumSpiritLoss:
                {
                    foreach (BaseClass bc in affected)
                    {
                        bc.ModifySpirit(-20);
                    }
                    break;
                }
            case IncenseEffectEnum.RestoreHpForSpiritLost:
                {
                    foreach (BaseClass bc in affected)
                    {
                        // HP gained is the spirit actually lost, measured before and after the
                        // change, times 100. If ModifySpirit changes spirit by less than 20, the
                        // heal shrinks with it.
                        float sp = bc.GetSpirit();
                        bc.ModifySpirit(-20);
                        bc.ModifyHP(Utility.RoundToInt((sp - bc.GetSpirit()) * 100));
                    }
                    break;
                }
            case IncenseEffectEnum.LoseHpSmall:
                {
                    foreach (BaseClass bc in affected)
                    {
                        bc.ModifyHP(-25);
                    }
                    break;
                }
            case IncenseEffectEnum.NextEncounterHpReduced75Percent:
                {
                    TioDungeons.Instance.NextEncounterEnemiesHpReducedToX = .75f;
                    break;
                }
            case IncenseEffectEnum.Random1Stamina:
                {
                    foreach (BaseClass bc in affected)
                    {
                        (bc as PlayerBaseClass).RecoverRandomAbilityCharge(1);
                    }
                    break;
                }
            case IncenseEffectEnum.RandomlyRestoreAbilityChargesLarge:
                {
                    foreach (BaseClass bc in affected)
                    {
                        (bc as PlayerBaseClass).RecoverRandomAbilityCharge(6);
                    }
                    break;
                }
            case IncenseEffectEnum.RandomlyRestoreAbilityChargesMedium:
                {
                    foreach (BaseClass bc in affected)
                    {
                        (bc as PlayerBaseClass).RecoverRandomAbilityCharge(4);
                    }
                    break;
                }
            case IncenseEffectEnum.RandomlyRestoreAbilityChargesSmall:
                {
                    foreach (BaseClass bc in affected)
                    {
                        (bc as PlayerBaseClass).RecoverRandomAbilityCharge(2);
                    }
                    break;
                }
            case IncenseEffectEnum.RestoreBleedoutFully:
                {
                    foreach (PlayerBaseClass bc in affected)
                    {
                        bc.CurrentBleedOutPips = bc.TotalBleedOutPips;
                    }
                    break;
                }
            case IncenseEffectEnum.StabilizeInjuries:
                {

                    foreach (PlayerBaseClass bc in affected)
                    {
                        bc.ApplyBandage(true);
                    }

                    break;
                }
            case IncenseEffectEnum.DivideSpiritUpEvenly:
            {
                    // Averages spirit over the affected members and writes the rounded average
                    // into each one's SPIRIT base value; for example, 30, 50 and 70 all become 50.
                    float max = 0;
                    float count = 0;
                    foreach (BaseClass bc in affected)
                    {
                        var pc = (bc as PlayerBaseClass);
                        max += pc.GetSpirit();
                        count++;
                    }

                    var avg = max / count;

                    foreach (BaseClass bc in affected)
                    {
                        (bc as PlayerBaseClass).GetSubStat(CharacterEnums.CharacterSubStats.SPIRIT).BaseValue = Utility.RoundToInt(avg);
                    }

                    break;
                }
            case IncenseEffectEnum.AdvanceTimeToNextModifier:
                {
                    TioDungeons.Instance.MapManager.DungeonTime.AdvanceTime(TimeActionEnum.ForceToNextMod);
                    break;
                }
            case IncenseEffectEnum.None:
                {

                    break;
                }
            // Has no effect here, but is listed so it stays out of the error log in the default
            // case.
            case IncenseEffectEnum.ReduceCampEventsChance:
                {
                    break;
                }
            default:
                Debug.LogError(incense.ToString() + " isn't implemented");
                break;
        }

        // Refreshes the combat stats UI for everyone this effect may have changed.
        foreach (BaseClass bc in affected)
        {
            CombatEngineTIO.Instance.UpdatePlayerStatsUI(bc);
        }
    }
}
