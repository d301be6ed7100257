/*
 * Exposes localized text as read-only static string properties, each a thin getter that hands one
 * fixed term key to LocalizationManager.GetTranslation and returns whatever comes back. No field
 * or cache sits between a property and its lookup, so the class keeps no state and every read
 * makes a new call. All 149 getters pass the same trailing arguments (true, 0, true, false, null,
 * null) and differ only in the key literal. Properties are laid out in ordinal, case-sensitive
 * order of their keys, with uppercase letters sorting before lowercase ones, so a new getter
 * belongs at its key's ordinal position.
 */
namespace I2.Loc
{
    public static partial class ScriptLocalization
    {
        /// <summary>
        /// The key literal is written separately from the property name. Renaming tio_ACC changes
        /// only the C# identifier and it still looks up "tio_ACC", so identifiers and keys must be
        /// kept in step by hand. Its uppercase tail is why it comes before tio_AbilityRank: in
        /// ordinal order 'C' (67) precedes 'b' (98).
        /// </summary>
        public static string tio_ACC
        {
            // Only a get accessor is declared, so nothing can assign this property. The text it
            // yields can change only through what GetTranslation returns on the next read.
            get
            {
                // These six trailing literals are repeated in every getter rather than taken from
                // a shared constant. Changing how lookups are made means editing each call, and
                // any getter left unedited would then behave differently from the rest.
                return LocalizationManager.GetTranslation("tio_ACC", true, 0, true, false, null, null);
            }
        }

