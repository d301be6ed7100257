/*
 * Outlaw backstabber stage object that inherits all behaviour from the base enemy class.
 */
using UnityEngine;
using CharacterAnimation;

public class OutlawBackstabberStageObject : BaseEnemyStageObject
{

}
