using UnityEngine;

/// <summary>
/// Base of every object that stands on the combat grid (units, obstacles, collectables).
/// </summary>
public class TioStageObject : MonoBehaviour
{
    // How much this object blocks line of sight through its cell.
    public ObstructionTypeEnum ObstructionType = ObstructionTypeEnum.NONE;

    public virtual void Awake()
    {
    }
}
