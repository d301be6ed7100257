/*
 * Exposes localized text entries as static string properties of the partial static
 * ScriptLocalization class, so game code can read interface and ability text by member name rather
 * than by a raw key string. Each getter passes a string literal identical to its own property name
 * to LocalizationManager.GetTranslation and returns that result unchanged. The class keeps no
 * state and no field, so there is no setup step or call order to respect here; every read is an
 * independent call into the manager. Properties appear in ordinal order of their keys, and the
 * upgrade entries follow one fixed naming layout.
 */
namespace I2.Loc
{
    using UnityEngine;

    public static partial class ScriptLocalization
    {
		/// <summary>
		/// The literal passed to GetTranslation must match the property name character for
		/// character. The compiler does not link the two, so renaming the property alone keeps the
		/// old lookup, while editing only the literal silently reads a different entry.
		/// </summary>
		public static string tio_TimeElapsed { get { return LocalizationManager.GetTranslation("tio_TimeElapsed"); } }

		/// <summary>
		/// Nothing is stored after the lookup, so every read of this property calls the manager
		/// again. Two reads made before and after a change in the manager's state can return
		/// different text. A caller that needs a stable value must keep its own copy.
		/// </summary>
		public static string tio_TotalCost { get { return LocalizationManager.GetTranslation("tio_TotalCost"); } }

		public static string tio_Traits { get { return LocalizationManager.GetTranslation("tio_Traits"); } }

		/// <summary>
		/// The property has only a getter, so text cannot be assigned through this class. Any
		/// assignment is a compile error, and changing the wording means editing the localization
		/// data behind the key rather than this code.
		/// </summary>
		public static string tio_TravelTimeEstimate { get { return LocalizationManager.GetTranslation("tio_TravelTimeEstimate"); } }

		public static string tio_TutorialTips { get { return LocalizationManager.GetTranslation("tio_TutorialTips"); } }

		public static string tio_Unavailable { get { return LocalizationManager.GetTranslation("tio_Unavailable"); } }

		public static string tio_VSync { get { return LocalizationManager.GetTranslation("tio_VSync"); } }

		/// <summary>
		/// Description and Name entries come as separate properties with separate keys. Showing
		/// both texts for one ability therefore costs two independent GetTranslation calls, and
		/// each can be edited without affecting the other.
		/// </summary>
		public static string tio_ValkyrieAegisDescription { get { return LocalizationManager.GetTranslation("tio_ValkyrieAegisDescription"); } }

		public static string tio_ValkyrieAegisName { get { return LocalizationManager.GetTranslation("tio_ValkyrieAegisName"); } }

		/// <summary>
		/// Every Valkyrie entry shares the key prefix tio_Valkyrie followed by the ability word and
		/// a Description or Name suffix. A new ability entry keeps this layout so it lands in the
		/// same alphabetical run.
		/// </summary>
		public static string tio_ValkyrieBasicAttackDescription { get { return LocalizationManager.GetTranslation("tio_ValkyrieBasicAttackDescription"); } }

		public static string tio_ValkyrieBasicAttackName { get { return LocalizationManager.GetTranslation("tio_ValkyrieBasicAttackName"); } }

		public static string tio_ValkyrieChampionsOrderDescription { get { return LocalizationManager.GetTranslation("tio_ValkyrieChampionsOrderDescription"); } }

		public static string tio_ValkyrieChampionsOrderName { get { return LocalizationManager.GetTranslation("tio_ValkyrieChampionsOrderName"); } }

		/// <summary>
		/// This Valkyrie key ends in ClassDescription and has no Name partner in this declaration.
		/// It is still read the same way, through a single lookup of its own literal key.
		/// </summary>
		public static string tio_ValkyrieClassDescription { get { return LocalizationManager.GetTranslation("tio_ValkyrieClassDescription"); } }

		public static string tio_ValkyrieGuardianAngelDescription { get { return LocalizationManager.GetTranslation("tio_ValkyrieGuardianAngelDescription"); } }

