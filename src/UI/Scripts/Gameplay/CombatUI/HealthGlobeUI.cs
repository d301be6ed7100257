/*
 * Drives the health slider from a character's HP ratio and sizes a focus-cost preview bar.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthGlobeUI : MonoBehaviour
{
    public Slider health;
    public Slider focus;
    public RectTransform FocusPreview;

    public void Awake()
    {
        // The preview stays hidden until a cost is shown.
        HideFocusCostPreview();
    }

    public void UpdateHealthGlobes(BaseClass character)
    {
        // A null character leaves the slider unchanged.
        if (character == null)
        {
            return;
        }

        GameObject healthspiritglobe = GameObject.FindGameObjectWithTag("HealthSpiritGlobe");
        // The value is current HP over max HP, so 30 of 40 gives 0.75.
        float healthpercent = (float)character.GetCurrentSubStat(CharacterEnums.CharacterSubStats.HP) / (float)character.GetMaxSubStat(CharacterEnums.CharacterSubStats.HP);
        health.value = healthpercent;
    }

    public void ShowFocusCostPreview(float focusCost, float focusMax)
    {
        // Scales the cost against a 135-unit bar: a cost of 20 out of 100 gives 27 units.
        float percent = focusCost / focusMax;
        float focusBarMaxHeight = 135;
        float realFocusHeight = focusBarMaxHeight * percent;

        FocusPreview.gameObject.SetActive(true);
        FocusPreview.sizeDelta = new Vector2(FocusPreview.sizeDelta.x, realFocusHeight);
    }

    public void HideFocusCostPreview()
    {
        FocusPreview.gameObject.SetActive(false);
    }
}
