/*
 * Shows one line of scripted-event dialogue, optionally with a speaker portrait and a colored
 * speaker name, and can reveal it letter by letter. Awake turns the text speed option into a speed
 * multiplier and applies the font size option. Each SetData overload prepares the portrait and
 * calls SetText, which sizes the row and either starts the typing coroutine or clears IsAnimating
 * at once. The coroutine waits for any tutorial tooltip and for the scene panel's focus, then
 * raises maxVisibleCharacters until the text is done or skipped, and finally clears IsAnimating
 * and the skip flag.
 */
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EventTextListItem : ScriptedEventTextBase, UnityEngine.EventSystems.IPointerEnterHandler, UnityEngine.EventSystems.IPointerExitHandler
{
    [SerializeField]
    private TioPortraits Portrait;

    [SerializeField]
    private LinkText LinkText;

    public static bool ALTERNATIVE_TEXT_DISPLAY_MODE = true;

    /// <summary>
    /// Set by SkipAnimatingText and read by the typing coroutine, which resets it when it finishes.
    /// </summary>
    private bool mSkipAnimatingText = false;

    public override void Awake()
    {
        base.Awake();
        // IsAnimating stays true until SetText skips animation or the typing coroutine ends.
        IsAnimating = true;

        UpdateFontSize();

        // Maps the text speed option to a multiplier on a base of 24 characters per second; for
        // example, option 3 gives 24 characters per second and option 7 gives 72.
        switch (GlobalPrefabs.Instance.SystemOptions.TextSpeed)
        {
            case 0:
                Speed = 0.25f;
                break;
            // Option 1 and any value outside 0 to 7 fall through to the default 0.5 multiplier,
            // which is 12 characters per second.
            default:
                Speed = 0.5f;
                break;
            case 2:
                Speed = 0.8f;
                break;
            case 3:
                Speed = 1f;
                break;
            case 4:
                Speed = 1.25f;
                break;
            case 5:
                Speed = 1.5f;
                break;
            case 6:
                Speed = 2f;
                break;
            case 7:
                Speed = 3f;
                break;
        }
    }


    public void UpdateFontSize()
    {
        // The large-font option switches to the medium font at 24 points; otherwise the small font
        // at 18 points is used.
        if (GlobalPrefabs.Instance.SystemOptions.UseLargeFonts == 1)
        {
            Text.fontSize = 24f;
            Text.font = FontContainer.Instance.MediumFont;
            return;
        }
        Text.fontSize = 18f;
        Text.font = FontContainer.Instance.SmallFont;
    }

    public void MarkAsOld()
    {
    }

    public void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
    {
        LinkText.OnPointerEnter(eventData);
    }

    public void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
    {
        LinkText.OnPointerExit(eventData);
    }

    public void SetData(BaseClass character, string text, bool animate)
    {
        Portrait.SetCharacter(character);
        Portrait.FadeInPortrait();

        // The speaker's first name is wrapped in a rich-text color tag built from DarkElementColor
        // formatted as uppercase hex, and the line itself follows.
        SetText("<color=#" + Globals.GlobalStyles.DarkElementColor.ToString("X") + ">" + character.CharacterInfo.FirstName + ":</color> " + text, animate);
    }

    public void SetData(string portrait, string name, string text, bool animate)
    {
        Sprite sprite = null;

        // When no portrait is registered under the key, a generic portrait is picked from keywords
        // in the lowercased name. For example, "Bandit Woman" matches both bandit and woman and
        // gives npc_female_hostile.
        if (!DynamicDataManager.Instance.NpcPortraits.TryGetValue(portrait, out sprite))
        {
            string affiliation = "friendly";

            if (name.ToLowerInvariant().Contains("bandit") || name.ToLowerInvariant().Contains("bountyhunter") || name.ToLowerInvariant().Contains("outlaw") || name.ToLowerInvariant().Contains("assassin"))
            {
                affiliation = "hostile";
            }

            if (name.ToLowerInvariant().Contains("female") || name.ToLowerInvariant().Contains("girl") || name.ToLowerInvariant().Contains("woman") || name.ToLowerInvariant().Contains("lady"))
            {
                sprite = DynamicDataManager.Instance.NpcPortraits["npc_female_" + affiliation];
            }
            else
            {
                sprite = DynamicDataManager.Instance.NpcPortraits["npc_male_" + affiliation];
            }
        }

        Portrait.SetImage(sprite);
        Portrait.FadeInPortrait();

        SetText("<color=#" + Globals.GlobalStyles.DarkElementColor.ToString("X") + ">" + name + ":</color> " + text, animate);
    }

    public void SetData(string text, bool animate)
    {
        // Text-only lines hide the portrait, which also removes the 50-unit minimum row height in
        // SetText.
        Portrait.gameObject.SetActive(false);

        Utility.RectSetLeft(Text.rectTransform, 20f);

        SetText(text, animate);
    }

    public void SetText(string text, bool animate)
    {
        Text.SetText(text);
        Text.UpdateVertexData();

        // The text rect and the row both take the text's preferred height. With a portrait the row
        // is at least 50 tall, so a 30-high line still gets a 50-high row.
        Text.rectTransform.sizeDelta = new Vector2(Text.rectTransform.sizeDelta.x, Text.preferredHeight);

        RT.sizeDelta = new Vector2(RT.sizeDelta.x, Mathf.Max(Portrait.gameObject.activeInHierarchy ? 50f : 0f, Text.preferredHeight));

        if (animate)
        {
            // All characters are hidden before the coroutine starts, so none of the text shows
            // ahead of the reveal.
            Text.maxVisibleCharacters = 0;
            StartCoroutine(_typeText(text));
        }
        else
        {
            IsAnimating = false;
        }
    }

    public void SkipAnimatingText()
    {
        mSkipAnimatingText = true;
    }

    private IEnumerator _typeText(string text)
    {
        // Waits one frame before reading characterCount from textInfo, so the count reflects the
        // text that was just set.
        yield return null;

        int totalVisibleCharacters = Text.textInfo.characterCount;

        float counter = 0f;
        float charactersPerSecond = 24f * Speed;

        // Typing does not begin while a tutorial tooltip is shown, nor until the current scripted
        // scene panel, if there is one, has full focus and is shown.
        while (TutorialTooltip.IsShown)
        {
            yield return null;
        }

        var panel = TIO.Quests.QuestAndDialogueLoader.Instance.GetCurrentScriptedSceneUiPanel();
        while (panel != null && !panel.HasFullFocusAndShown)
        {
            yield return null;
        }

        if (panel != null)
        {
            // Panels that display chunks at a time skip the letter-by-letter loop and show the
            // whole text at once.
            if (!panel.DisplayChunksAtATime)
            {
                while (!mSkipAnimatingText && !MainMenu.FORCE_SKIP_DIALOGUE)
                {
                    // Reveals floor(counter) characters each frame, so at multiplier 1 a
                    // 48-character line takes about two seconds; skipping or the global force-skip
                    // flag ends the loop early.
                    Text.maxVisibleCharacters = (int)counter;
                    if (counter >= totalVisibleCharacters)
                    {
                        break;
                    }

                    counter += charactersPerSecond * Time.deltaTime;
                    yield return null;
                }
            }
            Text.maxVisibleCharacters = totalVisibleCharacters;

            // The 0.2 second pause follows only a reveal that was neither skipped nor chunked,
            // before IsAnimating clears.
            if (!mSkipAnimatingText && !panel.DisplayChunksAtATime)
            {
                yield return new WaitForSeconds(0.2f);
            }

            IsAnimating = false;
            mSkipAnimatingText = false;
        }
        else
        {
            // With no scene panel the full text is shown immediately, without any of the waits
            // above.
            Text.maxVisibleCharacters = totalVisibleCharacters;
            IsAnimating = false;
            mSkipAnimatingText = false;
        }
    }

    /// <summary>
    /// Multiplier on 24 characters per second, set in Awake from the text speed option.
    /// </summary>
    private float Speed = 1f;
}
