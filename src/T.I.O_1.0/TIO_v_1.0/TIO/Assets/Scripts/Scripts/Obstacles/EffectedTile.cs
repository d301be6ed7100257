/*
 * Base component for an effect tied to one combat cell, such as fire, grass or mud. OnEnable
 * subscribes to the EventManager's cell, turn, round, mouse and death events, and OnDisable
 * unsubscribes from them. Each event is passed to a delegate callback that subclasses set in
 * Awake. A callback fires only when the event concerns this tile's cell, unless AlwaysUseCallbacks
 * is set. The tile also counts down its lifetime in rounds and turns and shows a hover tooltip. It
 * shuts itself down when its time runs out, when combat ends, or when another tile reports the
 * same cell.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EffectedTile : MonoBehaviour
{
    public delegate void OnEffectedTileCallback(BaseClass character);

    [SerializeField]
    protected AnimatorOverrideController[] RandomVariations;

    public OnEffectedTileCallback OnEnterCell;
    public OnEffectedTileCallback OnExitCell;
    public OnEffectedTileCallback OnStartCombatTurn;
    public OnEffectedTileCallback OnEndCombatTurn;
    public OnEffectedTileCallback OnCharacterDeath;

    protected Cell _ourCell;
    public bool IsKnockbackIntoCandidate;

    /// <summary>
    /// Setting the cell re-allows attacks of opportunity on the previous cell, registers the tile
    /// with the combat engine and announces it to other tiles; the new value is stored last.
    /// </summary>
    public virtual Cell OurCell
    {
        get
        {
            return _ourCell;
        }
        set
        {
            if (_ourCell != null)
            {
                _ourCell.AllowsAoO = true;
            }
            CombatEngineTIO.Instance.EffectedTiles.Add(this);
            EventManager.Instance.TriggerEffectTileAdded(this);
            _ourCell = value;
        }
    }

    public Animator Anim;

    protected bool ShuttingDown;

    /// <summary>
    /// Round and turn lifetimes are tested with a post-decrement, so -1 counts down past zero and
    /// never expires, while N expires on the (N+1)th event.
    /// </summary>
    public int DestroyInNumRounds = -1;
    public int DestroyInNumTurns = -1;

    /// <summary>
    /// When true, the callbacks fire for every unit's event instead of only for events on this
    /// tile's cell.
    /// </summary>
    protected bool AlwaysUseCallbacks;

    public string TooltipName;
    public string TooltipDesc;

    private CellHoverToolTip CellHoverToolTip;

    private bool CombatEnded;

    public virtual void Awake()
    {
        if (Anim != null)
        {
            if (RandomVariations != null)
            {
                if (RandomVariations.Length > 0)
                {
                    // Picks one override controller at random, so placed tiles of one kind can
                    // animate differently.
                    Anim.runtimeAnimatorController = RandomVariations[UnityEngine.Random.Range(0, RandomVariations.Length)];
                }
            }
        }
    }

    public virtual void OnEnable()
    {
        EventManager.Instance.OnEnterCombatCellEvent += new EventManager.EnterCombatCell(Instance_OnEnterCombatCellEvent);
        EventManager.Instance.OnExitCombatCellEvent += new EventManager.EnterCombatCell(Instance_OnExitCombatCellEvent);
        EventManager.Instance.OnCombatEnd += new EventManager.CombatEnd(Instance_OnCombatEnd);
        EventManager.Instance.OnStartCombatTurnEvent += new EventManager.StartCombatTurn(Instance_OnStartCombatTurnEvent);
        EventManager.Instance.AddEndOfTurnCombatListener(new EventManager.EndOfCombatTurn(Instance_OnEndCombatTurnEvent));
        EventManager.Instance.OnStartOfNewRound += new EventManager.StartOfNewRound(EndOfRound);
        EventManager.Instance.OnMouseOverCombatCell += new EventManager.MouseOverCombatCell(Instance_OnMouseOverCombatCell);
        EventManager.Instance.OnMouseExitCombatCell += new EventManager.MouseExitCombatCell(Instance_OnMouseExitCombatCell);
        EventManager.Instance.OnEffectTileAdded += new EventManager.EffectTileAdded(Instance_OnEffectTileAdded);
        EventManager.Instance.OnCastElementTypeOnCell += new EventManager.CastElementTypeOnCell(Instance_OnCastElementTypeOnCell);
        EventManager.Instance.OnCharacterDiedEvent += new EventManager.CharacterDiedEvent(Instance_OnCharacterDiedEvent);

        // Destroy is deferred, so the subscriptions just added still exist and are removed again
        // in OnDisable.
        if (BaseSkill.ATTACK_OF_OPPORTUNITY_IN_PROGRESS)
        {
            Destroy(gameObject);
        }
    }

    private void Instance_OnCharacterDiedEvent(BaseClass character, Cell c)
    {
        if (!ShuttingDown)
        {
            if (OnCharacterDeath != null)
            {
                // The callback fires only for a death on this cell, unless AlwaysUseCallbacks is
                // set.
                if (AlwaysUseCallbacks || c == OurCell)
                {
                    OnCharacterDeath(character);
                }
            }
        }
    }

    protected virtual void Instance_OnCastElementTypeOnCell(Cell cell, ElementType element)
    {
    }

    private void Instance_OnExitCombatCellEvent(Cell cell, BaseClass obj)
    {
        if (cell == OurCell)
        {
            if (OnExitCell != null)
            {
                OnExitCell(obj);
            }
        }
    }

    /// <summary>
    /// When another live tile reports the same cell as this one, this tile shuts itself down.
    /// </summary>
    private void Instance_OnEffectTileAdded(EffectedTile cell)
    {
        if (!ShuttingDown)
        {
            if (cell != null)
            {
                if (cell.OurCell != null)
                {
                    if (cell != this)
                    {
                        if (cell.OurCell == OurCell)
                        {
                            Shutdown();
                        }
                    }
                }
            }
        }
    }

    private void Instance_OnMouseOverCombatCell(Cell cell)
    {
        if (cell == OurCell)
        {
            if (TooltipName != "")
            {
                // The tooltip is created once, under the HoverTooltips child of the object tagged
                // UiTooltip, and only when the tile has a name.
                if (CellHoverToolTip == null)
                {
                    GameObject go = Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Combat/SkillBar/CellHoverToolTip.prefab"), GameObject.FindGameObjectWithTag("UiTooltip").transform.Find("HoverTooltips"));
                    CellHoverToolTip = go.GetComponent<CellHoverToolTip>();
                    CellHoverToolTip.Hex = cell as MyHexagon;
                    CellHoverToolTip.SetText(TooltipName, TooltipDesc);
                }
            }
        }
    }

    /// <summary>
    /// The cell argument is not checked, so an exit from any cell closes this tile's tooltip.
    /// </summary>
    private void Instance_OnMouseExitCombatCell(Cell cell)
    {
        if(CellHoverToolTip != null)
        {
            if(CellHoverToolTip.gameObject != null)
            {
                Destroy(CellHoverToolTip.gameObject);
                CellHoverToolTip = null;
            }
            else
            {
                Debug.LogError("just prevented a crash probably");
            }
        }
    }

    public virtual void OnDisable()
    {
        // When the game is closing, all cleanup is skipped.
        if (StateManager.Instance.CurrentGameState == GameState.ShuttingDown) { return; }

        if (CellHoverToolTip != null && CellHoverToolTip.gameObject != null)
        {
            Destroy(CellHoverToolTip.gameObject);
        }

        if (!GameSceneManager.Instance.IsChangingScenes)
        {
            CombatEngineTIO.Instance?.EffectedTiles.Remove(this);
        }

        // Removing handlers with newly built delegates works because delegate equality compares
        // target and method.
        EventManager.Instance.OnEnterCombatCellEvent -= new EventManager.EnterCombatCell(Instance_OnEnterCombatCellEvent);
        EventManager.Instance.OnExitCombatCellEvent -= new EventManager.EnterCombatCell(Instance_OnExitCombatCellEvent);
        EventManager.Instance.OnCombatEnd -= new EventManager.CombatEnd(Instance_OnCombatEnd);
        EventManager.Instance.OnStartCombatTurnEvent -= new EventManager.StartCombatTurn(Instance_OnStartCombatTurnEvent);
        EventManager.Instance.OnStartOfNewRound -= new EventManager.StartOfNewRound(EndOfRound);
        EventManager.Instance.OnMouseOverCombatCell -= new EventManager.MouseOverCombatCell(Instance_OnMouseOverCombatCell);
        EventManager.Instance.OnMouseExitCombatCell -= new EventManager.MouseExitCombatCell(Instance_OnMouseExitCombatCell);
        EventManager.Instance.OnEffectTileAdded -= new EventManager.EffectTileAdded(Instance_OnEffectTileAdded);
        EventManager.Instance.OnCastElementTypeOnCell -= new EventManager.CastElementTypeOnCell(Instance_OnCastElementTypeOnCell);
        EventManager.Instance.OnCharacterDiedEvent -= new EventManager.CharacterDiedEvent(Instance_OnCharacterDiedEvent);
        EventManager.Instance.RemoveEndOfTurnCombatListener(new EventManager.EndOfCombatTurn(Instance_OnEndCombatTurnEvent));
    }

    protected virtual void EndOfRound()
    {
        if (DestroyInNumRounds-- == 0)
        {
            Shutdown();
        }
    }

    /// <summary>
    /// The ShuttingDown flag makes this method run only once and makes the event handlers ignore
    /// later events. A unit still on the cell gets a simulated exit, so the OnExitCell cleanup
    /// runs. With an animator and combat still running, the tile plays its "Exit" animation and is
    /// not destroyed here; otherwise it is destroyed at once.
    /// </summary>
    public virtual void Shutdown()
    {
        if (!ShuttingDown)
        {
            ShuttingDown = true;

            if (_ourCell != null)
            {
                Instance_OnMouseExitCombatCell(_ourCell);
                Unit u = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(_ourCell);
                if (u != null && u.CharacterClass != null)
                {
                    Instance_OnExitCombatCellEvent(_ourCell, u.CharacterClass);
                }
            }

            if (Anim != null && !CombatEnded)
            {
                Anim.SetTrigger("Exit");
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }

    protected virtual void Instance_OnStartCombatTurnEvent(BaseClass user)
    {
        if (!ShuttingDown)
        {
            if (OnStartCombatTurn != null)
            {
                // user.StageObject is read here, so a user without a stage object cannot pass
                // through this check.
                if (AlwaysUseCallbacks || user.StageObject.Cell == OurCell)
                {
                    OnStartCombatTurn(user);
                }
            }

            // Any unit's turn start counts down the lifetime, not only a turn on this cell; for
            // example, 2 shuts the tile down on the third turn start.
            if (DestroyInNumTurns-- == 0)
            {
                Shutdown();
            }
        }
    }

    protected virtual void Instance_OnEndCombatTurnEvent(BaseClass user)
    {
        if (!ShuttingDown)
        {
            if (OnEndCombatTurn != null)
            {
                if (AlwaysUseCallbacks || user.StageObject.Cell == OurCell)
                {
                    OnEndCombatTurn(user);
                }
            }
        }
    }

    protected virtual void Instance_OnEnterCombatCellEvent(Cell cell, BaseClass user)
    {
        if (!ShuttingDown)
        {
            if (OnEnterCell != null)
            {
                if (AlwaysUseCallbacks || cell == OurCell)
                {
                    OnEnterCell(user);
                }
            }
        }
    }

    protected virtual void Instance_OnCombatEnd(EndOfCombatReason reason)
    {
        // Set before Shutdown so that the tile is destroyed directly instead of playing its exit
        // animation.
        CombatEnded = true;

        if (!ShuttingDown)
        {
            Shutdown();
        }
    }
}
