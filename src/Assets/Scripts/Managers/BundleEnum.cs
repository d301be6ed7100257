// The asset bundles loaded by Loader._loadAssets, in the order of Loader.BundleNames
// (Loader casts the index of each name to this enum, so the order must match).
public enum BundleEnum
{
	Main,
	ControllerIcons,
	Global,
	Art,
	UiArt,
	Art2,
	Anims,
	CharacterClasses,
	Enemies,
	Dungeons,
	Art3,
	Art4,
	Art5,
	Audio,
	Prefabs,
	Shaders,
	OldArt,
	Videos
}
