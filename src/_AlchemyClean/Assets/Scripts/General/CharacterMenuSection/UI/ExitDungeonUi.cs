/*
 * Shows the dungeon exit control and opens the expedition summary. While enabled it listens for
 * dungeon-complete and combat events, and hides its canvas group and stops it taking clicks during
 * combat. On completion it either exits at once or spawns the exit animation, whose button calls
 * OnExitClicked. SpawnExpeditionSummary acts only once per instance; its coroutine waits until no
 * advisor message or scripted event is showing, prepares the party and instantiates the summary
 * under the canvas.
 */
using TIO;
using UnityEngine;
using UnityEngine.UI;
public class ExitDungeonUi : MonoBehaviour
{
    private GameObject ExitAnim;
    public GameObject ExitAnimPrefab;
    [SerializeField]
    private CanvasGroup Group;
    /// <summary>
    /// Guards SpawnExpeditionSummary, so a second exit never opens a second summary.
    /// </summary>
    bool AlreadyExitted;
    public bool IsVisible;
    void OnEnable()
    {
        EventManager.Instance.OnDungeonComplete += DungeonComplete;
        EventManager.Instance.OnCombatStart += Instance_OnCombatStart;
        EventManager.Instance.OnCombatEnd += Instance_OnCombatEnd;
    }

    private void Instance_OnCombatEnd(EndOfCombatReason reason)
    {
        Group.alpha = 1;
        Group.blocksRaycasts = true;
    }

    private void Instance_OnCombatStart()
    {
        Group.alpha = 0;
        Group.blocksRaycasts = false;
    }

    public void OnDisable()
    {
        EventManager.Instance.OnDungeonComplete -= DungeonComplete;
        EventManager.Instance.OnCombatStart -= Instance_OnCombatStart;
        EventManager.Instance.OnCombatEnd -= Instance_OnCombatEnd;
    }

    void DungeonComplete(bool exitImmediately)
    {
        IsVisible = true;
        // Skips the exit animation when asked to exit immediately or when no dungeon is active.
        if (exitImmediately || TioDungeons.Instance.NotInADungeon)
        {
            OnExitClicked();
        }
        else
        {
            ExitAnim = Instantiate(ExitAnimPrefab, this.transform);
            ExitAnim.GetComponentInChildren<Button>().onClick.AddListener(OnExitClicked);
        }
    }

    public void OnExitClicked()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.HeavyDoor);

        SpawnExpeditionSummary();
        if (ExitAnim != null)
        {
            ExitAnim.GetComponentInChildren<Button>().onClick.RemoveAllListeners();
            Destroy(ExitAnim);
        }
    }

    public void SpawnExpeditionSummary()
    {
        if (!AlreadyExitted)
        {
            AlreadyExitted = true;
            if (ExitAnim != null)
            {
                ExitAnim.GetComponentInChildren<Button>().onClick.RemoveAllListeners();
                Destroy(ExitAnim);
            }
            StartCoroutine(_displayExpeditionSummary());
        }
    }

    System.Collections.IEnumerator _displayExpeditionSummary()
    {
        yield return null;
        while (AdvisorMessage.ShowingAdvisorMessage || TIO.Quests.QuestAndDialogueLoader.Instance.IsScriptedEventVisible())
        {
            yield return null;
        }

        PartyManager.Instance.PrepareForEndOfDungeon();
        var prefab = Loader.Instance.LoadAsset("Prefabs/UI/Dungeon/ExpeditionSummary/ExpeditionSummary.prefab");
        var go = Instantiate(prefab, GameObject.FindGameObjectWithTag("Canvas").transform);
    }

    /// <summary>
    /// Only IsVisible is saved. When it loads as true, LoadData replays DungeonComplete(false),
    /// which recreates the exit button, or exits at once if no dungeon is active.
    /// </summary>
    public void SaveData(ES2Writer writer)
    {
        writer.Write(IsVisible);
    }

    public void LoadData(ES2Reader reader)
    {
        var b = reader.Read<bool>();
        if (b)
        {
            DungeonComplete(false);
        }
    }
}
