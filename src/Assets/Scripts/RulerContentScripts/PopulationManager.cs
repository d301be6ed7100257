/*
 * Holds the world's people in string-keyed dictionaries: everyone, the living and dead split
 * apart, and each ruling house's member ids. Awake loads ruler traits from traits.json, then fills
 * fixed tables grouping character traits by category and by descriptor. CreateNewMemberOfHouse
 * builds a person through CreateRulerPerson and registers them with a house. KillPerson moves
 * someone from the living set to the dead set. SaveData and LoadData write and rebuild the people
 * in one matching stream order.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class PopulationManager : MonoBehaviour
{
    /// <summary>
    /// Maps a house UNIQUE_ID to its members' ids. Filled by CreateNewMemberOfHouse and rebuilt by
    /// LoadData from each saved ruler's HouseId.
    /// </summary>
    private Dictionary<string, List<string>> RoyalPeople = new Dictionary<string, List<string>>();
    
    /// <summary>
    /// Every person created or loaded here. AlivePeople and DeadPeople hold the same objects split
    /// by IsAlive.
    /// </summary>
    private Dictionary<string, PersonData> AllPeople = new Dictionary<string, PersonData>();
    private Dictionary<string, PersonData> AlivePeople = new Dictionary<string, PersonData>();
    private Dictionary<string, PersonData> DeadPeople = new Dictionary<string, PersonData>();


	/// <summary>
	/// Keyed by the enum parsed from each trait's name, so a later entry with the same name
	/// replaces an earlier one.
	/// </summary>
	public Dictionary<RulerTraitsEnum, RulerTraits> Traits = new Dictionary<RulerTraitsEnum, RulerTraits>();

	private Dictionary<RulerTraitCategory, List<RulerTraits>> _TraitsByCategory = new Dictionary<RulerTraitCategory, List<RulerTraits>>();
	public IDictionary<RulerTraitCategory, List<RulerTraits>> TraitsByCategory { get { return _TraitsByCategory; } }
	private Dictionary<CharacterTraitCategory, List<CharacterTrait>> _CharacterTraitByCategory = new Dictionary<CharacterTraitCategory, List<CharacterTrait>>();
	public IDictionary<CharacterTraitCategory, List<CharacterTrait>> CharacterTraitByCategory { get { return _CharacterTraitByCategory; } }

	private Dictionary<CharacterTraitTypeDescriptor, CharacterTraitTypeDescriptorObject> _CharacterTraitByTypeDescriptor = new Dictionary<CharacterTraitTypeDescriptor, CharacterTraitTypeDescriptorObject>();

	public IDictionary<CharacterTraitTypeDescriptor, CharacterTraitTypeDescriptorObject> CharacterTraitByTypeDescriptor { get { return _CharacterTraitByTypeDescriptor; } }

	private static PopulationManager _instance;
	/// <summary>
	/// Found lazily with FindObjectOfType and cached. It stays null, and is searched for again on
	/// each call, until a PopulationManager exists in the scene.
	/// </summary>
	public static PopulationManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(PopulationManager)) as PopulationManager;
			}
			
			return _instance;
		}
	}

	/// <summary>
	/// Looks only in AllPeople, so dead people are found too. An unknown id logs a warning and
	/// returns null, and a null id makes TryGetValue throw ArgumentNullException.
	/// </summary>
	public PersonData GetPerson(string id)
    {
        PersonData data;
        if(AllPeople.TryGetValue(id, out data))
        {
            return data;
        }
        Debug.LogWarning("Couldn't find person with id = " + id);
        return null;
    }

	/// <summary>
	/// Find returns id itself when it is listed under houseId. An unlisted id gives null, which
	/// makes the lookup throw, and an unknown houseId throws KeyNotFoundException. A plain
	/// PersonData comes back as null through the as cast.
	/// </summary>
	public RulerPerson GetRoyalPerson(string houseId, string id)
	{
        return GetPerson(RoyalPeople[houseId].Find(d => d == id)) as RulerPerson;
	}

	

	public void Awake()
    {
        GetTraitsFromFile();

        // Only the Personality and Development categories get lists, so any other
        // CharacterTraitCategory key throws KeyNotFoundException.
        _CharacterTraitByCategory[CharacterTraitCategory.Personality] = new List<CharacterTrait>();
        _CharacterTraitByCategory[CharacterTraitCategory.Personality].AddRange(new CharacterTrait[]
        {
            CharacterTrait.Treacherous,
            CharacterTrait.Honorable,
            CharacterTrait.OpenMinded,
            CharacterTrait.Stubborn,
            CharacterTrait.Cautious,
            CharacterTrait.Rash,
            CharacterTrait.Content,
            CharacterTrait.Brave,
            CharacterTrait.Cowardly,
            CharacterTrait.Greedy,
            CharacterTrait.Harsh,
            CharacterTrait.Merciful,
            CharacterTrait.Insane
        });

        _CharacterTraitByCategory[CharacterTraitCategory.Development] = new List<CharacterTrait>();
        _CharacterTraitByCategory[CharacterTraitCategory.Development].AddRange(new CharacterTrait[]
        {
            CharacterTrait.Vigilant,
            CharacterTrait.FitnessFreak,
            CharacterTrait.Swift
        });

        // The seven positive descriptors come first, and each is paired through InverseType with a
        // negative one further down. Every pairing is mirrored: Power and Weak name each other, as
        // do Tactical and TacticallyInept, and so on.
        _CharacterTraitByTypeDescriptor = new Dictionary<CharacterTraitTypeDescriptor, CharacterTraitTypeDescriptorObject>();
        CharacterTraitTypeDescriptorObject desc = new CharacterTraitTypeDescriptorObject();
        desc.Type = CharacterTraitTypeDescriptor.Power;
        desc.InverseType = CharacterTraitTypeDescriptor.Weak;
        // A trait may sit under several descriptors. WorkHorse is also under NeverGiveUp, and
        // ProblemSolver and CalculatedApproach are under both Tactical and Student.
        desc.Traits = new List<CharacterTrait>()
        {
            CharacterTrait.Brave,
            CharacterTrait.FitnessFreak,
            CharacterTrait.WorkHorse,
            CharacterTrait.FortifiedGuard,
			CharacterTrait.Fortitude,
			CharacterTrait.HeavyHanded
        };
        CharacterTraitByTypeDescriptor[CharacterTraitTypeDescriptor.Power] = desc;

        desc = new CharacterTraitTypeDescriptorObject();
        desc.Type = CharacterTraitTypeDescriptor.Tactical;
        desc.InverseType = CharacterTraitTypeDescriptor.TacticallyInept;
        desc.Traits = new List<CharacterTrait>()
        {
            CharacterTrait.Cautious,
            CharacterTrait.Vigilant,
			CharacterTrait.ProblemSolver,
			CharacterTrait.Tactician,
            CharacterTrait.InspirationalLeader,
			CharacterTrait.CalculatedApproach

        };
        CharacterTraitByTypeDescriptor[CharacterTraitTypeDescriptor.Tactical] = desc;


        desc = new CharacterTraitTypeDescriptorObject();
        desc.Type = CharacterTraitTypeDescriptor.Ninja;
        desc.InverseType = CharacterTraitTypeDescriptor.NotStealthy;
        desc.Traits = new List<CharacterTrait>()
        {
            CharacterTrait.Harsh,
            CharacterTrait.Swift,
            CharacterTrait.Coordinated,
            CharacterTrait.Nimble,
			CharacterTrait.SurvivalInstinct,
			CharacterTrait.ReadyForAction,
			CharacterTrait.Evasive,
			CharacterTrait.HeightenedSenses,
			CharacterTrait.Hasty

        };
        CharacterTraitByTypeDescriptor[CharacterTraitTypeDescriptor.Ninja] = desc;

        desc = new CharacterTraitTypeDescriptorObject();
        desc.Type = CharacterTraitTypeDescriptor.Student;
        desc.InverseType = CharacterTraitTypeDescriptor.TerribleLearner;
        desc.Traits = new List<CharacterTrait>()
        {
            CharacterTrait.OpenMinded,
            CharacterTrait.SharpMinded,
			CharacterTrait.CalculatedApproach,
			CharacterTrait.ProblemSolver

        };
        CharacterTraitByTypeDescriptor[CharacterTraitTypeDescriptor.Student] = desc;

        desc = new CharacterTraitTypeDescriptorObject();
        desc.Type = CharacterTraitTypeDescriptor.Scout;
        desc.InverseType = CharacterTraitTypeDescriptor.BadLookout;
        desc.Traits = new List<CharacterTrait>()
        {
            CharacterTrait.Content,
			CharacterTrait.MidasTouch,
            CharacterTrait.EagleEyes,
            CharacterTrait.KeenEye

        };
        CharacterTraitByTypeDescriptor[CharacterTraitTypeDescriptor.Scout] = desc;

        desc = new CharacterTraitTypeDescriptorObject();
        desc.Type = CharacterTraitTypeDescriptor.NeverGiveUp;
        desc.InverseType = CharacterTraitTypeDescriptor.QuickToGiveUp;
        desc.Traits = new List<CharacterTrait>()
        {
            CharacterTrait.Stubborn,
			CharacterTrait.Miracle,
			CharacterTrait.Lifer,
			CharacterTrait.CorneredBeast,
			CharacterTrait.IronWill,
			CharacterTrait.WorkHorse

        };
        CharacterTraitByTypeDescriptor[CharacterTraitTypeDescriptor.NeverGiveUp] = desc;

        desc = new CharacterTraitTypeDescriptorObject();
        desc.Type = CharacterTraitTypeDescriptor.Reliable;
        desc.InverseType = CharacterTraitTypeDescriptor.Unreliable;
        desc.Traits = new List<CharacterTrait>()
        {
            CharacterTrait.Merciful,
            CharacterTrait.Honorable,
            CharacterTrait.Dutiful,
			CharacterTrait.DamageControl,
			CharacterTrait.Headstrong
        };
        CharacterTraitByTypeDescriptor[CharacterTraitTypeDescriptor.Reliable] = desc;

        desc = new CharacterTraitTypeDescriptorObject();
        desc.Type = CharacterTraitTypeDescriptor.Weak;
        desc.InverseType = CharacterTraitTypeDescriptor.Power;
        desc.Traits = new List<CharacterTrait>()
        {
            CharacterTrait.Frail,
			CharacterTrait.Sickly,
			CharacterTrait.Hemopheliac,
			CharacterTrait.Anemic,
			CharacterTrait.UnhealthyLifestyle,
			CharacterTrait.FlashInThePan
        };
        CharacterTraitByTypeDescriptor[CharacterTraitTypeDescriptor.Weak] = desc;

        desc = new CharacterTraitTypeDescriptorObject();
        desc.Type = CharacterTraitTypeDescriptor.TacticallyInept;
        desc.InverseType = CharacterTraitTypeDescriptor.Tactical;
        desc.Traits = new List<CharacterTrait>()
        {
            CharacterTrait.Impatient,
			CharacterTrait.Antisocial,
			CharacterTrait.Hesitant
        };
        CharacterTraitByTypeDescriptor[CharacterTraitTypeDescriptor.TacticallyInept] = desc;

        desc = new CharacterTraitTypeDescriptorObject();
        desc.Type = CharacterTraitTypeDescriptor.NotStealthy;
        desc.InverseType = CharacterTraitTypeDescriptor.Ninja;
        desc.Traits = new List<CharacterTrait>()
        {
            CharacterTrait.HardOfHearing,
			CharacterTrait.Clumsy,
			CharacterTrait.Sluggish,
			CharacterTrait.Reckless
        };
        CharacterTraitByTypeDescriptor[CharacterTraitTypeDescriptor.NotStealthy] = desc;

        desc = new CharacterTraitTypeDescriptorObject();
        desc.Type = CharacterTraitTypeDescriptor.TerribleLearner;
        desc.InverseType = CharacterTraitTypeDescriptor.Student;
        desc.Traits = new List<CharacterTrait>()
        {
            CharacterTrait.Rash,
			CharacterTrait.Dullard,
			CharacterTrait.LoneWolf,
			CharacterTrait.Overconfidence
        };
        CharacterTraitByTypeDescriptor[CharacterTraitTypeDescriptor.TerribleLearner] = desc;

        desc = new CharacterTraitTypeDescriptorObject();
        desc.Type = CharacterTraitTypeDescriptor.BadLookout;
        desc.InverseType = CharacterTraitTypeDescriptor.Scout;
        desc.Traits = new List<CharacterTrait>()
        {
            CharacterTrait.Greedy,
			CharacterTrait.Narcolepsy,
			CharacterTrait.TunnelVision
        };
        CharacterTraitByTypeDescriptor[CharacterTraitTypeDescriptor.BadLookout] = desc;

        desc = new CharacterTraitTypeDescriptorObject();
        desc.Type = CharacterTraitTypeDescriptor.QuickToGiveUp;
        desc.InverseType = CharacterTraitTypeDescriptor.NeverGiveUp;
        desc.Traits = new List<CharacterTrait>()
        {
            CharacterTrait.Cowardly,
			CharacterTrait.Asthmatic,
			CharacterTrait.Faithless
        };
        CharacterTraitByTypeDescriptor[CharacterTraitTypeDescriptor.QuickToGiveUp] = desc;

        desc = new CharacterTraitTypeDescriptorObject();
        desc.Type = CharacterTraitTypeDescriptor.Unreliable;
        desc.InverseType = CharacterTraitTypeDescriptor.Reliable;
        desc.Traits = new List<CharacterTrait>()
        {
            CharacterTrait.Treacherous,
			CharacterTrait.Disloyal,
			CharacterTrait.Clausterphobic,
			CharacterTrait.Addict
        };
        CharacterTraitByTypeDescriptor[CharacterTraitTypeDescriptor.Unreliable] = desc;

        // PureRandom has no counterpart: its InverseType is None and no descriptor points back to
        // it.
        desc = new CharacterTraitTypeDescriptorObject();
        desc.Type = CharacterTraitTypeDescriptor.PureRandom;
        desc.InverseType = CharacterTraitTypeDescriptor.None;
        desc.Traits = new List<CharacterTrait>()
        {
            CharacterTrait.Savage,
            CharacterTrait.Cannibal
        };
        CharacterTraitByTypeDescriptor[CharacterTraitTypeDescriptor.PureRandom] = desc;
    }

	/// <summary>
	/// Age is clamped to 0..80 and turned into a birthday 120 days per year before today, so at day
	/// 10000 an age of 30 gives birthday 6400. The house list is created on first use.
	/// </summary>
	public RulerPerson CreateNewMemberOfHouse(SimRulingHouse house,string firstName, string lastName, SexEnum sex, ShortGuid father, ShortGuid mother, int yearsOld)
    {

        yearsOld = Mathf.Max(0, yearsOld);
        yearsOld = Mathf.Min(yearsOld, 80);

        if(!RoyalPeople.ContainsKey(house.UNIQUE_ID))
        {
            RoyalPeople[house.UNIQUE_ID] = new List<string>();
        }
        RulerPerson person = CreateRulerPerson(firstName, lastName, sex, WorldInfo.Instance.CurrentDaySinceStartOfTime - 120 * yearsOld, house.UNIQUE_ID, father, mother);
        RoyalPeople[house.UNIQUE_ID].Add(person.UniqueId);

        AllPeople[person.UniqueId] = person;
        // Claims are inherited only when both parents are given, and both must resolve to
        // RulerPersons. The father's claims are checked before the mother's, and a claim is added
        // only if the child has none yet for that ClaimedArea, so the first claim per area wins.
        if (father != ShortGuid.Empty && mother != ShortGuid.Empty)
        {
            List<SimClaimToLand> parentalClaims = new List<SimClaimToLand>(((GetPerson(father.Value) as RulerPerson)).Claims);
            parentalClaims.AddRange(new List<SimClaimToLand>(((GetPerson(mother.Value) as RulerPerson)).Claims));
            for(int i = 0; i < parentalClaims.Count; i++)
            {
                if(person.Claims.Find(c=>c.ClaimedArea == parentalClaims[i].ClaimedArea) == null)
                {
                    person.Claims.Add(parentalClaims[i]);
                }
            }
        }
        return person;
    }

    /// <summary>
    /// Registers the new person in AllPeople and AlivePeople before returning. A father id given
    /// here must resolve to a RulerPerson through GetPerson.
    /// </summary>
    private RulerPerson CreateRulerPerson(string firstName, string lastName, SexEnum sex, int birthday, string familyId, ShortGuid father, ShortGuid mother)
    {
        RulerPerson person = new RulerPerson();
        person.FirstName = firstName;
        person.LastName = lastName;
        person.Birthday = birthday;
        // Lifespan is 45 to 79 whole years plus 0 to 119 days, since integer Random.Range excludes
        // its maximum. For example, birthday 6400 with 60 years and 30 days dies on day 13630.
        person.Deathday = birthday + 120 * UnityEngine.Random.Range(45, 80) + UnityEngine.Random.Range(0, 120);
        person.Sex = sex;
        
        ReligionDetails details = new ReligionDetails(ReligionDataManager.Instance.GetRandomReligion());
        // Devotion is drawn from the enum values 0 to 3.
        details.DevotionToReligion = (ReligiousDevotionStatus)UnityEngine.Random.Range(0, 4);
        // The name comes from the father when there is one. Otherwise it comes from a second
        // random draw, which can differ from the religion given to the constructor. The mother is
        // never consulted.
        if(father != ShortGuid.Empty)
        {
            RulerPerson fatherPerson = Instance.GetPerson(father.Value) as RulerPerson;
            details.ReligionName = fatherPerson.ReligionName;
        }
        else
        {
            details.ReligionName = ReligionDataManager.Instance.GetRandomReligion().Name;
        }

        person.HouseId = familyId;
        person.SetReligion(details);
        person.Family = new FamilyData();
        person.Family.FamilyHouseId = familyId;
        person.Family.Father = father;
        person.Family.Mother = mother;
        AllPeople[person.UniqueId] = person;
        AlivePeople[person.UniqueId] = person;
        // A death day already reached is moved 10 to 119 days ahead. An 80-year-old always lands
        // here: the longest lifespan is 9599 days against an age of 9600 days.
        if(person.Deathday <= WorldInfo.Instance.CurrentDaySinceStartOfTime)
        {
            person.Deathday = WorldInfo.Instance.CurrentDaySinceStartOfTime + (int)UnityEngine.Random.Range(10, 120);
        }
        return person;
    }

    /// <summary>
    /// Does nothing for someone already dead, so repeated calls change nothing. An unknown guid
    /// makes GetPerson return null, and reading IsAlive then throws NullReferenceException.
    /// </summary>
    public void KillPerson(ShortGuid guid)
    {
        PersonData person = GetPerson(guid.Value);
        if (person.IsAlive)
        {
            person.IsAlive = false;
            AlivePeople.Remove(guid);
            DeadPeople[guid] = person;
        }
    }

    /// <summary>
    /// Splits traits.json into top-level brace-delimited chunks, using the same depth count as the
    /// chatter loader. Each chunk is deserialized into RulerTraits and its string fields are
    /// resolved to enums before it is filed.
    /// </summary>
    public void GetTraitsFromFile()
    {
        int cnt = 0;
        string data = new StreamReader(GlobalPrefabs.Instance.DATA_FOLDER + "WorldSim/traits.json").ReadToEnd();

        List<string> jsonObjects = new List<string>();

        StringBuilder jsonObject = new StringBuilder();
        foreach (char c in data)
        {
            if (c == '{')
            {
                cnt++;
            }
            else if (c == '}')
            {
                cnt--;
            }
            jsonObject.Append(c);
            // A stray comma or newline at depth zero becomes a one-character chunk of its own.
            if (cnt == 0 && c != ' ')
            {
                jsonObjects.Add(jsonObject.ToString());
                jsonObject = new StringBuilder();
            }
        }
        // A trait whose Category parses to anything but these four fails at the Add below and is
        // logged.
        _TraitsByCategory[RulerTraitCategory.Abilities] = new List<RulerTraits>();
        _TraitsByCategory[RulerTraitCategory.Health] = new List<RulerTraits>();
        _TraitsByCategory[RulerTraitCategory.Personality] = new List<RulerTraits>();
        _TraitsByCategory[RulerTraitCategory.Other] = new List<RulerTraits>();

        for (int i = 0; i < jsonObjects.Count; i++)
        {
            // Deserialization is outside the try, so an exception here ends the whole load. Only
            // the conversion steps below are guarded per trait.
            RulerTraits data3 = JsonConvert.DeserializeObject<RulerTraits>(jsonObjects[i]);
          
            if (data3 != null)
            {
                try
                {
                    // The enum name is the trait name with spaces and hyphens removed, so
                    // "Iron-Clad Will" must match IronCladWill.
                    var type = data3.Name.Replace(" ", "").Replace("-","");
                    data3.Type = Utility.GetEnumFromString<RulerTraitsEnum>(type);
                    data3.CategoryEnum = Utility.GetEnumFromString<RulerTraitCategory>(data3.Category);
                    for (int j = 0; j < data3.ConflictingTraits.Length; j++)
                    {
                        data3.ConflictingTraitEnums.Add(Utility.GetEnumFromString<RulerTraitsEnum>(data3.ConflictingTraits[j]));
                    }

                    for (int j = 0; j < data3.AttributeEffect.Length; j++)
                    {
                        AttributeMod mod = new AttributeMod();
                        // Each effect has the form "Attribute:-3", which yields Value -3. An entry
                        // without a colon throws IndexOutOfRangeException and is caught below.
                        string[] splitEffect = data3.AttributeEffect[j].Split(':');
                        mod.Type = Utility.GetEnumFromString<RulerAttribute>(splitEffect[0]);
                        mod.Value = int.Parse(splitEffect[1]);
                        mod.From = new OpinionModifier(null);
                        data3.AttributeMods.Add(mod);
                    }

                    // Traits is written before the category list, so a trait that fails at the
                    // category Add is still in Traits. A failure at any earlier step leaves it in
                    // neither.
                    Traits[data3.Type] = data3;
                    _TraitsByCategory[data3.CategoryEnum].Add(data3);
                }
                catch(Exception e)
                {
                    Debug.Log("Couldnt parse a trait so things probably won't work correctly. " + e.Message);
                }
            }
        }
    }

    /// <summary>
    /// After a leading count, each person is written as id, a RulerPerson flag, their own data, and
    /// the HouseId for rulers only. LoadData reads in exactly this order. The alive, dead and house
    /// tables are not written but rebuilt from this data.
    /// </summary>
    public void SaveData(ES2Writer writer)
    {
        writer.Write(AllPeople.Keys.Count);

        foreach (KeyValuePair<string, PersonData> kvp in AllPeople)
        {
            writer.Write(kvp.Key);
            writer.Write(kvp.Value is RulerPerson);
            kvp.Value.SaveData(writer);
            if(kvp.Value is RulerPerson)
            {
                writer.Write(((RulerPerson)kvp.Value).HouseId);
            }
        }
    }

    public void LoadData(ES2Reader reader)
    {
        // Replaces all four people dictionaries; the trait tables built in Awake are left
        // untouched.
        int count = reader.Read<int>();
        AllPeople = new Dictionary<string, PersonData>();
        AlivePeople = new Dictionary<string, PersonData>();
        DeadPeople = new Dictionary<string, PersonData>();
        RoyalPeople = new Dictionary<string, List<string>>();
        for (int i = 0; i < count; i++)
        {
            string id = reader.Read<string>();
            // The saved flag picks the type before the person reads its own data.
            PersonData person = reader.Read<bool>() ? new RulerPerson() : new PersonData();
            person.LoadData(reader);
            AllPeople[id] = person;
            if(person is RulerPerson)
            {
                string houseId = reader.Read<string>();
                List<string> people;
                if (!RoyalPeople.TryGetValue(houseId, out people))
                {
                    RoyalPeople[houseId] = new List<string>();
                }
                RoyalPeople[houseId].Add(id);
            }
            // Each loaded person goes into exactly one of AlivePeople or DeadPeople, decided by
            // IsAlive.
            if (person.IsAlive)
            {
                AlivePeople[id] = person;
            }
            else
            {
                DeadPeople[id] = person;
            }
        }
        
    }
}
