/// <summary>
/// Kinds of encounter a world event can affect, such as merchants, bandits, refugees, undead or
/// wildlife, plus a lower chance of hostile encounters.
/// </summary>
public enum WorldEventEffectsOnEncountersGeneratedEnum {
    OverworldMerchants,
    VoidspawnEncounters,
    SkirmishEncounters,
    PatrolEncounters,
    DecreaseChanceOfHostileEncounters,
    BanditsSearchingForMedicine,
    BanditsSearchingForFood,
    GenericBanditEncounters,
    BordersClosedEvents,
    RefugeeEvents,
    DragonAttackRelated,
    UndeadEncounters,
    BlightedEncounters,
    WildlifeEncounters
}
