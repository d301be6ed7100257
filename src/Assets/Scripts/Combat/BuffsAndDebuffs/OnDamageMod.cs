using UnityEngine;

/// <summary>
/// Put on a character (Character) by another (SecondaryCharacter): every time Character damages someone,
/// TriggerDamageMod burns or marks the victim for a number of rounds and plays the proc effect.
/// </summary>
public class OnDamageMod : BuffBase
{
    public OnDamageModTypes ModType;
    public int EffectRounds;
    public bool OnlyOnCrit;
    public string ProcPrefab;

    public OnDamageMod(BaseClass character, BaseClass secondaryCharacter, int roundsToLast, bool onlyOnCrit, OnDamageModTypes type, int effectRounds, string procPrefab)
        : base(character, secondaryCharacter, roundsToLast)
    {
        ModType = type;
        EffectRounds = effectRounds;
        OnlyOnCrit = onlyOnCrit;
        ProcPrefab = procPrefab;
        Name = type == OnDamageModTypes.BURN_FOR_X_ROUNDS ? "Burning Strikes" : "Marking Strikes";
        UniqueNameId = type.ToString();
        Description = (type == OnDamageModTypes.BURN_FOR_X_ROUNDS ? "Attacks burn the target for " : "Attacks mark the target for ") + effectRounds + " rounds";
        ResourceIcon = type == OnDamageModTypes.BURN_FOR_X_ROUNDS ? "burning" : "marked";
    }

    public void TriggerDamageMod(BaseClass victim, bool didWeCrit)
    {
        if (victim == null || !victim.IsAlive || (OnlyOnCrit && !didWeCrit))
        {
            return;
        }
        if (!string.IsNullOrEmpty(ProcPrefab) && victim.StageObject != null)
        {
            GameObject.Instantiate(Loader.Instance.LoadAsset(ProcPrefab), victim.StageObject.GetCenterOfCharacterWorldPos(), Quaternion.identity);
        }
        switch (ModType)
        {
            case OnDamageModTypes.BURN_FOR_X_ROUNDS:
                victim.ApplyBurnToTarget(EffectRounds, 1, Character);
                break;
            case OnDamageModTypes.MARK_FOR_X_ROUNDS:
                victim.AddDebuff(new DebuffMarked(victim, Character, EffectRounds));
                break;
        }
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