		public static string tio_ValkyrieGuardianAngelName { get { return LocalizationManager.GetTranslation("tio_ValkyrieGuardianAngelName"); } }

		public static string tio_ValkyrieSkewerDescription { get { return LocalizationManager.GetTranslation("tio_ValkyrieSkewerDescription"); } }

		public static string tio_ValkyrieSkewerName { get { return LocalizationManager.GetTranslation("tio_ValkyrieSkewerName"); } }

		public static string tio_ValkyrieSweepingSpearDescription { get { return LocalizationManager.GetTranslation("tio_ValkyrieSweepingSpearDescription"); } }

		public static string tio_ValkyrieSweepingSpearName { get { return LocalizationManager.GetTranslation("tio_ValkyrieSweepingSpearName"); } }

		public static string tio_ValkyrieTakeFlightDescription { get { return LocalizationManager.GetTranslation("tio_ValkyrieTakeFlightDescription"); } }

		public static string tio_ValkyrieTakeFlightName { get { return LocalizationManager.GetTranslation("tio_ValkyrieTakeFlightName"); } }

		/// <summary>
		/// Simple one-word entries such as this one use the same getter shape as the long ability
		/// keys. Lookup cost and behaviour do not depend on key length or on what the entry is for.
		/// </summary>
		public static string tio_Victory { get { return LocalizationManager.GetTranslation("tio_Victory"); } }

		public static string tio_ViolentDeaths { get { return LocalizationManager.GetTranslation("tio_ViolentDeaths"); } }

		/// <summary>
		/// tio_WIS here and tio_Wisdom further down are two distinct keys and two distinct
		/// properties. Changing the text behind one leaves the other unchanged.
		/// </summary>
		public static string tio_WIS { get { return LocalizationManager.GetTranslation("tio_WIS"); } }

		public static string tio_WanderingMerchantHeader { get { return LocalizationManager.GetTranslation("tio_WanderingMerchantHeader"); } }

		public static string tio_Windowed { get { return LocalizationManager.GetTranslation("tio_Windowed"); } }

		/// <summary>
		/// C# identifiers and string literals are both case-sensitive. tio_Wisdom and a
		/// hypothetical tio_wisdom would be separate properties passing separate literals.
		/// </summary>
		public static string tio_Wisdom { get { return LocalizationManager.GetTranslation("tio_Wisdom"); } }

		public static string tio_WorldEvents { get { return LocalizationManager.GetTranslation("tio_WorldEvents"); } }

		public static string tio_XpRate { get { return LocalizationManager.GetTranslation("tio_XpRate"); } }

		/// <summary>
		/// The translated string is returned exactly as GetTranslation produced it. No formatting,
		/// trimming or value substitution happens here, so any insertion of numbers into the text
		/// is left to the caller.
		/// </summary>
		public static string tio_YearsX { get { return LocalizationManager.GetTranslation("tio_YearsX"); } }

		public static string tio_YourTitle { get { return LocalizationManager.GetTranslation("tio_YourTitle"); } }

		/// <summary>
		/// This entry comes after tio_YourTitle because the order is ordinal, not alphabetical
		/// ignoring case. Uppercase 'Y' is code 89 and lowercase 'a' is code 97, so every
		/// capitalised key sorts ahead of every lowercase one.
		/// </summary>
		public static string tio_accDescription { get { return LocalizationManager.GetTranslation("tio_accDescription"); } }

		public static string tio_advisorConfirmationButton { get { return LocalizationManager.GetTranslation("tio_advisorConfirmationButton"); } }

		public static string tio_convictionDescription { get { return LocalizationManager.GetTranslation("tio_convictionDescription"); } }

		public static string tio_critDescription { get { return LocalizationManager.GetTranslation("tio_critDescription"); } }

