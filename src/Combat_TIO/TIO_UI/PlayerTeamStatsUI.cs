using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Vertical column of PlayerStatsUI boxes, with slot i placed at y = -PLAYER_STAT_BOX_SIZE * i.
/// </summary>
public class PlayerTeamStatsUI : MonoBehaviour
{

    /// <summary>
    /// Vertical spacing between boxes; slot 2 sits at y = -302.
    /// </summary>
    public virtual float PLAYER_STAT_BOX_SIZE { get { return 151.0f; } }

    /// <summary>
    /// Resolved with GameObject.Find, which finds only active objects; if it is missing, the
    /// .transform access throws.
    /// </summary>
    protected string mParentTransformLocation = "Canvas/CombatUIOther/PlayerTeamStats";
    protected string mPrefabName = "Prefabs/UI/Combat/TioPlayerStats.prefab";

    List<PlayerStatsUI> mPlayerStats = new List<PlayerStatsUI>();

    public int NumPlayers
    {
        get { return mPlayerStats.Count; }
    }

    public virtual void Awake()
    {
    }

    /// <summary>
    /// to move one PlayerStatsUI Item to a new position in the list with a smooth transtion
    /// </summary>
    public void MoveItemInList(int prevSlot, int newSlot)
    {
        //using Linq to get the current slot order of the children
        List<PlayerStatsUI> slotsInOrder = mPlayerStats.OrderBy(o => o.CurrentSlotIndex).ToList<PlayerStatsUI>();

        //update the slot orders properties to match
        //to the ordered party in the player manager
        slotsInOrder[prevSlot].CurrentSlotIndex = newSlot;

        //set the transform of this object
        slotsInOrder[prevSlot].transform.localPosition = new Vector3(slotsInOrder[prevSlot].transform.localPosition.x, -PLAYER_STAT_BOX_SIZE * newSlot);

        //move the list around to match
        List<BaseClass> playerOrder = new List<BaseClass>();
        foreach (PlayerStatsUI p in slotsInOrder)
        {
            playerOrder.Add(p.mCharacter);
        }

        //update the players in the party manager
        PartyManager.Instance.SetOrder(playerOrder);
    }

    public void SetPlayers(IList<BaseClass> players, float delay = 0f)
    {
        SetPlayers(players, delay, false);
    }

    public void DestroyAllPlayerStatsObject()
    {
        for (int i = 0; i < mPlayerStats.Count; i++)
        {
            GameObject.Destroy(mPlayerStats[i].gameObject);
            mPlayerStats[i] = null;
        }

        mPlayerStats = new List<PlayerStatsUI>();
    }

    /// <summary>
    /// to add a slot in the current turn order
    /// </summary>
    public void AddPlayer(BaseClass playerToAdd)
    {
        //doublecheck the character doesn't already exist in the list
        for (int i = 0; i < mPlayerStats.Count; ++i)
        {
            // The duplicate check is by UNIQUE_ID, and a duplicate is logged and ignored.
            if (mPlayerStats[i].mCharacter.UNIQUE_ID == playerToAdd.UNIQUE_ID)
            {
                Debug.LogWarning("Tried to add a character to our team stats ui that already exists | " + playerToAdd.CharacterInfo.FirstLastName);
                return;
            }
        }

        //get the object to be parent
        Transform parent = GameObject.Find(mParentTransformLocation).transform;

        //create the object for the stat box ui
        PlayerStatsUI newBox = GameObject.Instantiate(Loader.Instance.LoadAsset(mPrefabName),
            new Vector3(0, -PLAYER_STAT_BOX_SIZE * mPlayerStats.Count, 0), Quaternion.identity).GetComponent<PlayerStatsUI>();

        //hook up this slot's index property to new
        //position
        newBox.CurrentSlotIndex = mPlayerStats.Count;

        //set the new parent of the ui
        newBox.transform.SetParent(parent, false);

        //update the setup of the player info (health, name, etc)
        //These are all thigns that need to be set the first time player UI screen is setup
        newBox.SetCharacter(playerToAdd);
        // A new box always goes after the last tracked box.
        newBox.SetHealthPercent((float)playerToAdd.GetCurStatPercent(CharacterEnums.CharacterSubStats.HP));
        newBox.SetSpiritPercent((float)playerToAdd.GetCurStatPercent(CharacterEnums.CharacterSubStats.SPIRIT));

        //add it to the list of tracked stats close
        mPlayerStats.Add(newBox);

        //show the new stat point
        StartCoroutine(ShowNewStatBar(0.0f, newBox));
    }

