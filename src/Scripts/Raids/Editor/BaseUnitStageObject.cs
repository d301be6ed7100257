/*
 * Shows a combat unit on the stage and drives its movement between grid cells. SetStageObject
 * finds and caches children under "Render" (sprite, shadow, feet, centre, head, blood points,
 * light, mouse trigger), which the other methods then use. The gradual-move coroutine tweens the
 * transform, fires cell enter and exit events, updates cell occupancy and can pass the turn to the
 * combat engine. Blocked knockbacks bounce back with damage, or drop into FallDownHole, which sets
 * AbortMovement to stop any move loop still running. Outline, friendly-fire fill, blood,
 * turn-indicator and off-screen pointer effects run from flags that coroutines and Update poll.
 * AttemptUndoMovement returns the party to their start-of-turn cells.
 */
using TIO;using TIO.Quests;using System;using System.Collections;using System.Collections.Generic;using UnityEngine;
public class BaseUnitStageObject : BaseUnit {

    //---------------------- #1 ALPHA CHANGER TO SHADOWS UNDER CHARACTERS
    public static float SHADOW_ALPHA = 0.38f;

    /// <summary>
    /// Set by SetStageObject or found lazily by StageObjectFeet, and cleared when SetStageObject
    /// receives null.
    /// </summary>
    private Transform mStageObjectFeet;
    /// <summary>
    /// Taken from feetCircle under Render/character when that exists, otherwise from feetCircle
    /// directly under Render.
    /// </summary>
    private SpriteRenderer mStageShadow; // This will control the shadow's transparancy
    public SpriteRenderer StageShadow { get { return mStageShadow; } }
    //-------------------------------------------------------

    private Transform mStageCenter;

    /// <summary>
    /// Optional "Render/head" child; when it is missing, GetHeadOfCharacterWorldPos falls back and
    /// GetHeadOfCharacter returns null.
    /// </summary>
    private Transform mStageHeadTrans;
    /// <summary>
    /// Can be assigned in the inspector; otherwise _doBloodSplatterEffects instantiates it once
    /// under CharacterObject and reuses it on every later call.
    /// </summary>
    [SerializeField] private SpriteMask BloodSplatterEffect;
    /// <summary>
    /// ShowOutline destroys this object and builds a new one on each call.
    /// </summary>
    private GameObject Outline;
    /// <summary>
    /// ShowTurnIndicator destroys the previous indicator before it makes a new one, so normally
    /// only one exists.
    /// </summary>
    private GameObject mTurnIndicator;
    /// <summary>
    /// The "Render/Trigger" child. It starts disabled, and SetMouseOverCollisionEnabled switches
    /// it.
    /// </summary>
    public GameObject mMouseOverCollision;

    public GameObject[] EffectPrefabs;

    /// <summary>
    /// FallDownHole sets this while a fall plays. The move loop then stops early and skips its
    /// final snap and enter-cell event.
    /// </summary>
    public bool AbortMovement;

    private Unit mUnit;



    /// <summary>
    /// Serializable so designers can edit the pairs in the inspector. soundEvent must match an
    /// FModEvents name exactly, or Awake logs an error and skips the pair.
    /// </summary>
    [Serializable]
    public struct SoundsForTriggers
    {
        public string triggerName;
        public string soundEvent;
    }

    /// <summary>
    /// Read once in Awake into SoundTriggerEvents. When two entries share a triggerName, the later
    /// entry wins.
    /// </summary>
    public SoundsForTriggers[] SoundTriggers;

    /// <summary>
    /// PlaySoundBasedOnLastTriggerUsed reads this and then resets it to an empty string.
    /// </summary>
    public string LastTriggerUsed = "Awakening";
    /// <summary>
    /// Optional "Render/Light" child. It is hidden during setup and later switched only by
    /// ToggleLight.
    /// </summary>
    private GameObject mLight;

    /// <summary>
    /// The hair, skin and outfit textures are filled by the load callbacks below, and _loadPalettes
    /// polls them until they are non-null.
    /// </summary>
    private Texture2D hairPalette;
    private Texture2D skinPalette;
    private Texture2D outfitPalette;
    private Texture2D basePalette;
    private Texture2D altPalette;
    /// <summary>
    /// SpriteRenderer of Render/character. Palette swapping, SetAsUiObject sorting and the blood
    /// mask sprite all use it.
    /// </summary>
    public SpriteRenderer CharacterSprite { get; private set; }
    /// <summary>
    /// These three come from the bloodCenter children, or all point at the centre transform when
    /// that group is missing.
    /// </summary>
    public Transform PiercingBloodPosition { get; private set; }
    public Transform BluntBloodPosition { get; private set; }
    public Transform SlashingBloodPosition { get; private set; }
    public GameObject CharacterObject { get; private set; }

    /// <summary>
    /// Stays null until _loadPalettes has loaded all three textures, so callers must expect null
    /// right after setup.
    /// </summary>
    public PaletteSwap PaletteSwapper { get; protected set; }

    public ColorSwapper ColorSwapper { get; protected set; }
    

    /// <summary>
    /// Maps each SoundTriggers triggerName to its parsed FModEvents value; built in Awake.
    /// </summary>
    private Dictionary<string, FModEvents> SoundTriggerEvents = new Dictionary<string, FModEvents>();

    /// <summary>
    /// GetStageObject returns this gameObject, so the Unit is looked up on the same object. The
    /// lookup repeats on every access while it is not found.
    /// </summary>
    public Unit CharacterUnit {
        get {
            if(mUnit == null)
            {
                mUnit = GetStageObject().GetComponent<Unit>();
            }
            return mUnit;
        }
    }
    /// <summary>
    /// Searches relative to this transform, not the object passed to SetStageObject, and retries on
    /// each access until the child exists.
    /// </summary>
    public Transform StageObjectFeet 
    { 
        get 
        {
            if(mStageObjectFeet == null)
            {
                mStageObjectFeet = transform.Find("Render/Feet");
            }
            return mStageObjectFeet;
        } 
    }

