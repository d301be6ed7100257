/*
 * Declares a PlayerDialogueObject subtype that adds no members of its own.
 */
using UnityEngine;
using System.Xml.Schema;
using System.Xml.Serialization;

public class CutSceneDialogueObject :   PlayerDialogueObject
{ 

}
