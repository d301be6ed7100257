/// <summary>
/// Ruler traits are numbered 0 to 38 in declaration order. The trailing notes pair each trait with
/// a reward and a penalty, but the enum itself carries only the number.
/// </summary>
public enum RulerTraitsEnum
{
	/// <summary>
	/// Treacherous is 0, so an unset trait field reads as Treacherous rather than as no trait.
	/// There is no None member.
	/// </summary>
	Treacherous, //when selecting 3 traits: reward - 1 trait from Personality (revolt rolls lowered), Penalty - 1 trait from Personality (hinders family/noble relations)
	Honorable, //when selecting 3 traits: reward - 1 trait from Personality (+Outlive/determined and 10% extra XP gained), Penalty - 1 Trait from Abilities (-Attributes)
	SelfPreserving, //when selecting 3 traits: reward - 1 trait from Personality (+10 health), Penalty - 1 Trait from Abilities (-Security)
	Militant, //when selecting 3 traits: reward - 1 trait from Personality (+1 attribute(warfare)/increased datagathering), Penalty - 1 Trait from Abilities (-Diplomacy)
	Pacifist, //when selecting 3 traits: reward - 1 trait from Personality (improved diplomacy/+1 attribute(Diplomacy)), Penalty - 1 Trait from Abilities (-At war diplomacy, -global goods trade)
	Submissive, //when selecting 3 traits: reward - 1 trait from Personality (-outlive it things), Penalty - 1 trait from abilities (-security)
	OpenMinded, //when selecting 3 traits: reward - 1 trait from Personality (Bonus Diplomacy), Penalty - 1 Trait from Abilities (Lose bonuses from culture & Faith)
	Stubborn, //when selecting 3 traits: reward - 1 trait from Ability (Stronger Domain Values), Penalty - 1 Trait from Personality (stronger revolt points)
	Cautious, //when selecting 3 traits: reward - 1 trait from Ability (-reducing time needed for diplomacy), Penalty - 1 Trait from Personality (-global good relations, including town happiness?)
	Rash, //when selecting 3 traits: reward - 1 trait from Ability (+1 attribute), Penalty - 1 Trait from Personality (decreases global happiness/morale)
	Ambitious, //when selecting 3 traits: reward - 1 trait from Personality (+1 Scheming), Penalty - 1 Trait from Ability (-too proud?)
	Content, //when selecting 3 traits: reward - 1 trait from Personality (global happiness), Penalty - 1 Trait from Ability (no warfare)
	Thrifty, //when selecting 3 traits: reward - 1 trait from Personality (increase in security/less revolts), Penalty - 1 Trait from Ability (-increase available rule time)
	Extravagant, //when selecting 3 traits: reward - 1 trait from Ability (+5 security, no more infrastructure boosts), Penalty - 1 Trait from Personality (more revolts?)
	Greedy, //when selecting 3 traits: reward - 1 trait from Personality (something about trade & tresary), Penalty - 1 Trait from Ability (something about global trade)
	Diligent, //when selecting 3 traits: reward - 1 trait from Ability (-increase in infrastructure upgrade time), Penalty - 1 trait from Personality (highly contested revolts)
	Negligent, //when selecting 3 traits: reward - 1 trait from Personality (+10% gold bonus & event success chance), Penalty - 1 Trait from Abilities (decreases function of infrastructure and development(?))
	BattlefieldLeader, //when selecting 3 traits: reward - 1 trait from Ability (+domain value, +table layout bonus), Penalty - 1 Trait from Personality (-x% revolt roll (lower revolts in normal times), +x% revolt roll (harder to deal with the revolt))
	Prodigy, //when selecting 3 traits: reward - 1 trait from Ability (increased  rule time), Penalty - 1 trait from Personality (-Heir matures faster)
	Strategist, //when selecting 3 traits: reward - 1 trait from Personality (+5% Enemy Ambush, +5 spirit 1st enemy turn), Penalty - 1 Personality (-2% Civilian support, -6% military morale)
	TacticallyInept, //when selecting 3 traits: reward - 1 trait from abilities (+2 DOM, pay 75% less to mercs), penalty - 1 personality (-2% global trade, -1 ability (combat diplomacy?), -10% global happinesss)
	Skeptic, //when selecting 3 traits: reward - 1 trait from personality (-1 Relationship for all spirit actions), penalty - 1 ability (-20 devotion, -30% HP heals)
	Optimist, //when selecting 3 traits: reward - 1 trait from ability (+2 relationship, +10 health), penalty - 1 personality (-20% XP gain, -15% spirit regain)
	Harsh, //when selecting 3 traits: reward - 1 trait from ability (+10% crit), penalty - 1 personality (-10% global healing & human winnings, -10% goodwill)
	Merciful, //when selecting 3 traits: reward - 1 trait from personality (-10 relationship spirit when a character is downed in combat), -10% crit
	Charismatic, //when selecting 3 traits: reward - 1 trait from ability (+1 good morale), penalty - 1 personality (don’t want it to happen? global trade?)
	Repulsive, //when selecting 3 traits: reward - 1 trait from ability (increased specific RELATIONS (like house 8-5, house 7-5)), penalty - 1 personality (not service humans, no one the same human),
	Proud, //when selecting 3 traits: reward - 1 trait from personaliy (increased global morale), penalty - 1 ability (-diplomacy)
	Modest, //when selecting 3 traits: reward - 1 trait from personality (increased goodwill wit hall kingdoms), penalty - 1 ability (-1 skill point per turn)
	Tyrant, //when selecting 3 traits: reward - 1 trait from ability (-1 skill point for enemy combatant), penalty - 1 personality (-5 morale)
	Insane, //when selecting 3 traits: reward - 1 trait from personality (more random skill choices?), penalty - 1 ability (-4 skill points)
	Sickly, //when selecting 3 traits: reward - 1 trait from ability (-10% health), penalty - 1 personality (-5 all kingdom happiness)
	Wounded, //when selecting 3 traits: reward - 1 trait from personality "I should have died a long time ago" (+10 attribute scores), penalty - 1 ability (-20% Health)
	Fit, //when selecting 3 traits: reward - 1 trait from ability (+5% living damage reduction), penalty - 1 personality (term satisfaction?)
	Fertile, //when selecting 3 traits: reward - 1 trait from ability (-7 turns until heir matures), penalty - 1 personality (5% status gains)
	Infertile, //when selecting 3 traits: reward - 1 trait from personality (+10 attribute scores), penalty - 1 ability (family bonuses?)
	Bastard, //when selecting 3 traits: reward - 1 trait from ability (+20% goodwill diplomacy), penalty - 1 trait from personality (-20% noble relations?)
	/// <summary>
	/// Revered, 37, and Martyr, 38, are ordinary values. A loop from 0 up to TOTAL visits them
	/// unless it skips them itself.
	/// </summary>
	Revered, // Isn't selectable as a trait atm
	Martyr,  // Isn't selectable as a trait atm
	/// <summary>
	/// TOTAL is 39, the number of traits. Inserting a trait anywhere but directly above TOTAL
	/// renumbers every trait after it.
	/// </summary>
	TOTAL
}
