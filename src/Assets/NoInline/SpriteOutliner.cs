using UnityEngine;

// The outline or fill drawn over a character's sprite (GlobalPrefabs.ObjectOutline / ObjectFill): its colour,
// the outline's strength and the fill's alpha are set on the sprite's material.
public class SpriteOutliner : MonoBehaviour
{
    private Material OutlineMaterial
    {
        get { return GetComponent<SpriteRenderer>().material; }
    }

    public void SetColor(Color color)
    {
        OutlineMaterial.color = color;
    }

    public void SetPower(float power)
    {
        OutlineMaterial.SetFloat("_OutlinePower", power);
    }

    public void SetAlpha(float alpha)
    {
        Color color = OutlineMaterial.color;
        color.a = alpha;
        OutlineMaterial.color = color;
    }
}
