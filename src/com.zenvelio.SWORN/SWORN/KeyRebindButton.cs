/*
 * In Awake, shows the serialized action name as the button label. When pressed, it asks
 * TioInputManager to rebind that action's binding slot and passes along the status text.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class KeyRebindButton : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI ActionLabel;

    [SerializeField]
    private string ActionName;

    [SerializeField]
    private int BindingIndex;

    [SerializeField]
    private Text StatusText;

    public void Awake()
    {
        ActionLabel.SetText(ActionName);
    }
    
    public void OnRebindPressed()
    {
        TioInputManager.StartRebind(ActionName, BindingIndex, StatusText);
    }
}
