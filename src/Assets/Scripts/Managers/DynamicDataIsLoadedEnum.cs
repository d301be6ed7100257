// The parts of the game data that load on their own; loaders report them through
// DynamicDataManager.LoadingSegmentComplete and wait for each other with IsSigmentLoaded.
public enum DynamicDataIsLoadedEnum
{
	ItemArtLoaded,
	ConsumableLootTablesLoaded,
	WeaponLootTablesLoaded,
	ArmorLootTablesLoaded,
	OffhandLootTablesLoaded,
	ResourcesLootTablesLoaded,
	ReadableTextLootTablesLoaded,
	GuildPerksLoaded,
	ReligionLoaded,
	WorldFactionsLoaded,
	WorldMapLoaded
}
