/*
 * Shows the current quest objective in a title widget, and moves it down during combat so it
 * clears the enemy stats panel. InitObjectiveTracker creates the widget once, when the quest
 * objective console flag is on. Quest update events received while this component is enabled are
 * forwarded to the widget.
 */
using UnityEngine;

public class ObjectiveTrackerUi : MonoBehaviour
{
    public Transform EnemyTeamStats;
    public RectTransform RT;
    public ObjectiveTitleUI QuestTitleUi;

    private void OnEnable()
    {
        EventManager.Instance.OnUpdateQuest += Instance_OnUpdateQuest;
    }

    /// <summary>
    /// Ignores updates until InitObjectiveTracker has created the title widget.
    /// </summary>
    private void Instance_OnUpdateQuest(CachedQuest q)
    {
        if (ConsoleInitializer.mShowQuestObjective && QuestTitleUi != null)
        {
            QuestTitleUi.SetQuest(q);
        }
    }

    private void OnDisable()
    {
        EventManager.Instance.OnUpdateQuest -= Instance_OnUpdateQuest;
    }

    public void InitObjectiveTracker()
    {
        if (ConsoleInitializer.mShowQuestObjective && QuestTitleUi == null)
        {
            var quest = TIO.Quests.QuestAndDialogueLoader.Instance.CurrentQuestCached;

            GameObject obj = (GameObject) Instantiate(Loader.Instance.LoadAsset(
                "Prefabs/UI/QuestLog/ObjectiveTracker/ObjectiveTitle.prefab"), Vector3.zero, Quaternion.identity);
            QuestTitleUi = obj.GetComponent<ObjectiveTitleUI>();
            obj.transform.SetParent(transform, false);
            QuestTitleUi.SetQuest(quest);
            RT = QuestTitleUi.GetComponent<RectTransform>();
        }
    }

    /// <summary>
    /// QuestTitleUi must already exist, so InitObjectiveTracker must have run with the flag on. The
    /// second argument is false when adding a quest and true when ending one.
    /// </summary>
    public void AddOptionalQuest(OptionalDungeonQuest optionalQuest)
    {
        QuestTitleUi.SetOptionalQuest(optionalQuest, false);
    }

    public void EndOptionalQuest(OptionalDungeonQuest optionalQuest)
    {
        QuestTitleUi.SetOptionalQuest(optionalQuest, true);
    }

    public void Update()
    {
        if (RT != null)
        {
            // With up to 6 enemy entries the tracker stays at 0, and 7 moves it to -20. Beyond
            // that, each extra entry moves it 75 further: 9 entries give -20 - 3 * 75 = -245.
            if (StateManager.Instance.CurrentGameState == GameState.Combat && EnemyTeamStats.childCount > 0)
            {
                float extraSpace = 0;

                if (EnemyTeamStats.childCount == 7)
                {
                    extraSpace = -20;
                }
                else if (EnemyTeamStats.childCount > 7)
                {
                    extraSpace = -20 - (EnemyTeamStats.childCount - 6) * 75;
                }

                RT.anchoredPosition = new Vector2(0, extraSpace);
            }
            else
            {
                RT.anchoredPosition = Vector2.zero;
            }
        }
    }
}
