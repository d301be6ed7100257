using UnityEngine;

// The marker shown over a target seen through partial cover; Cell is the target's cell.
public class PartialLoSBlockedCell : MonoBehaviour
{
    public Cell Cell;
}
