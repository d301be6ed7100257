using System.Collections.Generic;
using System.Linq;

// A scripted event hidden in a dungeon room as a secret: the event to run, the tilesets it can appear in
// and the kind of secret it is. Scouting or entering the room searches for it; once found, entering runs it.
public class SecretEvent
{
    public const float BASE_FIND_CHANCE = 0.5f;

    public string EventNameId;
    public List<TileSetType> Tilesets;
    public SecretTypeEnum SecretType;
    public bool Found { get; private set; }
    public bool Activated { get; private set; }

    public SecretEvent(string eventNameId, List<TileSetType> tilesets, SecretTypeEnum secretType)
    {
        EventNameId = eventNameId;
        Tilesets = tilesets;
        SecretType = secretType;
    }

    // true when the secret is found and has not run yet
    public bool DoSearch()
    {
        if (!Found)
        {
            float chance = BASE_FIND_CHANCE;
            CachedQuest quest = PartyManager.Instance.CurrentCachedQuest;
            if (quest != null)
            {
                chance += quest.SynergyBonuses.Where(b => b.BonusId == SynergyBonuses.SecretFindChanceUp).Sum(b => b.value);
            }
            Found = UnityEngine.Random.value < chance;
        }
        return Found && !Activated;
    }

    public void ActivateSecret(TioDungeonTile tile)
    {
        Activated = true;
        ScriptedDialogueSceneManager.Instance.ShowScriptedEvent(EventNameId);
    }
}
