/*
 * Shows one temporary attribute modifier as an icon with a hover tooltip. SetBuffOrDebuff stores
 * the modifier and, for a BuffBase with a ResourcePrefab name, spawns that prefab under Rt in
 * place of the plain Icon. On hover the tooltip object loaded by the base class is filled with the
 * modifier's name and description and placed at a fixed offset.
 */
using TIO;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BuffDebuffMouseOverUI : ShowHideOnMouseOver
{
    private TempAttributeModBase mTempAttribute;
    public bool ShowingAllBuffs;

    [SerializeField]
    public Image Icon;
    [SerializeField]
    public RectTransform Rt;
    [SerializeField]
    public TextMeshProUGUI Text;

    public BuffBase BufforDebuffObj
    {
        get { return mTempAttribute as BuffBase; }
    }

    public void SetBuffOrDebuff(TempAttributeModBase mod)
    {
        mTempAttribute = mod;
        if(mTempAttribute is BuffBase)
        {
            var buff = (mTempAttribute as BuffBase);
            if (buff.ResourcePrefab != "")
            {
                // The name serves as both folder and file, so a ResourcePrefab of "X" loads
                // "Prefabs/UI/Combat/Buffs/X/X.prefab".
                var loadableAsPrefab = "Prefabs/UI/Combat/Buffs/" + buff.ResourcePrefab + "/" + buff.ResourcePrefab + ".prefab";
                Instantiate(Loader.Instance.LoadAsset(loadableAsPrefab), Rt);
                Icon.enabled = false;
            }
        }
        
    }

    public void UpdateText()
    {
        // Zero or negative values leave the text unchanged.
        if(mTempAttribute.Value > 0)
            Text.SetText(mTempAttribute.Value.ToString());
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        AbilityToolTipUi ui = mLoadedObject.GetComponent<AbilityToolTipUi>();
        ui.SetText(mTempAttribute.Name, mTempAttribute.Description);

        ui.GetComponent<RectTransform>().anchoredPosition = new Vector3(-20, 20f);
    }
}
