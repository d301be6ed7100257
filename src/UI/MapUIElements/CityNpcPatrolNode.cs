/*
 * Patrol waypoint; PauseTimer is seconds the NPC idles here.
 */
using UnityEngine;

public class CityNpcPatrolNode : MonoBehaviour
{
    public float PauseTimer = 0.0f;
}
