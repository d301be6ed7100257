/*
 * Writes the active party character's profile and stats into UI text fields each time UpdateData
 * is called. The character's class, age, race, sex, level and rank are upper-cased with invariant
 * culture. Core stats and sub-stats show their BaseValue. Temperament comes from the character's
 * own string, and loyalty is shown with an explicit sign. The damage type, crit and alignment
 * fields are declared but not written here.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterInformationUI : MonoBehaviour
{
	public Text mClassValue;

	public Text mAgeValue;

	public Text mRaceValue;

	public Text mGenderValue;

	public Text mLevelValue;

	public Text mRankValue;

	public Text mDamageTypeValue;

	public Text mStrValue;

	public Text mDexValue;

	public Text mConValue;

	public Text mChaValue;

	public Text mWisValue;

	public Text mIntValue;

	public Text mHealthValue;

	public Text mSpiritValue;

	public Text mAttackPowerValue;

	public Text mPerceptionValue;

	public Text mSpeedValue;

	public Text mDefenseValue;

	public Text mAccuracyValue;

	public Text mCritValue;

	public Text mTemperValue;

	public Text mLoyaltyValue;

	public Text mAlignmentValue;

	public void UpdateData()
	{
		// Reads the active character again on every call, so calling this after switching
		// characters refreshes the panel.
		BaseClass currentlyActiveCharacter = PartyManager.Instance.GetCurrentlyActiveCharacter();
		mClassValue.text = currentlyActiveCharacter.ClassName.ToUpperInvariant();
		mAgeValue.text = currentlyActiveCharacter.CharacterInfo.GetAge().ToString().ToUpperInvariant();
		mRaceValue.text = currentlyActiveCharacter.CharacterInfo.Race.ToString().ToUpperInvariant();
		mGenderValue.text = currentlyActiveCharacter.CharacterInfo.SexString.ToUpperInvariant();
		mLevelValue.text = currentlyActiveCharacter.CurrentCharacterLevel.ToString().ToUpperInvariant();
		mRankValue.text = currentlyActiveCharacter.RankLabel.ToUpperInvariant();
		// BaseValue is shown for each stat, so the panel does not go through any other value the
		// stat may hold.
		mStrValue.text = currentlyActiveCharacter.GetCoreStat(CharacterEnums.CharacterStats.STR).BaseValue.ToString();
		mDexValue.text = currentlyActiveCharacter.GetCoreStat(CharacterEnums.CharacterStats.DEX).BaseValue.ToString();
		mConValue.text = currentlyActiveCharacter.GetCoreStat(CharacterEnums.CharacterStats.CON).BaseValue.ToString();
		mChaValue.text = currentlyActiveCharacter.GetCoreStat(CharacterEnums.CharacterStats.CHA).BaseValue.ToString();
		mWisValue.text = currentlyActiveCharacter.GetCoreStat(CharacterEnums.CharacterStats.WIS).BaseValue.ToString();
		mIntValue.text = currentlyActiveCharacter.GetCoreStat(CharacterEnums.CharacterStats.INT).BaseValue.ToString();
		mHealthValue.text = currentlyActiveCharacter.GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue.ToString();
		mSpiritValue.text = currentlyActiveCharacter.GetSubStat(CharacterEnums.CharacterSubStats.SPIRIT).BaseValue.ToString();
		mAttackPowerValue.text = currentlyActiveCharacter.GetSubStat(CharacterEnums.CharacterSubStats.ATK).BaseValue.ToString();
		mPerceptionValue.text = currentlyActiveCharacter.GetSubStat(CharacterEnums.CharacterSubStats.PER).BaseValue.ToString();
		mSpeedValue.text = currentlyActiveCharacter.GetSubStat(CharacterEnums.CharacterSubStats.SPD).BaseValue.ToString();
		mDefenseValue.text = currentlyActiveCharacter.GetSubStat(CharacterEnums.CharacterSubStats.DEF).BaseValue.ToString();
		mAccuracyValue.text = currentlyActiveCharacter.GetSubStat(CharacterEnums.CharacterSubStats.ACCURACY).BaseValue.ToString();
		mTemperValue.text = currentlyActiveCharacter.GetTempermentString();
		// Always prints a sign: 3.5 becomes "+3.5", and -2 is negated to 2 and prefixed to give
		// "-2".
		mLoyaltyValue.text = ((currentlyActiveCharacter.Loyalty >= 0f) ? ("+" + currentlyActiveCharacter.Loyalty) : ("-" + (-currentlyActiveCharacter.Loyalty)));
	}
}
