/*
 * Empty MonoBehaviour with no fields or methods of its own.
 */
using Pathfinding;
using UnityEngine;
using UnityEngine.EventSystems;

public class TravelPathNodeBase : MonoBehaviour
{
    
}
