namespace TIO.Quests
{
    /// <summary>
    /// Which tileset the next dungeon floor uses: the quest's own, or the region's outdoor or town tileset.
    /// </summary>
    public enum TilesetToChoose
    {
        QuestSpecific,
        RegionalOutdoors,
        RegionalTown
    }
}