    /// <summary>
    /// removes the target from being included in the current
    /// turn, does not destory the object - just starts an animation
    /// underneath the hood, it pushes new obects on top of this object, which has been destroyed
    /// </summary>
    public void RemovePlayer(BaseClass playerToRemove)
    {
        //to get the appropriate stat, we are going to go throug hthe list and
        //comapre each stat to it, by comparing Unique IDs
        for (int i = 0; i < mPlayerStats.Count; ++i)
        {
            // Only the first match is hidden. The box stays in the list, and in NumPlayers, until
            // its fade ends.
            if (mPlayerStats[i].mCharacter.UNIQUE_ID == playerToRemove.UNIQUE_ID)
            {
                //start the coroutine to tell this object to go away. we want to still use its animation
                //so letting everythign go into place after its released first
                StartCoroutine(HideBar(mPlayerStats[i]));
                return;
            }
        }
    }

    /// <summary>
    /// false destroys and rebuilds every box in the given order. true only hides boxes whose
    /// character is absent from players and never adds new ones.
    /// </summary>
    public void SetPlayers(IList<BaseClass> players, float delay, bool updateCurrentTeam)
    {
        if (!updateCurrentTeam)
        {
            DestroyAllPlayerStatsObject();

            Transform parent = GameObject.Find(mParentTransformLocation).transform;

            for (int i = 0; i < players.Count; i++)
            {
                PlayerStatsUI newBox = GameObject.Instantiate(Loader.Instance.LoadAsset(mPrefabName),
                    new Vector3(0, -PLAYER_STAT_BOX_SIZE * i, 0), Quaternion.identity).GetComponent<PlayerStatsUI>();

                //hookup the UI to the info about its position
                newBox.CurrentSlotIndex = i;

                //set it to a new parent
                newBox.transform.SetParent(parent, false);

                //handle re-setup of the character
                //update the setup of the player info
                //(health, name, etc)
                newBox.SetCharacter(players[i]);
                // A max of 0 gives NaN or Infinity here rather than an exception.
                newBox.SetHealthPercent((float)players[i].GetCurrentSubStat(CharacterEnums.CharacterSubStats.HP) / (float)players[i].GetMaxSubStat(CharacterEnums.CharacterSubStats.HP));
                newBox.SetSpiritPercent((float)players[i].GetCurrentSubStat(CharacterEnums.CharacterSubStats.SPIRIT) / (float)players[i].GetMaxSubStat(CharacterEnums.CharacterSubStats.SPIRIT));

                mPlayerStats.Add(newBox);
            }

            StartCoroutine(ShowStatBars(delay));
        }
        else
        {
            //loop through the existing stats and hide any that aren't specified in the new list
            for (int i = 0; i < mPlayerStats.Count; ++i)
            {
                bool remove = false;

                for (int j = 0; j < players.Count; ++j)
                {
                    if (mPlayerStats[i].mCharacter.UNIQUE_ID == players[j].UNIQUE_ID)
                    {
                        // remove ends true when the character is still present, so only boxes left
                        // false are hidden.
                        remove = true;
                    }
                }

                if (remove == false)
                {
                    //start the coroutine that hides and removes this bar
                    StartCoroutine(HideBar(mPlayerStats[i]));
                }

            }
        }
    }


    /// <summary>
    /// coroutine that animates a stat box and disabling it
    /// </summary>
    IEnumerator HideBar(PlayerStatsUI playerStat)
    {
        // Without a CanvasGroup the fade is skipped. At 4 alpha per second a full box fades in
        // about 0.25 s, drifting about 11 units down.
        CanvasGroup group = playerStat.GetComponent<CanvasGroup>();
        while (group != null && group.alpha > 0)
        {
            group.alpha -= 4.0f * Time.deltaTime;
            //position decay towards middle
            playerStat.transform.localPosition += new Vector3(0.0f, -45.0f * Time.deltaTime, 0);
            yield return null;
        }

        if (group != null)
            group.alpha = 0;

        //drop it from the list - just call remove, its invalid whenit gets to null
        mPlayerStats.Remove(playerStat);//remove the item from the list, post animation
        GameObject.Destroy(playerStat.gameObject);

        //once peopel are in new, proper struture, then call this code to push everything into place
        float curTime = 0.0f;
        float endTime = 0.75f;//seconds

        while (true)
        {
            // Progress is read before time advances, so the first frame does not move. Lerping
            // from the current position converges faster than linear, and every box lands exactly
            // on its slot when progress reaches 1. Concurrent HideBar calls all write these
            // positions.
            float progress = curTime / endTime;

            //cap progress
            if (progress > 1.0f)
            {
                progress = 1.0f;
            }

            curTime += Time.deltaTime;

            //update the positions, even though the child hasnt been detroyed yet
            for (int i = 0; i < mPlayerStats.Count; ++i)
            {
                mPlayerStats[i].transform.localPosition = new Vector3(
                    mPlayerStats[i].transform.localPosition.x,
                    Mathf.Lerp(mPlayerStats[i].transform.localPosition.y, -PLAYER_STAT_BOX_SIZE * i, progress),
                    mPlayerStats[i].transform.localPosition.z);
            }


            if (progress == 1.0f)
            {

                yield break;
            }

            yield return null;
        }
    }



