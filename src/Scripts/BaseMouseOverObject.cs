using UnityEngine;

/// <summary>
/// Base of the stage objects the mouse can be over (CharacterStageObjectBase).
/// </summary>
public class BaseMouseOverObject : MonoBehaviour
{
}