    /// <summary>
    /// Runs the full SetStageObject on this object, so the Render hierarchy must be present. The
    /// chained assignment then sets both the sprite GameObject's layer and its sortingOrder to 5.
    /// </summary>
    public void SetAsUiObject(BaseClass character)
    {
        mCharacterClass = character;
        SetStageObject(gameObject);
        CharacterSprite.sortingLayerName = "UI";
        CharacterSprite.gameObject.layer = CharacterSprite.sortingOrder = 5;
    }
    /// <summary>
    /// The first call finds the centre and resets its local scale to one. If
    /// Render/centerOfCharacter is missing, Find returns null and the scale assignment throws.
    /// </summary>
    public Vector3 GetCenterOfCharacterWorldPos()
    {
        if(mStageCenter == null)
        {
            mStageCenter = transform.Find("Render/centerOfCharacter");
            mStageCenter.localScale = Vector3.one; 
        }
        return mStageCenter.position;
        
    }
    /// <summary>
    /// Shares the mStageCenter cache with GetCenterOfCharacterWorldPos, so whichever runs first
    /// does the lookup and the scale reset.
    /// </summary>
    public Transform GetCenterOfCharacter()
    {
        if (mStageCenter == null)
        {
            mStageCenter = transform.Find("Render/centerOfCharacter");
            mStageCenter.localScale = Vector3.one;
        }
        return mStageCenter;

    }
    /// <summary>
    /// Falls back in order: head position, then the centre only if already cached (the field is
    /// checked, so no lookup runs), then this transform. On an exception it logs the message and
    /// returns this position, or zero if the gameObject check fails.
    /// </summary>
    public Vector3 GetHeadOfCharacterWorldPos()
    {
        try
        {
            if (mStageHeadTrans == null)
            {
                if(mStageCenter != null)
                {
                    return GetCenterOfCharacter().position;
                }
                return transform.position;
            }
            
            
            return mStageHeadTrans.position;
        }
        catch(Exception e)
        {
            Debug.Log(e.Message);
            if (gameObject != null)
            {
                return transform.position;
            }
        }
        return Vector3.zero;
    }
    /// <summary>
    /// Returns null when SetStageObject found no Render/head child.
    /// </summary>
    public Transform GetHeadOfCharacter()
    {
        return mStageHeadTrans;
        
    }
    /// <summary>
    /// Looks only on this object itself, while Awake also searches children.
    /// </summary>
    public Rigidbody2D GetRididBody2D()
    {
        return GetStageObject().transform.GetComponent<Rigidbody2D>();
    }
    /// <summary>
    /// Rigidbodies are made Kinematic so physics forces never move the unit; the tweens below move
    /// the transform directly. A failed sound name is logged and skipped, and parsing continues
    /// with the next entry.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        Rigidbody2D rigidBody = GetComponent<Rigidbody2D>();
        if (rigidBody == null)
        {
            rigidBody = GetComponentInChildren<Rigidbody2D>(true);
        }
        if (rigidBody != null)
        {
            rigidBody.bodyType = RigidbodyType2D.Kinematic;
        }
        ObstructionType = ObstructionTypeEnum.PARTIAL;
        foreach (SoundsForTriggers s in SoundTriggers)
        {
            try
            {
                // Enum.Parse is case-sensitive and throws for unknown names; the catch below
                // handles that. Assigning through the indexer overwrites duplicates instead of
                // throwing.
                SoundTriggerEvents[s.triggerName] = (FModEvents) Enum.Parse(typeof(FModEvents), s.soundEvent);
            }
            catch(Exception e)
            {
                Debug.LogError("Couldn't find a sound event = " + s.soundEvent + " | " + e.Message);
            }

        }
    }

    /// <summary>
    /// Passing null clears the cached child references and returns. With an object, every path is
    /// searched under obj.transform. Render/character, a feetCircle and Render/centerOfCharacter
    /// must exist; the other children are optional.
    /// </summary>
    public void SetStageObject(GameObject obj)
    {
        if (obj == null)
        {
            mStageObjectFeet = null;
            mLight = null;
            mStageShadow = null;
            CharacterSprite = null;
            mStageCenter = null;
            mStageHeadTrans = null;
            PiercingBloodPosition = null;
            BluntBloodPosition = null;
            SlashingBloodPosition = null;
            mMouseOverCollision = null;
            CharacterObject = null;
            PaletteSwapper = null;
            return;
        }
        
        // A missing Render/character makes Find return null, and .gameObject then throws.
        CharacterObject = obj.transform.Find("Render/character").gameObject;
        CharacterSprite = CharacterObject.GetComponent<SpriteRenderer>();

        // The palette coroutine runs across frames, so PaletteSwapper is still null when this
        // method returns.
        if (this.CharacterClass != null && this.CharacterClass.HasAlternativePalettes)
        {
            StartCoroutine(_loadPalettes());
        }

        if (obj.transform.Find("Render/character/feetCircle") == null)
            mStageShadow = obj.transform.Find("Render/feetCircle").GetComponent<SpriteRenderer>();
        else
            mStageShadow = obj.transform.Find("Render/character/feetCircle").GetComponent<SpriteRenderer>();
        // The white tint keeps the shadow sprite's own colours and sets only its alpha, from
        // SHADOW_ALPHA.
        mStageShadow.color = new Color(1, 1, 1, SHADOW_ALPHA);
        mStageObjectFeet = obj.transform.Find("Render/Feet");
        mStageCenter = obj.transform.Find("Render/centerOfCharacter");
        // Unlike the lookups above, this path is not guarded, so a missing centre throws here.
        mStageCenter.localScale = Vector3.one;
       
        mStageHeadTrans = obj.transform.Find("Render/head");

        
        
        // The light is optional and starts hidden; ToggleLight shows it later.
        if(obj.transform.Find("Render/Light") != null)
        {
            mLight = obj.transform.Find("Render/Light").gameObject;
            mLight.SetActive(false);
        }

        // With no bloodCenter group, all three blood positions share the centre transform.
        if(obj.transform.Find("Render/character/bloodCenter") != null)
        {
            PiercingBloodPosition = obj.transform.Find("Render/character/bloodCenter/piercing");
            BluntBloodPosition = obj.transform.Find("Render/character/bloodCenter/blunt");
            SlashingBloodPosition = obj.transform.Find("Render/character/bloodCenter/slash");
        }
        else
        {
            Debug.Log("Couldn't find a place to put the characters blood anims so using their center of mass");
            SlashingBloodPosition = mStageCenter;
            PiercingBloodPosition = mStageCenter;
            BluntBloodPosition = mStageCenter;
        }

        // A shadow caster is added only when a class is set and the VFX option equals 1. Passing
        // false to SetParent keeps its local position at zero, so it sits on the feet, or on this
        // transform when there are no feet.
        if(CharacterClass != null && GlobalPrefabs.Instance.SystemOptions.VFX == 1)
        {
            Transform parent = mStageObjectFeet != null ? mStageObjectFeet : transform;
            GameObject casterObj = (GameObject)Instantiate(Loader.Instance.LoadAsset(CharacterClass.ShadowCasterPrefabLoc, BundleEnum.CharacterClasses), Vector3.zero, Quaternion.identity);
            casterObj.transform.SetParent(parent, false);
        }



        // The trigger starts disabled until something calls SetMouseOverCollisionEnabled(true).
        if (obj.transform.Find("Render/Trigger") != null)
        {
            mMouseOverCollision = obj.transform.Find("Render/Trigger").gameObject;
            SetMouseOverCollisionEnabled(false);
        }

       
    }

    /// <summary>
    /// Loads the hair, skin and outfit textures one after another, each time polling every frame
    /// until its callback fills the field. If a callback never fires, the coroutine waits forever.
    /// It then builds the PaletteSwap, waits for the class to have a stage object, refreshes the
    /// default skin and applies the class's current palette indices.
    /// </summary>
    private IEnumerator _loadPalettes()
    {
        Loader.Instance.LoadDynamicImage(this.CharacterClass.PaletteLocationHair + ".png", _paletteHairLoadDone);
        while(hairPalette == null)
        {
            // In a Unity coroutine, yielding any value that is not a yield instruction waits one
            // frame.
            yield return true;
        }
        Loader.Instance.LoadDynamicImage(this.CharacterClass.PaletteLocationSkin + ".png", _paletteSkinLoadDone);
        while (skinPalette == null)
        {
            yield return true;
        }
        Loader.Instance.LoadDynamicImage(this.CharacterClass.PaletteLocationOutfit + ".png", _paletteOutfitLoadDone);
        while (outfitPalette == null)
        {
            yield return true;
        }
        // All three textures are non-null here, because each loop above exits only once its
        // texture is set.
        PaletteSwapper = new PaletteSwap(CharacterSprite, this.skinPalette, this.outfitPalette, this.hairPalette);

		while(CharacterClass.StageObject == null) {
			yield return null;
		}

        ((BaseClass)this.CharacterClass).UpdateDefaultSkin();
        PaletteSwapper.UpdatePalette(this.CharacterClass.CurrentSkinPaletteIndex, this.CharacterClass.CurrentOutfitPaletteIndex, this.CharacterClass.CurrentHairPaletteIndex);
    }

    /// <summary>
    /// The five load callbacks each store the texture of the loaded sprite; their signature matches
    /// the LoadDynamicImage callback.
    /// </summary>
    public void _paletteBaseLoadDone(Sprite sprite, string[] meta, GameObject[] objects)
    {
        basePalette = sprite.texture;
    }

    public void _paletteAltLoadDone(Sprite sprite, string[] meta, GameObject[] objects)
    {
        altPalette = sprite.texture;
    }

    public void _paletteHairLoadDone(Sprite sprite, string[] meta, GameObject[] objects)
    {
        hairPalette = sprite.texture;
    }

    public void _paletteSkinLoadDone(Sprite sprite, string[] meta, GameObject[] objects)
    {
        skinPalette = sprite.texture;
    }

    public void _paletteOutfitLoadDone(Sprite sprite, string[] meta, GameObject[] objects)
    {
        outfitPalette = sprite.texture;
    }

    /// <summary>
    /// Does nothing when SetStageObject found no Render/Light child.
    /// </summary>
    public void ToggleLight(bool visible)
    {
        if(mLight != null)
        {
            mLight.SetActive(visible);
        }
    }

    /// <summary>
    /// Picks the ally or enemy prefab from IsGoodGuy and parents it to the head, keeping its world
    /// position, then places it 60 units above the head in local space. If there is no head,
    /// SetParent(null) moves it to the scene root and the local offset becomes the world point (0,
    /// 60, 0).
    /// </summary>
    public void ShowTurnIndicator()
    {
        HideTurnIndicator();
        if (CharacterClass.IsGoodGuy)
        {
            mTurnIndicator = Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Combat/AllyTurnIndicator.prefab"));
        }
        else
        {
            mTurnIndicator = Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Combat/EnemyTurnIndicator.prefab"));
        }
        mTurnIndicator.transform.SetParent(GetHeadOfCharacter(), true);
        mTurnIndicator.transform.localPosition = new Vector3(0, 60, 0);
    }

    public void HideTurnIndicator()
    {
        if(mTurnIndicator != null)
        {
            Destroy(mTurnIndicator);
        }
    }

    /// <summary>
    /// Forwards with endingDirectionFacing 0 and isAKnockback set to true, so the
    /// knockback-resistance check in the full overload applies to these calls.
    /// </summary>
    public void MoveToNewLocationGradually(Cell newCell, float time = 0.2f, bool showWalkingAnimation = false, bool turnToFaceDirection = false, float delay = 0f)
    {
        MoveToNewLocationGradually(newCell, time, showWalkingAnimation, turnToFaceDirection, delay, 0, true);
    }
    /// <summary>
    /// Forwards with endTurn false and triggerOnEnterCellCalls true.
    /// </summary>
    public void MoveToNewLocationGradually(Cell newCell, float time, bool showWalkingAnimation, bool turnToFaceDirection, float delay, int endingDirectionFacing, bool isAKnockback = false)
    {
	
        MoveToNewLocationGradually(newCell, time, showWalkingAnimation, turnToFaceDirection, delay, endingDirectionFacing, isAKnockback, false, true);
    }
    /// <summary>
    /// Forwards with triggerOnEnterCellCalls true.
    /// </summary>
    public void MoveToNewLocationGradually(Cell newCell, float time, bool showWalkingAnimation, bool turnToFaceDirection, float delay, int endingDirectionFacing, bool isAKnockback, bool endTurn)
    {
        MoveToNewLocationGradually(newCell, time, showWalkingAnimation, turnToFaceDirection, delay, endingDirectionFacing, isAKnockback, endTurn,true);
    }
    /// <summary>
    /// Skips the CanWeStandHere and knockback-resistance checks and the combat-active shortcut; it
    /// only needs a cell valid in combat and a living character.
    /// </summary>
    public void ForceMoveToNewLocationGradually(Cell newCell, float time = 0.2f, bool showWalkingAnimation = false, bool turnToFaceDirection = false, float delay = 0f, int endingDirectionFacing = 0, bool isAKnockback = false, bool endTurn = false, bool triggerOnEnterCellCalls = true)
    {
        if(newCell.ValidHexInCombat && CharacterClass != null && CharacterClass.IsAlive)
        {
            StartCoroutine(_moveToNewLocationGradually(newCell, time, showWalkingAnimation, turnToFaceDirection, delay, endingDirectionFacing, endTurn, triggerOnEnterCellCalls));
        }
    }
    /// <summary>
    /// Outside combat the move always starts. In combat it needs a standable cell, a living
    /// character, and either a non-knockback move or a character without ResistKnockback.
    /// Otherwise, a knockback into a taken or inactive cell bounces off. Any other failure does
    /// nothing, and endTurn is then never acted on.
    /// </summary>
    public void MoveToNewLocationGradually(Cell newCell, float time, bool showWalkingAnimation, bool turnToFaceDirection, float delay, int endingDirectionFacing, bool isAKnockback, bool endTurn, bool triggerOnEnterCellCalls)
    {
        if(!CombatEngineTIO.Instance.IsCombatActive || (newCell != null && newCell.CanWeStandHere && CharacterClass != null && CharacterClass.IsAlive  && (!isAKnockback || !CharacterClass.ResistKnockback)))
        {
            StartCoroutine(_moveToNewLocationGradually(newCell, time, showWalkingAnimation, turnToFaceDirection, delay, endingDirectionFacing, endTurn, triggerOnEnterCellCalls));
        }
        else
        {
            if((newCell != null && (newCell.IsTaken ||  !newCell.gameObject.activeInHierarchy) && CharacterClass != null && CharacterClass.IsAlive) && isAKnockback && !CharacterClass.ResistKnockback)
            {
                StartCoroutine(_bounceOffHex(newCell, delay, endTurn));
            }
            
        }
    }
    /// <summary>
    /// Tweens 120 units toward the blocked cell over 0.12 s and plays an impact. Deals 50 damage to
    /// any obstacle there, and 50 crushing damage plus one Staggered stack to any unit there. Then
    /// the character either falls into a hole, or takes 100 piercing (bouncing out of a hole) or 50
    /// crushing damage and returns.
    /// </summary>
    IEnumerator _bounceOffHex(Cell destinationCell, float delay, bool endTurn)
    {
        if(delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        
        Vector3 person1Pos = transform.position;
        // Uses an "as" cast, so a cell that is not a MyHexagon gives null, and reading
        // OccupyingObject below then throws.
        MyHexagon hex = destinationCell as MyHexagon;
        //pos 1 is someones bouncing off you and needs to bounce along where they were standing
        Vector3 movDirection = destinationCell.transform.position - transform.position;
        movDirection.Normalize();

        // Example: from (0,0) toward a cell at (200,0), the direction normalises to (1,0) and the
        // bounce target is (120,0).
        Vector3 bounceBackPos = transform.position +  (movDirection * 120);
        TinyTween.Vector2Tween tween = new TinyTween.Vector2Tween();
        tween.Start(transform.position, bounceBackPos, 0.12f, TinyTween.ScaleFuncs.Linear);
        while (tween.State == TinyTween.TweenState.Running)
        {
            tween.Update(Time.deltaTime);
            Vector2 val = tween.CurrentValue;
            // z is set 10 below its current value each frame; in the dungeon state, Update
            // recomputes z every frame anyway.
            transform.position = new Vector3(val.x, val.y, transform.position.z - 10);

            yield return 0;
        }
        //It bounces off and we may hit something

        bool isHole = false;
        bool bounceOutOfHole = false;
        // The hole flags are read before the obstacle takes damage, and the branches below use
        // these captured values.
        if (hex.OccupyingObject != null)
        {
            if (hex.OccupyingObject is CombatGridObstacle)
            {
                CombatGridObstacle obstacle = hex.OccupyingObject as CombatGridObstacle;

                isHole = obstacle.IsHole;
                bounceOutOfHole = obstacle.BounceOutOfHole;
                obstacle.TakeDamage(50);
            }
        }



        Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/SpriteEffects/CrushingImpact/CrushingImpact.prefab"), CharacterClass.StageObject.GetCenterOfCharacterWorldPos(), Quaternion.identity);
        if ((destinationCell).Unit != null)
        {
            (destinationCell).Unit.CharacterClass.TakeDamage(null, ResistType.CRUSHING, 50, null, false, false);
            // The unit is checked again because the damage call can leave the cell without a unit.
            if ((destinationCell).Unit != null)
            {
                (destinationCell).Unit.CharacterClass.AddDebuff(new DebuffStaggered((destinationCell).Unit.CharacterClass, null, 1));
            }
        }
        //are we falling into a hole cell

        if (isHole && !bounceOutOfHole)
        {
            // The character respawns at its starting position. No callback or new cell is passed,
            // so occupancy stays on the current Cell.
            yield return FallDownHole(hex, person1Pos, null, 0, null);
        }
        else
        {
            if(bounceOutOfHole )
            {
                tween = new TinyTween.Vector2Tween();
                // A bounce out of a hole first nudges the character 10 units down over 0.05 s,
                // then applies 100 piercing damage.
                tween.Start(transform.position, transform.position + new Vector3(0, -1 * 10, 0), 0.05f, TinyTween.ScaleFuncs.Linear);
                while (tween.State == TinyTween.TweenState.Running)
                {
                    tween.Update(Time.deltaTime);
                    Vector2 val = tween.CurrentValue;
                    transform.position = new Vector3(val.x, val.y, transform.position.z - 10);

                    yield return 0;
                }
                CharacterClass.TakeDamage(null, ResistType.PIERCING, 100, null,false,false);
            }
            else
            {
                CharacterClass.TakeDamage(null, ResistType.CRUSHING, 50, null, false, false);
            }

            CharacterClass.AddDebuff(new DebuffStaggered(CharacterClass, null, 1));
            // When the blocked cell is more than one step away, the character lands on the
            // neighbour of that cell on its own side, and occupancy moves there. Example: blocked
            // cell three hexes away, so the character ends one hex short of it.
            if (destinationCell.GetDistance(Cell) > 1)
            {
                HexDirection dir = Hexagon.GetHexDirection(destinationCell, Cell);

                destinationCell = (destinationCell as MyHexagon).GetCelInDirection(dir);
                person1Pos = destinationCell.transform.position;
                Cell.SetOccupiedObject(null);
                destinationCell.SetOccupiedObject(this);
                Cell = destinationCell;
            }
            tween = new TinyTween.Vector2Tween();
            tween.Start(transform.position, person1Pos, 0.12f, TinyTween.ScaleFuncs.Linear);
            while (tween.State == TinyTween.TweenState.Running)
            {
                tween.Update(Time.deltaTime);
                Vector2 val = tween.CurrentValue;
                transform.position = new Vector3(val.x, val.y, transform.position.z - 10);

                yield return 0;
            }
        }

        // Snaps exactly to the target after the tween, then pauses 0.2 s before the occupancy
        // check.
        transform.position = person1Pos;
        yield return new WaitForSeconds(.2f);
        // If another unit now holds this cell, the character moves to the closest cell to its
        // position and tweens there.
        if(Cell.Unit != null && Cell.Unit != this)
        {
            Debug.Log("we bounced off something back on the return back our cell is taken! find another spot");
            destinationCell = CombatEngineTIO.Instance.CellGrid.GetClosestCellToPosition(transform.position);
            person1Pos = destinationCell.transform.position;
            destinationCell.SetOccupiedObject(this);
            Cell = destinationCell;
            tween = new TinyTween.Vector2Tween();
            tween.Start(transform.position, person1Pos, 0.12f, TinyTween.ScaleFuncs.Linear);
            while (tween.State == TinyTween.TweenState.Running)
            {
                tween.Update(Time.deltaTime);
                Vector2 val = tween.CurrentValue;
                transform.position = new Vector3(val.x, val.y, transform.position.z - 10);

                yield return 0;
            }
        }
        // Releases the dialogue system's wait on this character's animation before any turn
        // change.
        QuestAndDialogueLoader.Instance.WaitOnCharacterAnimToFinish = false;

        if(endTurn)
        {
                CombatEngineTIO.Instance.GoToNextTurn(CharacterClass);
        }
    }

    /// <summary>
    /// Zeroes walk speed and sets AbortMovement so a running move loop stops. After 0.065 s plus
    /// extraDelay it spawns a mask 140 units above the hole and drops the character 350 units over
    /// 0.3 s with cubic ease-in. It hides it for 0.7 s, then places it at newPosition and applies
    /// 100 crushing damage and one Disabled stack. Finally it restores sprite masking, invokes cb
    /// and clears AbortMovement.
    /// </summary>
    public IEnumerator FallDownHole(Cell holeCell, Vector3 newPosition, FallingCb cb, float extraDelay, Cell newCell)
    {
        SetAnimFloat("Speed", 0);
        AbortMovement = true;
        yield return new WaitForSeconds(0.065f + extraDelay);

        //start it falling and put in the hole movemask
        GameObject mask = Instantiate(Loader.Instance.LoadAsset("Prefabs/Dungeons/Cave/_SCENES/Props/TempMaskForPlayer.prefab"), holeCell.transform.position + new Vector3(0, 140, 0), Quaternion.identity);

        TinyTween.Vector2Tween tween = new TinyTween.Vector2Tween();
        tween.Start(transform.position, transform.position + new Vector3(0, -1 * 350, 0), 0.3f, TinyTween.ScaleFuncs.CubicEaseIn);


        SpriteRenderer[] renders = this.CharacterClass.StageObject.transform.GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer s in renders)
        {
            // Every child sprite shows only inside the hole mask, so the character seems to sink
            // into the hole.
            s.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
        }

        // Removed with the same id after damage is applied; stopping the coroutine between the two
        // leaves the block registered.
        ShortGuid id = CombatEngineTIO.Instance.AddEndOfRoundBlock("hole anim");

        while (tween.State == TinyTween.TweenState.Running)
        {
            tween.Update(Time.deltaTime);
            Vector2 val = tween.CurrentValue;
            transform.position = new Vector3(val.x, val.y, transform.position.z - 10);

            yield return 0;
        }
        // Parks the character far from the stage while it is hidden.
        transform.position = new Vector3(9999, 9999, 9999);
        yield return new WaitForSeconds(0.7f);
        Destroy(mask);
        transform.position = newPosition;

        // occupancy moves only when a new cell is given; otherwise the character stays registered
        // on its current Cell.
        if (newCell != null)
        {
            Cell.SetOccupiedObject(null);
            newCell.SetOccupiedObject(this);
            Cell = newCell;
        }
        CharacterClass.TakeDamage(null, ResistType.CRUSHING, 100, null, false, false);
        CharacterClass.AddDebuff(new DebuffDisabled(CharacterClass, null, 1));
        foreach (SpriteRenderer s in this.CharacterClass.StageObject.transform.GetComponentsInChildren<SpriteRenderer>())
        {
            s.maskInteraction = SpriteMaskInteraction.None;
        }
        CombatEngineTIO.Instance.RemoveEndOfRoundBlock(id);
        if (cb != null)
        {
            cb();
        }
        AbortMovement = false;
    }

    /// <summary>
    /// FallingCb is the optional callback FallDownHole invokes at the very end.
    /// </summary>
    public delegate void FallingCb();
    public delegate void OnEnterCellDuringGradualMove(Cell c, BaseUnitStageObject u);

    /// <summary>
    /// Interrupts casting before the delay, faces and animates, then tweens when time is above
    /// zero; a time of zero or less jumps straight to the end step. The old hex is reset and
    /// released, exit and enter events fire, and the turn can pass on.
    /// </summary>
    IEnumerator _moveToNewLocationGradually(Cell destinationCell, float time, bool showWalkingAnimation, bool turnToFaceDirection, float delay, int endingDirectionFacing, bool endTurn, bool triggerOnEnterCellCalls)
    {
        List<ResistType> debuffsToRemove = new List<ResistType>
        {
            ResistType.TAUNT, ResistType.CHARM, ResistType.SLEEP, ResistType.FREEZE
        };

        //If we are attacking, interrupt our attack or our stuff will destroy us
        CharacterClass.InterruptCasting(debuffsToRemove);

        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        Vector3 newCellPos = destinationCell.transform.position;
        // Compares x with the current Cell, so equal x counts as facing left.
        bool walkingRight = newCellPos.x > this.Cell.transform.position.x;
        if (turnToFaceDirection)
        {
            SetFacing(walkingRight);
        }
        if (showWalkingAnimation)
        {
            SetAnimFloat("Speed", 1);
        }

        if (time > 0)
        {
            TinyTween.Vector2Tween tween = new TinyTween.Vector2Tween();
            tween.Start(transform.position, newCellPos, time, TinyTween.ScaleFuncs.Linear);
            List<Cell> cellsHit = new List<Cell>();
            // The start cell is pre-listed so leaving it never fires an enter event.
            cellsHit.Add(this.Cell);
            float runningTime = 0;
            while (tween.State == TinyTween.TweenState.Running && !AbortMovement)
            {
                runningTime += Time.deltaTime;
                tween.Update(Time.deltaTime);
                Vector2 val = tween.CurrentValue;
                transform.position = new Vector3(val.x, val.y, transform.position.z - 10);
                //Ensures we hit traps
                if (triggerOnEnterCellCalls)
                {
                    runningTime = 0;
                    Cell cell = CombatEngineTIO.Instance.CellGrid.GetClosestCellToPosition(transform.position, false); ;
                    // The destination is excluded here so its enter event fires only once, after
                    // the loop. Each other cell fires at most once per move.
                    if (destinationCell != cell && !cellsHit.Contains(cell))
                    {
                        EventManager.Instance.TriggerOnEnterCombatCellEvent(cell, CharacterClass);
                        cellsHit.Add(cell);

                    }
                }

                yield return 0;
            }
        }

        if (showWalkingAnimation)
        {
            SetAnimFloat("Speed", 0);
        }
        if (endingDirectionFacing != 0)
        {
            // 1 faces right, and any other non-zero value faces left; 0 leaves facing unchanged.
            SetFacing(endingDirectionFacing == 1);
        }

        Cell tmpCell = destinationCell;
        MyHexagon hex = this.Cell as MyHexagon;
        hex.MarkAsTurnover();
        hex.HideAll();

        // The old cell is released only when it holds no obstacle and its unit is this character,
        // so other occupants are not cleared.
        if(hex.Obstacle == null && hex.Unit != null && hex.Unit.CharacterClass == this.CharacterClass)
        {
            this.Cell.SetOccupiedObject(null);
        }


        
        EventManager.Instance.TriggerOnExitCombatCellEvent(Cell, CharacterClass);
        Cell = tmpCell;

        if(CharacterClass.IsAlive) //has to be alive, or poison or something else could of finished of the target and befor the hex gets it
        {
            Cell.SetOccupiedObject(CharacterClass.StageObject);
        }

        QuestAndDialogueLoader.Instance.WaitOnCharacterAnimToFinish = false;
        // After an aborted move, the position stays wherever FallDownHole put it and no enter
        // event fires.
        if(!AbortMovement)
        {
            transform.position = Cell.transform.position;
            EventManager.Instance.TriggerOnEnterCombatCellEvent(Cell, CharacterClass);
        }
        
        if (endTurn)
        {
            CombatEngineTIO.Instance.GoToNextTurn(CharacterClass);
        }
    }

    /// <summary>
    /// Returns this component's own gameObject, so the stage object and this unit share one
    /// transform.
    /// </summary>
    public GameObject GetStageObject()
    {
        return gameObject;
    }
    /// <summary>
    /// Expects a SpeechBubble child under the first child; Find returns null otherwise and
    /// .position throws.
    /// </summary>
    public virtual Vector3 GetPositionOfSpeechBubble()
    {
        return GetStageRenderTransform().Find("SpeechBubble").position;
    }
    /// <summary>
    /// Takes the first child by index; the other lookups address the same object by the name
    /// Render.
    /// </summary>
    public Transform GetStageRenderTransform()
    {
        return gameObject.transform.GetChild(0);
    }
    public Transform GetStageObjectCharacterTransform()
    {
        return gameObject.transform;
    }
    /// <summary>
    /// localPosition is relative to the parent, unlike GetPosition, which returns world space.
    /// </summary>
    public Vector3 GetStagePosition()
    {
        return GetStageObjectCharacterTransform().localPosition;
    }
    /// <summary>
    /// The camera focus is the world position raised 50 units in y.
    /// </summary>
    public Vector3 GetCameraFocusPosition()
    {
        Vector3 position = GetStageObjectCharacterTransform().position;
        position.y += 50;
        return position;
    }

    /// <summary>
    /// Facing comes from the sign of the x scale; a zero scale counts as facing left.
    /// </summary>
    public virtual bool IsFacingRight { get { return transform.localScale.x > 0; } }
    /// <summary>
    /// Only the sign of x changes, and the size is kept: x = -2 with facingRight becomes 2, and 2
    /// with left becomes -2.
    /// </summary>
    public void SetFacing(bool facingRight)
    {
        Vector3 scale = transform.localScale;
        if (facingRight)
        {
            scale.x = Mathf.Abs(scale.x);
        }
        else
        {
            scale.x = Mathf.Abs(scale.x) * -1;
        }
        transform.localScale = scale;
    }

    public Vector3 GetPosition()
    {
        return GetStageObjectCharacterTransform().position;
    }

    public GameObject GetCollisionCircle()
    {
        Transform collision = GetStageObjectCharacterTransform().Find("Render/Collision");
        if (collision != null)
        {
            return collision.gameObject;
        }
        return null;
    }

    /// <summary>
    /// The implicit bool conversion also treats a destroyed object as absent.
    /// </summary>
    public void SetMouseOverCollisionEnabled(bool enabled)
    {
        if (mMouseOverCollision)
        {
            mMouseOverCollision.SetActive(enabled);
        }
    }

    public void DisableCollision()
    {
        GameObject col = GetCollisionCircle();
        if (col != null)
        {
            col.SetActive(false);
        }
    }

    /// <summary>
    /// Searched on every call; SetAnimFloat tolerates a missing Animator, but a missing
    /// Render/character throws here.
    /// </summary>
    public Animator GetAnimator()
    {
        return GetStageObject().transform.Find("Render/character").GetComponent<Animator>();
    }
    public void ShowOutline(bool visible)
    {
        ShowOutline(visible, Color.cyan, true);
    }
    /// <summary>
    /// Rebuilds the outline on every call and mirrors the highlight in the turn-order UI; the last
    /// argument there is true only for cyan. Hiding clears the flag that FlashOutline polls. A
    /// flash starts only when none is already running.
    /// </summary>
    public void ShowOutline(bool visible, Color color, bool flash = true)
    {
       Destroy(Outline);
        //temr fix to setting highlights on our column
        (GameObject.FindGameObjectWithTag("TurnOrder").GetComponent<TurnOrderUI>()).SetHighlighted(CharacterClass, visible, color == Color.cyan);
        if(!visible)
        {
            mOutlineFlashing = false;
        }
        else
        {
            Outline = GlobalPrefabs.Instance.CreateOutlineOnObject(CharacterObject.transform);
        }
        if(Outline != null)
        {
            Outline.GetComponent<SpriteOutliner>().SetColor(color);
        }
        if(visible && flash && !mOutlineFlashing)
        {
            StartCoroutine(FlashOutline(color));
        }
    }
    /// <summary>
    /// Shared by ShowOutline and FlashOutline; FlashOutline's loop runs until ShowOutline(false)
    /// clears it.
    /// </summary>
    bool mOutlineFlashing = false;
    IEnumerator FlashOutline(Color color)
    {
        mOutlineFlashing = true;
        SpriteOutliner spriteOutline = Outline.GetComponent<SpriteOutliner>();
        float timer = 0;

        while (mOutlineFlashing)
        {
            timer += (Time.deltaTime * 5);
            // Power swings between 1.7 and 2.7; the timer grows 5 per second, so one cycle takes
            // about 1.26 s.
            spriteOutline.SetPower(((Mathf.Sin(timer) * 0.5f) + 2.2f));
            yield return null;
        }
    }

    /// <summary>
    /// Set true by ShowFriendlyFireWarning. The warning coroutine runs until outside code sets it
    /// false.
    /// </summary>
    public bool ShowingFriendlyFireWarning { get; set; }

    public void ShowFriendlyFireWarning()
    {
        ShowingFriendlyFireWarning = true;
        if(!ActiveWarningShowingRoutine)
        {
            StartCoroutine(ShowFriendlyFireWarningAnim());
        }
    }

    /// <summary>
    /// Keeps repeated warning requests from starting a second coroutine.
    /// </summary>
    bool ActiveWarningShowingRoutine = false;
    IEnumerator ShowFriendlyFireWarningAnim()
    {
        ActiveWarningShowingRoutine = true;
        GameObject ui = GameObject.FindGameObjectWithTag("TurnOrder");
        ui.GetComponent<TurnOrderUI>().SetHighlighted(CharacterClass, true, false);

        
        GameObject mObj = GlobalPrefabs.Instance.CreateFillOnObject(CharacterObject.transform);
        SpriteOutliner outliner = mObj.GetComponent<SpriteOutliner>();
        float timer = 0;

        while (ShowingFriendlyFireWarning)
        {
            timer += (Time.deltaTime * 8);
            // Alpha swings between 0.25 and 0.75; the timer grows 8 per second, so one cycle takes
            // about 0.79 s.
            outliner.SetAlpha(((Mathf.Sin(timer) * 0.25f) + 0.50f));
            yield return null;
        }
        // When the flag clears, the fill and the turn-order highlight are removed and another
        // warning can start.
        Destroy(mObj);
        GameObject.FindGameObjectWithTag("TurnOrder").GetComponent<TurnOrderUI>().SetHighlighted(CharacterClass, false, false);
        ActiveWarningShowingRoutine = false;
    }
    

    /// <summary>
    /// First looks for a skill whose AnimationName matches LastTriggerUsed; the first match plays
    /// either its hit sound or its normal audio. Only if no skill matched does it use the trigger
    /// table. The trigger is cleared afterwards, so a repeated call does not replay the same table
    /// sound.
    /// </summary>
    public void PlaySoundBasedOnLastTriggerUsed(bool isAnAttackHitSound = false)
    {
        bool soundPlayed = false;
        if (CharacterClass != null)
        {
            IList<BaseSkill> skillSounds = CharacterClass.GetSkills();

            foreach (BaseSkill s in skillSounds)
            {
                if (s.AnimationName == LastTriggerUsed)
                {
                    if (isAnAttackHitSound)
                    {
                        s.PlayHitLandedSound();
                    }
                    else
                    {
                        s.OnPlayAudio();
                    }
                    soundPlayed = true;
                    break;
                }
            }
        }
        
        if (!soundPlayed && LastTriggerUsed != null && LastTriggerUsed != "" && SoundTriggerEvents.ContainsKey(LastTriggerUsed))
        {
            FModEvents evt = SoundTriggerEvents[LastTriggerUsed];
            // An entry that parsed to FModEvents.Count is skipped.
            if (evt != FModEvents.Count)
            {
                FModSounds.Instance.PlayOneShot(evt, transform.position);
            }
        }
        LastTriggerUsed = "";

    }

    public void SetAnimFloat(string anim, float val)
    {
        Animator ani = GetAnimator();
        if (ani != null)
        {
            ani.SetFloat(anim, val);
        }
    }

    public void DoBloodSplatterEffects()
    {
        StartCoroutine(_doBloodSplatterEffects());
    }

    /// <summary>
    /// The fade value falls from 1.5 to 0 over 2.5 s, and alpha is capped at 0.75. The splatter
    /// stays at 0.75 for about 1.25 s, then fades to 0. The mask copies the character's current
    /// sprite every frame so it follows the animation.
    /// </summary>
    IEnumerator _doBloodSplatterEffects()
    {
        if(CharacterSprite != null)
        {
            if(BloodSplatterEffect == null)
            {
                BloodSplatterEffect = Instantiate(GlobalPrefabs.Instance.BloodSplatterOnCharacterEffect, CharacterObject.transform).GetComponent<SpriteMask>();
                // Sits 5 units toward the camera in local z, in front of the character sprite.
                BloodSplatterEffect.transform.localPosition = new Vector3(0, 0, -5);
                BloodSplatterEffect.gameObject.SetActive(false);
            }
            TinyTween.FloatTween tween = new TinyTween.FloatTween();
            tween.Start(1.50f, 0, 2.5f, TinyTween.ScaleFuncs.Linear);
            SpriteRenderer[] effects = BloodSplatterEffect.gameObject.GetComponentsInChildren<SpriteRenderer>();
            BloodSplatterEffect.gameObject.SetActive(true);
            while (tween.State == TinyTween.TweenState.Running)
            {
                tween.Update(Time.deltaTime);
                foreach(SpriteRenderer sprite in effects)
                {
                    Color curCol = sprite.color;
                    curCol.a = Mathf.Min(0.75f, tween.CurrentValue);
                    sprite.color = curCol;
                }
                BloodSplatterEffect.sprite = CharacterSprite.sprite;
                yield return null;
            }
            BloodSplatterEffect.gameObject.SetActive(false);
        }
    }
    


    /// <summary>
    /// In the dungeon state, sets z to half of localPosition.y plus half of AdditionalZ; for y 200
    /// and AdditionalZ 20, z is 110. During combat it keeps an edge pointer for a living unit that
    /// is off screen. It checks right, left, bottom, then top, and only the first match applies.
    /// </summary>
    private void Update()
    {
        if(GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON)
        {
            transform.position = new Vector3(transform.position.x, transform.position.y, transform.localPosition.y * 0.5f + AdditionalZ * .5f);


            if (CombatEngineTIO.Instance.IsCombatActive && mStageCenter != null && CharacterClass != null && CharacterClass.IsAlive)
            {
                float screenLeft = CameraAnimManager.Instance.CameraPosition.x - Utility.ScreenWidth * 0.5f;
                float screenBottom = CameraAnimManager.Instance.CameraPosition.y - Utility.ScreenHeight * 0.5f;
                float rotAmt = 0;
                float xMid = Utility.ScreenWidth * 0.5f;
                // Right edge: the pointer is pinned 110 units in from the right at the character's
                // screen y, with no rotation.
                if (transform.position.x > screenLeft + Utility.ScreenWidth)
                {
                    if (OffScreenPointer == null)
                    {
                        OffScreenPointer = Instantiate(CharacterClass.IsGoodGuy ? TioDungeons.Instance.CharacterPointerAllyPrefab : TioDungeons.Instance.CharacterPointerEnemyPrefab, CombatEngineTIO.Instance.CombatUi);
                        OffScreenPointer.transform.SetAsFirstSibling();
                    }
                    RectTransform tmpCanvasTrans = CombatEngineTIO.Instance.CombatUi.GetComponentInParent<Canvas>().GetComponent<RectTransform>();
                    Vector2 screenPos = Utility.GetScreenPosFromWorldPosWithCanvas(transform.position, tmpCanvasTrans,false);
                    OffScreenPointer.GetComponent<RectTransform>().anchoredPosition = new Vector2(Utility.ScreenWidth - 110, screenPos.y);
                }
                else if ((transform.position.x - 50) < screenLeft)
                {
                    if (OffScreenPointer == null)
                    {
                        OffScreenPointer = Instantiate(CharacterClass.IsGoodGuy ? TioDungeons.Instance.CharacterPointerAllyPrefab : TioDungeons.Instance.CharacterPointerEnemyPrefab, CombatEngineTIO.Instance.CombatUi);
                        OffScreenPointer.transform.localScale = new Vector3(-1,1,1);
                        OffScreenPointer.transform.SetAsFirstSibling();
                    }
                    RectTransform tmpCanvasTrans = CombatEngineTIO.Instance.CombatUi.GetComponentInParent<Canvas>().GetComponent<RectTransform>();
                    Vector2 screenPos = Utility.GetScreenPosFromWorldPosWithCanvas(transform.position, tmpCanvasTrans,false);
                    OffScreenPointer.GetComponent<RectTransform>().anchoredPosition = new Vector2(160, screenPos.y);
                }
                else if ((transform.position.y + 80) < screenBottom)
                {
                    rotAmt = 270;
                    if (OffScreenPointer == null)
                    {
                        OffScreenPointer = Instantiate(CharacterClass.IsGoodGuy ? TioDungeons.Instance.CharacterPointerAllyPrefab : TioDungeons.Instance.CharacterPointerEnemyPrefab, CombatEngineTIO.Instance.CombatUi);
                    }
                    RectTransform tmpCanvasTrans = CombatEngineTIO.Instance.CombatUi.GetComponentInParent<Canvas>().GetComponent<RectTransform>();
                    Vector2 screenPos = Utility.GetScreenPosFromWorldPosWithCanvas(transform.position, tmpCanvasTrans,false);
                    float heightPos = (screenPos.x >= xMid - (RENDER_WIDTH_OFFSCREEN_PADDING) && screenPos.x <= xMid + (RENDER_WIDTH_OFFSCREEN_PADDING))  ? RENDER_HEIGHT_OFFSCREEN_PADDING_SMALL : RENDER_HEIGHT_OFFSCREEN_PADDING_BIG;
                    OffScreenPointer.GetComponent<RectTransform>().anchoredPosition = new Vector2(screenPos.x, heightPos);
                }
                else if (transform.position.y > screenBottom + Utility.ScreenHeight)
                {
                    rotAmt = 90;
                    if (OffScreenPointer == null)
                    {
                        OffScreenPointer = Instantiate(CharacterClass.IsGoodGuy ? TioDungeons.Instance.CharacterPointerAllyPrefab : TioDungeons.Instance.CharacterPointerEnemyPrefab, CombatEngineTIO.Instance.CombatUi);
                    }
                    RectTransform tmpCanvasTrans = CombatEngineTIO.Instance.CombatUi.GetComponentInParent<Canvas>().GetComponent<RectTransform>();
                    Vector2 screenPos = Utility.GetScreenPosFromWorldPosWithCanvas(transform.position, tmpCanvasTrans,false);
                    float heightPos = (screenPos.x >= xMid - (WIDTH_OFFSCREEN_PADDING) && screenPos.x <= xMid + (WIDTH_OFFSCREEN_PADDING))  ? HEIGHT_OFFSCREEN_PADDING_SMALL : HEIGHT_OFFSCREEN_PADDING_BIG;
                    OffScreenPointer.GetComponent<RectTransform>().anchoredPosition = new Vector2(screenPos.x, Utility.ScreenHeight - heightPos);
                }                
                else
                {
                    // Back on screen, the pointer is destroyed so the next exit creates a new one.
                    if (OffScreenPointer != null)
                    {
                        Destroy(OffScreenPointer);
                        OffScreenPointer = null;
                    }
                }

                if (OffScreenPointer != null)
                {
                    // LookRotation(forward) is the identity, so the pointer ends with a pure z
                    // rotation of rotAmt (0, 90 or 270).
                    Quaternion rot = Quaternion.LookRotation(Vector3.forward);
                    rot *= Quaternion.Euler(0, 0, rotAmt);
                    OffScreenPointer.GetComponent<RectTransform>().localRotation = rot;
                }
            }
            else if (OffScreenPointer != null)
            {
                Destroy(OffScreenPointer);
                OffScreenPointer = null;
            }
        }
    }

    /// <summary>
    /// Only on this character's turn in combat, when it can undo and the grid waits for input or
    /// has an ability selected. Nobody in the living party may be moving. Movement points reset to
    /// the rounded MOV stat, and the character returns to CellAtStartOfTurn with its start facing.
    /// Each other living party member whose cell changed also returns to its start cell.
    /// </summary>
    public void AttemptUndoMovement()
    {
        if(CombatEngineTIO.Instance.IsCombatActive && CombatEngineTIO.Instance.GetCurrentCharactersTurn() == CharacterClass && CharacterClass.CanUndoMovement)
        {
            if (CombatEngineTIO.Instance.CellGrid.CellGridState is CellGridStateWaitingForInput || CombatEngineTIO.Instance.CellGrid.CellGridState is CellGridStateAbilitySelected)
            {
                if (!isMoving)
                {
                    foreach (BaseClass c in PartyManager.Instance.GetCurrentAliveParty())
                    {
                        if (c != null && c.StageObject != null && c.StageObject.isMoving)
                        {
                            return;
                        }
                    }
                    if (CellAtStartOfTurn != null)
                    {
                        CombatEngineTIO.Instance.RemoveMovedCharacter(CharacterClass);
                        MovPointsRemaining = Utility.RoundToInt(CharacterClass.GetCurrentSubStat(CharacterEnums.CharacterSubStats.MOV));
                        Cell.MarkAsTurnover();
                        Cell.SetOccupiedObject(null);
                        Cell = CellAtStartOfTurn;
                        Cell.SetOccupiedObject(this);
                        Cell.MarkAsCurrentTurn();
                        CharacterClass.StageObject.SetFacing(FacingRightOnStartOfTurn);
                        transform.position = Cell.transform.position;
                        CharacterClass.PreventSprintThisTurn = false;
                        GameObject.Find("Canvas/CombatUI/Skillbar").GetComponent<SkillbarUI>().SetCurrentlySelectedCharacter(CharacterClass);
                        CombatEngineTIO.Instance.CellGrid.CellGridState = new CellGridStateUnitSelected(CombatEngineTIO.Instance.CellGrid, this);
                        foreach (BaseClass c in PartyManager.Instance.GetCurrentAliveParty())
                        {
                            if (c != CharacterClass && c.StageObject.CellAtStartOfTurn != c.StageObject.Cell && c.StageObject.CellAtStartOfTurn != null && c.StageObject.Cell != null)
                            {

                                // Other members get their cell, facing and position restored, but
                                // their movement points are not reset.
                                c.StageObject.Cell.SetOccupiedObject(null);
                                
                                c.StageObject.Cell = c.StageObject.CellAtStartOfTurn;
                                c.StageObject.Cell.SetOccupiedObject(c.StageObject);
                                c.StageObject.SetFacing(c.StageObject.FacingRightOnStartOfTurn);
                                c.StageObject.transform.position = c.StageObject.Cell.transform.position;
                                
                            }
                        }

                        // Flanking is checked again after everyone is restored, and StoppedMoving
                        // then closes the move.
                        CombatEngineTIO.Instance.CheckIfCharactersAreFlanked();
                        CharacterClass.StoppedMoving();
                    }
                }
            }
        }
    }


    /// <summary>
    /// Created and destroyed only by Update; it is parented to the combat UI, not to this object.
    /// </summary>
    GameObject OffScreenPointer;
    /// <summary>
    /// The RENDER_ values set the bottom-edge band and heights; the others set the top edge.
    /// </summary>
    const float RENDER_WIDTH_OFFSCREEN_PADDING = 220;
    const float RENDER_HEIGHT_OFFSCREEN_PADDING_BIG = 40;
    const float RENDER_HEIGHT_OFFSCREEN_PADDING_SMALL = 170;
    const float WIDTH_OFFSCREEN_PADDING = 350;
    const float HEIGHT_OFFSCREEN_PADDING_BIG = 40;
    const float HEIGHT_OFFSCREEN_PADDING_SMALL = 155;
}
