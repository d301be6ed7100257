/// <summary>A damage shield: absorbs incoming damage (through EventManager's overshield check) until spent or run out.</summary>
public class BuffOvershield : BuffBase
{
    /// <summary>
    /// Remaining absorb. Value mirrors it, truncated to an int, for the icon.
    /// </summary>
    public float TempHp;
    public float FullShieldValue;

    public BuffOvershield(BaseClass character, BaseClass caster, int roundsToLast, float shieldAmount) : base(character, caster, roundsToLast)
    {
        Type = ResistType.OVERSHIELD;
        Name = "Overshield";
        UniqueNameId = "Overshield";
        ResourceIcon = Resist.LargeIconPrefab[(int)ResistType.OVERSHIELD];
        Description = "Absorbs incoming damage";
        // The shield is rounded first, so 12.6 becomes 13. FullShieldValue keeps this starting
        // amount.
        FullShieldValue = TempHp = UnityEngine.Mathf.Round(shieldAmount);
        Value = (int)TempHp;
        EventManager.Instance.OnBaseClassCheckForOvershield += OnCheckForOvershield;
    }

    private void OnCheckForOvershield(BaseClass character, BaseSkill skill, float damage)
    {
        if (character != Character || TempHp <= 0f || mIsShutdown)
        {
            return;
        }
        // OvershieldMitigated is shared by all handlers, so this shield only takes damage no other
        // shield has absorbed yet. With TempHp 10, damage 25 and 20 already mitigated, it absorbs
        // 5.
        float absorbed = UnityEngine.Mathf.Min(TempHp, damage - BaseClass.OvershieldMitigated);
        if (absorbed <= 0f)
        {
            return;
        }
        TempHp -= absorbed;
        Value = (int)TempHp;
        BaseClass.OvershieldMitigated += absorbed;
        if (TempHp <= 0f)
        {
            // An emptied shield removes itself; OnShutdown then unsubscribes this handler.
            Character.RemoveBuff(this);
        }
    }

    public override void Replace(BuffBase previous)
    {
        BuffOvershield old = previous as BuffOvershield;
        if (old != null)
        {
            // A refreshed shield keeps the larger of the two remaining absorbs, not their sum.
            TempHp = UnityEngine.Mathf.Max(TempHp, old.TempHp);
            Value = (int)TempHp;
        }
    }

    protected override void OnShutdown()
    {
        EventManager.Instance.OnBaseClassCheckForOvershield -= OnCheckForOvershield;
    }
}