		/// <summary>
		/// critDescription sorts before critDmgDescription because, after the shared prefix crit,
		/// 'e' (101) comes before 'm' (109). New keys should be placed by the same
		/// character-by-character comparison.
		/// </summary>
		public static string tio_critDmgDescription { get { return LocalizationManager.GetTranslation("tio_critDmgDescription"); } }

		public static string tio_defDescription { get { return LocalizationManager.GetTranslation("tio_defDescription"); } }

		public static string tio_evaDescription { get { return LocalizationManager.GetTranslation("tio_evaDescription"); } }

		public static string tio_finesseDescription { get { return LocalizationManager.GetTranslation("tio_finesseDescription"); } }

		/// <summary>
		/// This key starts its final part with a lowercase f, unlike many neighbours. The property
		/// name and literal must keep that exact casing, since a capitalised version would be a
		/// different member and key.
		/// </summary>
		public static string tio_focus { get { return LocalizationManager.GetTranslation("tio_focus"); } }

		public static string tio_hpDescription { get { return LocalizationManager.GetTranslation("tio_hpDescription"); } }

		public static string tio_insightDescription { get { return LocalizationManager.GetTranslation("tio_insightDescription"); } }

		/// <summary>
		/// The underscores inside lvl_x are part of the key, not a separator the code interprets.
		/// The whole literal is passed through unchanged.
		/// </summary>
		public static string tio_lvl_x { get { return LocalizationManager.GetTranslation("tio_lvl_x"); } }

		public static string tio_mindDescription { get { return LocalizationManager.GetTranslation("tio_mindDescription"); } }

		public static string tio_moraleDescription { get { return LocalizationManager.GetTranslation("tio_moraleDescription"); } }

		public static string tio_movDescription { get { return LocalizationManager.GetTranslation("tio_movDescription"); } }

		/// <summary>
		/// Static access needs no instance, so any code in the program can read this property at
		/// any time. Every read makes its own call to the manager.
		/// </summary>
		public static string tio_no { get { return LocalizationManager.GetTranslation("tio_no"); } }

		public static string tio_perDescription { get { return LocalizationManager.GetTranslation("tio_perDescription"); } }

		public static string tio_physiqueDescription { get { return LocalizationManager.GetTranslation("tio_physiqueDescription"); } }

		public static string tio_provisions { get { return LocalizationManager.GetTranslation("tio_provisions"); } }

		public static string tio_pwrDescription { get { return LocalizationManager.GetTranslation("tio_pwrDescription"); } }

		public static string tio_spdDescription { get { return LocalizationManager.GetTranslation("tio_spdDescription"); } }

		public static string tio_sprintDescription { get { return LocalizationManager.GetTranslation("tio_sprintDescription"); } }

		/// <summary>
		/// This property reads its entry with the same single lookup as every other member. No
		/// grouping or batching of keys exists in this class.
		/// </summary>
		public static string tio_timeModFrequency { get { return LocalizationManager.GetTranslation("tio_timeModFrequency"); } }

		/// <summary>
		/// The tooltip keys come in pairs, a base key and the same key with a Desc suffix. Ordinal
		/// sorting keeps each pair adjacent because the base key is a prefix of its partner.
		/// </summary>
		public static string tio_tooltipImmunities { get { return LocalizationManager.GetTranslation("tio_tooltipImmunities"); } }

		public static string tio_tooltipImmunitiesDesc { get { return LocalizationManager.GetTranslation("tio_tooltipImmunitiesDesc"); } }

		public static string tio_tooltipResistances { get { return LocalizationManager.GetTranslation("tio_tooltipResistances"); } }

		public static string tio_tooltipResistancesDesc { get { return LocalizationManager.GetTranslation("tio_tooltipResistancesDesc"); } }

		/// <summary>
		/// For the time meter the pair uses Desc and Header suffixes instead. TimeMeterDesc sorts
		/// before TimeMeterHeader because 'D' (68) precedes 'H' (72).
		/// </summary>
		public static string tio_tooltipTimeMeterDesc { get { return LocalizationManager.GetTranslation("tio_tooltipTimeMeterDesc"); } }

