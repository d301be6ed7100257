/// <summary>
/// A harmful timed effect, named and drawn after its ResistType (the type the character may resist or be
/// immune to). FinishedCallback tells whoever applied it that it ended, and whether it ran its course.
/// </summary>
public class DebuffBase : BuffBase
{
    /// <summary>
    /// ranItsCourse is true only when the full duration ran out. Any earlier removal reports false.
    /// </summary>
    public delegate void DebuffFinished(bool ranItsCourse, DebuffBase debuff);
    public DebuffFinished FinishedCallback;

    /// <summary>
    /// Name, icon and UniqueNameId all derive from the type, so two debuffs of one type share an id
    /// unless a subclass changes it.
    /// </summary>
    public DebuffBase(BaseClass character, BaseClass secondaryCharacter, int roundsToLast, ResistType type) : base(character, secondaryCharacter, roundsToLast)
    {
        Type = type;
        Name = Resist.GetNameFromEnum(type);
        // LargeIconPrefab is indexed by the enum value, so each type used here needs an entry.
        ResourceIcon = Resist.LargeIconPrefab[(int)type];
        UniqueNameId = Name;
    }

    /// <summary>A new debuff of the given type (cell effects that debuff whoever enters them).</summary>
    public static DebuffBase GetNewDebuffByType(ResistType type, BaseClass character, BaseClass secondaryCharacter, int roundsToLast)
    {
        // Any type without a dedicated class falls back to a plain DebuffBase that carries only
        // its type and duration.
        switch (type)
        {
            case ResistType.BLEED: return new DebuffBleed(character, secondaryCharacter, roundsToLast);
            case ResistType.POISON: return new DebuffPoison(character, secondaryCharacter, roundsToLast);
            case ResistType.STUN: return new DebuffDisabled(character, secondaryCharacter, roundsToLast);
            case ResistType.CHARM: return new DebuffCharm(character, secondaryCharacter, roundsToLast);
            case ResistType.SLEEP: return new DebuffSleep(character, secondaryCharacter, roundsToLast);
            case ResistType.FREEZE: return new DebuffFrozen(character, secondaryCharacter, roundsToLast);
            case ResistType.BURN: return new DebuffBurn(character, secondaryCharacter, roundsToLast);
            case ResistType.SILENCE: return new DebuffSilence(character, secondaryCharacter, roundsToLast);
            case ResistType.BLIND: return new DebuffBlind(character, secondaryCharacter, roundsToLast);
            case ResistType.FEAR: return new DebuffFear(character, secondaryCharacter, roundsToLast);
            case ResistType.RESTRAIN: return new DebuffRestrain(character, secondaryCharacter, roundsToLast);
            case ResistType.TAUNT: return new DebuffTaunt(character, secondaryCharacter, roundsToLast);
            case ResistType.FLANKED: return new DebuffFlanked(character, secondaryCharacter, roundsToLast);
            case ResistType.SLOW: return new DebuffSlow(character, secondaryCharacter, roundsToLast);
            case ResistType.DECAY: return new DebuffDecay(character, secondaryCharacter, roundsToLast);
            case ResistType.STAGGERED: return new DebuffStaggered(character, secondaryCharacter, roundsToLast);
            case ResistType.MARKED: return new DebuffMarked(character, secondaryCharacter, roundsToLast);
            case ResistType.DOWNED: return new DebuffDowned(character, secondaryCharacter, roundsToLast);
            // DebuffWet's constructor takes no secondary character, so that argument is dropped
            // here.
            case ResistType.WET: return new DebuffWet(character, roundsToLast);
            default: return new DebuffBase(character, secondaryCharacter, roundsToLast, type);
        }
    }

    protected override void OnShutdown()
    {
        // With RoundsToLast 3 and CurrentRound 3 this reports true. Removal at CurrentRound 1, or
        // any debuff with RoundsToLast -1, reports false.
        FinishedCallback?.Invoke(RoundsToLast != -1 && CurrentRound >= RoundsToLast, this);
    }

    /// <summary>Damage over time: a share of the owner's max HP, dealt as this debuff's type.</summary>
    protected void DealDamageOverTime(float percentOfMaxHp, ResistType damageType)
    {
        // A missing or dead owner takes no tick.
        if (Character == null || !Character.IsAlive)
        {
            return;
        }
        // Each tick deals at least 1 damage: 5% of 10 max HP is 0.5, which is raised to 1.
        float dmg = UnityEngine.Mathf.Max(1f, Character.GetSubStat(CharacterEnums.CharacterSubStats.HP).MaxStat * percentOfMaxHp);
        // SecondaryCharacter, usually whoever applied the debuff, is passed as the source of the
        // damage.
        Character.TakeDamage(this, damageType, dmg, SecondaryCharacter, false, true);
    }
}
