/*
 * Declares health and spirit RectTransform fields and empty Start and Update methods, with no
 * behaviour of its own.
 */
using UnityEngine;

public class HealthGlobeManager : MonoBehaviour
{
    RectTransform mHealth;
    RectTransform mSpirit;

    void Start()
    {

    }

    void Update()
    {

    }
}
