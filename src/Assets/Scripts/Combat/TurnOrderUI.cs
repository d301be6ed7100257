/*
 * Builds and keeps the horizontal turn order row from a list of turn entries; an entry with a null
 * character becomes a round divider. When no slots exist, SetTurnOrder creates the row with a
 * staggered intro. Otherwise it diffs the new list against the existing slots, so each call must
 * pass the whole upcoming order. Slot x positions are a running sum of 66 per character and 17 per
 * divider, shifted left by half of NUM_VISIBLE times SIZE; e.g. the first slot sits at -330.
 * Selection and highlight requests go to every slot showing the given character. Combat end sends
 * each slot off with its exit animation and empties the list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TinyTween;

public class TurnOrderUI : MonoBehaviour
{
    [SerializeField] private GameObject SlotPrefab;
    [SerializeField] private GameObject RoundDividerPrefab;

    public static int NUM_VISIBLE = 10;
    public static int SIZE = 66;
    public static int DIV_SIZE = 17;

    List<BaseClass> curList = new List<BaseClass>();
    List<TurnOrderSlotUI> TurnOrderObjectList = new List<TurnOrderSlotUI>();

    /// <summary>
    /// Static, so shared by every row. When set, the next UpdateList rebuilds each slot in place
    /// instead of reusing matches, and then clears the flag.
    /// </summary>
    public static bool ForceNextUpdateToRefresh = false;

    public GameObject ChannelPreviewObject;

	public void Start()
    {

    }

    /// <summary>
    /// True when at most one slot remains or the second slot is a round divider.
    /// </summary>
    public bool AreWeOnTheLastPersonForThisRound()
    {
        return TurnOrderObjectList.Count < 2 || TurnOrderObjectList[1].IsEndOfRoundDiv;
    }

    public void SetChannelPreview(int turns)
    {
        DestroyChannelPreview();
        if (TurnOrderObjectList.Count == 0)
            return;
        // Created under the tagged canvas, then reparented to this row so its anchored position is
        // in the same space as the slots.
        ChannelPreviewObject = Instantiate<GameObject>(TioDungeons.Instance.ChannelingPreviewPrefab, GameObject.FindGameObjectWithTag("Canvas").transform);
        ChannelPreviewObject.transform.SetParent(transform);
        
        int num = 0;
        int i = 0;
        // The loop stops once turns + 1 characters are counted, leaving i on the slot after them;
        // e.g. turns 0 over A, B, C lands on B, and turns 1 lands on C. Dividers are not counted
        // but can be landed on.
        for(; i < TurnOrderObjectList.Count && num <= turns; i++)
        {
            if (TurnOrderObjectList[i].IsEndOfRoundDiv)
                continue;
            num++;
        }

        num = i;
        // Clamped so a long channel marks the last slot. The added 33 is half a slot width.
        if (num >= TurnOrderObjectList.Count)
            num = TurnOrderObjectList.Count  - 1;

        RectTransform obj = ChannelPreviewObject.GetComponent<RectTransform>();
        obj.anchoredPosition = TurnOrderObjectList[num].GetComponent<RectTransform>().anchoredPosition;
        obj.anchoredPosition += new Vector2(33, 0);
    }

    public void SetVisible(bool visible)
    {
    }

    public void OnEnable()
    {
        EventManager.Instance.OnCombatEnd += Instance_OnCombatEnd;
    }

    private void Instance_OnCombatEnd(EndOfCombatReason reason)
    {
        // The i-- keeps the index at 0 while each slot plays its exit animation and leaves the
        // list; the slots are not destroyed here.
        for(int i = 0; i < TurnOrderObjectList.Count; i++)
        {
            TurnOrderObjectList[i].PlayExitAnim();
            TurnOrderObjectList.RemoveAt(i--);
        }

        TurnOrderObjectList = new List<TurnOrderSlotUI>();

    }

    public void OnDisable()
    {
        EventManager.Instance.OnCombatEnd -= Instance_OnCombatEnd;
    }

    public void SetHighlighted(BaseClass bc, bool vis, bool isDefensive)
    {
        // Every matching slot is updated, since one character can fill several slots; divider
        // slots match a null bc.
        foreach (TurnOrderSlotUI slot in TurnOrderObjectList)
        {
            if (slot.Character == bc)
            {
                slot.SetHighlighted(vis, isDefensive);
            }
        }
    }

    public void SetSelected(BaseClass bc, bool vis)
    {
        foreach (TurnOrderSlotUI slot in TurnOrderObjectList)
        {
            if (slot.Character == bc)
            {
                slot.SetSelected(vis);
            }
        }
    }

    public void DestroyChannelPreview()
    {
        if (ChannelPreviewObject != null)
            Destroy(ChannelPreviewObject);
    }

	public void SetTurnOrder(List<TurnOrderCalculationObject> turnOrder, bool playIntro)
    {
        DestroyChannelPreview();

        // A call made while CreateList is still adding slots sees a non-empty list and goes to
        // UpdateList.
        if (TurnOrderObjectList.Count == 0)
        {
            StartCoroutine(CreateList(turnOrder));
        }
        else
        {
            StartCoroutine(UpdateList(turnOrder, playIntro));
        }

    }

	IEnumerator UpdateList(List<TurnOrderCalculationObject> turnOrder, bool playIntro)
    {
        int position = 0;
        // Worked case: old slots A, B, C and new order B, C, D. At i 0, A is the front slot, so it
        // exits and adds 66 to position, and then B matches. C matches at i 1, and position
        // reaches 198. D is then created at 198 - 330 = -132, and UpdatePositions moves B, C, D to
        // -330, -264, -198.
        for(int i = 0; i < turnOrder.Count; i++)
        {
            // Removal: Everything in Turn Order object list that no longer is in this updated list
            for(int j = i; j < TurnOrderObjectList.Count; j++)
            {
                // Removing at j and then decrementing j means removal only ever happens at index
                // i, so slots there are dropped until one matches entry i. The front slot and dead
                // characters play their exit animation; a leaving front slot also adds its width
                // to position, so new slots are placed after it. Any other mismatch is destroyed
                // at once.
                if(turnOrder[i].character == TurnOrderObjectList[j].Character)
                {
                    break;
                } else if(j == 0 || (TurnOrderObjectList[j].Character != null && !TurnOrderObjectList[j].Character.IsAlive))
                {
                    TurnOrderObjectList[j].PlayExitAnim();
                    if(j == 0)
                        position += TurnOrderObjectList[j].IsEndOfRoundDiv ? DIV_SIZE : SIZE;
                }
                else
                {
                    Destroy(TurnOrderObjectList[j].gameObject);
                }
                TurnOrderObjectList.RemoveAt(j--);
            }

            // Insertion: Everything in updated list not in Turn Order object List

            if (i >= TurnOrderObjectList.Count || ForceNextUpdateToRefresh)
            {
                // With ForceNextUpdateToRefresh set, a matched slot at i is destroyed and rebuilt
                // too.
                if (i < TurnOrderObjectList.Count)
                {
                    Destroy(TurnOrderObjectList[i].gameObject);
                    TurnOrderObjectList.RemoveAt(i);
                }
                if(turnOrder[i].character != null)
                {
                    var go = Instantiate(SlotPrefab, transform);
                    var slot = go.GetComponent<TurnOrderSlotUI>();
                    TurnOrderIconEnum icon;
                    // Channeling entries play ChannelIntro and are marked as no longer new.
                    string animOverride = "";


                    if (turnOrder[i].character.IsGoodGuy)
                    {
                        if(turnOrder[i] is ChannelingDelayObject)
                        {
                            (turnOrder[i] as ChannelingDelayObject).IsNewlyAdded = false;
                            icon = TurnOrderIconEnum.ChannelAlly;
                            animOverride = "ChannelIntro";
                        } else if(turnOrder[i].character.CurrentBuffs.Find(f => f is BuffWait) != null)
                        {
                            icon = TurnOrderIconEnum.Wait;
                        } else
                        {
                            icon = TurnOrderIconEnum.GoodGuy;
                        }
                    } else
                    {
                        if (turnOrder[i] is ChannelingDelayObject)
                        {
                            (turnOrder[i] as ChannelingDelayObject).IsNewlyAdded = false;
                            icon = TurnOrderIconEnum.ChannelEnemy;
                            animOverride = "ChannelIntro";
                        }
                        else
                        {
                            icon = TurnOrderIconEnum.BadGuy;
                        }

                        // Yields frame by frame until the enemy's portrait is loaded, because
                        // SetCharacter reads its texture.
                        while (turnOrder[i].character.PortraitImage == null)
                        {
                            Debug.Log($"Loading {turnOrder[i].character.ClassName}'s portrait image");
                            yield return null;
                        }
                    }

                    // Only the last entry plays its intro unless playIntro is set.
                    slot.SetCharacter(turnOrder[i].character, icon, playIntro || i == turnOrder.Count - 1, animOverride);
                    
                    slot.GetComponent<RectTransform>().anchoredPosition = new Vector2(position -  GetTurnOrderWidth() * 0.5f, 0);
                    TurnOrderObjectList.Insert(i, slot);
						
                } else
                {
                    var go = Instantiate(RoundDividerPrefab, transform);
                    var slot = go.GetComponent<TurnOrderSlotUI>();

                    slot.SetAsRoundDiv(playIntro || i == turnOrder.Count - 1);
                    slot.GetComponent<RectTransform>().anchoredPosition = new Vector2(position - GetTurnOrderWidth() * 0.5f, 0);
                    TurnOrderObjectList.Insert(i, slot);
                }
            }

            // Repositioning.
            if(turnOrder[i] != null)
                position += turnOrder[i].character == null ? DIV_SIZE : SIZE;
            else 
                position += SIZE;
        }

        // Leftover slots beyond the new length are destroyed, then every slot tweens to its
        // laid-out position.
        while (TurnOrderObjectList.Count > turnOrder.Count)
        {
            Destroy(TurnOrderObjectList[turnOrder.Count].gameObject);
            TurnOrderObjectList.RemoveAt(turnOrder.Count);
        }

        UpdatePositions();
        ForceNextUpdateToRefresh = false;
        yield return null;
    }

    IEnumerator CreateList(List<TurnOrderCalculationObject> turnOrder)
    {
        float turnOrderWidth = GetTurnOrderWidth();
        int position = 0;
        for (int i = 0; i < turnOrder.Count; i++)
        {
            // Each slot is added 0.15 s after the previous one and plays its intro. Unlike
            // UpdateList, channeling entries get no special icon or animation here.
            if(turnOrder[i].character != null)
            {
                var go = Instantiate(SlotPrefab, transform);
                var slot = go.GetComponent<TurnOrderSlotUI>();

                TurnOrderIconEnum icon;

                if (turnOrder[i].character.IsGoodGuy)
                {
                    if(turnOrder[i].character.CurrentBuffs.Find(f => f is BuffWait) != null)
                    {
                        icon = TurnOrderIconEnum.Wait;
                    } else
                    {
                        icon = TurnOrderIconEnum.GoodGuy;
                    }
                } else
                {
                    icon = TurnOrderIconEnum.BadGuy;
                }

                slot.SetCharacter(turnOrder[i].character, icon, true, "");
                slot.GetComponent<RectTransform>().anchoredPosition = new Vector2(position - turnOrderWidth * 0.5f, 0);
                TurnOrderObjectList.Add(slot);

                position += SIZE;

            } else
            {
                var go = Instantiate(RoundDividerPrefab, transform);
                var slot = go.GetComponent<TurnOrderSlotUI>();

                slot.SetAsRoundDiv(true);
                slot.GetComponent<RectTransform>().anchoredPosition = new Vector2(position - turnOrderWidth * 0.5f, 0);
                TurnOrderObjectList.Insert(i, slot);

                position += DIV_SIZE;
            }

            
            yield return new WaitForSeconds(0.15f);
        }
    }

    void UpdatePositions()
    {
        StartCoroutine(_updatePos());
    }

    /// <summary>
    /// Runs within one frame and only assigns targets; each slot animates itself through
    /// PositionSlot.
    /// </summary>
    IEnumerator _updatePos()
    {
        float turnOrderWidth = GetTurnOrderWidth();
        int position = 0;

        for (int i = 0; i < TurnOrderObjectList.Count; i++)
        {
            TurnOrderObjectList[i].PositionSlot(position - turnOrderWidth * 0.5f);

            if (TurnOrderObjectList[i].Character != null)
                position += SIZE;
            else
                position += DIV_SIZE;
        }

        yield return null;
    }

    private float GetTurnOrderWidth()
    {
        // Fixed at 10 slots of 66, so the centring offset of -330 does not depend on how many
        // slots exist.
        return NUM_VISIBLE * SIZE;
    }


}
