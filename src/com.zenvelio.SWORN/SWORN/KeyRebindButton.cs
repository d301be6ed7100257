using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class KeyRebindButton : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI ActionLabel;
    
    public void OnRebindPressed()
    {
    }
}
