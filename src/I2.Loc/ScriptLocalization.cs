/*
 * Exposes localized text for upgrade entries as read-only static string properties. Each property
 * passes its own name, through nameof, as the lookup key to LocalizationManager.GetTranslation and
 * returns that call's result directly to the caller. Nothing is stored in the class, so every read
 * performs a fresh lookup. The properties share no state with one another; their only common
 * dependency is the manager. No call order is required before any property is read.
 */
namespace I2.Loc
{
  public static partial class ScriptLocalization
  {
    /// <summary>
    /// nameof is resolved at compile time to the plain identifier text, so this getter is exactly
    /// GetTranslation("tio_upgrade_HuntressVolley3_1Name"). No string literal appears anywhere,
    /// which keeps the key and the member name from drifting apart. The flip side is that renaming
    /// the property also changes the key that is requested, so the matching translation entry has
    /// to be renamed along with it.
    /// </summary>
    public static string tio_upgrade_HuntressVolley3_1Name => LocalizationManager.GetTranslation(nameof (tio_upgrade_HuntressVolley3_1Name));

    /// <summary>
    /// This differs from the property above only in its last word, Tooltip instead of Name. Both
    /// share the stem tio_upgrade_HuntressVolley3_1, so the stem picks the entry and the suffix
    /// picks which text of it is wanted.
    /// </summary>
    public static string tio_upgrade_HuntressVolley3_1Tooltip => LocalizationManager.GetTranslation(nameof (tio_upgrade_HuntressVolley3_1Tooltip));

