/// <summary>Adds DmgBoostPercent of every hit as extra damage of DmgType (less if resisted, more if the target is vulnerable), for some rounds.</summary>
public class DamageBooster : BuffBase
{
    public float DmgBoostPercent;
    public ResistType DmgType;

    public DamageBooster(BaseClass character, int roundsToLast, float dmgBoostPercent, ResistType dmgType) : base(character, null, roundsToLast)
    {
        DmgBoostPercent = dmgBoostPercent;
        DmgType = dmgType;
        Name = Resist.GetNameFromEnum(dmgType) + " Damage";
        UniqueNameId = Name;
        Description = "Attacks deal " + UnityEngine.Mathf.RoundToInt(dmgBoostPercent * 100f) + "% extra " + Resist.GetNameFromEnum(dmgType) + " damage";
        ResourceIcon = Resist.LargeIconPrefab[(int)dmgType];
    }

    /// <summary>Start of the holder's turn: counts a round; true when it has run out.</summary>
    public override bool ProcessNextTurn(BaseClass character)
    {
        if (RoundsToLast == -1)
        {
            return false;
        }
        CurrentRound++;
        return CurrentRound >= RoundsToLast;
    }
}
