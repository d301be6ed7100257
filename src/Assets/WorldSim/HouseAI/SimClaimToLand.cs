// A ruler's claim on a city: what can be pressed in a war.
public class SimClaimToLand
{
    public CityDetails ClaimedArea;
    public ShortGuid PersonWithClaim;
    public ClaimToLandType ClaimType;
    public int InitialClaimDate;

    public SimClaimToLand()
    {
        // Stamps the current sim day, or 0 when no WorldInfo instance exists; LoadData overwrites
        // it.
        InitialClaimDate = WorldInfo.Instance != null ? WorldInfo.Instance.CurrentDaySinceStartOfTime : 0;
    }

    public void SaveData(ES2Writer writer)
    {
        // A null city is written as an empty string and read back as null; LoadData reads these
        // four values in this same order.
        writer.Write(ClaimedArea == null ? "" : ClaimedArea.UniqueId);
        writer.Write(PersonWithClaim.Value);
        writer.Write(ClaimType);
        writer.Write(InitialClaimDate);
    }

    public void LoadData(ES2Reader reader)
    {
        string cityId = reader.Read<string>();
        // Cities are looked up by id, so RealmSimManager must know them first.
        ClaimedArea = cityId == "" ? null : RealmSimManager.Instance.GetCityDetails(cityId);
        PersonWithClaim = new ShortGuid(reader.Read<string>());
        ClaimType = reader.Read<ClaimToLandType>();
        InitialClaimDate = reader.Read<int>();
    }
}
