/*
 * Each property reads its translation from LocalizationManager.GetTranslation on every access,
 * with a key equal to the property's own name, so the returned text follows whatever language is
 * current and nothing is cached here.
 */
using UnityEngine;

namespace I2.Loc
{
	public static partial class ScriptLocalization
	{
		public static string tio_weaponType2hSword { get { return LocalizationManager.GetTranslation("tio_weaponType2hSword"); } }

		public static string tio_weaponTypeBow { get { return LocalizationManager.GetTranslation("tio_weaponTypeBow"); } }

		public static string tio_weaponTypeFist { get { return LocalizationManager.GetTranslation("tio_weaponTypeFist"); } }

		public static string tio_weaponTypeLute { get { return LocalizationManager.GetTranslation("tio_weaponTypeLute"); } }

		public static string tio_weaponTypePolearm { get { return LocalizationManager.GetTranslation("tio_weaponTypePolearm"); } }

		public static string tio_weaponTypeStaff { get { return LocalizationManager.GetTranslation("tio_weaponTypeStaff"); } }

		public static string tio_weaponTypeSword { get { return LocalizationManager.GetTranslation("tio_weaponTypeSword"); } }

		public static string tio_weaponTypeWand { get { return LocalizationManager.GetTranslation("tio_weaponTypeWand"); } }

		/// <summary>
		/// The plain "yes" word shares this partial class with the weapon-type names; it is looked
		/// up the same way.
		/// </summary>
		public static string tio_yes { get { return LocalizationManager.GetTranslation("tio_yes"); } }

	}
}
