/*
 * Gives an NPC a display name and portrait. An empty name is replaced in Awake by a default chosen
 * from Sex: "m" in either case picks one default, and anything else picks the other.
 */
using UnityEngine;

public class NpcBase : MonoBehaviour
{
    public string CharacterName ;
    public string Sex;
    public Sprite Portrait ;
    public void Awake()
    {
        if (CharacterName == "")
        {
            if (Sex.ToLowerInvariant() == "m")
            {
                CharacterName = "Bob";
            }
            else
            {
                CharacterName = "Jan";
            }
        }
    }
}
