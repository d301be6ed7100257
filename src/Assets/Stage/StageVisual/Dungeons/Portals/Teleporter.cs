/*
 * Declares an empty MonoBehaviour that adds no behaviour of its own when attached to an object.
 */
using UnityEngine;

public class Teleporter : MonoBehaviour
{

}
