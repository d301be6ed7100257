// Stand-in for Inventory Master's EquipmentSystem: the component that marks a character's equipment panel;
// the game only looks it up with GetComponent.
using UnityEngine;

public class EquipmentSystem : MonoBehaviour
{
}
