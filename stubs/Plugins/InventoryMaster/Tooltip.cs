// Stand-in for Inventory Master's Tooltip: the component on the item tooltip object, which the shop items look up.
using UnityEngine;

public class Tooltip : MonoBehaviour
{
}
