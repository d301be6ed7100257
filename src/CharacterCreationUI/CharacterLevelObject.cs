/*
 * Writes a whole-number level into a serialized TextMeshPro label.
 */
using TMPro;
using UnityEngine;

public class CharacterLevelObject : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI Level;

    public void SetLevel(int num)
    {
        Level.SetText(num.ToString());
    }
}
