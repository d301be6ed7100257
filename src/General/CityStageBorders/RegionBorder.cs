/*
 * Shows a city's region border, tints it with the ruling house's palette, and passes entry
 * attempts from its child collision object to the guild manager along with the stored city.
 */
using UnityEngine;

public class RegionBorder : MonoBehaviour
{
    SimRulingHouse House;
    public CityDetails City;
    ColorSwapper Palette;
    [SerializeField] public SpriteRenderer Art;
    [SerializeField] public SpriteRenderer ArtFill;
    [SerializeField] Texture2D PaletteBaseArt;
    [SerializeField] RegionBorderCollision BorderCollision;
    
    public void OnSimStart()
    {
        StartCoroutine(_simStartCheck());
    }

    private System.Collections.IEnumerator _simStartCheck()
    {
        BorderCollision.gameObject.SetActive(false);
        yield return null; // wait a frame so trigger colliders can check properly
        BorderCollision.gameObject.SetActive(true);
    }
    
    public void SetHouseControl(CityDetails city, SimRulingHouse house)
    {
        House = house;
        City = city;
        // A house with no palette leaves the art and any earlier swapper unchanged; index 0
        // selects the first palette entry.
        if (house.Data.Palette != null)
        {
            Palette = new ColorSwapper(Art, PaletteBaseArt, house.Data.Palette);
            Palette.ChangePalette(0);
        }
    }

    public void OnTryEnterRegion()
    {
        GuildManager.Instance.AttemptEntryToRegion(City);
    }
}