        /// <summary>
        /// tio_ATK, tio_Attack and tio_AttributeAtkPwr are three separate keys fetched by three
        /// separate calls. Nothing here derives one from another, so each needs its own entry in
        /// the localization source.
        /// </summary>
        public static string tio_ATK
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ATK", true, 0, true, false, null, null);
            }
        }

        /// <summary>
        /// The four tio_Ability keys share only a spelling prefix. Each reads its own key and none
        /// falls back to another when its lookup comes back unexpected.
        /// </summary>
        public static string tio_AbilityRank
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_AbilityRank", true, 0, true, false, null, null);
            }
        }

        public static string tio_AbilityScreenAugmentHeader
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_AbilityScreenAugmentHeader", true, 0, true, false, null, null);
            }
        }

        public static string tio_AbilityUpgradeHeader
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_AbilityUpgradeHeader", true, 0, true, false, null, null);
            }
        }

        public static string tio_AbilityUpgradePoints
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_AbilityUpgradePoints", true, 0, true, false, null, null);
            }
        }

        /// <summary>
        /// Sorts after tio_AbilityUpgradePoints because "Abo" follows "Abi". A new key beginning
        /// with tio_Ab belongs in this short run at its ordinal position.
        /// </summary>
        public static string tio_Aborted
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_Aborted", true, 0, true, false, null, null);
            }
        }

        public static string tio_Accept
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_Accept", true, 0, true, false, null, null);
            }
        }

        /// <summary>
        /// Alongside tio_ACC and tio_AttributeAccuracy, this is a third key built around Accuracy.
        /// Because each property reads its own literal, changing the translation behind one of them
        /// leaves the other two as they were.
        /// </summary>
        public static string tio_Accuracy
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_Accuracy", true, 0, true, false, null, null);
            }
        }

        public static string tio_ActiveMissions
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ActiveMissions", true, 0, true, false, null, null);
            }
        }

        public static string tio_AdmitPatient
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_AdmitPatient", true, 0, true, false, null, null);
            }
        }

        /// <summary>
        /// Follows tio_AdmitPatient because, after the shared "Ad", 'm' (109) precedes 'v' (118).
        /// </summary>
        public static string tio_Adviser
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_Adviser", true, 0, true, false, null, null);
            }
        }

        public static string tio_Age
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_Age", true, 0, true, false, null, null);
            }
        }

        public static string tio_Ailments
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_Ailments", true, 0, true, false, null, null);
            }
        }

        public static string tio_AllowMultipleSaves
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_AllowMultipleSaves", true, 0, true, false, null, null);
            }
        }

        /// <summary>
        /// Comes after tio_AllowMultipleSaves because the keys agree through "All" and then 'o'
        /// (111) precedes 'y' (121).
        /// </summary>
        public static string tio_AllyTurnOnly
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_AllyTurnOnly", true, 0, true, false, null, null);
            }
        }

        public static string tio_AreaCleared
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_AreaCleared", true, 0, true, false, null, null);
            }
        }

        public static string tio_Attack
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_Attack", true, 0, true, false, null, null);
            }
        }

        /// <summary>
        /// Sits between tio_Attack and the tio_Attribute keys since "Atta" &lt; "Atte" &lt; "Attr"
        /// in ordinal comparison.
        /// </summary>
        public static string tio_Attempted
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_Attempted", true, 0, true, false, null, null);
            }
        }

        /// <summary>
        /// Begins the run of tio_Attribute keys. Only six of them have a companion Desc key
        /// (AtkPwr, Defense, Evasion, Health, Movement, Speed). A description for any other
        /// attribute needs both a new term and a new getter.
        /// </summary>
        public static string tio_AttributeAccuracy
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_AttributeAccuracy", true, 0, true, false, null, null);
            }
        }

        public static string tio_AttributeAtkPwr
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_AttributeAtkPwr", true, 0, true, false, null, null);
            }
        }

        /// <summary>
        /// Each Desc getter sits directly after its base key. "tio_AttributeAtkPwr" is a prefix of
        /// "tio_AttributeAtkPwrDesc", and in ordinal order a string always sorts before any longer
        /// string it is a prefix of.
        /// </summary>
        public static string tio_AttributeAtkPwrDesc
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_AttributeAtkPwrDesc", true, 0, true, false, null, null);
            }
        }

        /// <summary>
        /// Distinct from tio_Charisma and tio_CHA further down. These are three properties with
        /// three keys, and none falls back to another.
        /// </summary>
        public static string tio_AttributeCharisma
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_AttributeCharisma", true, 0, true, false, null, null);
            }
        }

        public static string tio_AttributeConstitution
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_AttributeConstitution", true, 0, true, false, null, null);
            }
        }

        /// <summary>
        /// tio_AttributeCritChance and tio_AttributeCritDmg are separate entries from the short
        /// tio_CRIT and tio_CRITDMG keys. Each of the four is looked up on its own.
        /// </summary>
        public static string tio_AttributeCritChance
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_AttributeCritChance", true, 0, true, false, null, null);
            }
        }

        public static string tio_AttributeCritDmg
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_AttributeCritDmg", true, 0, true, false, null, null);
            }
        }

        public static string tio_AttributeDefense
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_AttributeDefense", true, 0, true, false, null, null);
            }
        }

        public static string tio_AttributeDefenseDesc
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_AttributeDefenseDesc", true, 0, true, false, null, null);
            }
        }

        public static string tio_AttributeDexterity
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_AttributeDexterity", true, 0, true, false, null, null);
            }
        }

        public static string tio_AttributeEvasion
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_AttributeEvasion", true, 0, true, false, null, null);
            }
        }

        public static string tio_AttributeEvasionDesc
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_AttributeEvasionDesc", true, 0, true, false, null, null);
            }
        }

        public static string tio_AttributeFocus
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_AttributeFocus", true, 0, true, false, null, null);
            }
        }

        public static string tio_AttributeHealth
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_AttributeHealth", true, 0, true, false, null, null);
            }
        }

        public static string tio_AttributeHealthDesc
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_AttributeHealthDesc", true, 0, true, false, null, null);
            }
        }

        public static string tio_AttributeIntelligence
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_AttributeIntelligence", true, 0, true, false, null, null);
            }
        }

        public static string tio_AttributeMovement
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_AttributeMovement", true, 0, true, false, null, null);
            }
        }

        public static string tio_AttributeMovementDesc
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_AttributeMovementDesc", true, 0, true, false, null, null);
            }
        }

        public static string tio_AttributePerception
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_AttributePerception", true, 0, true, false, null, null);
            }
        }

        /// <summary>
        /// Shares the PointsAvailable wording with tio_CharacterUpgradePointsAvailable_X but is a
        /// different key. Editing one term does not affect the other.
        /// </summary>
        public static string tio_AttributePointsAvailable
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_AttributePointsAvailable", true, 0, true, false, null, null);
            }
        }

        public static string tio_AttributeSpeed
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_AttributeSpeed", true, 0, true, false, null, null);
            }
        }

        public static string tio_AttributeSpeedDesc
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_AttributeSpeedDesc", true, 0, true, false, null, null);
            }
        }

        public static string tio_AttributeSpirit
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_AttributeSpirit", true, 0, true, false, null, null);
            }
        }

        public static string tio_AttributeStrength
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_AttributeStrength", true, 0, true, false, null, null);
            }
        }

        public static string tio_AttributeWisdom
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_AttributeWisdom", true, 0, true, false, null, null);
            }
        }

        /// <summary>
        /// Sorts after tio_AttributeWisdom rather than before tio_AttributeAccuracy. After
        /// "tio_Attribute", the lowercase 's' (115) is larger than any uppercase letter, for
        /// example 'W' (87) or 'A' (65).
        /// </summary>
        public static string tio_Attributes
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_Attributes", true, 0, true, false, null, null);
            }
        }

        public static string tio_Available
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_Available", true, 0, true, false, null, null);
            }
        }

        public static string tio_BackgroundColor
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_BackgroundColor", true, 0, true, false, null, null);
            }
        }

        /// <summary>
        /// Spelled with a capital M, unlike tio_Battlemaster just below, and each getter passes its
        /// own spelling unchanged. That capital M (77) against 'm' (109) is why this key sorts
        /// first.
        /// </summary>
        public static string tio_BattleMasterNone
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_BattleMasterNone", true, 0, true, false, null, null);
            }
        }

        /// <summary>
        /// Keep the lowercase m when editing this literal. The key is passed exactly as written,
        /// and its capitalization differs from tio_BattleMasterNone above.
        /// </summary>
        public static string tio_Battlemaster
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_Battlemaster", true, 0, true, false, null, null);
            }
        }

        /// <summary>
        /// Placement follows key spelling, not topic, so this camping-related key sits under B. The
        /// tio_CampBtn and tio_Camping keys sit under C.
        /// </summary>
        public static string tio_BeginCampingButton
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_BeginCampingButton", true, 0, true, false, null, null);
            }
        }

        public static string tio_Biography
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_Biography", true, 0, true, false, null, null);
            }
        }

        public static string tio_BloomOptionLabel
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_BloomOptionLabel", true, 0, true, false, null, null);
            }
        }

        public static string tio_BountyCompleteHeader
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_BountyCompleteHeader", true, 0, true, false, null, null);
            }
        }

        /// <summary>
        /// Five tio_BuffHone keys follow, each fetched by its own call. tio_BuffHoneAddCrit is a
        /// prefix of tio_BuffHoneAddCritDmg and so precedes it.
        /// </summary>
        public static string tio_BuffHoneAddCrit
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_BuffHoneAddCrit", true, 0, true, false, null, null);
            }
        }

        public static string tio_BuffHoneAddCritDmg
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_BuffHoneAddCritDmg", true, 0, true, false, null, null);
            }
        }

        public static string tio_BuffHoneDescription
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_BuffHoneDescription", true, 0, true, false, null, null);
            }
        }

        /// <summary>
        /// A separate key from tio_BuffHoneDescription. This getter does not combine or append the
        /// two texts; it returns only its own lookup.
        /// </summary>
        public static string tio_BuffHoneDescriptionSleepUpgrade
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_BuffHoneDescriptionSleepUpgrade", true, 0, true, false, null, null);
            }
        }

        public static string tio_BuffHoneName
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_BuffHoneName", true, 0, true, false, null, null);
            }
        }

        /// <summary>
        /// For both the RestrainingOrder and TrueSight keys, Description comes before Name because
        /// 'D' (68) precedes 'N' (78). Each pair is therefore listed description first.
        /// </summary>
        public static string tio_BuffRestrainingOrderDescription
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_BuffRestrainingOrderDescription", true, 0, true, false, null, null);
            }
        }

        public static string tio_BuffRestrainingOrderName
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_BuffRestrainingOrderName", true, 0, true, false, null, null);
            }
        }

        public static string tio_BuffTrueSightDescription
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_BuffTrueSightDescription", true, 0, true, false, null, null);
            }
        }

        public static string tio_BuffTrueSightName
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_BuffTrueSightName", true, 0, true, false, null, null);
            }
        }

        /// <summary>
        /// Starts the all-caps block of tio_CHA, tio_CON, tio_CRIT and tio_CRITDMG. The block sorts
        /// ahead of tio_CameraSpeedBattle because uppercase 'H', 'O' and 'R' all come before
        /// lowercase 'a' in ordinal order.
        /// </summary>
        public static string tio_CHA
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_CHA", true, 0, true, false, null, null);
            }
        }

        public static string tio_CON
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_CON", true, 0, true, false, null, null);
            }
        }

        public static string tio_CRIT
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_CRIT", true, 0, true, false, null, null);
            }
        }

        /// <summary>
        /// tio_CRIT is a prefix of this key, so this key follows it directly. They remain two
        /// unrelated lookups.
        /// </summary>
        public static string tio_CRITDMG
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_CRITDMG", true, 0, true, false, null, null);
            }
        }

        /// <summary>
        /// The Battle and World variants are two keys. Nothing in this class chooses between them;
        /// each property returns only its own text.
        /// </summary>
        public static string tio_CameraSpeedBattle
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_CameraSpeedBattle", true, 0, true, false, null, null);
            }
        }

        public static string tio_CameraSpeedWorld
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_CameraSpeedWorld", true, 0, true, false, null, null);
            }
        }

        /// <summary>
        /// Long, Med and Short appear in alphabetical order of their suffixes. That order comes
        /// from the keys and not from anything the names describe.
        /// </summary>
        public static string tio_CampBtnLong
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_CampBtnLong", true, 0, true, false, null, null);
            }
        }

        public static string tio_CampBtnMed
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_CampBtnMed", true, 0, true, false, null, null);
            }
        }

        public static string tio_CampBtnShort
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_CampBtnShort", true, 0, true, false, null, null);
            }
        }

        /// <summary>
        /// Falls between tio_CampBtnShort and tio_CampingBtnFinished: "CampB" &lt; "CampD" &lt;
        /// "Campi", since uppercase 'D' (68) precedes lowercase 'i' (105).
        /// </summary>
        public static string tio_CampDisruptChance
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_CampDisruptChance", true, 0, true, false, null, null);
            }
        }

        public static string tio_CampingBtnFinished
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_CampingBtnFinished", true, 0, true, false, null, null);
            }
        }

        public static string tio_CampingBtnUsed
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_CampingBtnUsed", true, 0, true, false, null, null);
            }
        }

        public static string tio_CampingHeader
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_CampingHeader", true, 0, true, false, null, null);
            }
        }

        /// <summary>
        /// Its key appears to be Tooltip text, but the getter reads it no differently from any
        /// other key. The same arguments and the same single call apply.
        /// </summary>
        public static string tio_CampingLookoutBtnTooltip
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_CampingLookoutBtnTooltip", true, 0, true, false, null, null);
            }
        }

        public static string tio_CampingPrimaryEffectsHeader
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_CampingPrimaryEffectsHeader", true, 0, true, false, null, null);
            }
        }

        public static string tio_CampingSecondaryEffectsHeader
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_CampingSecondaryEffectsHeader", true, 0, true, false, null, null);
            }
        }

        public static string tio_CampingUnspentTime
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_CampingUnspentTime", true, 0, true, false, null, null);
            }
        }

        /// <summary>
        /// Sits between the tio_Camping run and tio_CharacterUpgradePointsAvailable_X because "Cam"
        /// &lt; "Can" &lt; "Cha".
        /// </summary>
        public static string tio_Cancel
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_Cancel", true, 0, true, false, null, null);
            }
        }

        /// <summary>
        /// The _X suffix is part of the key literal and is passed as-is. The getter supplies no
        /// values of its own beyond the shared fixed arguments, so the returned text is whatever
        /// GetTranslation yields for this key.
        /// </summary>
        public static string tio_CharacterUpgradePointsAvailable_X
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_CharacterUpgradePointsAvailable_X", true, 0, true, false, null, null);
            }
        }

        /// <summary>
        /// Follows tio_CharacterUpgradePointsAvailable_X because the keys agree through "Char" and
        /// then 'a' (97) precedes 'i' (105).
        /// </summary>
        public static string tio_Charisma
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_Charisma", true, 0, true, false, null, null);
            }
        }

        public static string tio_ChooseIncense
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ChooseIncense", true, 0, true, false, null, null);
            }
        }

        public static string tio_CityRep
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_CityRep", true, 0, true, false, null, null);
            }
        }

        public static string tio_Civilians
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_Civilians", true, 0, true, false, null, null);
            }
        }

        /// <summary>
        /// First of 62 tio_ClassName keys, the longest unbroken run in this class. Related names do
        /// not stay together: AdultHoarwulf, DireHoarwulf and YoungHoarwulf land under A, D and Y,
        /// so finding a family means searching by full suffix.
        /// </summary>
        public static string tio_ClassNameAdultHoarwulf
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameAdultHoarwulf", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameAdventurer
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameAdventurer", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameAncientWealdere
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameAncientWealdere", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameAnguished
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameAnguished", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameAssassin
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameAssassin", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameBlightedHulk
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameBlightedHulk", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameBlightedWretch
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameBlightedWretch", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameBountyHunter
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameBountyHunter", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameBrightmaneCub
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameBrightmaneCub", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameBrightmaneHunter
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameBrightmaneHunter", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameBrightmaneKing
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameBrightmaneKing", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameBuckWealdere
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameBuckWealdere", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameCharionBehemoth
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameCharionBehemoth", true, 0, true, false, null, null);
            }
        }

        /// <summary>
        /// tio_ClassNameCharionBehemoth and this key sort together under C.
        /// tio_ClassNameMatureCharion sits under M, because only the characters right after
        /// "tio_ClassName" decide placement.
        /// </summary>
        public static string tio_ClassNameCharionBroodling
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameCharionBroodling", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameDireHoarwulf
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameDireHoarwulf", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameDoeWealdere
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameDoeWealdere", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameDreadknight
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameDreadknight", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameFlayer
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameFlayer", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameGuardian
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameGuardian", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameHouseBannerman
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameHouseBannerman", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameHouseCommander
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameHouseCommander", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameHouseGrenadier
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameHouseGrenadier", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameHouseKnight
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameHouseKnight", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameHouseSkirmisher
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameHouseSkirmisher", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameHuntress
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameHuntress", true, 0, true, false, null, null);
            }
        }

        /// <summary>
        /// Far from the two Charion keys above even though it shares that word. The full key,
        /// compared character by character, fixes its position.
        /// </summary>
        public static string tio_ClassNameMatureCharion
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameMatureCharion", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameMercArcher
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameMercArcher", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameMercSwordsman
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameMercSwordsman", true, 0, true, false, null, null);
            }
        }

        /// <summary>
        /// Comes before tio_ClassNameNecromancerBoss because the keys agree through "Necro" and
        /// then 'c' (99) precedes 'm' (109).
        /// </summary>
        public static string tio_ClassNameNecrocat
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameNecrocat", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameNecromancerBoss
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameNecromancerBoss", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameNullbeastDisrupter
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameNullbeastDisrupter", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameNullbeastPrime
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameNullbeastPrime", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameNullbeastStalker
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameNullbeastStalker", true, 0, true, false, null, null);
            }
        }

        /// <summary>
        /// Six tio_ClassNameOutlaw keys follow in suffix order: Backstabber, Bladedancer, Chief,
        /// Enforcer, Marksman, Scout.
        /// </summary>
        public static string tio_ClassNameOutlawBackstabber
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameOutlawBackstabber", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameOutlawBladedancer
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameOutlawBladedancer", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameOutlawChief
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameOutlawChief", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameOutlawEnforcer
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameOutlawEnforcer", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameOutlawMarksman
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameOutlawMarksman", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameOutlawScout
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameOutlawScout", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNamePugilist
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNamePugilist", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNamePyrolancer
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNamePyrolancer", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameRisenFamiliar
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameRisenFamiliar", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameRisenGeneral
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameRisenGeneral", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameRisenGhoul
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameRisenGhoul", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameRisenScourge
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameRisenScourge", true, 0, true, false, null, null);
            }
        }

        /// <summary>
        /// Placed after the four tio_ClassNameRisen keys since "Ris" &lt; "Rit".
        /// </summary>
        public static string tio_ClassNameRitualist
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameRitualist", true, 0, true, false, null, null);
            }
        }

        /// <summary>
        /// tio_ClassNameSkeleton is a prefix of tio_ClassNameSkeletonArcher and
        /// tio_ClassNameSkeletonBrute, so the bare key comes first. Each of the three is still its
        /// own lookup.
        /// </summary>
        public static string tio_ClassNameSkeleton
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameSkeleton", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameSkeletonArcher
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameSkeletonArcher", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameSkeletonBrute
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameSkeletonBrute", true, 0, true, false, null, null);
            }
        }

        /// <summary>
        /// Sits before the Spectral keys since "So" &lt; "Sp". tio_ClassNameSpectralSoulPiercer
        /// also contains Soul, but it sorts by its leading "Spectral".
        /// </summary>
        public static string tio_ClassNameSoulConjurer
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameSoulConjurer", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameSpectralReaper
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameSpectralReaper", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameSpectralSoulPiercer
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameSpectralSoulPiercer", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameSpectralWeeper
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameSpectralWeeper", true, 0, true, false, null, null);
            }
        }

        /// <summary>
        /// Follows tio_ClassNameSpectralWeeper because, after the shared 'S', 't' (116) is larger
        /// than 'p' (112).
        /// </summary>
        public static string tio_ClassNameStormcaller
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameStormcaller", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameTemptress
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameTemptress", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameTormentor
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameTormentor", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameUndead
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameUndead", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameValkyrie
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameValkyrie", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameVanguardSoldier
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameVanguardSoldier", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameWarhound
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameWarhound", true, 0, true, false, null, null);
            }
        }

        public static string tio_ClassNameWarlord
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameWarlord", true, 0, true, false, null, null);
            }
        }

        /// <summary>
        /// Ends the tio_ClassName run. The next key, tio_Close, follows because "Cla" &lt; "Clo".
        /// </summary>
        public static string tio_ClassNameYoungHoarwulf
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_ClassNameYoungHoarwulf", true, 0, true, false, null, null);
            }
        }

        public static string tio_Close
        {
            get
            {
                return LocalizationManager.GetTranslation("tio_Close", true, 0, true, false, null, null);
            }
        }

        /// <summary>
        /// Last getter in this declaration. A new key that sorts after "tio_CombatRoundNumLabel" in
        /// ordinal order would go below it to keep the layout.
        /// </summary>
        public static string tio_CombatRoundNumLabel
        {
            get
            {
                // The result is handed back as-is, and this class adds no check of its own on the
                // returned value. Whatever GetTranslation yields, including for a key absent from
                // the localization source, reaches the caller directly.
                return LocalizationManager.GetTranslation("tio_CombatRoundNumLabel", true, 0, true, false, null, null);
            }
        }
    }
}
