/*
 * Holds one AI option: a desire type, the skill to use, a preference score, and target constraints
 * such as direction, horizontal alignment and a required debuff.
 */
using System.Collections.Generic;
using UnityEngine;

public class AiCombatDesire
{
	public AiCombatDesireType Type = AiCombatDesireType.None;

	public List<HexDirection> DesiredEnemyDirection = new List<HexDirection>();

	public bool CanStillAttackWithoutTarget;

	public bool RequireHorizTarget;

	public ResistType RequireDebuffOnTarget = ResistType.NONE;

	public BaseSkill Skill;

	public int NumPreferredInRow = 1;

	public float PreferenceScore = 1f;

	public AiCombatDesire(AiCombatDesireType t, BaseSkill skill, float score = 1f)
	{
		Type = t;
		Skill = skill;
		PreferenceScore = score;
	}
}