    /// <summary>
    /// From here the keys follow one shape: tio_upgrade_, a word, two integers joined by an
    /// underscore, then Description, Name or Tooltip. Each integer pair gets three properties in
    /// that alphabetical order. For example, PugilistBattleInstinct0_0 yields the keys ending in
    /// 0_0Description, 0_0Name and 0_0Tooltip, here and in the two lines below.
    /// </summary>
    public static string tio_upgrade_PugilistBattleInstinct0_0Description => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistBattleInstinct0_0Description));

    /// <summary>
    /// The =&gt; arrow makes this a getter body that runs on every read, not a field set once. A
    /// caller that saves the returned string in its own variable keeps that copy and will not see a
    /// different result the manager might give later. Reading the property again is the way to get
    /// the current one.
    /// </summary>
    public static string tio_upgrade_PugilistBattleInstinct0_0Name => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistBattleInstinct0_0Name));

    /// <summary>
    /// The getter has no parameters and does no formatting, trimming, null check or fallback of its
    /// own. Whatever GetTranslation yields for the key, null or empty included, is what the caller
    /// receives, so any such handling belongs to the caller or to the manager.
    /// </summary>
    public static string tio_upgrade_PugilistBattleInstinct0_0Tooltip => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistBattleInstinct0_0Tooltip));

    /// <summary>
    /// Within one first integer, the second integer counts up from 0. Pair 0_1 follows 0_0, and the
    /// first integer moves on to 1 only after 0_1Tooltip. Keeping this order means each key sits at
    /// its sorted position in the list.
    /// </summary>
    public static string tio_upgrade_PugilistBattleInstinct0_1Description => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistBattleInstinct0_1Description));

    public static string tio_upgrade_PugilistBattleInstinct0_1Name => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistBattleInstinct0_1Name));

    public static string tio_upgrade_PugilistBattleInstinct0_1Tooltip => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistBattleInstinct0_1Tooltip));

    /// <summary>
    /// For PugilistBattleInstinct, first integer 0 has second integers 0 and 1, while first integer
    /// 1 has 0 through 3. The full run is 2 + 4 + 4 + 2 = 12 pairs, and 12 pairs times 3 properties
    /// gives the 36 properties from 0_0Description to 3_1Tooltip.
    /// </summary>
    public static string tio_upgrade_PugilistBattleInstinct1_0Description => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistBattleInstinct1_0Description));

    public static string tio_upgrade_PugilistBattleInstinct1_0Name => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistBattleInstinct1_0Name));

    public static string tio_upgrade_PugilistBattleInstinct1_0Tooltip => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistBattleInstinct1_0Tooltip));

    public static string tio_upgrade_PugilistBattleInstinct1_1Description => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistBattleInstinct1_1Description));

    public static string tio_upgrade_PugilistBattleInstinct1_1Name => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistBattleInstinct1_1Name));

    public static string tio_upgrade_PugilistBattleInstinct1_1Tooltip => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistBattleInstinct1_1Tooltip));

    /// <summary>
    /// 1_2 is the third pair under first integer 1. Its three properties use the same Description,
    /// Name, Tooltip ordering as every other pair.
    /// </summary>
    public static string tio_upgrade_PugilistBattleInstinct1_2Description => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistBattleInstinct1_2Description));

    public static string tio_upgrade_PugilistBattleInstinct1_2Name => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistBattleInstinct1_2Name));

    public static string tio_upgrade_PugilistBattleInstinct1_2Tooltip => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistBattleInstinct1_2Tooltip));

    public static string tio_upgrade_PugilistBattleInstinct1_3Description => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistBattleInstinct1_3Description));

    public static string tio_upgrade_PugilistBattleInstinct1_3Name => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistBattleInstinct1_3Name));

    public static string tio_upgrade_PugilistBattleInstinct1_3Tooltip => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistBattleInstinct1_3Tooltip));

    /// <summary>
    /// First integer 2 again runs its second integer from 0 to 3, the same span as first integer 1.
    /// That gives another four pairs and twelve properties, ending at 2_3Tooltip.
    /// </summary>
    public static string tio_upgrade_PugilistBattleInstinct2_0Description => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistBattleInstinct2_0Description));

    public static string tio_upgrade_PugilistBattleInstinct2_0Name => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistBattleInstinct2_0Name));

    public static string tio_upgrade_PugilistBattleInstinct2_0Tooltip => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistBattleInstinct2_0Tooltip));

    public static string tio_upgrade_PugilistBattleInstinct2_1Description => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistBattleInstinct2_1Description));

    public static string tio_upgrade_PugilistBattleInstinct2_1Name => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistBattleInstinct2_1Name));

    public static string tio_upgrade_PugilistBattleInstinct2_1Tooltip => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistBattleInstinct2_1Tooltip));

    public static string tio_upgrade_PugilistBattleInstinct2_2Description => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistBattleInstinct2_2Description));

    public static string tio_upgrade_PugilistBattleInstinct2_2Name => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistBattleInstinct2_2Name));

    public static string tio_upgrade_PugilistBattleInstinct2_2Tooltip => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistBattleInstinct2_2Tooltip));

    public static string tio_upgrade_PugilistBattleInstinct2_3Description => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistBattleInstinct2_3Description));

    public static string tio_upgrade_PugilistBattleInstinct2_3Name => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistBattleInstinct2_3Name));

    public static string tio_upgrade_PugilistBattleInstinct2_3Tooltip => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistBattleInstinct2_3Tooltip));

    /// <summary>
    /// First integer 3 has second integers 0 and 1 only, matching the two-pair span of first
    /// integer 0. 3_1Tooltip below is therefore the last PugilistBattleInstinct key.
    /// </summary>
    public static string tio_upgrade_PugilistBattleInstinct3_0Description => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistBattleInstinct3_0Description));

    public static string tio_upgrade_PugilistBattleInstinct3_0Name => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistBattleInstinct3_0Name));

    public static string tio_upgrade_PugilistBattleInstinct3_0Tooltip => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistBattleInstinct3_0Tooltip));

    public static string tio_upgrade_PugilistBattleInstinct3_1Description => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistBattleInstinct3_1Description));

    public static string tio_upgrade_PugilistBattleInstinct3_1Name => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistBattleInstinct3_1Name));

    public static string tio_upgrade_PugilistBattleInstinct3_1Tooltip => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistBattleInstinct3_1Tooltip));

    /// <summary>
    /// PugilistCrescentWave repeats the PugilistBattleInstinct layout exactly: first integers 0 and
    /// 3 with two pairs each, 1 and 2 with four each. That makes 12 pairs and 36 properties. Its
    /// place after BattleInstinct follows the sorted order of the word part, since C sorts after B.
    /// </summary>
    public static string tio_upgrade_PugilistCrescentWave0_0Description => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCrescentWave0_0Description));

    public static string tio_upgrade_PugilistCrescentWave0_0Name => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCrescentWave0_0Name));

    public static string tio_upgrade_PugilistCrescentWave0_0Tooltip => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCrescentWave0_0Tooltip));

    public static string tio_upgrade_PugilistCrescentWave0_1Description => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCrescentWave0_1Description));

    public static string tio_upgrade_PugilistCrescentWave0_1Name => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCrescentWave0_1Name));

    public static string tio_upgrade_PugilistCrescentWave0_1Tooltip => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCrescentWave0_1Tooltip));

    /// <summary>
    /// The second-integer count for CrescentWave steps from two pairs under 0 to four pairs under
    /// 1, the same as for BattleInstinct. So 1_0 here opens a run that ends at 1_3Tooltip.
    /// </summary>
    public static string tio_upgrade_PugilistCrescentWave1_0Description => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCrescentWave1_0Description));

    public static string tio_upgrade_PugilistCrescentWave1_0Name => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCrescentWave1_0Name));

    public static string tio_upgrade_PugilistCrescentWave1_0Tooltip => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCrescentWave1_0Tooltip));

    public static string tio_upgrade_PugilistCrescentWave1_1Description => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCrescentWave1_1Description));

    public static string tio_upgrade_PugilistCrescentWave1_1Name => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCrescentWave1_1Name));

    public static string tio_upgrade_PugilistCrescentWave1_1Tooltip => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCrescentWave1_1Tooltip));

    public static string tio_upgrade_PugilistCrescentWave1_2Description => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCrescentWave1_2Description));

    public static string tio_upgrade_PugilistCrescentWave1_2Name => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCrescentWave1_2Name));

    public static string tio_upgrade_PugilistCrescentWave1_2Tooltip => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCrescentWave1_2Tooltip));

    public static string tio_upgrade_PugilistCrescentWave1_3Description => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCrescentWave1_3Description));

    public static string tio_upgrade_PugilistCrescentWave1_3Name => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCrescentWave1_3Name));

    public static string tio_upgrade_PugilistCrescentWave1_3Tooltip => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCrescentWave1_3Tooltip));

    /// <summary>
    /// First integer 2 of CrescentWave again spans 0 through 3, adding twelve properties from
    /// 2_0Description to 2_3Tooltip.
    /// </summary>
    public static string tio_upgrade_PugilistCrescentWave2_0Description => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCrescentWave2_0Description));

    public static string tio_upgrade_PugilistCrescentWave2_0Name => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCrescentWave2_0Name));

    public static string tio_upgrade_PugilistCrescentWave2_0Tooltip => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCrescentWave2_0Tooltip));

    public static string tio_upgrade_PugilistCrescentWave2_1Description => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCrescentWave2_1Description));

    public static string tio_upgrade_PugilistCrescentWave2_1Name => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCrescentWave2_1Name));

    public static string tio_upgrade_PugilistCrescentWave2_1Tooltip => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCrescentWave2_1Tooltip));

    public static string tio_upgrade_PugilistCrescentWave2_2Description => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCrescentWave2_2Description));

    public static string tio_upgrade_PugilistCrescentWave2_2Name => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCrescentWave2_2Name));

    public static string tio_upgrade_PugilistCrescentWave2_2Tooltip => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCrescentWave2_2Tooltip));

    public static string tio_upgrade_PugilistCrescentWave2_3Description => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCrescentWave2_3Description));

    public static string tio_upgrade_PugilistCrescentWave2_3Name => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCrescentWave2_3Name));

    public static string tio_upgrade_PugilistCrescentWave2_3Tooltip => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCrescentWave2_3Tooltip));

    /// <summary>
    /// First integer 3 of CrescentWave has just two pairs. 3_1Tooltip below closes this group
    /// before CripplingForce begins.
    /// </summary>
    public static string tio_upgrade_PugilistCrescentWave3_0Description => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCrescentWave3_0Description));

    public static string tio_upgrade_PugilistCrescentWave3_0Name => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCrescentWave3_0Name));

    public static string tio_upgrade_PugilistCrescentWave3_0Tooltip => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCrescentWave3_0Tooltip));

    public static string tio_upgrade_PugilistCrescentWave3_1Description => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCrescentWave3_1Description));

    public static string tio_upgrade_PugilistCrescentWave3_1Name => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCrescentWave3_1Name));

    public static string tio_upgrade_PugilistCrescentWave3_1Tooltip => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCrescentWave3_1Tooltip));

    /// <summary>
    /// PugilistCripplingForce follows CrescentWave because "Cri" sorts after "Cre". It has the same
    /// index layout: two pairs under 0 and 3 and four under 1 and 2, for 12 pairs and 36
    /// properties.
    /// </summary>
    public static string tio_upgrade_PugilistCripplingForce0_0Description => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCripplingForce0_0Description));

    public static string tio_upgrade_PugilistCripplingForce0_0Name => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCripplingForce0_0Name));

    public static string tio_upgrade_PugilistCripplingForce0_0Tooltip => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCripplingForce0_0Tooltip));

    public static string tio_upgrade_PugilistCripplingForce0_1Description => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCripplingForce0_1Description));

    public static string tio_upgrade_PugilistCripplingForce0_1Name => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCripplingForce0_1Name));

    public static string tio_upgrade_PugilistCripplingForce0_1Tooltip => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCripplingForce0_1Tooltip));

    /// <summary>
    /// This is the start of first integer 1 for CripplingForce, with four pairs from 1_0 through
    /// 1_3. Each pair gets its three suffixed properties in order.
    /// </summary>
    public static string tio_upgrade_PugilistCripplingForce1_0Description => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCripplingForce1_0Description));

    public static string tio_upgrade_PugilistCripplingForce1_0Name => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCripplingForce1_0Name));

    public static string tio_upgrade_PugilistCripplingForce1_0Tooltip => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCripplingForce1_0Tooltip));

    public static string tio_upgrade_PugilistCripplingForce1_1Description => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCripplingForce1_1Description));

    public static string tio_upgrade_PugilistCripplingForce1_1Name => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCripplingForce1_1Name));

    public static string tio_upgrade_PugilistCripplingForce1_1Tooltip => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCripplingForce1_1Tooltip));

    public static string tio_upgrade_PugilistCripplingForce1_2Description => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCripplingForce1_2Description));

    public static string tio_upgrade_PugilistCripplingForce1_2Name => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCripplingForce1_2Name));

    public static string tio_upgrade_PugilistCripplingForce1_2Tooltip => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCripplingForce1_2Tooltip));

    public static string tio_upgrade_PugilistCripplingForce1_3Description => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCripplingForce1_3Description));

    public static string tio_upgrade_PugilistCripplingForce1_3Name => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCripplingForce1_3Name));

    public static string tio_upgrade_PugilistCripplingForce1_3Tooltip => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCripplingForce1_3Tooltip));

    /// <summary>
    /// First integer 2 for CripplingForce again covers second integers 0 to 3.
    /// </summary>
    public static string tio_upgrade_PugilistCripplingForce2_0Description => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCripplingForce2_0Description));

    public static string tio_upgrade_PugilistCripplingForce2_0Name => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCripplingForce2_0Name));

    public static string tio_upgrade_PugilistCripplingForce2_0Tooltip => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCripplingForce2_0Tooltip));

    public static string tio_upgrade_PugilistCripplingForce2_1Description => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCripplingForce2_1Description));

    public static string tio_upgrade_PugilistCripplingForce2_1Name => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCripplingForce2_1Name));

    public static string tio_upgrade_PugilistCripplingForce2_1Tooltip => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCripplingForce2_1Tooltip));

    public static string tio_upgrade_PugilistCripplingForce2_2Description => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCripplingForce2_2Description));

    public static string tio_upgrade_PugilistCripplingForce2_2Name => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCripplingForce2_2Name));

    public static string tio_upgrade_PugilistCripplingForce2_2Tooltip => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCripplingForce2_2Tooltip));

    public static string tio_upgrade_PugilistCripplingForce2_3Description => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCripplingForce2_3Description));

    public static string tio_upgrade_PugilistCripplingForce2_3Name => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCripplingForce2_3Name));

    public static string tio_upgrade_PugilistCripplingForce2_3Tooltip => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCripplingForce2_3Tooltip));

    /// <summary>
    /// First integer 3 for CripplingForce covers second integers 0 and 1. 3_1Tooltip is its final
    /// key before FistsOfFury.
    /// </summary>
    public static string tio_upgrade_PugilistCripplingForce3_0Description => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCripplingForce3_0Description));

    public static string tio_upgrade_PugilistCripplingForce3_0Name => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCripplingForce3_0Name));

    public static string tio_upgrade_PugilistCripplingForce3_0Tooltip => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCripplingForce3_0Tooltip));

    public static string tio_upgrade_PugilistCripplingForce3_1Description => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCripplingForce3_1Description));

    public static string tio_upgrade_PugilistCripplingForce3_1Name => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCripplingForce3_1Name));

    public static string tio_upgrade_PugilistCripplingForce3_1Tooltip => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistCripplingForce3_1Tooltip));

    /// <summary>
    /// PugilistFistsOfFury sorts after CripplingForce because F follows C. Its first integer 0 has
    /// pairs 0_0 and 0_1, each with Description, Name and Tooltip, as in the groups above.
    /// </summary>
    public static string tio_upgrade_PugilistFistsOfFury0_0Description => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistFistsOfFury0_0Description));

    public static string tio_upgrade_PugilistFistsOfFury0_0Name => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistFistsOfFury0_0Name));

    public static string tio_upgrade_PugilistFistsOfFury0_0Tooltip => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistFistsOfFury0_0Tooltip));

    /// <summary>
    /// 0_1 is the second pair under first integer 0 for FistsOfFury. Its Description, Name and
    /// Tooltip follow in the usual order.
    /// </summary>
    public static string tio_upgrade_PugilistFistsOfFury0_1Description => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistFistsOfFury0_1Description));

    public static string tio_upgrade_PugilistFistsOfFury0_1Name => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistFistsOfFury0_1Name));

    public static string tio_upgrade_PugilistFistsOfFury0_1Tooltip => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistFistsOfFury0_1Tooltip));

    /// <summary>
    /// First integer 1 for FistsOfFury starts here with second integer 0. As with every other
    /// property, the key is the property name itself.
    /// </summary>
    public static string tio_upgrade_PugilistFistsOfFury1_0Description => LocalizationManager.GetTranslation(nameof (tio_upgrade_PugilistFistsOfFury1_0Description));
  }
}
