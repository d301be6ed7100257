/*
 * Extends the dungeon marker into a removable, event-driven destination. ShowDungeon also records
 * the quest's node name, and arrival plays EventToPlayOnArrival instead of the dungeon flow,
 * stores Id on the party, then waits out the scripted event before optionally removing the node.
 * DestroyNode unregisters the node from the world map's dynamic list and, when MetaData asks for
 * it, marks the quest COMPLETE_BUT_STILL_ACTIVE once no other node of that quest remains. The
 * overhead text uses the dynamic-destination prefab and is destroyed whenever the object is
 * disabled.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using System.Diagnostics;
using TMPro;
using TIO.Msgs;
using TIO.Msgs.Msgs;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using TIO.Quests;

public class DynamicTravelDestinationObj : DungeonTravelDestinationObj
{
    public string EventToPlayOnArrival = "";
    public bool DestroyOnArrival = true;

    public string Id = "";

    public string MetaData = ""; //a list of semi-colon seperated types

    public override void AttemptToEnter()
    {
        // The active quest for this node's QuestNodeName, which ShowDungeon sets, is passed to the
        // scripted event.
        CachedQuest quest = GuildManager.Instance.GetActiveQuestByNodeName(QuestNodeName);
        ScriptedDialogueSceneManager.Instance.ShowScriptedEvent(EventToPlayOnArrival, quest);

        PartyManager.Instance.DynamicTravelDestNodeId = Id;

        StartCoroutine(_destroyOnEventOver());
    }

    System.Collections.IEnumerator _destroyOnEventOver()
    {
        // The first check runs inside StartCoroutine, so destruction waits only if
        // ShowScriptedEvent has already switched the game state to ScriptedEvent.
        while (StateManager.Instance.CurrentGameState == GameState.ScriptedEvent)
        {
            yield return null;
        }

        if(DestroyOnArrival)
        {
            DestroyNode();
        }
    }

    public void DestroyNode()
    {
        // Removed first so the search below sees only the remaining nodes.
        WorldInfo.Instance.WorldMap.DynamicTravelDestinationNodes.Remove(this);

        //Check if this quest has destinations left. If not mark it as complete.
        if (MetaData.Contains("IfNoQuestNodesMarkComplete"))
        {
            // MetaData is matched by substring, not by splitting on semicolons; nodes are matched
            // by quest reference.
            bool anotherNodeExists = false;
            foreach(var node in WorldInfo.Instance.WorldMap.DynamicTravelDestinationNodes)
            {
                if (node.Quest == Quest)
                {
                    anotherNodeExists = true;
                    break;
                }
            }

            if (anotherNodeExists == false)
            {
                QuestEngine.Instance.UpdateQuestState(Quest, QuestState.COMPLETE_BUT_STILL_ACTIVE);
            }
        }

        // Destroying the object disables it, which also clears the overhead text through
        // OnDisable.
        Destroy(gameObject);
    }

    private void OnDisable()
    {
        DestroyOverheadText();
    }


    protected override IEnumerator UpdateWhenLoaded()
    {
        while (!QuestAndDialogueLoader.IS_FULLY_LOADED || !DynamicDataManager.Instance.FinishedLoading || Quest == null)
        {
            yield return null;
        }

        if (mOverheadText == null)
        {
            mOverheadText = (DynamicDestinationOverheaderText)Instantiate(Loader.Instance.LoadAsset("Prefabs/WorldMap/Misc/DynamicDestinationOverheadText.prefab"), GameObject.FindGameObjectWithTag("UiTop").transform).GetComponent<DynamicDestinationOverheaderText>();
            mOverheadText.ShowFrame(false);
            mOverheadText.GetComponent<DynamicDestinationOverheaderText>().SetQuest(Quest);
            mOverheadText.transform.SetAsLastSibling();
        }

        mOverheadText.SetText(this, transform.position);
    }

    public override void ShowDungeon(CachedQuest quest)
    {
        Quest = quest;

        // QuestNodeName must be set here because AttemptToEnter and the off-screen pointer look
        // the quest up by it.
        QuestNodeName = quest.Quest.NodeName;

        Name = quest.DungeonLocationName;

        MissionLocationEnum artType = quest.DungeonLocationArtType;
        try
        {
            MissionLocationArt artFile = null;
            if (quest.Quest.DungeonMarkerCustomArt != "")
            {
                artFile = DynamicDataManager.Instance.MissionLocationArtByTerrainType[Terrain][MissionLocationEnum.None].Find((d) => d.Id == quest.Quest.DungeonMarkerCustomArt);
            }
            else
            {
                var list = DynamicDataManager.Instance.MissionLocationArtByTerrainType[Terrain][artType];
                artFile = list[UnityEngine.Random.Range(0, list.Count)];
            }

            Art.sprite = artFile.Art.Art;
        }
        catch (Exception)
        {
            UnityEngine.Debug.LogError("Tried to load a dungeon location image but couldn't find one. | " + Region + " " + (artType.ToString()));
        }

        gameObject.SetActive(true);
        transform.position = new Vector3(transform.position.x, transform.position.y, -2);
    }
}
