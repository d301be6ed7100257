// The laws a ruling house sets. Each change is announced through EventManager, where the vassals,
// the cities and the houses of the faction react to it.
public class LawsOfLand
{
    /// <summary>
    /// The setters are private, so outside code changes a law only through the Set methods, and
    /// each such change is announced.
    /// </summary>
    public SimSizeEnum VassalTaxes { get; private set; }
    public SimSizeEnum CivilianTaxes { get; private set; }
    public SimSizeEnum VassalLevies { get; private set; }
    public SimSizeEnum PersonalLevies { get; private set; }
    public HouseSuccessionRules SuccessionLaw { get; private set; }

    /// <summary>
    /// The value is stored even when EventManager.Instance is null; in that case nothing is
    /// announced. The same holds for every Set method below.
    /// </summary>
    public void SetVassalTaxes(SimSizeEnum taxes, SimRulingHouse house)
    {
        VassalTaxes = taxes;
        // The house goes only into the event, so listeners know whose laws changed; it is not kept
        // here.
        if (EventManager.Instance != null)
            EventManager.Instance.TriggerVassalTaxesChanged(taxes, house);
    }

    public void SetCivilianTaxes(SimSizeEnum taxes, SimRulingHouse house)
    {
        CivilianTaxes = taxes;
        if (EventManager.Instance != null)
            EventManager.Instance.TriggerCivilianTaxesChanged(taxes, house);
    }

    public void SetVassalLevies(SimSizeEnum levies, SimRulingHouse house)
    {
        VassalLevies = levies;
        if (EventManager.Instance != null)
            EventManager.Instance.TriggerVassalLeviesChanged(levies, house);
    }

    public void SetPersonalLevies(SimSizeEnum levies, SimRulingHouse house)
    {
        PersonalLevies = levies;
        if (EventManager.Instance != null)
            EventManager.Instance.TriggerPersonalLeviesChanged(levies, house);
    }

    public void SetHouseSuccessionLaw(HouseSuccessionRules rules, SimRulingHouse house)
    {
        SuccessionLaw = rules;
        if (EventManager.Instance != null)
            EventManager.Instance.TriggerHouseSuccessionLawChanged(rules, house);
    }

    /// <summary>
    /// Writes the five laws in a fixed order, which LoadData reads back the same way.
    /// </summary>
    public void SaveData(ES2Writer writer)
    {
        writer.Write(VassalTaxes);
        writer.Write(CivilianTaxes);
        writer.Write(VassalLevies);
        writer.Write(PersonalLevies);
        writer.Write(SuccessionLaw);
    }

    /// <summary>
    /// Assigns the properties directly rather than through the Set methods, so loading raises no
    /// change events.
    /// </summary>
    public void LoadData(ES2Reader reader)
    {
        VassalTaxes = reader.Read<SimSizeEnum>();
        CivilianTaxes = reader.Read<SimSizeEnum>();
        VassalLevies = reader.Read<SimSizeEnum>();
        PersonalLevies = reader.Read<SimSizeEnum>();
        SuccessionLaw = reader.Read<HouseSuccessionRules>();
    }
}
