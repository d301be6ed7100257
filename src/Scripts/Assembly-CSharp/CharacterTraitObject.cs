/*
 * Wraps a single CharacterTrait value and holds the static text and rule tables for all traits: a
 * description, a display name and, for personality traits, the opposing trait. Description and
 * DisplayName read TraitEnum on each access and pass it to the static lookups, so an instance
 * stores only the enum and ExpireDate. Each lookup is a switch with no default branch, so a trait
 * value it does not list yields an empty string or an empty list. PersonalityTraits lists the
 * thirteen traits that GetConflictingTraits handles, and PlayerRelationship uses those pairs to
 * score a new relationship.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharacterTraitObject
{
	public CharacterTrait TraitEnum;
	public string Description
	{
		// Computed on every read from TraitEnum, so nothing needs refreshing after TraitEnum is
		// changed.
		get { return GetTraitDescription(TraitEnum); }
	}
	
	/// <summary>
	/// These are the thirteen traits whose descriptions mention dialogue and choices. Twelve of
	/// them form the six opposing pairs in GetConflictingTraits, and Insane has no opposite.
	/// </summary>
	public static CharacterTrait[] PersonalityTraits = new CharacterTrait[]
	{
		CharacterTrait.Treacherous,
	    CharacterTrait.Honorable,
	    CharacterTrait.OpenMinded,
	    CharacterTrait.Stubborn,
	    CharacterTrait.Cautious,
	    CharacterTrait.Rash,
	    CharacterTrait.Content,
	    CharacterTrait.Greedy,
	    CharacterTrait.Brave,
	    CharacterTrait.Cowardly,
	    CharacterTrait.Harsh,
	    CharacterTrait.Merciful,
	    CharacterTrait.Insane
	};
	/// <summary>
	/// Maps a trait to its player-facing text through a single switch. The result starts as the
	/// empty string, and any trait value without a case keeps it, because the switch has no default
	/// branch.
	/// </summary>
	public static string GetTraitDescription(CharacterTrait trait)
	{
		string description = "";
		
		switch(trait)
		{
			// The first thirteen cases follow the same order as PersonalityTraits, and every one
			// of them ends with the same dialogue-and-choices note instead of stating a number.
			case CharacterTrait.Treacherous:
				description = "Can't always be trusted (affects dialogue and choices)";
				break;
			case CharacterTrait.Honorable:
			    description = "Willing to stick up for others (affects dialogue and choices)";
				break;
			case CharacterTrait.OpenMinded:			    
			    description = "Open to ideas outside of the box (affects dialogue and choices)";
			    break;
			case CharacterTrait.Stubborn:			    
			    description = "Stuck in their own beliefs (affects dialogue and choices)";
			    break;
			case CharacterTrait.Cautious:
			    description = "Wary of any action that could potentially backfire (affects dialogue and choices)";
			    break;
			case CharacterTrait.Rash:
			    description = "Quick to act impulsively (affects dialogue and choices)";
			    break;
			case CharacterTrait.Content:
			    description = "Unlikely to seek out new ideas (affects dialogue and choices)";
				break;
			case CharacterTrait.Greedy:
			    description = "Primarily concerned only about only themself (affects dialogue and choices)";
			    break;
			case CharacterTrait.Brave:
			    description = "Willing to risk it all to help others (affects dialogue and choices)";
				break;
			case CharacterTrait.Cowardly:			    
			    description = "Scared of just about everone and everything (affects dialogue and choices)";
				break;
			case CharacterTrait.Harsh:			    
			    description = "Sometimes can act cruel (affects dialogue and choices)";
				break;
			case CharacterTrait.Merciful:
			    description = "Able to forgive (affects dialogue and choices)";
			    break;
			case CharacterTrait.Insane:			    
			    description = "Unpredictable in most situations (affects dialogue and choices)";
				break;
			// From here on, the texts quote game-rule numbers such as +10 to Perception checks or
			// +1 Sprint. They are only strings in this class, so whenever the rule values change,
			// these texts must be edited by hand to match.
			case CharacterTrait.Vigilant:
			    description = "Adds 10 to Perception checks";
				break;
			// FitnessFreak and SharpMinded mirror each other across the two stat trios,
			// Physique/Finesse/Toughness and Conviction/Insight/Mind, and both raise the peak age
			// bonus to 5. UnhealthyLifestyle further down cuts the peak by 4 years.
			case CharacterTrait.FitnessFreak:
			    description = "Peak age bonus is now increased to 5 for Physique, Finesse, and Toughness";
				break;
			// This is one of several texts that pair a gain with a cost. Here HP and EVA move by
			// the same 10% in opposite directions.
			case CharacterTrait.Giant:
			    description = "Adds 10% to max HP but reduces EVA by 10%";
			    break;
			case CharacterTrait.Swift:
			    description = "Adds 1 to Sprint";
			    break;
			case CharacterTrait.Miracle:
			    description = "Once per day, resist being knocked down";
				break;
			case CharacterTrait.SharpMinded:
			    description = "Peak age bonus is now increased to 5 for Conviction, Insight, and Mind";
				break;
			// Lifer and FlashInThePan describe retirement timing in opposite directions, so a
			// change to either text should keep them consistent.
			case CharacterTrait.Lifer:
			    description = "Will wait much longer before retiring";
				break;
			case CharacterTrait.MidasTouch:
			    description = "Finds 10% extra coin when looting while on expeditions";
				break;
			case CharacterTrait.WorkHorse:
			    description = "25% less fatigue incurred from expeditions";
				break;
			case CharacterTrait.Dutiful:
			    description = "Gains loyalty 10% faster";
			    break;
			case CharacterTrait.EagleEyes:
			    description = "Perception increased by 10% and reduces chance of being ambushed while camping";
				break;
			case CharacterTrait.ProblemSolver:
			    description = "Traps can be disarmed 10% more easily";
				break;
			case CharacterTrait.Tactician:
			    description = "After scouting an area, your chance to be ambushed is reduced by 10%";
				break;
			case CharacterTrait.Coordinated:
			    description = "Accuracy is increased by 10%";
			    break;
			case CharacterTrait.Nimble:
			    description = "Speed is increased by 10%";
			    break;
			// Headstrong, Overconfidence and Faithless all describe a starting Morale change of
			// 15. Only Overconfidence describes it as a loss.
			case CharacterTrait.Headstrong:
			    description = "Start expeditions with 15 extra Morale";
			    break;
			case CharacterTrait.ReadyForAction:
			    description = "If you aren't ambushed, moved to the front of the turn order for the first round of combat";
				break;
			case CharacterTrait.FortifiedGuard:
			    description = "Resists knockback while guarding";
			    break;
			// Worked through the wording: the bonus grows by 1% each round and stops at 15, so
			// round 10 reads as 10% and round 20 still reads as 15%.
			case CharacterTrait.KeenEye:
			    description = "Adds 1% to Critical Chance for every round of combat (max of 15)";
			    break;
			case CharacterTrait.InspirationalLeader:
			    description = "Adjacent allies are given 5 Morale at the start of combat";
				break;
			case CharacterTrait.CorneredBeast:
			    description = "Critical Chance increased by 10% if you are flanked";
				break;
			// The text says "less than 50%", so by this wording a character at exactly half HP
			// gets no bonus.
			case CharacterTrait.SurvivalInstinct:
			    description = "PWR and EVA increased by 15% if you're less than 50% HP";
				break;
			// Defense is given as a flat number here and in Reckless (+10, -20), but as a
			// percentage in Frail (-8%). Keep that distinction when editing any of the three.
			case CharacterTrait.Fortitude:
			    description = "Defense increased by 10";
			    break;
			case CharacterTrait.IronWill:
			    description = "Resist fear, taunt, and charm";
			    break;
			case CharacterTrait.DamageControl:
			    description = "Friendly fire reduced by 50%";
			    break;
			case CharacterTrait.CalculatedApproach:
			    description = "If you Wait on your turn, your next action will have +10% ACC";
				break;
			// Impatient and CalculatedApproach both depend on using Wait: one describes a Morale
			// cost, the other a +10% ACC gain on the next action.
			case CharacterTrait.Impatient:
			    description = "Lose 1 Morale if you Wait on your turn";
			    break;
			// Narcolepsy and HardOfHearing both concern lookout duty while camping, but only
			// Narcolepsy quotes a number (50%).
			case CharacterTrait.Narcolepsy:
			    description = "50% chance to fall asleep if chosen to be a lookout while camping";
			    break;
			case CharacterTrait.HardOfHearing:
			    description = "Does not perform lookout duties as well as others while camping";
			    break;
			case CharacterTrait.Antisocial:
			    description = "Less likely to get along with others";
				break;
			case CharacterTrait.Disloyal:
			    description = "Gains loyalty at a slightly slower rate";
			    break;
			case CharacterTrait.Hemopheliac:
			    description = "Loses bleedout points faster";
			    break;
			case CharacterTrait.Frail:
			    description = "Defense reduced by 8% and 10% more likely to incur an injury";
			    break;
			case CharacterTrait.Hesitant:
			    description = "Acts last the first round of combat";
				break;
			case CharacterTrait.Sluggish:
			    description = "Speed reduced by 10%";
			    break;
			// The sensory losses form a scale: EyeLoss and EarLoss cost 10%, Deaf costs 50% and
			// Blind costs 60%. HeightenedSenses further down says it ignores the Blinded and Deaf
			// traits.
			case CharacterTrait.EyeLoss:
			    description = "Perception and Accuracy reduced by 10%";
			    break;
			case CharacterTrait.EarLoss:
			    description = "Perception reduced by 10%";
			    break;
			case CharacterTrait.Blind:
			    description = "Perception and Accuracy reduced by 60%";
			    break;
			case CharacterTrait.Deaf:
			    description = "Perception reduced by 50%";
			    break;
			case CharacterTrait.Sickly:
			    description = "10% less max HP";
			    break;
			case CharacterTrait.Clausterphobic:
			    description = "Take 20% extra damage when flanked";
				break;
			case CharacterTrait.Anemic:
			    description = "Critical Damage reduced by 10%";
			    break;
			case CharacterTrait.Clumsy:
			    description = "When swapping places with allies you will be staggered";
				break;
			case CharacterTrait.UnhealthyLifestyle:
			    description = "Incurs additional fatigue. Peak age bonus reduced by 4 years";
				break;
			case CharacterTrait.Dullard:
			    description = "Receives 10% less XP";
			    break;
			case CharacterTrait.Asthmatic:
			    description = "Sprint reduced by 1";
			    break;
			// Every case from here through Plague (the fear, grief, trauma and illness traits)
			// sets the empty string, so Description shows no text for them even though each has a
			// display name.
			case CharacterTrait.FearOfOutlaws:
			    description = "";
				break;
			case CharacterTrait.FearOfMages:
			    description = "";
				break;
			case CharacterTrait.FearOfNecromancers:
			    description = "";
				break;
			case CharacterTrait.FearOfUndead:
			    description = "";
				break;
			case CharacterTrait.FearOfWraiths:
			    description = "";
				break;
			case CharacterTrait.FearOfDemons:			    
				description = "";
				break;
			case CharacterTrait.FearOfBlighted:			    
			    description = "";
				break;
			case CharacterTrait.FearOfCreatures:			    
				description = "";
				break;
			case CharacterTrait.FearOfAuthority:
			    description = "";
			    break;
			// Grief through Plague follow the same pattern as the fear cases: an explicit case
			// that still yields an empty description.
			case CharacterTrait.Grief:
			    description = "";
			    break;
			case CharacterTrait.Traumatized:
			    description = "";
				break;
			case CharacterTrait.Shaken:
			    description = "";
			    break;
			case CharacterTrait.ImposterSyndrome:
			    description = "";
			    break;
			case CharacterTrait.Cursed:
			    description = "";
			    break;
			case CharacterTrait.Blighted:
			    description = "";
			    break;
			case CharacterTrait.Sick:
			    description = "";
			    break;
			case CharacterTrait.Plague:
			    description = "";
				break;
			// From Addict onward the cases return to quoting effects, and several of them pair a
			// gain with a loss.
			case CharacterTrait.Addict:
			    description = "When using a consumable, 2 are used";
			    break;
			// HeavyHanded trades 10% Accuracy for 30% Critical Damage. The two numbers apply to
			// different stats, so they are not meant to cancel out.
			case CharacterTrait.HeavyHanded:
			    description = "Accuracy reduced by 10% but Critical Damage is increased by 30%";
				break;
			case CharacterTrait.Savage:
			    description = "Kills enemies in the most brutal way possible";
				break;
			case CharacterTrait.Reckless:
			    description = "Power increased by 20% but Defense is reduced by 20";
				break;
			case CharacterTrait.Evasive:
			    description = "Evasion increased by 10% but Power reduced by 10%";
				break;
			case CharacterTrait.ShortStature:
			    description = "Evasion increased by 10% but Move is reduced by 1";
			    break;
			case CharacterTrait.HeightenedSenses:
			    description = "Accuracy, Evasion, and Perception increased by 10%. Ignores being Blinded and Deaf traits";
				break;
			case CharacterTrait.LoneWolf:
			    description = "Move increased by 1 if no allies are adjacent during combat. If they are adjacent, Move is reduced by 1";
				break;
			// The relationship hit this text mentions is the WITNESSED_CANNIBAL event in
			// PlayerRelationship.ChangeRelationship, which subtracts 5 times the spirit modifier.
			case CharacterTrait.Cannibal:
			    description = "Loves the taste of flesh. Heals the character whenever a violent death occurs that is adjacent to their position. Adjacent allies will have their relationship negatively impacted with you.";
				break;
			case CharacterTrait.TunnelVision:
			    description = "Accuracy increased by 10% but Perception is reduced by 10%";
				break;
			case CharacterTrait.Overconfidence:
			    description = "Enter an expedition with 15 less Morale";
				break;
			case CharacterTrait.FlashInThePan:
			    description = "Retires at an earlier age and has a very short peak age";
				break;
			case CharacterTrait.Hasty:
			    description = "Speed increased by 10% but Critical Chance reduced by 10%";
				break;
			case CharacterTrait.Faithless:
			    description = "Enter an expedition with 15 more Morale";
			    break;
		}			
		// Returns the empty string for every trait that has no case or whose case sets no text.
		return description;
	}

	public string DisplayName
	{
		// Like Description, this is computed on every read from TraitEnum.
		get { return GetTraitDisplayName(TraitEnum); }
	}
	
	public static string GetTraitDisplayName(CharacterTrait trait)
	{
		// Each case returns directly, mostly the enum identifier split into spaced words with
		// every word capitalised, for example "Hard Of Hearing" and "Flash In The Pan".
		switch(trait)
		{
			case CharacterTrait.Treacherous:
				return "Treacherous";
			case CharacterTrait.Honorable:
			    return "Honorable";
			case CharacterTrait.OpenMinded:
			    return "Open Minded";
			case CharacterTrait.Stubborn:
			    return "Stubborn";
			case CharacterTrait.Cautious:
			    return "Cautious";
			case CharacterTrait.Rash:
			    return "Rash";
			case CharacterTrait.Content:
			    return "Content";
			case CharacterTrait.Greedy:
			    return "Greedy";
			case CharacterTrait.Brave:
			    return "Brave";
			case CharacterTrait.Cowardly:
			    return "Cowardly";
			case CharacterTrait.Harsh:
			    return "Harsh";
			case CharacterTrait.Merciful:
			    return "Merciful";
			case CharacterTrait.Insane:
			    return "Insane";
			case CharacterTrait.Vigilant:
			    return "Vigilant";
			case CharacterTrait.FitnessFreak:
			    return "Fitness Freak";
			case CharacterTrait.Giant:
			    return "Giant";
			case CharacterTrait.Swift:
			    return "Swift";
			case CharacterTrait.Miracle:
			    return "Miracle";
			case CharacterTrait.SharpMinded:
			    return "Sharp Minded";
			case CharacterTrait.Lifer:
			    return "Lifer";
			case CharacterTrait.MidasTouch:
			    return "Midas Touch";
			case CharacterTrait.WorkHorse:
			    return "Work Horse";
			case CharacterTrait.Dutiful:
			    return "Dutiful";
			case CharacterTrait.EagleEyes:
			    return "Eagle Eyes";
			case CharacterTrait.ProblemSolver:
			    return "Problem Solver";
			case CharacterTrait.Tactician:
			    return "Tactician";
			case CharacterTrait.Coordinated:
			    return "Coordinated";
			case CharacterTrait.Nimble:
			    return "Nimble";
			case CharacterTrait.Headstrong:
			    return "Headstrong";
			// The displayed words run in a different order from the identifier, so the display
			// text cannot be turned back into the enum name by removing the spaces.
			case CharacterTrait.ReadyForAction:
			    return "Action Ready";
			case CharacterTrait.FortifiedGuard:
			    return "Fortified Guard";
			case CharacterTrait.KeenEye:
			    return "Keen Eye";
			case CharacterTrait.InspirationalLeader:
			    return "Inspirational Leader";
			case CharacterTrait.CorneredBeast:
			    return "Cornered Beast";
			case CharacterTrait.SurvivalInstinct:
			    return "Survival Instinct";
			case CharacterTrait.Fortitude:
			    return "Fortitude";
			case CharacterTrait.IronWill:
			    return "Iron Will";
			case CharacterTrait.DamageControl:
			    return "Damage Control";
			case CharacterTrait.CalculatedApproach:
			    return "Calculated Approach";
			case CharacterTrait.Impatient:
			    return "Impatient";
			case CharacterTrait.Narcolepsy:
			    return "Narcolepsy";
			case CharacterTrait.HardOfHearing:
			    return "Hard Of Hearing";
			case CharacterTrait.Antisocial:
			    return "Antisocial";
			case CharacterTrait.Disloyal:
			    return "Disloyal";
			case CharacterTrait.Hemopheliac:
			    return "Hemopheliac";
			case CharacterTrait.Frail:
			    return "Frail";
			case CharacterTrait.Hesitant:
			    return "Hesitant";
			case CharacterTrait.Sluggish:
			    return "Sluggish";
			case CharacterTrait.EyeLoss:
			    return "Eye Loss";
			case CharacterTrait.EarLoss:
			    return "Ear Loss";
			case CharacterTrait.Blind:
			    return "Blind";
			case CharacterTrait.Deaf:
			    return "Deaf";
			case CharacterTrait.Sickly:
			    return "Sickly";
			// The displayed spelling differs from the enum identifier's spelling, so code must not
			// derive one from the other.
			case CharacterTrait.Clausterphobic:
			    return "Claustrophobic";
			case CharacterTrait.Anemic:
			    return "Anemic";
			case CharacterTrait.Clumsy:
			    return "Clumsy";
			case CharacterTrait.UnhealthyLifestyle:
			    return "Unhealthy Lifestyle";
			case CharacterTrait.Dullard:
			    return "Dullard";
			case CharacterTrait.Asthmatic:
			    return "Asthmatic";
			case CharacterTrait.FearOfOutlaws:
			    return "Fear Of Outlaws";
			case CharacterTrait.FearOfMages:
			    return "Fear Of Mages";
			case CharacterTrait.FearOfNecromancers:
			    return "Fear Of Necromancers";
			case CharacterTrait.FearOfUndead:
			    return "Fear Of Undead";
			case CharacterTrait.FearOfWraiths:
			    return "Fear Of Wraiths";
			case CharacterTrait.FearOfDemons:			    
			    return "Fear Of Demons";
			case CharacterTrait.FearOfBlighted:			    
			    return "Fear Of Blighted";
			case CharacterTrait.FearOfCreatures:			    
			    return "Fear Of Creatures";
			case CharacterTrait.FearOfAuthority:
			    return "Fear Of Authority";
			case CharacterTrait.Grief:
			    return "Grief";
			case CharacterTrait.Traumatized:
			    return "Traumatized";
			case CharacterTrait.Shaken:
			    return "Shaken";
			case CharacterTrait.ImposterSyndrome:
			    return "Imposter Syndrome";
			case CharacterTrait.Cursed:
			    return "Cursed";
			case CharacterTrait.Blighted:
			    return "Blighted";
			case CharacterTrait.Sick:
			    return "Sick";
			case CharacterTrait.Plague:
			    return "Plague";
			case CharacterTrait.Addict:
			    return "Addict";
			case CharacterTrait.HeavyHanded:
			    return "Heavy Handed";
			case CharacterTrait.Savage:
			    return "Savage";
			case CharacterTrait.Reckless:
			    return "Reckless";
			case CharacterTrait.Evasive:
			    return "Evasive";
			case CharacterTrait.ShortStature:
			    return "Short Stature";
			case CharacterTrait.HeightenedSenses:
			    return "Heightened Senses";
			case CharacterTrait.LoneWolf:
			    return "Lone Wolf";
			case CharacterTrait.Cannibal:
			    return "Cannibal";
			case CharacterTrait.TunnelVision:
			    return "Tunnel Vision";
			case CharacterTrait.Overconfidence:
			    return "Overconfidence";
			case CharacterTrait.FlashInThePan:
			    return "Flash In The Pan";
			case CharacterTrait.Hasty:
			    return "Hasty";
			case CharacterTrait.Faithless:
			    return "Faithless";
		}
		// Reached only by trait values that have no case above.
		return "";
	}
	
	public int ExpireDate = -1;
	
	public static List<CharacterTrait> GetConflictingTraits(CharacterTrait trait)
	{
		// A new list is built on every call, so the caller may change it without affecting later
		// calls.
		List<CharacterTrait> conflicting = new List<CharacterTrait>();
		switch(trait)
		{
			// The conflicts are symmetric pairs: A lists B exactly when B lists A. In
			// PlayerRelationship, if the other character has the opposite trait, the starting
			// score drops by 5. For example, a Brave character paired with a Cowardly one gets -5.
			case CharacterTrait.Treacherous:
				conflicting.Add(CharacterTrait.Honorable);
				break;
			case CharacterTrait.Honorable:
			    conflicting.Add(CharacterTrait.Treacherous);
				break;
			case CharacterTrait.OpenMinded:			    
			    conflicting.Add(CharacterTrait.Stubborn);
			    break;
			case CharacterTrait.Stubborn:			    
			    conflicting.Add(CharacterTrait.OpenMinded);
			    break;
			case CharacterTrait.Cautious:
			    conflicting.Add(CharacterTrait.Rash);
			    break;
			case CharacterTrait.Rash:
			    conflicting.Add(CharacterTrait.Cautious);
			    break;
			case CharacterTrait.Content:
			    conflicting.Add(CharacterTrait.Greedy);
				break;
			case CharacterTrait.Greedy:
			    conflicting.Add(CharacterTrait.Content);
			    break;
			case CharacterTrait.Harsh:			    
			    conflicting.Add(CharacterTrait.Merciful);
				break;
			case CharacterTrait.Merciful:
			    conflicting.Add(CharacterTrait.Harsh);
			    break;
			case CharacterTrait.Brave:
			    conflicting.Add(CharacterTrait.Cowardly);
				break;
			case CharacterTrait.Cowardly:			    
			    conflicting.Add(CharacterTrait.Brave);
				break;
			// Insane has its own case but adds nothing, so the loop in PlayerRelationship never
			// gives it a conflict penalty. Its special scoring is handled separately there.
			case CharacterTrait.Insane:			    
				break;
		}
		return conflicting;
	}
	
	/// <summary>
	/// These three traits are the ones listed as teachable by a Battlemaster: +10 to Perception
	/// checks, +1 Sprint, and a peak age bonus of 5 for the physical trio.
	/// </summary>
	public static CharacterTrait[] BattlemasterTeachableTraits = new CharacterTrait[]
	{
		CharacterTrait.Vigilant,
	    CharacterTrait.Swift,
	    CharacterTrait.FitnessFreak
	};
}
