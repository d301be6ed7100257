using System.Collections.Generic;
using CharacterEnums;

/// <summary>
/// A timed effect on a character. BaseClass drives it: AddBuff/AddDebuff apply it (a newer one of the same
/// name replaces the older, the longer-lasting is kept), ProcessNextTurn runs at the start of the owner's
/// turn, ProcessEndOfTurn at its end (true = expired), and Shutdown when it is removed. Rounds are counted at
/// the end of the owner's turns; one applied during the owner's own turn starts counting at its next turn.
/// RoundsToLast -1 never runs out.
/// </summary>
public class BuffBase : TempAttributeModBase
{
    public const string RESOURCE_STATUS_FOLDER = "Art/UI/statusIcons/";

    public BaseClass Character;
    public BaseClass SecondaryCharacter;
    public int RoundsToLast;
    public int CurrentRound;
    public ResistType Type = ResistType.NONE;
    public string UniqueNameId = "";
    // the owner loses its turns while this is on
    public bool AttackDisabled;

    protected bool mIsShutdown;
    private bool mSkipNextEndOfTurn;
    private readonly List<KeyValuePair<CharacterSubStats, StatMod>> mStatMods = new List<KeyValuePair<CharacterSubStats, StatMod>>();

    public BuffBase(BaseClass character, BaseClass secondaryCharacter, int roundsToLast)
    {
        Character = character;
        SecondaryCharacter = secondaryCharacter;
        RoundsToLast = roundsToLast;
        CombatEngineTIO engine = CombatEngineTIO.Instance;
        mSkipNextEndOfTurn = engine != null && engine.IsCombatActive && character != null && engine.GetCurrentCharactersTurnIfInCombat() == character;
    }

    /// <summary>Adds a stat change to the owner that lasts until this effect is shut down.</summary>
    protected void AddStatMod(CharacterSubStats stat, int amount, float percent)
    {
        if (Character == null)
        {
            return;
        }
        StatMod mod = Character.AddSubStatMod(stat, new StatMod(-1, amount, percent));
        mStatMods.Add(new KeyValuePair<CharacterSubStats, StatMod>(stat, mod));
    }

    private void RemoveStatMods()
    {
        foreach (KeyValuePair<CharacterSubStats, StatMod> pair in mStatMods)
        {
            Character.RemoveSubStatMod(pair.Key, pair.Value);
        }
        mStatMods.Clear();
    }

    /// <summary>Called once when the effect is put on the owner.</summary>
    public virtual void DoInitialEffects()
    {
    }

    /// <summary>Called on a new effect that takes the place of an older one of the same name.</summary>
    public virtual void Replace(BuffBase previous)
    {
    }

    /// <summary>Start of the owner's turn; true removes the effect.</summary>
    public virtual bool ProcessNextTurn(BaseClass character)
    {
        return false;
    }

    /// <summary>End of the owner's turn: counts a round; true when it has run out.</summary>
    public virtual bool ProcessEndOfTurn()
    {
        if (mSkipNextEndOfTurn)
        {
            mSkipNextEndOfTurn = false;
            return false;
        }
        if (RoundsToLast == -1)
        {
            return false;
        }
        CurrentRound++;
        return CurrentRound >= RoundsToLast;
    }

    /// <summary>The owner took damage; true removes the effect.</summary>
    public virtual bool OnDamageReceived()
    {
        return false;
    }

    public virtual void Shutdown()
    {
        if (mIsShutdown)
        {
            return;
        }
        mIsShutdown = true;
        RemoveStatMods();
        OnShutdown();
    }

    protected virtual void OnShutdown()
    {
    }
}
