/*
 * Fills a quest tracker row with a quest's title, difficulty skulls on the world map, and its
 * objectives, each passed through ScriptedSceneUiPanel.ParseText and tag replacement before
 * display. SetQuest stores the quest that SetOptionalQuest later reads, so SetQuest must be given
 * a non-null quest first.
 */
using System;
using System.Linq;

using Coffee.UIExtensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class ObjectiveTitleUI : MonoBehaviour, IPointerClickHandler
{
    public TextMeshProUGUI QuestTitleText;
    public TextMeshProUGUI QuestObjectiveText;
    public TextMeshProUGUI Difficulty;

    public GameObject BulletPointHilite;
    public GameObject TitleBullet;

    CachedQuest mCurrentQuest = null;

    bool mSelected = false;

    public void OnPointerClick(PointerEventData eventData)
    {
    }

    public void SetIsSelected(bool sel)
    {
        mSelected = sel;
    }

    void Start ()
    {
    }

    public void SetQuest( CachedQuest quest )
    {
        // The quest is stored even when null, and a null quest hides the whole row.
        mCurrentQuest = quest;

        if (quest == null)
        {
            gameObject.SetActive(false);
            return;
        }

        string nameLabel = quest.Name;
        nameLabel = ScriptedSceneUiPanel.ParseText(nameLabel, quest);
        nameLabel = Utility.ReplaceTagsInStringForDialogue(nameLabel);

        // Off the world map the difficulty text is left as it was.
        if (GameSceneManager.Instance.CurrentWorldState == WorldState.WORLD_MAP)
        {
            Difficulty.SetText( Utility.GetDifficultySkulls(quest.Difficulty, false) );
        }

        QuestTitleText.SetText(nameLabel);

        // Adding support for multiple objectives
        string totalObjectives = "";
        // Objectives are joined with newlines and no trailing one, so objectives A and B give A, a
        // newline, then B.
        for (int i = 0; i < quest.Objectives.Count; ++i)
        {
            totalObjectives += quest.Objectives[i].ShortDescription;

            if (i + 1 < quest.Objectives.Count)
                totalObjectives += "\n";
        }

        totalObjectives = ScriptedSceneUiPanel.ParseText(totalObjectives, quest);
        totalObjectives = Utility.ReplaceTagsInStringForDialogue(totalObjectives);

        QuestObjectiveText.SetText(totalObjectives);
    }

    public void SetOptionalQuest(OptionalDungeonQuest optionalQuest, bool finished)
    {
        // Adding support for multiple objectives
        string totalObjectives = "";
        for (int i = 0; i < mCurrentQuest.Objectives.Count; ++i)
        {
            totalObjectives += mCurrentQuest.Objectives[i].ShortDescription;

            if (i + 1 < mCurrentQuest.Objectives.Count)
                totalObjectives += "\n";
        }

        // Unlike SetQuest, ParseText is called here without the quest.
        totalObjectives = ScriptedSceneUiPanel.ParseText(totalObjectives);
        totalObjectives = Utility.ReplaceTagsInStringForDialogue(totalObjectives);

        // A finished optional objective is wrapped in TextMeshPro strikethrough tags, so it shows
        // crossed out under the normal objectives.
        if (finished)
            QuestObjectiveText.SetText(totalObjectives + "\n<s>" + "Optional" + " : " + optionalQuest.Description + "</s>");
        else
            QuestObjectiveText.SetText(totalObjectives + "\n" + "Optional" + " : " + optionalQuest.Description);
    }
}
