/*
 * Serves a fixed set of localized text strings as static read-only properties, each tied to one
 * term key. Each getter passes its own key literal to LocalizationManager.GetTranslation and
 * returns the result directly. Every getter passes the same six trailing arguments. Nothing is
 * stored here, so each read is a fresh lookup and no call order is needed within this class.
 * Callers write ScriptLocalization.<key>, so a misspelled member name fails at compile time rather
 * than becoming a failed lookup at run time.
 */
namespace I2.Loc {
    public static partial class ScriptLocalization {
        /// <summary>
        /// The string literal decides which term is fetched, not the property name. Renaming this
        /// property leaves the lookup unchanged and only breaks callers. Editing the literal points
        /// every caller at a different term. Keeping the two identical means a search for either
        /// one finds both.
        /// </summary>
        public static string tio_MentorSelectionDetailLabel {
            get {
                // The result of GetTranslation is returned as it comes, with no trimming, null
                // check or fallback text added here. Whatever the lookup yields for this key is
                // exactly what the caller receives.
                return LocalizationManager.GetTranslation ("tio_MentorSelectionDetailLabel", true, 0, true, false, null, null);
            }
        }
        /// <summary>
        /// The detail label and this header share a prefix but are separate keys with separate
        /// lookups. Nothing in the code links them, so changing the text of one term never changes
        /// the other.
        /// </summary>
        public static string tio_MentorSelectionHeader {
            get {
                return LocalizationManager.GetTranslation ("tio_MentorSelectionHeader", true, 0, true, false, null, null);
            }
        }
        /// <summary>
        /// Ordinal order compares the first character that differs. The two MentorSelection keys
        /// sort before this one because 'n' (110) is less than 'r' (114). Among those two,
        /// DetailLabel precedes Header because 'D' (68) is less than 'H' (72).
        /// </summary>
        public static string tio_MerchantScreenHeader {
            get {
                return LocalizationManager.GetTranslation ("tio_MerchantScreenHeader", true, 0, true, false, null, null);
            }
        }
        public static string tio_Missions {
            get {
                // The lookup runs again on every read because this is a getter, not a field set
                // once. A caller reading it repeatedly in a loop repeats the work. A caller that
                // copies the result into a field keeps that copy even if a later call would return
                // different text.
                return LocalizationManager.GetTranslation ("tio_Missions", true, 0, true, false, null, null);
            }
        }
        public static string tio_MonthlyReport {
            get {
                return LocalizationManager.GetTranslation ("tio_MonthlyReport", true, 0, true, false, null, null);
            }
        }
        /// <summary>
        /// The getter takes no argument, so no number is passed along with this key. If the stored
        /// text has a slot for a value, the reading code has to fill it after the call. The other
        /// keys ending in X or _X further down follow the same rule.
        /// </summary>
        public static string tio_MonthsX {
            get {
                return LocalizationManager.GetTranslation ("tio_MonthsX", true, 0, true, false, null, null);
            }
        }
        public static string tio_Move {
            get {
                return LocalizationManager.GetTranslation ("tio_Move", true, 0, true, false, null, null);
            }
        }
        public static string tio_MusicVolume {
            get {
                return LocalizationManager.GetTranslation ("tio_MusicVolume", true, 0, true, false, null, null);
            }
        }
        /// <summary>
        /// These properties have no setter, so text cannot be assigned through them. Changing what
        /// this returns means changing the stored term for the key, not this code.
        /// </summary>
        public static string tio_Navigate {
            get {
                return LocalizationManager.GetTranslation ("tio_Navigate", true, 0, true, false, null, null);
            }
        }
        public static string tio_NewCampaign {
            get {
                return LocalizationManager.GetTranslation ("tio_NewCampaign", true, 0, true, false, null, null);
            }
        }
        public static string tio_NextLevelXP {
            get {
                return LocalizationManager.GetTranslation ("tio_NextLevelXP", true, 0, true, false, null, null);
            }
        }
        /// <summary>
        /// This key sorts before tio_None because, after the shared "No", 'T' (84) is less than 'n'
        /// (110). Ordinal order puts any uppercase letter ahead of any lowercase one.
        /// </summary>
        public static string tio_NoTargetAvailable {
            get {
                return LocalizationManager.GetTranslation ("tio_NoTargetAvailable", true, 0, true, false, null, null);
            }
        }
        /// <summary>
        /// The property returns looked-up text, not a null or empty marker. Code that compares
        /// other strings with it ties its logic to whatever text the lookup returns. Comparing the
        /// underlying values instead keeps that logic independent of the wording.
        /// </summary>
        public static string tio_None {
            get {
                return LocalizationManager.GetTranslation ("tio_None", true, 0, true, false, null, null);
            }
        }
        public static string tio_NormalDifficulty {
            get {
                return LocalizationManager.GetTranslation ("tio_NormalDifficulty", true, 0, true, false, null, null);
            }
        }
        /// <summary>
        /// "Num" appears in the name, but like the X keys this getter passes no count along with
        /// the key. Any number shown beside this text must be supplied by the caller.
        /// </summary>
        public static string tio_NumSaveFiles {
            get {
                return LocalizationManager.GetTranslation ("tio_NumSaveFiles", true, 0, true, false, null, null);
            }
        }
        public static string tio_Objectives {
            get {
                return LocalizationManager.GetTranslation ("tio_Objectives", true, 0, true, false, null, null);
            }
        }
        /// <summary>
        /// tio_Off and tio_On are fetched independently. Code that picks one property to show only
        /// runs that lookup, never the other.
        /// </summary>
        public static string tio_Off {
            get {
                return LocalizationManager.GetTranslation ("tio_Off", true, 0, true, false, null, null);
            }
        }
        /// <summary>
        /// tio_Ok sits between tio_Off and tio_On in the ordering because 'f' (102) &lt; 'k' (107)
        /// &lt; 'n' (110).
        /// </summary>
        public static string tio_Ok {
            get {
                return LocalizationManager.GetTranslation ("tio_Ok", true, 0, true, false, null, null);
            }
        }
        public static string tio_On {
            get {
                return LocalizationManager.GetTranslation ("tio_On", true, 0, true, false, null, null);
            }
        }
        /// <summary>
        /// The OutOfCoin header and text are two keys, so showing both takes two reads of two
        /// properties. Header sorts before Text because 'H' (72) is less than 'T' (84).
        /// </summary>
        public static string tio_OutOfCoinHeader {
            get {
                return LocalizationManager.GetTranslation ("tio_OutOfCoinHeader", true, 0, true, false, null, null);
            }
        }
        public static string tio_OutOfCoinText {
            get {
                return LocalizationManager.GetTranslation ("tio_OutOfCoinText", true, 0, true, false, null, null);
            }
        }
        /// <summary>
        /// tio_PERC comes before tio_PageNum because 'E' (69) is less than 'a' (97). The fully
        /// uppercase key therefore sorts ahead of the mixed-case ones that share its first letter.
        /// </summary>
        public static string tio_PERC {
            get {
                return LocalizationManager.GetTranslation ("tio_PERC", true, 0, true, false, null, null);
            }
        }
        /// <summary>
        /// No page values are passed in here. The getter supplies only the text stored under the
        /// key.
        /// </summary>
        public static string tio_PageNum {
            get {
                return LocalizationManager.GetTranslation ("tio_PageNum", true, 0, true, false, null, null);
            }
        }
        public static string tio_PanToOnTurn {
            get {
                return LocalizationManager.GetTranslation ("tio_PanToOnTurn", true, 0, true, false, null, null);
            }
        }
        public static string tio_PartySelectHeader {
            get {
                return LocalizationManager.GetTranslation ("tio_PartySelectHeader", true, 0, true, false, null, null);
            }
        }
        /// <summary>
        /// tio_PartySelectNoQuestName is a prefix of the next key, so it sorts first. The two
        /// literals are still separate terms, and editing one leaves the other's lookup untouched.
        /// </summary>
        public static string tio_PartySelectNoQuestName {
            get {
                return LocalizationManager.GetTranslation ("tio_PartySelectNoQuestName", true, 0, true, false, null, null);
            }
        }
        public static string tio_PartySelectNoQuestNameDesc {
            get {
                return LocalizationManager.GetTranslation ("tio_PartySelectNoQuestNameDesc", true, 0, true, false, null, null);
            }
        }
        /// <summary>
        /// tio_Perception and tio_PERC are two distinct members with distinct literals. Reading one
        /// never returns the other's text, even though both start with the same letters.
        /// </summary>
        public static string tio_Perception {
            get {
                return LocalizationManager.GetTranslation ("tio_Perception", true, 0, true, false, null, null);
            }
        }
        /// <summary>
        /// The five PerkPointsAdvisor keys are fetched one by one, so reading all five takes five
        /// separate lookups. Their order follows the ordinal rule: ButtonConfimation,
        /// ButtonUpgrades, Header, Message, SubHeader.
        /// </summary>
        public static string tio_PerkPointsAdvisorButtonConfimation {
            get {
                return LocalizationManager.GetTranslation ("tio_PerkPointsAdvisorButtonConfimation", true, 0, true, false, null, null);
            }
        }
        public static string tio_PerkPointsAdvisorButtonUpgrades {
            get {
                return LocalizationManager.GetTranslation ("tio_PerkPointsAdvisorButtonUpgrades", true, 0, true, false, null, null);
            }
        }
        public static string tio_PerkPointsAdvisorHeader {
            get {
                return LocalizationManager.GetTranslation ("tio_PerkPointsAdvisorHeader", true, 0, true, false, null, null);
            }
        }
        public static string tio_PerkPointsAdvisorMessage {
            get {
                return LocalizationManager.GetTranslation ("tio_PerkPointsAdvisorMessage", true, 0, true, false, null, null);
            }
        }
        public static string tio_PerkPointsAdvisorSubHeader {
            get {
                return LocalizationManager.GetTranslation ("tio_PerkPointsAdvisorSubHeader", true, 0, true, false, null, null);
            }
        }
        /// <summary>
        /// This key marks its slot with an _X suffix rather than a bare X. Both forms appear in
        /// this class, so a search for keys needing a value should match both. The getter passes no
        /// value either way.
        /// </summary>
        public static string tio_PerkPointsAvailable_X {
            get {
                return LocalizationManager.GetTranslation ("tio_PerkPointsAvailable_X", true, 0, true, false, null, null);
            }
        }
        public static string tio_PerkUpgradesHeader {
            get {
                return LocalizationManager.GetTranslation ("tio_PerkUpgradesHeader", true, 0, true, false, null, null);
            }
        }
        public static string tio_PixelOptionLabel {
            get {
                return LocalizationManager.GetTranslation ("tio_PixelOptionLabel", true, 0, true, false, null, null);
            }
        }
        public static string tio_PostCombatUiMsg {
            get {
                return LocalizationManager.GetTranslation ("tio_PostCombatUiMsg", true, 0, true, false, null, null);
            }
        }
        /// <summary>
        /// PreCampDescription comes before PreCampHeader because 'D' (68) is less than 'H' (72).
        /// The same Description-before-Header order holds for other such pairs below.
        /// </summary>
        public static string tio_PreCampDescription {
            get {
                return LocalizationManager.GetTranslation ("tio_PreCampDescription", true, 0, true, false, null, null);
            }
        }
        public static string tio_PreCampHeader {
            get {
                return LocalizationManager.GetTranslation ("tio_PreCampHeader", true, 0, true, false, null, null);
            }
        }
        /// <summary>
        /// The tio_Pugilist keys form fifteen members: seven Description/Name pairs plus one
        /// ClassDescription, since 2 × 7 + 1 = 15. Description sorts before Name in each pair
        /// because 'D' (68) is less than 'N' (78).
        /// </summary>
        public static string tio_PugilistBasicAttackDescription {
            get {
                return LocalizationManager.GetTranslation ("tio_PugilistBasicAttackDescription", true, 0, true, false, null, null);
            }
        }
        public static string tio_PugilistBasicAttackName {
            get {
                return LocalizationManager.GetTranslation ("tio_PugilistBasicAttackName", true, 0, true, false, null, null);
            }
        }
        public static string tio_PugilistBattleInstinctDescription {
            get {
                return LocalizationManager.GetTranslation ("tio_PugilistBattleInstinctDescription", true, 0, true, false, null, null);
            }
        }
        public static string tio_PugilistBattleInstinctName {
            get {
                return LocalizationManager.GetTranslation ("tio_PugilistBattleInstinctName", true, 0, true, false, null, null);
            }
        }
        /// <summary>
        /// ClassDescription has no Name partner among these members. It sits after BattleInstinct
        /// because 'B' is less than 'C'. It sits before CrescentWave because, after the shared "C",
        /// 'l' (108) is less than 'r' (114).
        /// </summary>
        public static string tio_PugilistClassDescription {
            get {
                return LocalizationManager.GetTranslation ("tio_PugilistClassDescription", true, 0, true, false, null, null);
            }
        }
        /// <summary>
        /// CrescentWave precedes CripplingForce because 'e' (101) is less than 'i' (105) at the
        /// third letter.
        /// </summary>
        public static string tio_PugilistCrescentWaveDescription {
            get {
                return LocalizationManager.GetTranslation ("tio_PugilistCrescentWaveDescription", true, 0, true, false, null, null);
            }
        }
        public static string tio_PugilistCrescentWaveName {
            get {
                return LocalizationManager.GetTranslation ("tio_PugilistCrescentWaveName", true, 0, true, false, null, null);
            }
        }
        public static string tio_PugilistCripplingForceDescription {
            get {
                return LocalizationManager.GetTranslation ("tio_PugilistCripplingForceDescription", true, 0, true, false, null, null);
            }
        }
        public static string tio_PugilistCripplingForceName {
            get {
                return LocalizationManager.GetTranslation ("tio_PugilistCripplingForceName", true, 0, true, false, null, null);
            }
        }
        public static string tio_PugilistFistsOfFuryDescription {
            get {
                return LocalizationManager.GetTranslation ("tio_PugilistFistsOfFuryDescription", true, 0, true, false, null, null);
            }
        }
        public static string tio_PugilistFistsOfFuryName {
            get {
                return LocalizationManager.GetTranslation ("tio_PugilistFistsOfFuryName", true, 0, true, false, null, null);
            }
        }
        public static string tio_PugilistHealingTranceDescription {
            get {
                return LocalizationManager.GetTranslation ("tio_PugilistHealingTranceDescription", true, 0, true, false, null, null);
            }
        }
        public static string tio_PugilistHealingTranceName {
            get {
                return LocalizationManager.GetTranslation ("tio_PugilistHealingTranceName", true, 0, true, false, null, null);
            }
        }
        public static string tio_PugilistMindBodySoulDescription {
            get {
                return LocalizationManager.GetTranslation ("tio_PugilistMindBodySoulDescription", true, 0, true, false, null, null);
            }
        }
        public static string tio_PugilistMindBodySoulName {
            get {
                return LocalizationManager.GetTranslation ("tio_PugilistMindBodySoulName", true, 0, true, false, null, null);
            }
        }
        /// <summary>
        /// The tio_Pyrolancer keys use the same fifteen-member layout: seven Description/Name pairs
        /// and one ClassDescription. Each term is fetched separately, so a change to one ability's
        /// Name never touches its Description.
        /// </summary>
        public static string tio_PyrolancerBasicAttackDescription {
            get {
                return LocalizationManager.GetTranslation ("tio_PyrolancerBasicAttackDescription", true, 0, true, false, null, null);
            }
        }
        public static string tio_PyrolancerBasicAttackName {
            get {
                return LocalizationManager.GetTranslation ("tio_PyrolancerBasicAttackName", true, 0, true, false, null, null);
            }
        }
        public static string tio_PyrolancerBlazingLanceDescription {
            get {
                return LocalizationManager.GetTranslation ("tio_PyrolancerBlazingLanceDescription", true, 0, true, false, null, null);
            }
        }
        public static string tio_PyrolancerBlazingLanceName {
            get {
                return LocalizationManager.GetTranslation ("tio_PyrolancerBlazingLanceName", true, 0, true, false, null, null);
            }
        }
        /// <summary>
        /// This ClassDescription falls between BlazingLance and Crossfire for the same reasons as
        /// the earlier one: 'B' &lt; 'C', then 'l' (108) &lt; 'r' (114).
        /// </summary>
        public static string tio_PyrolancerClassDescription {
            get {
                return LocalizationManager.GetTranslation ("tio_PyrolancerClassDescription", true, 0, true, false, null, null);
            }
        }
        public static string tio_PyrolancerCrossfireDescription {
            get {
                return LocalizationManager.GetTranslation ("tio_PyrolancerCrossfireDescription", true, 0, true, false, null, null);
            }
        }
        public static string tio_PyrolancerCrossfireName {
            get {
                return LocalizationManager.GetTranslation ("tio_PyrolancerCrossfireName", true, 0, true, false, null, null);
            }
        }
        public static string tio_PyrolancerInfernalPillarDescription {
            get {
                return LocalizationManager.GetTranslation ("tio_PyrolancerInfernalPillarDescription", true, 0, true, false, null, null);
            }
        }
        public static string tio_PyrolancerInfernalPillarName {
            get {
                return LocalizationManager.GetTranslation ("tio_PyrolancerInfernalPillarName", true, 0, true, false, null, null);
            }
        }
        public static string tio_PyrolancerPyromaniaDescription {
            get {
                return LocalizationManager.GetTranslation ("tio_PyrolancerPyromaniaDescription", true, 0, true, false, null, null);
            }
        }
        public static string tio_PyrolancerPyromaniaName {
            get {
                return LocalizationManager.GetTranslation ("tio_PyrolancerPyromaniaName", true, 0, true, false, null, null);
            }
        }
        public static string tio_PyrolancerReturnToCinderDescription {
            get {
                return LocalizationManager.GetTranslation ("tio_PyrolancerReturnToCinderDescription", true, 0, true, false, null, null);
            }
        }
        public static string tio_PyrolancerReturnToCinderName {
            get {
                return LocalizationManager.GetTranslation ("tio_PyrolancerReturnToCinderName", true, 0, true, false, null, null);
            }
        }
        public static string tio_PyrolancerWildfireDescription {
            get {
                return LocalizationManager.GetTranslation ("tio_PyrolancerWildfireDescription", true, 0, true, false, null, null);
            }
        }
        public static string tio_PyrolancerWildfireName {
            get {
                return LocalizationManager.GetTranslation ("tio_PyrolancerWildfireName", true, 0, true, false, null, null);
            }
        }
        /// <summary>
        /// tio_Rank is a prefix of tio_RankX, so it sorts first. A caller who picks the wrong one
        /// of the two still compiles and silently gets the other term.
        /// </summary>
        public static string tio_Rank {
            get {
                return LocalizationManager.GetTranslation ("tio_Rank", true, 0, true, false, null, null);
            }
        }
        public static string tio_RankX {
            get {
                return LocalizationManager.GetTranslation ("tio_RankX", true, 0, true, false, null, null);
            }
        }
        /// <summary>
        /// As with the other X keys, the received item is not passed in. Any item name shown with
        /// this text has to be combined with it by the caller.
        /// </summary>
        public static string tio_ReceivedItemX {
            get {
                return LocalizationManager.GetTranslation ("tio_ReceivedItemX", true, 0, true, false, null, null);
            }
        }
        public static string tio_RecoveryTime {
            get {
                return LocalizationManager.GetTranslation ("tio_RecoveryTime", true, 0, true, false, null, null);
            }
        }
        public static string tio_RefundProvisions {
            get {
                return LocalizationManager.GetTranslation ("tio_RefundProvisions", true, 0, true, false, null, null);
            }
        }
        public static string tio_Religion {
            get {
                return LocalizationManager.GetTranslation ("tio_Religion", true, 0, true, false, null, null);
            }
        }
        public static string tio_RemainingCamps {
            get {
                return LocalizationManager.GetTranslation ("tio_RemainingCamps", true, 0, true, false, null, null);
            }
        }
        /// <summary>
        /// tio_Renown comes before tio_RenownGainRate and tio_RenownLevel_X because a key that is a
        /// prefix sorts first. GainRate precedes Level_X because 'G' (71) is less than 'L' (76).
        /// </summary>
        public static string tio_Renown {
            get {
                return LocalizationManager.GetTranslation ("tio_Renown", true, 0, true, false, null, null);
            }
        }
        public static string tio_RenownGainRate {
            get {
                return LocalizationManager.GetTranslation ("tio_RenownGainRate", true, 0, true, false, null, null);
            }
        }
        public static string tio_RenownLevel_X {
            get {
                return LocalizationManager.GetTranslation ("tio_RenownLevel_X", true, 0, true, false, null, null);
            }
        }
        /// <summary>
        /// ReputationRate follows the Renown keys because 'n' (110) is less than 'p' (112) at the
        /// third letter.
        /// </summary>
        public static string tio_ReputationRate {
            get {
                return LocalizationManager.GetTranslation ("tio_ReputationRate", true, 0, true, false, null, null);
            }
        }
        public static string tio_Resolution {
            get {
                return LocalizationManager.GetTranslation ("tio_Resolution", true, 0, true, false, null, null);
            }
        }
        public static string tio_RestedState {
            get {
                return LocalizationManager.GetTranslation ("tio_RestedState", true, 0, true, false, null, null);
            }
        }
        /// <summary>
        /// The X here sits in the middle of the key, not at the end. A search that only looks for
        /// trailing X will miss it. The getter still passes no day count.
        /// </summary>
        public static string tio_ReturnInXDays {
            get {
                return LocalizationManager.GetTranslation ("tio_ReturnInXDays", true, 0, true, false, null, null);
            }
        }
        public static string tio_Rewards {
            get {
                return LocalizationManager.GetTranslation ("tio_Rewards", true, 0, true, false, null, null);
            }
        }
        /// <summary>
        /// RulerPerson sorts before RulingHouse because 'e' (101) is less than 'i' (105).
        /// </summary>
        public static string tio_RulerPerson {
            get {
                return LocalizationManager.GetTranslation ("tio_RulerPerson", true, 0, true, false, null, null);
            }
        }
        public static string tio_RulingHouse {
            get {
                return LocalizationManager.GetTranslation ("tio_RulingHouse", true, 0, true, false, null, null);
            }
        }
        public static string tio_Rumors {
            get {
                return LocalizationManager.GetTranslation ("tio_Rumors", true, 0, true, false, null, null);
            }
        }
        /// <summary>
        /// C# member names are case-sensitive, so callers must write the lowercase b exactly as it
        /// appears here. The literal passed to the lookup carries the same spelling.
        /// </summary>
        public static string tio_RunInbackgroundLabel {
            get {
                return LocalizationManager.GetTranslation ("tio_RunInbackgroundLabel", true, 0, true, false, null, null);
            }
        }
        /// <summary>
        /// The uppercase keys tio_SPD, tio_SPIRIT, tio_SPRT and tio_STR all sort before
        /// tio_Salaries because 'P' (80) and 'T' (84) are less than 'a' (97).
        /// </summary>
        public static string tio_SPD {
            get {
                return LocalizationManager.GetTranslation ("tio_SPD", true, 0, true, false, null, null);
            }
        }
        /// <summary>
        /// tio_SPIRIT and tio_Spirit differ only in letter case, yet C# treats them as two members
        /// with two literals. A caller who types the wrong case still compiles and gets the other
        /// term.
        /// </summary>
        public static string tio_SPIRIT {
            get {
                return LocalizationManager.GetTranslation ("tio_SPIRIT", true, 0, true, false, null, null);
            }
        }
        /// <summary>
        /// tio_SPRT and tio_Sprint are likewise distinct keys with separate lookups. Editing either
        /// literal does not affect the other.
        /// </summary>
        public static string tio_SPRT {
            get {
                return LocalizationManager.GetTranslation ("tio_SPRT", true, 0, true, false, null, null);
            }
        }
        public static string tio_STR {
            get {
                return LocalizationManager.GetTranslation ("tio_STR", true, 0, true, false, null, null);
            }
        }
        public static string tio_Salaries {
            get {
                return LocalizationManager.GetTranslation ("tio_Salaries", true, 0, true, false, null, null);
            }
        }
        public static string tio_SaveFilePlayTime {
            get {
                return LocalizationManager.GetTranslation ("tio_SaveFilePlayTime", true, 0, true, false, null, null);
            }
        }
        /// <summary>
        /// The Select keys are eight separate terms in ordinal order. tio_SelectLookout is a prefix
        /// of tio_SelectLookoutMessage, so it comes first.
        /// </summary>
        public static string tio_SelectAlly {
            get {
                return LocalizationManager.GetTranslation ("tio_SelectAlly", true, 0, true, false, null, null);
            }
        }
        public static string tio_SelectDestination {
            get {
                return LocalizationManager.GetTranslation ("tio_SelectDestination", true, 0, true, false, null, null);
            }
        }
        public static string tio_SelectDirection {
            get {
                return LocalizationManager.GetTranslation ("tio_SelectDirection", true, 0, true, false, null, null);
            }
        }
        public static string tio_SelectEmptyCell {
            get {
                return LocalizationManager.GetTranslation ("tio_SelectEmptyCell", true, 0, true, false, null, null);
            }
        }
        public static string tio_SelectLocation {
            get {
                return LocalizationManager.GetTranslation ("tio_SelectLocation", true, 0, true, false, null, null);
            }
        }
        public static string tio_SelectLookout {
            get {
                return LocalizationManager.GetTranslation ("tio_SelectLookout", true, 0, true, false, null, null);
            }
        }
        public static string tio_SelectLookoutMessage {
            get {
                return LocalizationManager.GetTranslation ("tio_SelectLookoutMessage", true, 0, true, false, null, null);
            }
        }
        public static string tio_SelectTarget {
            get {
                return LocalizationManager.GetTranslation ("tio_SelectTarget", true, 0, true, false, null, null);
            }
        }
        /// <summary>
        /// The Desc key sorts before the Header key because 'D' is less than 'H'. Showing both
        /// still takes two independent reads.
        /// </summary>
        public static string tio_SellCurEquippedGearDesc {
            get {
                return LocalizationManager.GetTranslation ("tio_SellCurEquippedGearDesc", true, 0, true, false, null, null);
            }
        }
        public static string tio_SellCurEquippedGearHeader {
            get {
                return LocalizationManager.GetTranslation ("tio_SellCurEquippedGearHeader", true, 0, true, false, null, null);
            }
        }
        public static string tio_SigilColor {
            get {
                return LocalizationManager.GetTranslation ("tio_SigilColor", true, 0, true, false, null, null);
            }
        }
        public static string tio_SkillAgeSalary {
            get {
                return LocalizationManager.GetTranslation ("tio_SkillAgeSalary", true, 0, true, false, null, null);
            }
        }
        /// <summary>
        /// SkipPrologueMission and SkipPrologueTooltip share a prefix but are independent terms.
        /// 'M' (77) is less than 'T' (84), which fixes their order.
        /// </summary>
        public static string tio_SkipPrologueMission {
            get {
                return LocalizationManager.GetTranslation ("tio_SkipPrologueMission", true, 0, true, false, null, null);
            }
        }
        public static string tio_SkipPrologueTooltip {
            get {
                return LocalizationManager.GetTranslation ("tio_SkipPrologueTooltip", true, 0, true, false, null, null);
            }
        }
        public static string tio_Sort {
            get {
                return LocalizationManager.GetTranslation ("tio_Sort", true, 0, true, false, null, null);
            }
        }
        /// <summary>
        /// tio_Sort is a prefix of tio_SortBy and sorts just ahead of it. Picking the shorter
        /// member returns a different term, not a truncated form of the longer one.
        /// </summary>
        public static string tio_SortBy {
            get {
                return LocalizationManager.GetTranslation ("tio_SortBy", true, 0, true, false, null, null);
            }
        }
        public static string tio_SoundFX {
            get {
                return LocalizationManager.GetTranslation ("tio_SoundFX", true, 0, true, false, null, null);
            }
        }
        /// <summary>
        /// tio_Speed, tio_SpeedUpCombat and tio_SPD are three distinct keys. The prefix tio_Speed
        /// sorts before tio_SpeedUpCombat.
        /// </summary>
        public static string tio_Speed {
            get {
                return LocalizationManager.GetTranslation ("tio_Speed", true, 0, true, false, null, null);
            }
        }
        public static string tio_SpeedUpCombat {
            get {
                return LocalizationManager.GetTranslation ("tio_SpeedUpCombat", true, 0, true, false, null, null);
            }
        }
        public static string tio_Spirit {
            get {
                return LocalizationManager.GetTranslation ("tio_Spirit", true, 0, true, false, null, null);
            }
        }
        /// <summary>
        /// tio_SpiritChange follows tio_Spirit because a prefix always sorts first. It is unrelated
        /// to the uppercase tio_SPIRIT earlier in the list.
        /// </summary>
        public static string tio_SpiritChange {
            get {
                return LocalizationManager.GetTranslation ("tio_SpiritChange", true, 0, true, false, null, null);
            }
        }
        public static string tio_Sprint {
            get {
                return LocalizationManager.GetTranslation ("tio_Sprint", true, 0, true, false, null, null);
            }
        }
        /// <summary>
        /// Two of the Spymaster keys include a Task segment and two do not. Finding them by pattern
        /// misses some, so search by the exact literal.
        /// </summary>
        public static string tio_Spymaster {
            get {
                return LocalizationManager.GetTranslation ("tio_Spymaster", true, 0, true, false, null, null);
            }
        }
        public static string tio_SpymasterSpreadRumorsDesc {
            get {
                return LocalizationManager.GetTranslation ("tio_SpymasterSpreadRumorsDesc", true, 0, true, false, null, null);
            }
        }
        public static string tio_SpymasterTaskDisrupt {
            get {
                return LocalizationManager.GetTranslation ("tio_SpymasterTaskDisrupt", true, 0, true, false, null, null);
            }
        }
        public static string tio_SpymasterTaskPlots {
            get {
                return LocalizationManager.GetTranslation ("tio_SpymasterTaskPlots", true, 0, true, false, null, null);
            }
        }
        public static string tio_SpymasterUncoverSecrets {
            get {
                return LocalizationManager.GetTranslation ("tio_SpymasterUncoverSecrets", true, 0, true, false, null, null);
            }
        }
        /// <summary>
        /// StartCampingHeader precedes StartCampingMessage because 'H' (72) is less than 'M' (77).
        /// Each is read through its own property.
        /// </summary>
        public static string tio_StartCampingHeader {
            get {
                return LocalizationManager.GetTranslation ("tio_StartCampingHeader", true, 0, true, false, null, null);
            }
        }
        public static string tio_StartCampingMessage {
            get {
                return LocalizationManager.GetTranslation ("tio_StartCampingMessage", true, 0, true, false, null, null);
            }
        }
        /// <summary>
        /// StartingCoin follows the StartCamping keys because 'C' (67) is less than 'i' (105) at
        /// the character after "Start".
        /// </summary>
        public static string tio_StartingCoin {
            get {
                return LocalizationManager.GetTranslation ("tio_StartingCoin", true, 0, true, false, null, null);
            }
        }
        public static string tio_Stash {
            get {
                return LocalizationManager.GetTranslation ("tio_Stash", true, 0, true, false, null, null);
            }
        }
        /// <summary>
        /// tio_Status is a prefix of the three status keys that follow. They are ordered Danger,
        /// Peaceful, Warning by their first letters 'D', 'P', 'W'.
        /// </summary>
        public static string tio_Status {
            get {
                return LocalizationManager.GetTranslation ("tio_Status", true, 0, true, false, null, null);
            }
        }
        public static string tio_StatusDanger {
            get {
                return LocalizationManager.GetTranslation ("tio_StatusDanger", true, 0, true, false, null, null);
            }
        }
        public static string tio_StatusPeaceful {
            get {
                return LocalizationManager.GetTranslation ("tio_StatusPeaceful", true, 0, true, false, null, null);
            }
        }
        public static string tio_StatusWarning {
            get {
                return LocalizationManager.GetTranslation ("tio_StatusWarning", true, 0, true, false, null, null);
            }
        }
        /// <summary>
        /// tio_Store comes before the tio_Stormcaller keys because 'e' (101) is less than 'm'
        /// (109).
        /// </summary>
        public static string tio_Store {
            get {
                return LocalizationManager.GetTranslation ("tio_Store", true, 0, true, false, null, null);
            }
        }
        /// <summary>
        /// The tio_Stormcaller keys repeat the fifteen-member layout of seven Description/Name
        /// pairs plus ClassDescription. Adding an ability therefore adds two properties at their
        /// sorted spots.
        /// </summary>
        public static string tio_StormcallerArcLightningDescription {
            get {
                return LocalizationManager.GetTranslation ("tio_StormcallerArcLightningDescription", true, 0, true, false, null, null);
            }
        }
        public static string tio_StormcallerArcLightningName {
            get {
                return LocalizationManager.GetTranslation ("tio_StormcallerArcLightningName", true, 0, true, false, null, null);
            }
        }
        public static string tio_StormcallerBasicAttackDescription {
            get {
                return LocalizationManager.GetTranslation ("tio_StormcallerBasicAttackDescription", true, 0, true, false, null, null);
            }
        }
        public static string tio_StormcallerBasicAttackName {
            get {
                return LocalizationManager.GetTranslation ("tio_StormcallerBasicAttackName", true, 0, true, false, null, null);
            }
        }
        /// <summary>
        /// This ClassDescription lands between BasicAttack and Conduit because 'B' &lt; 'C', then
        /// 'l' (108) &lt; 'o' (111).
        /// </summary>
        public static string tio_StormcallerClassDescription {
            get {
                return LocalizationManager.GetTranslation ("tio_StormcallerClassDescription", true, 0, true, false, null, null);
            }
        }
        public static string tio_StormcallerConduitDescription {
            get {
                return LocalizationManager.GetTranslation ("tio_StormcallerConduitDescription", true, 0, true, false, null, null);
            }
        }
        public static string tio_StormcallerConduitName {
            get {
                return LocalizationManager.GetTranslation ("tio_StormcallerConduitName", true, 0, true, false, null, null);
            }
        }
        public static string tio_StormcallerCycloneDescription {
            get {
                return LocalizationManager.GetTranslation ("tio_StormcallerCycloneDescription", true, 0, true, false, null, null);
            }
        }
        public static string tio_StormcallerCycloneName {
            get {
                return LocalizationManager.GetTranslation ("tio_StormcallerCycloneName", true, 0, true, false, null, null);
            }
        }
        public static string tio_StormcallerRainfallDescription {
            get {
                return LocalizationManager.GetTranslation ("tio_StormcallerRainfallDescription", true, 0, true, false, null, null);
            }
        }
        public static string tio_StormcallerRainfallName {
            get {
                return LocalizationManager.GetTranslation ("tio_StormcallerRainfallName", true, 0, true, false, null, null);
            }
        }
        public static string tio_StormcallerStaticChargeDescription {
            get {
                return LocalizationManager.GetTranslation ("tio_StormcallerStaticChargeDescription", true, 0, true, false, null, null);
            }
        }
        public static string tio_StormcallerStaticChargeName {
            get {
                return LocalizationManager.GetTranslation ("tio_StormcallerStaticChargeName", true, 0, true, false, null, null);
            }
        }
        public static string tio_StormcallerTempestDescription {
            get {
                return LocalizationManager.GetTranslation ("tio_StormcallerTempestDescription", true, 0, true, false, null, null);
            }
        }
        public static string tio_StormcallerTempestName {
            get {
                return LocalizationManager.GetTranslation ("tio_StormcallerTempestName", true, 0, true, false, null, null);
            }
        }
        /// <summary>
        /// tio_Strength and tio_STR are separate terms. The uppercase one sorts far earlier, so the
        /// two are not next to each other in the list.
        /// </summary>
        public static string tio_Strength {
            get {
                return LocalizationManager.GetTranslation ("tio_Strength", true, 0, true, false, null, null);
            }
        }
        public static string tio_Success {
            get {
                return LocalizationManager.GetTranslation ("tio_Success", true, 0, true, false, null, null);
            }
        }
        public static string tio_TasksAndBonuses {
            get {
                return LocalizationManager.GetTranslation ("tio_TasksAndBonuses", true, 0, true, false, null, null);
            }
        }
        public static string tio_Teach {
            get {
                return LocalizationManager.GetTranslation ("tio_Teach", true, 0, true, false, null, null);
            }
        }
        /// <summary>
        /// This getter works like every other here: one key literal, the same fixed trailing
        /// arguments, and the result returned as it comes.
        /// </summary>
        public static string tio_TextScrollSpeed {
            get {
                return LocalizationManager.GetTranslation ("tio_TextScrollSpeed", true, 0, true, false, null, null);
            }
        }
        /// <summary>
        /// This is the last key in ordinal order, so a new key sorting after "tio_Ti" goes below
        /// it. Like the other X keys, it takes no cost value, and the caller must supply the
        /// number.
        /// </summary>
        public static string tio_TimeCostX {
            get {
                return LocalizationManager.GetTranslation ("tio_TimeCostX", true, 0, true, false, null, null);
            }
        }
    }
}
