/*
 * Holds the cinematic support types. A marker component flags actors as player characters, and
 * CinematicDetails gathers those markers from its child objects into actor lists. CinematicTrigger
 * carries a cinematic id and enemy ids, and CinematicsManager exposes a lazily found scene
 * instance.
 */
using System.Collections.Generic;
using TIO;
using TIO.DialogChoice;
using UnityEngine;

[ExecuteInEditMode]
public class CinematicCharacterHelper : MonoBehaviour {
    public bool IsPlayerCharacter;
}

public class CinematicActor {
    public bool IsPlayerCharacter;
    public GameObject Actor;
}

public class CinematicDetails : MonoBehaviour {
    public List<CinematicActor> Actors = new List<CinematicActor>();
    public List<CinematicActor> PlayerCharacters = new List<CinematicActor>();
    
    public int DialogueId = -1;

    /// <summary>
    /// Children named Actors and PlayerCharacters must both exist, since Find returns null
    /// otherwise. Under Actors the marker sits on each direct child; under PlayerCharacters it is
    /// read from each child's first child. Entries are appended, so a second call duplicates them.
    /// </summary>
    public void Init() {
        Transform actors = transform.Find("Actors");

        for (int i = 0; i < actors.childCount; i++) {
            CinematicCharacterHelper helper = actors.GetChild(i).GetComponent<CinematicCharacterHelper>();
            if (helper) {
                CinematicActor actor = new CinematicActor();
                actor.Actor = helper.gameObject;
                actor.IsPlayerCharacter = helper.IsPlayerCharacter;
                Actors.Add(actor);
            }
        }

        actors = transform.Find("PlayerCharacters");

        for (int i = 0; i < actors.childCount; i++) {
            CinematicCharacterHelper helper = actors.GetChild(i).GetChild(0).GetComponent<CinematicCharacterHelper>();
            if (helper) {
                CinematicActor actor = new CinematicActor();
                actor.Actor = helper.gameObject;
                actor.IsPlayerCharacter = helper.IsPlayerCharacter;
                PlayerCharacters.Add(actor);
            }
        }
    }

    private void Update() {
        if (Input.GetKeyDown(KeyCode.PageDown)) {
            Debug.Log("Debug : Moving cinematic into position");
            
            // Debug shortcut: PageDown moves this cinematic 1350 units along x from the party
            // leader's stage position.
            transform.position = PartyManager.Instance.GetLeader().StageObject.GetStagePosition() + new Vector3(1350,0,0);
        }
    }
}

public class CinematicTrigger : MonoBehaviour {
    public CINEMATIC_IDS CinematicId = CINEMATIC_IDS.NECROMANCER_ENCOUNTER_0;
    public EnemyIds[] EnemyIds;

    public bool IsActive {
        get { return mActive; }
    }

    bool mActive = true;
}

public class CinematicsManager : MonoBehaviour {
    class CinematicStartingPointObject {
        public BaseClass Character;
        public Vector2 Position;
    }
    
    private static CinematicsManager _instance;

    public static CinematicsManager Instance
    {
        get {
            // The lookup is cached once found; while no instance exists it returns null and
            // searches again on the next access.
            if (_instance == null) {
                _instance = FindObjectOfType(typeof(CinematicsManager)) as CinematicsManager;
            }
            return _instance;
        }
    }
}
