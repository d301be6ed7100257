/*
 * Runs as a scene singleton that loads NPC prefabs into a dictionary keyed by name and starts NPC
 * encounters in the dungeon. Awake starts a coroutine that loads one prefab per frame, so the
 * dictionary fills over many frames. Until a prefab's entry is loaded, CreateNpc returns null for
 * that name and logs a warning. StartNpcEvent hands its work to a coroutine that waits for
 * dungeon-time and dialogue animations and can first show the scripted dialogue. It then destroys
 * any previous BasicEvent, builds a new one under the DungeonFloor object and starts it with the
 * quest. AllowNpcInCombatInCurrentEvent forwards to whichever event is current.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class NpcEventManager : MonoBehaviour
{

	private static NpcEventManager _instance;

	/// <summary>
	/// Finds the component in the scene on first access and caches it. If none exists, it returns
	/// null and searches again on every later access.
	/// </summary>
	public static NpcEventManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(NpcEventManager)) as NpcEventManager;
			}
			return _instance;
		}
	}

   /// <summary>
   /// Keys are plain names without "*". CreateNpc strips asterisks before looking a name up.
   /// </summary>
   public Dictionary<string, GameObject> NpcPrefabs = new Dictionary<string, GameObject>();

	/// <summary>
	/// Loading starts at Awake, but entries only appear over the following frames, not all at once.
	/// </summary>
	private void Awake()
	{
		StartCoroutine(_loadNpcPrefabs());
	}

   /// <summary>
   /// Each LoadAsset is followed by a one-frame yield, so the 59 prefabs load over at least 59
   /// frames. Assigning through the indexer means a repeated key would replace the earlier entry
   /// instead of throwing.
   /// </summary>
   private IEnumerator _loadNpcPrefabs() {
      NpcPrefabs["OutlawBackstabber"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/OutlawBackstabber/OutlawBackstabber.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["OutlawChief"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/OutlawChief/OutlawChief.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["OutlawMarksman"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/OutlawMarksman/OutlawMarksman.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["OutlawEnforcer"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/OutlawEnforcer/OutlawEnforcer.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["OutlawBladedancer"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/OutlawBladedancer/OutlawBladedancer.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["SkeletonArcher"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/SkeletonArcher/SkeletonArcher.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["Skeleton"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/Skeleton/Skeleton.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["SoulConjurer"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/SoulConjurer/SoulConjurer.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["HouseCommander"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/HouseCommander/HouseCommander.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["DireHoarwulf"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/Beasts/DireHoarwulf/DireHoarwulf.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["AdultHoarwulf"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/Beasts/AdultHoarwulf/AdultHoarwulf.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["YoungHoarwulf"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/Beasts/YoungHoarwulf/YoungHoarwulf.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["RisenScourge"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/Risen/RisenScourge/RisenScourge.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["RisenGeneral"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/RisenGeneral/RisenGeneral.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["AncientWealdere"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/Beasts/AncientWealdere/AncientWealdere.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["BuckWealdere"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/Beasts/BuckWealdere/BuckWealdere.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["DoeWealdere"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/Beasts/DoeWealdere/DoeWealdere.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["Warhound"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/Beasts/Warhound/Warhound.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["CharionBehemoth"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/Beasts/CharionBehemoth/CharionBehemoth.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["MatureCharion"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/Beasts/MatureCharion/MatureCharion.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["CharionBroodling"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/Beasts/CharionBroodling/CharionBroodling.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["NullbeastStalker"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/NullbeastStalker/NullbeastStalker.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["NullbeastPrime"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/NullbeastPrime/NullbeastPrime.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["NullbeastDisrupter"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/NullbeastDisrupter/NullbeastDisrupter.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["DeathLord"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/DeathLord/DeathLord.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["BrightmaneCub"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/BrightmaneCub/BrightmaneCub.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["BrightmaneHunter"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/BrightmaneHunter/BrightmaneHunter.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["BrightmaneKing"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/BrightmaneKing/BrightmaneKing.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["Dreadknight"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/Dreadknight/Dreadknight.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["Temptress"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/Temptress/Temptress.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["Tormentor"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/Tormentor/Tormentor.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["Flayer"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/Flayer/Flayer.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["HouseBannerman"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/HouseBannerman/HouseBannerman.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["HouseKnight"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/HouseKnight/HouseKnight.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["BountyHunter"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/BountyHunter/BountyHunter.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["BlightedWretch"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/BlightedWretch/BlightedWretch.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["BlightedHulk"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/BlightedHulk/BlightedHulk.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["HouseSkirmisher"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/HouseSkirmisher/HouseSkirmisher.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["Adventurer"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/Adventurer/Adventurer.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["RisenGhoul"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/RisenGhoul/RisenGhoul.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["Anguished"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/Anguished/Anguished.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["MercArcher"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/MercArcher/MercArcher.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["MercSwordsman"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/MercSwordsman/MercSwordsman.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["Ritualist"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/Ritualist/Ritualist.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["Warlord"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/Warlord/Warlord.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["SpectralWeeper"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/SpectralWeeper/SpectralWeeper.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["SpectralReaper"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/SpectralReaper/SpectralReaper.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["SpectralSoulpiercer"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/SpectralSoulpiercer/SpectralSoulpiercer.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["HouseGrenadier"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/HouseGrenadier/HouseGrenadier.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["RisenFamiliar"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/RisenFamiliar/RisenFamiliar.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["OutlawScout"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/OutlawScout/OutlawScout.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["VanguardSoldier"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/VanguardSoldier/VanguardSoldier.prefab", BundleEnum.Enemies);
      yield return null;
      NpcPrefabs["Assassin"] = Loader.Instance.LoadAsset($"Prefabs/Enemies/Assassin/Assassin.prefab", BundleEnum.Enemies);
      yield return null;
      // The last six entries come from the CharacterClasses bundle, not Enemies, and sit under the
      // same name-keyed dictionary.
      NpcPrefabs["Stormcaller"] = Loader.Instance.LoadAsset($"Prefabs/CharacterClasses/Stormcaller/Stormcaller.prefab", BundleEnum.CharacterClasses);
      yield return null;
      NpcPrefabs["Valkyrie"] = Loader.Instance.LoadAsset($"Prefabs/CharacterClasses/Valkyrie/Valkyrie.prefab", BundleEnum.CharacterClasses);
      yield return null;
      NpcPrefabs["Guardian"] = Loader.Instance.LoadAsset($"Prefabs/CharacterClasses/Guardian/Guardian.prefab", BundleEnum.CharacterClasses);
      yield return null;
      NpcPrefabs["Pyrolancer"] = Loader.Instance.LoadAsset($"Prefabs/CharacterClasses/Pyrolancer/Pyrolancer.prefab", BundleEnum.CharacterClasses);
      yield return null;
      NpcPrefabs["Pugilist"] = Loader.Instance.LoadAsset($"Prefabs/CharacterClasses/Pugilist/Pugilist.prefab", BundleEnum.CharacterClasses);
      yield return null;
      NpcPrefabs["Huntress"] = Loader.Instance.LoadAsset($"Prefabs/CharacterClasses/Huntress/Huntress.prefab", BundleEnum.CharacterClasses);
      yield return null;
   }



	/// <summary>
	/// Null until the first encounter starts. Each new encounter destroys the previous one and
	/// replaces this reference.
	/// </summary>
	public BasicEvent CurrentEvent;

	/// <summary>
	/// Calls into CurrentEvent directly, so using it before any encounter has started throws a
	/// NullReferenceException.
	/// </summary>
	public void AllowNpcInCombatInCurrentEvent(int npcIndex, bool isCombatEnabled)
	{
		CurrentEvent.SetNpcInCombat(npcIndex, isCombatEnabled);
	}

	public GameObject CreateNpc(string npc)
    {
		// Every "*" is removed, so "Skeleton*" and "Skeleton" spawn the same prefab.
		var cleanNpc = npc.Replace("*", "");
      if (NpcPrefabs.ContainsKey(cleanNpc))
      {
         // The instance is placed far off-screen at (-99999, -99999, 0) with no rotation. The
         // caller must move it into place.
         return Instantiate(NpcPrefabs[cleanNpc], new Vector3(-99999, -99999, 0), Quaternion.identity);
      }

      Debug.LogWarning($"Tried to Add an NPC [{npc}] that doesn't exist in the NpcPrefabs dictionary");
      // Also reached for valid names whose prefab the loading coroutine has not reached yet.
      return null;
   }
   
   public void StartNpcEvent(CachedQuest quest, string eventName)
	{
		StartNpcEvent(quest, eventName, true);
	}

	/// <summary>
	/// Returns at once. The encounter is built over later frames by the coroutine, so CurrentEvent
	/// is not updated when this returns.
	/// </summary>
	public void StartNpcEvent(CachedQuest quest, string eventName, bool scriptedEventSetup)
	{
		StartCoroutine(WaitForSetupToStartEvent(quest, eventName, scriptedEventSetup));
	}

	IEnumerator WaitForSetupToStartEvent(CachedQuest quest, string eventName, bool scriptedEventSetup)
	{
		// Waits only while in the DUNGEON state and dungeon time is animating. In any other world
		// state this loop is skipped.
		while (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON && TioDungeons.Instance.MapManager.DungeonTime.IsAnimating)
		{
			yield return null;
		}
		if (scriptedEventSetup)
		{
			// Only this path shows the dialogue scene. When scriptedEventSetup is false, the
			// encounter starts without it.
			ScriptedDialogueSceneManager.Instance.ShowScriptedEvent(eventName);
		}
		// Yields one frame before polling WaitOnAnimToFinish, so a flag set during that frame is
		// seen by the loop.
		yield return null;
		while (TIO.Quests.QuestAndDialogueLoader.Instance.WaitOnAnimToFinish)
		{
			yield return null;
		}
		// Unity's Destroy takes effect at the end of the frame. The old event's object still
		// exists briefly while the new one is created.
		if (CurrentEvent != null)
			Destroy(CurrentEvent.gameObject);
		// The new event is parented to the object tagged DungeonFloor, so that object must exist
		// in the scene at this point.
		var inst = Instantiate(Loader.Instance.LoadAsset("Prefabs/NpcEvents/DungeonEvents/BasicEvent.prefab"), GameObject.FindGameObjectWithTag("DungeonFloor").transform);
		CurrentEvent = inst.GetComponent<BasicEvent>();
		inst.GetComponent<BasicEvent>().StartEncounter(quest);
		// Records the main camera's position right after StartEncounter runs, as stored on the new
		// event.
		CurrentEvent.CameraPosition = Camera.main.transform.position;
	}

}
