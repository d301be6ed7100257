/*
 * Sets the company flag's background and sigil sprites in Awake, chosen by the IDs stored in the
 * current difficulty options.
 */
using UnityEngine;
using UnityEngine.UI;

public class CompanyFlagUi : MonoBehaviour
{
    [SerializeField] private Image FlagBG;
    [SerializeField] private Image Sigil;

    public void Awake()
    {
        FlagBG.overrideSprite = GlobalPrefabs.Instance.CompanyFlagBG[SystemsManager.Instance.DifficultyOptions.FlagBGId].Art;
        Sigil.overrideSprite = GlobalPrefabs.Instance.CompanySigil[SystemsManager.Instance.DifficultyOptions.SigilId].Art;
    }
}
