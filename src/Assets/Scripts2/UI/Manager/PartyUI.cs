/*
 * Lazily found scene singleton: Instance searches the scene with FindObjectOfType on first access
 * and caches the result; OnGUI draws nothing.
 */
using UnityEngine;
using System.Linq;
using I2.Loc;

public class PartyUI : MonoBehaviour
{


    private static PartyUI _instance;
    public static PartyUI Instance   // static property to access instance from anywhere
    {
        get
        {
            if (_instance == null)
            { _instance = FindObjectOfType(typeof(PartyUI)) as PartyUI; }
            return _instance;
        }
    }

    void OnGUI()
    {

    }
}
