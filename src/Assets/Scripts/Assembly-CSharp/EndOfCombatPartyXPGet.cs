/*
 * Shows one party member's post-combat row: name, XP gained, last-combat stats, and an XP meter
 * that plays out any level-ups. SetCharacter fills the row and starts two coroutines side by side:
 * show for the delayed fade-in and DoAnimating for the XP award. IsAnimating turns false only when
 * the meter is done.
 */
using I2.Loc;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EndOfCombatPartyXPGet: GridListItem
{
    [SerializeField]
    private GameObject FrameHighlight;
    [SerializeField]
    private TextMeshProUGUI Name;
    [SerializeField]
    private TextMeshProUGUI ExtraInfo;
    [SerializeField]
    private TioMeter XpMeter;
    [SerializeField]
    private TioPortraits Portrait;
    [SerializeField]
    private TextMeshProUGUI StatsText;
    [SerializeField]
    private TextMeshProUGUI NextLevelXP;
    [SerializeField]
    private LinkText StatusTextLink;
    [SerializeField]
    private CanvasGroup Group;
    private InputHandlerBase BaseScreen;
    public BaseClass Character { get; private set; }
    /// <summary>
    /// Starts true and is cleared by DoAnimating once every level-up pass has played.
    /// </summary>
    public bool IsAnimating = true;

    /// <summary>
    /// The row starts invisible until show fades it in.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        this.Group.alpha = 0f;
    }

    /// <summary>
    /// Rows ignore highlight requests, since the override does nothing.
    /// </summary>
    public override void SetHighlight(bool visible, bool updateFocusPos)
    {
    }

    public void SetCharacter(BaseClass character, InputHandlerBase screen, int xpGained, float delay)
    {
        this.BaseScreen = screen;
        this.Character = character;
        this.Name.SetText(character.CharacterInfo.FirstName);
        this.Name.UpdateVertexData();
        this.NextLevelXP.SetText(LocalizationManager.GetTranslation("tio_NextLevelXP", Character.GetXpNeededToLevel().ToString(), true, 0, true, false, null, null));
        this.ExtraInfo.SetText(Utility.PositiveOrNegativeArrowsWithText(xpGained) + " XP");
        this.Portrait.SetCharacter(character);
        // A fresh label list per call; one label is added after each link-tagged segment of the
        // stats line, in the same order.
        this.StatusTextLink.OverrideLinkedText = new System.Collections.Generic.List<string>();
        string str = "";
        string Text1 = str + Utility.AddLinkTextTagsToText("<sprite name=\"heroKills\">" + (object)character.LastDungeonStats.LastCombatCharactersKilled.Count);
        this.StatusTextLink.OverrideLinkedText.Add("Killing blows");
        string Text2 = Text1 + Utility.AddLinkTextTagsToText("  <sprite name=\"heroDmgDone\">" + this.Character.LastDungeonStats.LastCombatDamageDealt);
        this.StatusTextLink.OverrideLinkedText.Add("Damage dealt");
        string Text3 = Text2 + Utility.AddLinkTextTagsToText("  <sprite name=\"heroDmgTaken\">" + this.Character.LastDungeonStats.LastCombatDamageTaken);
        this.StatusTextLink.OverrideLinkedText.Add("Damage taken");
        string Text4 = Text3 + Utility.AddLinkTextTagsToText("  <sprite name=\"heroDmgHealed\">" + this.Character.LastDungeonStats.LastCombatAmountHealed);
        this.StatusTextLink.OverrideLinkedText.Add("Healing dispensed");
        this.StatusTextLink.SetTooltipWidth(200);
        this.StatsText.SetText(Text4);
        this.StartCoroutine(this.show(delay));
        this.StartCoroutine(this.DoAnimating(xpGained));
    }

    private IEnumerator DoAnimating(int xpGained)
    {
        // Level and fill are read before XP is added, so the meter animates from the old state.
        int level = this.Character.CurrentCharacterLevel;
        float from = this.Character.GetXpToLevelPercent();
        // At level 20 no XP is added, so the meter only replays the current fill.
        if (this.Character.CurrentCharacterLevel < 20)
            this.Character.AddXp(xpGained, false);
        float newPercent = this.Character.GetXpToLevelPercent();
        float animTime = 1f;
        while (true)
        {
            // Fill is capped at 1 per pass; anything beyond a full bar is handled by the level-up
            // passes that follow.
            this.XpMeter.SetFillPercent(level.ToString(), from, Mathf.Min(1f, newPercent), animTime);
            yield return new WaitForSeconds(animTime);
            // While the meter moves, the next-level figure flickers through random values from 100
            // to 998.
            while (this.XpMeter.isAnimating)
            {
                string randomXp = Random.Range(100, 999).ToString();
                this.NextLevelXP.SetText(LocalizationManager.GetTranslation("tio_NextLevelXP", randomXp, true, 0, true, false, null, null));
                yield return null;
            }
            // A percent below 1 means no further level was reached; otherwise the character levels
            // up and the loop runs again.
            if (newPercent < 1f)
                break;
            FModSounds.Instance.PlayOneShot(FModEvents.LevelUpPopup);
            this.Character.TriggerLevelUp(true);
            level++;
            // Later passes start from an empty bar with zero animation time.
            animTime = 0.0f;
            from = 0.0f;
            newPercent = this.Character.GetXpToLevelPercent();
        }
        this.NextLevelXP.SetText(LocalizationManager.GetTranslation("tio_NextLevelXP", this.Character.GetXpNeededToLevel().ToString(), true, 0, true, false, null, null));
        this.IsAnimating = false;
    }

    /// <summary>
    /// Waits delay seconds, then fades the row in over 0.25 s, which lets rows with different
    /// delays appear one after another.
    /// </summary>
    public IEnumerator show(float delay)
    {
        yield return (object)new WaitForSeconds(delay);
        TinyTween.FloatTween anim = new TinyTween.FloatTween();
        anim.Start(0.0f, 1f, 0.25f, TinyTween.ScaleFuncs.Linear);
        while (anim.State == TinyTween.TweenState.Running)
        {
            anim.Update(Time.deltaTime);
            this.Group.alpha = anim.CurrentValue;
            yield return (object)null;
        }
    }
}