    IEnumerator ShowStatBars(float delay)
    {
        for (int i = 0; i < mPlayerStats.Count; i++)
        {
            // Everything is hidden first, so no box shows before the delay.
            mPlayerStats[i].GetComponent<CanvasGroup>().alpha = 0;
        }


        yield return new WaitForSeconds(delay);

        for (int i = 0; i < mPlayerStats.Count; i++)
        {
            if (mPlayerStats[i].mCharacter != null)
            {
                mPlayerStats[i].GetComponent<CanvasGroup>().alpha = 1;
                // Only boxes with an Animator add the 0.2 s stagger; boxes without a character
                // stay invisible.
                if (mPlayerStats[i].GetComponent<Animator>() != null)
                {
                    mPlayerStats[i].GetComponent<Animator>().Play("Show");
                    yield return new WaitForSeconds(0.2f);
                }
            }
        }
    }

    IEnumerator ShowNewStatBar(float delay, PlayerStatsUI statsUI)
    {
        //set to hidden
        statsUI.GetComponent<CanvasGroup>().alpha = 0;

        yield return new WaitForSeconds(delay);

        // Without a character the box stays at alpha 0.
        if (statsUI.mCharacter != null)
        {
            statsUI.GetComponent<CanvasGroup>().alpha = 1;
            statsUI.GetComponent<Animator>().Play("Show");
            yield return new WaitForSeconds(0.2f);
        }
        else
        {
            Debug.LogWarning("Tried to show a stats bar ui without a character!");
        }
    }

    public void SetCurrentPlayer(BaseClass player)
    {
        for (int i = 0; i < mPlayerStats.Count; ++i)
        {
            // Compares by reference, unlike the UNIQUE_ID matching elsewhere.
            if (mPlayerStats[i].mCharacter == player)
            {
                mPlayerStats[i].ShowHighlight();
            }
            else
            {
                mPlayerStats[i].HideHighlight();
            }
        }
    }

    public void ShowTargetInfo(BaseClass caster, BaseSkill skill, List<BaseClass> players)
    {
        for (int i = 0; i < mPlayerStats.Count; ++i)
        {
            for (int j = 0; j < players.Count; ++j)
            {
                // A character listed twice in players gets ShowTargetInfo twice.
                if (mPlayerStats[i].mCharacter == players[j])
                {
                    mPlayerStats[i].ShowTargetInfo(caster,skill, mPlayerStats[i].mCharacter);
                }
            }
        }
    }

    public void HideTargetInfo()
    {
        for (int i = 0; i < mPlayerStats.Count; ++i)
        {
            mPlayerStats[i].HideTargetInfo();
        }
    }

    /// <summary>
    /// Does nothing if no box matches.
    /// </summary>
    public void UpdatePlayerInfo(BaseClass player)
    {
        for (int i = 0; i < mPlayerStats.Count; ++i)
        {
            //do this comparison because a slot index changes
            if (mPlayerStats[i].mCharacter.UNIQUE_ID == player.UNIQUE_ID)
            {
                mPlayerStats[i].SetHealthPercent((float)player.GetCurrentSubStat(CharacterEnums.CharacterSubStats.HP) / (float)player.GetMaxSubStat(CharacterEnums.CharacterSubStats.HP));
                mPlayerStats[i].SetSpiritPercent((float)player.GetCurrentSubStat(CharacterEnums.CharacterSubStats.SPIRIT) / (float)player.GetMaxSubStat(CharacterEnums.CharacterSubStats.SPIRIT));
                mPlayerStats[i].UpdatePaperDoll();
                return;
            }
        }
    }

    /// <summary>
    /// Returns null if no box matches. A box that is still fading out still matches.
    /// </summary>
    public PlayerStatsUI GetPlayerStatsUI(BaseClass player)
    {
        //get the index out of the player
        for (int i = 0; i < mPlayerStats.Count; ++i)
        {
            if (mPlayerStats[i].mCharacter.UNIQUE_ID == player.UNIQUE_ID)
            {
                return mPlayerStats[i];
            }
        }

        return null;
    }

    void Update()
    {

    }

}
