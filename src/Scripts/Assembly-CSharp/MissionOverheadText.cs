/*
 * Overhead label for a dungeon travel destination. It shows the active quest's name for that node,
 * sized to the text, plus an objectives heading. SetQuest fills the difficulty and objective lines
 * separately. ShowFrame re-anchors the label above the destination and shows or hides the frame.
 */
using TinyTween;
using UnityEngine;
using TMPro;

using I2.Loc;

public class MissionOverheadText : OverheadText {
    [SerializeField]
    private TextMeshProUGUI Difficulty;
    [SerializeField]
    private TextMeshProUGUI Objective;
    [SerializeField]
    private TextMeshProUGUI ObjectiveLabel;
    
    public override void SetText(TravelDestinationObj td, Vector3 worldPos) {
        this.travelDest = td;
        // The destination must be a DungeonTravelDestinationObj. With no active quest for its
        // node, the label text is empty.
        CachedQuest activeQuestByNodeName = GuildManager.Instance.GetActiveQuestByNodeName((this.travelDest as DungeonTravelDestinationObj).QuestNodeName);
        string text = (activeQuestByNodeName == null) ? "" : ScriptedSceneUiPanel.ParseText(activeQuestByNodeName.Name, activeQuestByNodeName);
        this.WorldPos = worldPos + new Vector3(-20f, 110f);
        this.Text.SetText(text);
        // The mesh is updated first so that preferredWidth reflects the new text. The box is then
        // that width plus 24 and a fixed height of 42.
        this.Text.ForceMeshUpdate();
        this.Rect.sizeDelta = new Vector2(this.Text.preferredWidth + 24f, 42f);
        this.ObjectiveLabel.SetText(ScriptLocalization.tio_Objectives);
    }

    public void SetQuest(CachedQuest quest) {
        this.Difficulty.SetText(Utility.GetDifficultySkulls(quest.Difficulty, true) + " Mission Length : " + quest.GetDungeonLengthString());
        this.Objective.SetText(Utility.ObjectiveIncomplete + " " + quest.GetObjectiveText(true));
    }
    
    public override void ShowFrame (bool vis) {
        if (this.travelDest != null) {
            // Unlike SetText, this anchor has no horizontal offset of -20.
            this.WorldPos = this.travelDest.transform.position + new Vector3(0f, 110f);
        }
        this.Frame.GetComponent<CanvasGroup>().alpha = vis ? 1 : 0;
    }
    
	/// <summary>
	/// Empty override, so this label updates no turn-in icons.
	/// </summary>
	protected override void UpdateMissionTurnInIcons(string location) {
	}

	public override void LateUpdate() {
		base.LateUpdate();
	}
    
}
