/*
 * Shows a dungeon shrine tied to the active quest's shrine data and opens the shrine UI when the
 * party leader touches it. The UI reads the same cached data from the quest.
 */
using UnityEngine;

public class ShrineVisualObject : MonoBehaviour {

    public ShrineDataObject Data;


    protected virtual void Awake()
    {
        CachedQuest quest = QuestEngine.Instance.CurrentlyActiveQuest;
        if (quest.Quest.Shrine != "")
        {

            // The copy is stored on the quest, so later loads reuse it and its completed flag
            // carries over.
            if (quest.ShrineData == null)
            {
                Data = DynamicDataManager.Instance.GetShrineCopy(quest.Quest.Shrine);
                quest.ShrineData = Data;
            }
            else
            {
                Data = quest.ShrineData;
            }
        }

        if (Data == null)
        {
            Destroy(gameObject);
        }
    }

    public virtual void OnTriggerEnter2D(Collider2D obj)
    {
        // Only the leader's own circle collider counts. Any other collider, even one tagged
        // Player, won't open the UI.
        if (!this.Data.ShrineCompleted && obj.tag == "Player" && PartyManager.Instance.GetLeader().StageObject.GetStageObject().transform.GetComponentInChildren<CircleCollider2D>() == obj)
        {
            GameObject shrineObj = Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Dungeon/Shrine/ShrineUi.prefab"), Vector3.zero, Quaternion.identity);
            shrineObj.GetComponent<RectTransform>().SetParent(GameObject.Find("Canvas/DynamicUiLayer").transform, false);
        }
    }
}
