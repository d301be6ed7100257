/*
 * A pickup placed on a combat grid hex that reacts to combat events subscribed in OnEnable and
 * dropped in OnDisable. A unit entering its hex consumes it and then runs OnEnterCellCallback, but
 * only when a callback is set. The death of SelfDestructOnPlayerDeath, or a countdown of turn
 * starts, consumes it without the collect sound. Consuming only plays the sound and fires the
 * "Exit" animator trigger. The GameObject is destroyed at combat end or when the object is
 * deactivated.
 */
using UnityEngine;

public class CombatGridCollectable : TioStageObject {

    /// <summary>
    /// Invoked with the entered cell, the entering object and this collectable after it has been
    /// consumed.
    /// </summary>
    public delegate void OnEnterObstacleCellCallback(Cell cell, BaseClass obj,CombatGridCollectable cgo);
    public OnEnterObstacleCellCallback OnEnterCellCallback;
    /// <summary>
    /// FModEvents.Count is the default sound for a collected item.
    /// </summary>
    public FModEvents OnCollectSound = FModEvents.Count;
    MyHexagon Hex;
    /// <summary>
    /// -1 turns the countdown off; any other value counts turn starts down to zero.
    /// </summary>
    public int SelfDestructInNumRounds = -1;
    /// <summary>
    /// When set, this character's death consumes the item, and only this character's turns advance
    /// the countdown.
    /// </summary>
    public BaseClass SelfDestructOnPlayerDeath = null;

    public MyHexagon GetHex()
    {
        return Hex;
    }

    public void SetHex(MyHexagon h)
    {
        Hex = h;
    }

    public void OnEnable()
    {
        EventManager.Instance.OnCombatEnd += OnCombatEnd;
        EventManager.Instance.OnCharacterDiedEvent += Instance_OnCharacterDiedEvent;
        
        EventManager.Instance.OnStartCombatTurnEvent += Instance_OnStartCombatTurnEvent;
        EventManager.Instance.OnEnterCombatCellEvent += Instance_OnEnterCombatCellEvent;
    }

    private void Instance_OnEnterCombatCellEvent(Cell cell, BaseClass obj)
    {
        if (Hex == cell)
        {
            // Without a callback, stepping on the hex does nothing at all, not even the consume
            // animation.
            if (OnEnterCellCallback != null)
            {
                Consume(true);
                OnEnterCellCallback(cell, obj, this);
            }
        }
    }

    void Instance_OnCharacterDiedEvent(BaseClass character, Cell c)
    {
        if (SelfDestructOnPlayerDeath != null)
        {
            if (character == SelfDestructOnPlayerDeath)
            {
                Consume(false);
            }
        }
    }

    private void Instance_OnStartCombatTurnEvent(BaseClass user)
    {

        if (SelfDestructInNumRounds != -1)
        {
            if (SelfDestructOnPlayerDeath != null)
            {
                if (SelfDestructOnPlayerDeath == user)
                {
                    // Post-decrement: starting at 2, the matching turn starts see 2, 1 and then 0,
                    // so the item is consumed on the third one and the counter ends at -1, which
                    // stops further counting.
                    if (SelfDestructInNumRounds-- == 0)
                    {
                        Consume(false);
                    }
                }
            }
            else
            {
                if (SelfDestructInNumRounds-- == 0)
                {
                    Consume(false);
                }
            }
        }
    }

    public void OnDisable()
    {
        EventManager.Instance.OnCombatEnd -= OnCombatEnd;
        EventManager.Instance.OnCharacterDiedEvent -= Instance_OnCharacterDiedEvent;
        
        EventManager.Instance.OnStartCombatTurnEvent -= Instance_OnStartCombatTurnEvent;
        EventManager.Instance.OnEnterCombatCellEvent -= Instance_OnEnterCombatCellEvent;
        // enabled still reads true when the GameObject, rather than the component, is being
        // deactivated. In that case the item destroys itself as if combat had ended.
        if (enabled && CombatEngineTIO.Instance!= null)
        {
            OnCombatEnd(EndOfCombatReason.VICTORY);
        }
    }

    private void Consume(bool wasCollected)
    {
        if (wasCollected)
        {
            FModSounds.Instance.PlayOneShot(OnCollectSound);
        }

        // The Animator may sit on this object or on a child. Consuming never destroys anything by
        // itself.
        Animator a = GetComponent<Animator>();
        if (a == null)
        {
            a = GetComponentInChildren<Animator>();
        }

        if (a != null)
        {
            a.SetTrigger("Exit");
        }
    }

    public void OnCombatEnd(EndOfCombatReason reason)
    {
        // The reason is ignored; the whole GameObject is removed.
        Destroy(gameObject);
    }
}
