/*
 * Creates boss encounters for quests. A lazily found scene singleton loads the encounter prefab
 * that the quest names, places it on the current dungeon tile, and passes the quest on to that
 * prefab's BossEncounter component.
 */
using UnityEngine;

public class BossManager : MonoBehaviour
{
    static BossManager _instance;
    public static BossManager Instance
    {
        get
        {
            // Searches the scene only while no instance is cached, so the search runs again if the
            // cached object is destroyed. It stays null if the scene has none.
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(BossManager)) as BossManager;
            }
            return _instance;
        }
    }

    public void StartBossEncounter(CachedQuest quest)
    {
        // An empty BossEncounter name means the quest has no boss, and nothing is spawned.
        if (quest.Quest.BossEncounter != "")
        {
            var go = Instantiate(Loader.Instance.LoadAsset("Prefabs/NpcEvents/BossEncounters/" + quest.Quest.BossEncounter), new Vector3(0, 0, 0), Quaternion.identity);

            // Passing false keeps the prefab's local position, so it sits at the tile's origin
            // rather than the world origin.
            go.transform.SetParent(TioDungeons.Instance.CurrentTile.transform, false);

            go.GetComponent<BossEncounter>().StartEncounter(quest);
        }
    }
}
