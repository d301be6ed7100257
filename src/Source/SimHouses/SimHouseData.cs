/*
 * Plain record of a house's setup: names, description, default city, religion, codex entry,
 * banner, colours and palette.
 */
using UnityEngine;

public class SimHouseData
{
    public string UniqueId;
    public string HouseName, Description;
    public string DefaultCity;
    public string Religion;
    public string CodexEntry = "";
    public string Banner;

    public bool ForcesReligionOnOwnPeople;

    public int[] Colors;
    public Texture2D Palette;
}
