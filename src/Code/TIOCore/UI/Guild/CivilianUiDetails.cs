using UnityEngine;
using UnityEngine.UI;

// One row of the civilian (worker) list on the guild-hall hiring screen.
public class CivilianUiDetails : MonoBehaviour
{
    public Text NameText;
    public Worker Civilian { get; private set; }

    public void SetCivilian(ref Worker worker)
    {
        Civilian = worker;
        if (NameText != null)
        {
            NameText.text = worker.FirstLastName;
        }
    }
}
