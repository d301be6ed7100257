/*
 * Cinematic form of the scripted-scene panel: it fixes the choice layout sizes and shows a speaker
 * name on the left for party members or on the right for NPCs. SetSpeaker decodes a portrait tag
 * into an index and looks the character up in the alive party or the current event's NPC list. It
 * then points the base Portrait field at that side's image.
 */
using Leguar.TotalJSON;
using System.Collections.Generic;
using TIO.Quests;
using TIO.Quests.DialogueActions;
using UnityEngine;
using UnityEngine.UI;
using Yarn;
using TMPro;

public class CinematicDialogueUiPanel : ScriptedSceneUiPanel {

    public TextMeshProUGUI SpeakerNameLeft;
    public RectTransform SpeakerContainerLeft;
    public Image PortraitLeft;
    public RectTransform NameBackgroundLeft;

    public TextMeshProUGUI SpeakerNameRight;
    public RectTransform SpeakerContainerRight;
    public Image PortraitRight;
    public RectTransform NameBackgroundRight;

    /// <summary>
    /// Layout sizes supplied to the base panel for the choice list.
    /// </summary>
    protected override float ChoiceWidth => 900f;
    protected override float SizeOffsetOfChoices => 110f;

    protected override void Awake() {
        base.Awake();
        mPanelRect = transform.GetComponent<RectTransform>();
    }

    /// <summary>
    /// Only a player or npc tag with an empty name shows a speaker; any other call hides both
    /// sides.
    /// </summary>
    public void SetSpeaker(string portrait, string name, string side)
    {
        Sprite spr = null;
        bool showName = false;
        if (portrait.Contains("[player") && name == "")
        {
            showName = true;
            side = "L";
            // Remove(0, 7) drops the leading "[player", so "[player2]" gives "2" and index 2; the
            // tag must start the string. A bad number falls back to 0, and an index past the alive
            // party is clamped to the last member.
            string tempNum = portrait.Remove(0, 7).Replace("]", "");
            int index = 0;
            if (!int.TryParse(tempNum, out index))
            {
                Debug.LogWarning("Tried getting someone to talk but the portrait set was in the wrong format");
                index = 0;
            }
            var charArray = PartyManager.Instance.GetCurrentAliveParty(false, true);
            if (index >= charArray.Count) index = charArray.Count - 1;
            name = charArray[index].CharacterInfo.FirstLastName;
        }
        else if (portrait.Contains("[npc") && name == "")
        {
            showName = true;
            side = "R";
            // Same decoding with the 4-character "[npc" prefix, e.g. "[npc1]" gives 1, clamped to
            // the event's NPC count.
            string tempNum = portrait.Remove(0,4).Replace("]", "");
            int index = 0;
            if (!int.TryParse(tempNum, out index))
            {
                Debug.LogWarning("Tried getting someone to talk but the portrait set was in the wrong format");
                index = 0;
            }

            if (index >= ScriptedDialogueSceneManager.Instance.NpcCharactersForCurrentEvent.Count) index = ScriptedDialogueSceneManager.Instance.NpcCharactersForCurrentEvent.Count - 1;
            var charObj = ScriptedDialogueSceneManager.Instance.NpcCharactersForCurrentEvent[index].GetComponent<BaseUnitStageObject>();
            name = charObj.CharacterClass.CharacterInfo.FirstLastName;
            if (charObj.CharacterClass.PortraitImage != null)
            {
                spr = charObj.CharacterClass.PortraitImage;
            }
        }
        if (showName)
        {
            if(side == "L")
            {
                SpeakerContainerRight.gameObject.SetActive(false);
                SpeakerContainerLeft.gameObject.SetActive(true);
                SpeakerNameLeft.SetText(name);
                // The name plate grows with the text, 60 units wider than its preferred width.
                NameBackgroundLeft.sizeDelta = new Vector2(SpeakerNameLeft.preferredWidth + 60, NameBackgroundLeft.sizeDelta.y);
                Portrait = PortraitLeft;
            }
            else
            {
                SpeakerContainerRight.gameObject.SetActive(true);
                SpeakerContainerLeft.gameObject.SetActive(false);
                SpeakerNameRight.SetText(name);
                NameBackgroundRight.sizeDelta = new Vector2(SpeakerNameRight.preferredWidth + 60, NameBackgroundRight.sizeDelta.y);
                Portrait = PortraitRight;
            }
        }
        else
        {
            SpeakerContainerRight.gameObject.SetActive(false);
            SpeakerContainerLeft.gameObject.SetActive(false);
            SpeakerNameRight.SetText("");
        }
    }

    public override void SetChoices(Yarn.Options optionsCollection)
    {
        base.SetChoices(optionsCollection);
    }
}
