using UnityEngine;

/// <summary>
/// Puts the party on the dungeon stage (on the "Systems" object): one character object per party member, made from the
/// member's class prefab and kept under "Units", as combat spawns the enemies.
/// </summary>
public class PlayerControl : MonoBehaviour
{
    /// <summary>makes the stage objects of the party members that have none yet</summary>
    public void CreatePartyObjects()
    {
        Transform units = GameObject.FindGameObjectWithTag("Units").transform;
        foreach (BaseClass pc in PartyManager.Instance.GetCurrentAliveParty(false, true))
        {
            if (pc.StageObject != null)
                continue;

            GameObject characterObject = (GameObject)Instantiate(Loader.Instance.LoadAsset(pc.ResourceObject, BundleEnum.CharacterClasses), Vector3.zero, Quaternion.identity);
            characterObject.transform.SetParent(units, true);
            pc.SetStageObject(characterObject.GetComponent<BaseUnitStageObject>());
        }
    }

    /// <summary>creates the party's stage objects and places them side by side from position</summary>
    public void SpawnParty(bool enteringDungeon, Vector3 position)
    {
        CreatePartyObjects();

        int index = 0;
        foreach (BaseClass pc in PartyManager.Instance.GetCurrentAliveParty(false, true))
        {
            pc.StageObject.transform.position = position - new Vector3(index * 50, 0f, 0f);
            pc.StageObject.SetFacing(TioDungeons.Instance.PlayersFacingRightFromTile(position));
            index++;
        }
    }
}
