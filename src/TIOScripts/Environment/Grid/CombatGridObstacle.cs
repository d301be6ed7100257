/*
 * A hex-bound combat grid obstacle with health, registered in
 * CombatEngineTIO.Instance.CombatObstacles while enabled. SetHex keeps a two-way link: the hex
 * records this obstacle as its Obstacle and occupied object, and untargettable obstacles also hide
 * their hex. TakeDamage lowers Health only when IsTargettable. At zero or below it plays
 * DestructionSound, unlinks the hex, fires the "Exit" animation and destroys this component. Death
 * of SelfDestructOnPlayerDeath, or a turn countdown, deals overwhelming damage. OnCombatEnd only
 * drops the Obstacle link.
 */
using UnityEngine;
using System;

public class CombatGridObstacle : TioStageObject
{
    
    public delegate void OnEnterObstacleCellCallback(Cell cell, BaseClass obj,CombatGridObstacle cgo);
    public OnEnterObstacleCellCallback OnEnterCellCallback;
    public BoxCollider2D collider2D;
    public float Width;
    public MyHexagon Hex;
    public float Health = 1;
    public bool IsTargettable = false;
    /// <summary>
    /// -1 turns off the countdown, which works as in CombatGridCollectable.
    /// </summary>
    public int SelfDestructInNumRounds = -1;
    public BaseClass SelfDestructOnPlayerDeath = null;
   
    /// <summary>
    /// When true, SetHex snaps this object onto the hex's position.
    /// </summary>
    public bool CenterOnHex = false;
    public bool IsHole = false;
    public bool BounceOutOfHole = false;
    public bool AiIsPrimeKnockbackIntoTarget = false;
    
    public FModEvents DestructionSound = FModEvents.ObstacleDestruction;

    public MyHexagon GetHex()
    {
        return Hex;
    }

    public void SetHex(MyHexagon h)
    {
        // The previous hex is released first so it doesn't keep pointing at this obstacle.
        if (Hex != null)
        {
            Hex.SetOccupiedObject(null);
            Hex.Obstacle = null;
            Hex.ForceUntargettable = false;
        }

        Hex = h;
        if (Hex != null)
        {
            Hex.Obstacle = this;
            Hex.SetOccupiedObject(this);
            if (CenterOnHex)
            {
                transform.position = Hex.transform.position;
            }

            // Untargettable obstacles mark the hex untargettable and deactivate its GameObject.
            if (!IsTargettable)
            {
                Hex.ForceUntargettable = true;
                Hex.gameObject.SetActive(false);
            }
        }
    }

    public void OnEnable()
    {
        EventManager.Instance.OnCombatEnd += OnCombatEnd;
        // CombatEngineTIO.Instance must exist whenever this component is enabled.
        CombatEngineTIO.Instance.CombatObstacles.Add(this);
        EventManager.Instance.OnCharacterDiedEvent += Instance_OnCharacterDiedEvent;
        
        EventManager.Instance.OnStartCombatTurnEvent += Instance_OnStartCombatTurnEvent;
        EventManager.Instance.OnEnterCombatCellEvent += Instance_OnEnterCombatCellEvent;

        // Overwritten on every enable, so this flag always mirrors IsHole and any inspector value
        // is replaced.
        AiIsPrimeKnockbackIntoTarget = IsHole;
    }

    private void Instance_OnEnterCombatCellEvent(Cell cell, BaseClass obj)
    {
        if (Hex == cell)
        {
            if (OnEnterCellCallback != null)
            {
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
                // 100000 damage is far beyond normal health. It still takes effect only when
                // IsTargettable, because TakeDamage ignores damage otherwise.
                TakeDamage(100000);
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
                    // Post-decrement: a value of 1 survives the first matching turn start (1
                    // becomes 0) and is destroyed on the second (0 becomes -1).
                    if (SelfDestructInNumRounds-- == 0)
                    {
                        TakeDamage(100000);
                    }
                }
            }
            else
            {
                if (SelfDestructInNumRounds-- == 0)
                {
                    TakeDamage(100000);
                }
            }
        }
    }

    public virtual void OnDisable()
    {
        EventManager.Instance.OnCombatEnd -= OnCombatEnd;
        EventManager.Instance.OnCharacterDiedEvent -= Instance_OnCharacterDiedEvent;
        EventManager.Instance.OnStartCombatTurnEvent -= Instance_OnStartCombatTurnEvent;
        EventManager.Instance.OnEnterCombatCellEvent -= Instance_OnEnterCombatCellEvent;
        
       // Runs when the GameObject is deactivated while the component stays enabled. It unregisters
       // the obstacle from the engine's list and clears its hex link.
       if (enabled && CombatEngineTIO.Instance != null)
       {
           CombatEngineTIO.Instance.CombatObstacles.Remove(this);
           OnCombatEnd(EndOfCombatReason.VICTORY);
       }
    }

    public void TakeDamage(float num)
    {
        TakeDamage(num, true);
    }
	
	public virtual void TakeDamage(float num, bool playSoundOnDestruction)
    {
        if (IsTargettable)
        {
            // With the default Health of 1, damage of 0.5 leaves 0.5 and a second 0.5 reaches 0,
            // which destroys the obstacle.
            Health -= num;
            if (Health <= 0){
                FModSounds.Instance.PlayOneShot(DestructionSound);

	            // The hex is released before the animation and Destroy so the cell is free again
	            // at once.
	            SetHex(null);
	            try{
	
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
	            catch (Exception E)
	            {
	                Debug.Log("Tried to remove a grid obstacle twice most likey here " + E.Message);
	            }
	            try
	            {
	                // Destroys only this component; the GameObject and its visuals are left in
	                // place.
	                Destroy(this);
	            }
	            catch (Exception)
	            {
	                Debug.Log("I'm here");
	            }
			}
        } 
    }

	public void OnCombatEnd(EndOfCombatReason reason)
    {
        // Unlike SetHex(null), this clears only the Obstacle reference and the local Hex. The
        // occupied object and ForceUntargettable stay as they are.
        if (Hex != null)
        {
            Hex.Obstacle = null;
            Hex = null;
        }
    }
}
