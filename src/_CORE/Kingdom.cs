using System.Collections.Generic;

// One of the five kingdoms RealmSimManager lays out: its counties (the cities in it), its capital
// and the kingdoms that border it.
public class Kingdom
{
    public string Name = "";
    public string IdName = "";
    public bool IsVisible = true;
    public bool BordersOpen = true;

    public CityDetails Capital;
    public List<CityDetails> counties = new List<CityDetails>();
    public List<Kingdom> Neighbors = new List<Kingdom>();

    // The house holding the capital rules the kingdom.
    public SimRulingHouse Liege
    {
        get { return Capital != null ? Capital.Ruler : null; }
    }

    public void AdvanceDay()
    {
        for (int i = 0; i < counties.Count; i++)
        {
            counties[i].AdvanceDay();
        }
    }

    public void SaveData(ES2Writer writer)
    {
        writer.Write(BordersOpen);
    }

    public void LoadData(ES2Reader reader)
    {
        BordersOpen = reader.Read<bool>();
    }

    public override string ToString()
    {
        return Name;
    }
}
