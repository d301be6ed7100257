/*
 * Tracks, through the static AtBorder flag shared by all instances, whether the player map icon is
 * at a border; the player icon leaving this trigger clears the flag, and entering it does nothing.
 */
using System.ComponentModel.Design.Serialization;
using TMPro;
using TIO.Msgs;
using TIO.Msgs.Msgs;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using TIO.Quests;


public class BorderWallTravelDestinationObj : MonoBehaviour
{
    public static bool AtBorder;

    public void OnTriggerEnter2D(Collider2D col)
    {
        if (col.gameObject.tag == "PlayerMapIcon")
        {

        }
    }

    public void OnTriggerExit2D(Collider2D col)
    {
        if (col.gameObject.tag == "PlayerMapIcon")
        {
            AtBorder = false;
        }
    }
}