		public static string tio_tooltipTimeMeterHeader { get { return LocalizationManager.GetTranslation("tio_tooltipTimeMeterHeader"); } }

		public static string tio_tooltipVulnerabilities { get { return LocalizationManager.GetTranslation("tio_tooltipVulnerabilities"); } }

		public static string tio_tooltipVulnerabilitiesDesc { get { return LocalizationManager.GetTranslation("tio_tooltipVulnerabilitiesDesc"); } }

		public static string tio_toughnessDescription { get { return LocalizationManager.GetTranslation("tio_toughnessDescription"); } }

		/// <summary>
		/// Upgrade keys are built as tio_upgrade_, an ability word, a digit, an underscore, a
		/// second digit, and then Description, Name or Tooltip. Each digit pair has all three
		/// suffixes, and they sort in that order.
		/// </summary>
		public static string tio_upgrade_GuardianBlindingStrike0_0Description { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianBlindingStrike0_0Description"); } }

		/// <summary>
		/// The Name property for a digit pair sits between its Description and Tooltip siblings.
		/// This follows from the ordinal order of D, N and T.
		/// </summary>
		public static string tio_upgrade_GuardianBlindingStrike0_0Name { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianBlindingStrike0_0Name"); } }

		public static string tio_upgrade_GuardianBlindingStrike0_0Tooltip { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianBlindingStrike0_0Tooltip"); } }

		public static string tio_upgrade_GuardianBlindingStrike0_1Description { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianBlindingStrike0_1Description"); } }

		public static string tio_upgrade_GuardianBlindingStrike0_1Name { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianBlindingStrike0_1Name"); } }

		public static string tio_upgrade_GuardianBlindingStrike0_1Tooltip { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianBlindingStrike0_1Tooltip"); } }

		/// <summary>
		/// The first digit of the BlindingStrike keys runs from 0 to 3. Digit 0 has second digits 0
		/// and 1, while digits 1 and 2 each have 0 to 3.
		/// </summary>
		public static string tio_upgrade_GuardianBlindingStrike1_0Description { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianBlindingStrike1_0Description"); } }

		public static string tio_upgrade_GuardianBlindingStrike1_0Name { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianBlindingStrike1_0Name"); } }

		public static string tio_upgrade_GuardianBlindingStrike1_0Tooltip { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianBlindingStrike1_0Tooltip"); } }

		public static string tio_upgrade_GuardianBlindingStrike1_1Description { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianBlindingStrike1_1Description"); } }

		public static string tio_upgrade_GuardianBlindingStrike1_1Name { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianBlindingStrike1_1Name"); } }

		public static string tio_upgrade_GuardianBlindingStrike1_1Tooltip { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianBlindingStrike1_1Tooltip"); } }

		public static string tio_upgrade_GuardianBlindingStrike1_2Description { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianBlindingStrike1_2Description"); } }

		public static string tio_upgrade_GuardianBlindingStrike1_2Name { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianBlindingStrike1_2Name"); } }

		public static string tio_upgrade_GuardianBlindingStrike1_2Tooltip { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianBlindingStrike1_2Tooltip"); } }

		public static string tio_upgrade_GuardianBlindingStrike1_3Description { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianBlindingStrike1_3Description"); } }

		public static string tio_upgrade_GuardianBlindingStrike1_3Name { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianBlindingStrike1_3Name"); } }

		public static string tio_upgrade_GuardianBlindingStrike1_3Tooltip { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianBlindingStrike1_3Tooltip"); } }

		/// <summary>
		/// With digit 3 also having second digits 0 and 1, BlindingStrike reaches 2 + 4 + 4 + 2 =
		/// 12 digit pairs. At three properties each, that is 36 properties from here to the end of
		/// its run.
		/// </summary>
		public static string tio_upgrade_GuardianBlindingStrike2_0Description { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianBlindingStrike2_0Description"); } }

		public static string tio_upgrade_GuardianBlindingStrike2_0Name { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianBlindingStrike2_0Name"); } }

		public static string tio_upgrade_GuardianBlindingStrike2_0Tooltip { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianBlindingStrike2_0Tooltip"); } }

		public static string tio_upgrade_GuardianBlindingStrike2_1Description { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianBlindingStrike2_1Description"); } }

		public static string tio_upgrade_GuardianBlindingStrike2_1Name { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianBlindingStrike2_1Name"); } }

		public static string tio_upgrade_GuardianBlindingStrike2_1Tooltip { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianBlindingStrike2_1Tooltip"); } }

		public static string tio_upgrade_GuardianBlindingStrike2_2Description { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianBlindingStrike2_2Description"); } }

		public static string tio_upgrade_GuardianBlindingStrike2_2Name { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianBlindingStrike2_2Name"); } }

		public static string tio_upgrade_GuardianBlindingStrike2_2Tooltip { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianBlindingStrike2_2Tooltip"); } }

		public static string tio_upgrade_GuardianBlindingStrike2_3Description { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianBlindingStrike2_3Description"); } }

		public static string tio_upgrade_GuardianBlindingStrike2_3Name { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianBlindingStrike2_3Name"); } }

		public static string tio_upgrade_GuardianBlindingStrike2_3Tooltip { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianBlindingStrike2_3Tooltip"); } }

		/// <summary>
		/// The BlindingStrike entries under digit 3 stop at second digit 1. No 3_2 or 3_3 keys
		/// exist for this ability here, so reading such text needs a new property with a matching
		/// literal.
		/// </summary>
		public static string tio_upgrade_GuardianBlindingStrike3_0Description { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianBlindingStrike3_0Description"); } }

		public static string tio_upgrade_GuardianBlindingStrike3_0Name { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianBlindingStrike3_0Name"); } }

		public static string tio_upgrade_GuardianBlindingStrike3_0Tooltip { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianBlindingStrike3_0Tooltip"); } }

		public static string tio_upgrade_GuardianBlindingStrike3_1Description { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianBlindingStrike3_1Description"); } }

		public static string tio_upgrade_GuardianBlindingStrike3_1Name { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianBlindingStrike3_1Name"); } }

		/// <summary>
		/// This is the last BlindingStrike property. The CleansingLight run follows directly
		/// because 'B' sorts before 'C' at the character where the ability words differ.
		/// </summary>
		public static string tio_upgrade_GuardianBlindingStrike3_1Tooltip { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianBlindingStrike3_1Tooltip"); } }

		/// <summary>
		/// CleansingLight uses the same key layout as BlindingStrike, and its digit pairs 0_0 and
		/// 0_1 through 2_3 match that ability one for one. Its entries are independent keys with
		/// their own texts.
		/// </summary>
		public static string tio_upgrade_GuardianCleansingLight0_0Description { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianCleansingLight0_0Description"); } }

		public static string tio_upgrade_GuardianCleansingLight0_0Name { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianCleansingLight0_0Name"); } }

		public static string tio_upgrade_GuardianCleansingLight0_0Tooltip { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianCleansingLight0_0Tooltip"); } }

		public static string tio_upgrade_GuardianCleansingLight0_1Description { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianCleansingLight0_1Description"); } }

		public static string tio_upgrade_GuardianCleansingLight0_1Name { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianCleansingLight0_1Name"); } }

		public static string tio_upgrade_GuardianCleansingLight0_1Tooltip { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianCleansingLight0_1Tooltip"); } }

		/// <summary>
		/// As in the other upgrade run, digit 1 takes second digits 0 to 3. Each combination yields
		/// three properties whose literals differ only in the suffix.
		/// </summary>
		public static string tio_upgrade_GuardianCleansingLight1_0Description { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianCleansingLight1_0Description"); } }

		public static string tio_upgrade_GuardianCleansingLight1_0Name { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianCleansingLight1_0Name"); } }

		public static string tio_upgrade_GuardianCleansingLight1_0Tooltip { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianCleansingLight1_0Tooltip"); } }

		public static string tio_upgrade_GuardianCleansingLight1_1Description { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianCleansingLight1_1Description"); } }

		public static string tio_upgrade_GuardianCleansingLight1_1Name { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianCleansingLight1_1Name"); } }

		public static string tio_upgrade_GuardianCleansingLight1_1Tooltip { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianCleansingLight1_1Tooltip"); } }

		public static string tio_upgrade_GuardianCleansingLight1_2Description { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianCleansingLight1_2Description"); } }

		public static string tio_upgrade_GuardianCleansingLight1_2Name { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianCleansingLight1_2Name"); } }

		public static string tio_upgrade_GuardianCleansingLight1_2Tooltip { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianCleansingLight1_2Tooltip"); } }

		public static string tio_upgrade_GuardianCleansingLight1_3Description { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianCleansingLight1_3Description"); } }

		public static string tio_upgrade_GuardianCleansingLight1_3Name { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianCleansingLight1_3Name"); } }

		public static string tio_upgrade_GuardianCleansingLight1_3Tooltip { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianCleansingLight1_3Tooltip"); } }

		/// <summary>
		/// A property whose literal has a wrong digit still compiles. It quietly reads another
		/// upgrade's entry, so digits deserve a careful check when copying lines.
		/// </summary>
		public static string tio_upgrade_GuardianCleansingLight2_0Description { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianCleansingLight2_0Description"); } }

		public static string tio_upgrade_GuardianCleansingLight2_0Name { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianCleansingLight2_0Name"); } }

		public static string tio_upgrade_GuardianCleansingLight2_0Tooltip { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianCleansingLight2_0Tooltip"); } }

		public static string tio_upgrade_GuardianCleansingLight2_1Description { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianCleansingLight2_1Description"); } }

		public static string tio_upgrade_GuardianCleansingLight2_1Name { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianCleansingLight2_1Name"); } }

		public static string tio_upgrade_GuardianCleansingLight2_1Tooltip { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianCleansingLight2_1Tooltip"); } }

		public static string tio_upgrade_GuardianCleansingLight2_2Description { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianCleansingLight2_2Description"); } }

		public static string tio_upgrade_GuardianCleansingLight2_2Name { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianCleansingLight2_2Name"); } }

		public static string tio_upgrade_GuardianCleansingLight2_2Tooltip { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianCleansingLight2_2Tooltip"); } }

		public static string tio_upgrade_GuardianCleansingLight2_3Description { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianCleansingLight2_3Description"); } }

		public static string tio_upgrade_GuardianCleansingLight2_3Name { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianCleansingLight2_3Name"); } }

		public static string tio_upgrade_GuardianCleansingLight2_3Tooltip { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianCleansingLight2_3Tooltip"); } }

		/// <summary>
		/// The 3_0 pair for CleansingLight has a Description property here, placed after every 2_x
		/// entry because '3' follows '2' in ordinal order.
		/// </summary>
		public static string tio_upgrade_GuardianCleansingLight3_0Description { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianCleansingLight3_0Description"); } }

		/// <summary>
		/// The class ends with this Name property, and 3_0 has no Tooltip member in this
		/// declaration. Any member added to another part of the partial class must not reuse one of
		/// these names, or the class will fail to compile.
		/// </summary>
		public static string tio_upgrade_GuardianCleansingLight3_0Name { get { return LocalizationManager.GetTranslation("tio_upgrade_GuardianCleansingLight3_0Name"); } }
	}
}
