/*
 * An empty MonoBehaviour that adds a component type with no behaviour.
 */
using TinyTween;
using UnityEngine;
using UnityEngine.UI;

public class ScoutingUi : MonoBehaviour
{
}
