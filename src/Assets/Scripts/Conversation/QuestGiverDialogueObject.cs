/*
 * Declares a MonoBehaviour component type that adds no members of its own.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Xml.Serialization;
using System.Xml.Schema;

public class QuestGiverDialogueObject : MonoBehaviour
{
}
