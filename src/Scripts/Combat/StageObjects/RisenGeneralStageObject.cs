/*
 * Risen general stage object that adds nothing to the base enemy class.
 */
using UnityEngine;
using CharacterAnimation;

public class RisenGeneralStageObject : BaseEnemyStageObject
{
    

}
