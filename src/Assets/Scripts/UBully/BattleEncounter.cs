/*
 * Keeps enemies as two parallel lists, where index i of EnemyIds always pairs with index i of
 * Variants. Every method that adds, removes, reorders or loads changes both lists together.
 * SaveData and LoadData use the same order: the enabled flag, a count, then an id and a variant
 * for each enemy, both written as ints.
 */
using System.Collections.Generic;

/// <summary>
/// The enemies waiting on a dungeon tile (saved with the tile); a CombatEncounter is built from it when the fight starts.
/// </summary>
public class BattleEncounter
{
    public List<EnemyIds> EnemyIds = new List<EnemyIds>();
    public List<EnemyVariantType> Variants = new List<EnemyVariantType>();
    // Cleared once the fight has been fought.
    public bool battleEnabled = true;

    public void AddEnemyId(EnemyIds id, EnemyVariantType variant = EnemyVariantType.Normal)
    {
        EnemyIds.Add(id);
        Variants.Add(variant);
    }

    public void RemoveEnemyId(EnemyIds id)
    {
        // IndexOf finds only the first match, so if an id appears twice only one copy is removed;
        // an absent id changes nothing.
        int index = EnemyIds.IndexOf(id);
        if (index >= 0)
        {
            EnemyIds.RemoveAt(index);
            Variants.RemoveAt(index);
        }
    }

    public void SetEnemies(List<EnemyIds> enemies, List<EnemyVariantType> variants)
    {
        EnemyIds = new List<EnemyIds>();
        Variants = new List<EnemyVariantType>();
        for (int i = 0; i < enemies.Count; i++)
        {
            // A shorter variants list is padded with Normal: three enemies and one variant give
            // variants[0], Normal, Normal.
            AddEnemyId(enemies[i], i < variants.Count ? variants[i] : EnemyVariantType.Normal);
        }
    }

    public void ShuffleEnemies()
    {
        // Fisher–Yates shuffle: Random.Range with int arguments excludes its upper bound, so j
        // falls in 0..i. The same swap is applied to Variants so pairs stay together.
        for (int i = EnemyIds.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            EnemyIds id = EnemyIds[i];
            EnemyIds[i] = EnemyIds[j];
            EnemyIds[j] = id;
            EnemyVariantType variant = Variants[i];
            Variants[i] = Variants[j];
            Variants[j] = variant;
        }
    }

    public void SaveData(ES2Writer writer)
    {
        writer.Write(battleEnabled);
        writer.Write(EnemyIds.Count);
        for (int i = 0; i < EnemyIds.Count; i++)
        {
            writer.Write((int)EnemyIds[i]);
            writer.Write((int)Variants[i]);
        }
    }

    public void LoadData(ES2Reader reader)
    {
        battleEnabled = reader.Read<bool>();
        EnemyIds = new List<EnemyIds>();
        Variants = new List<EnemyVariantType>();
        int count = reader.Read<int>();
        for (int i = 0; i < count; i++)
        {
            EnemyIds id = (EnemyIds)reader.Read<int>();
            AddEnemyId(id, (EnemyVariantType)reader.Read<int>());
        }
    }
}
