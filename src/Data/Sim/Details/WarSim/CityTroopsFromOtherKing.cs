/// <summary>
/// Writes and reads count, city id, house id and strength in one fixed order with ES2; Amount is
/// static, so loading any unit sets the value all units share.
/// </summary>
public class MilitaryUnit
{
    public static int Amount = 1;
    public string CityId = "";
    public string HouseId = "";
    public float Strength = 1f;
    
    public void SaveData(ES2Writer writer)
    {
        writer.Write(Amount);
        writer.Write(CityId);
        writer.Write(HouseId);
        writer.Write(Strength);
    }

    public void LoadData(ES2Reader reader)
    {
        Amount = reader.Read<int>();
        CityId = reader.Read<string>();
        HouseId = reader.Read<string>();
        Strength = reader.Read<float>();
    }
}
