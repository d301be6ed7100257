/*
 * Models a house ruler on top of the base person data, adding per-house stats, predecessor and
 * successor links, land claims, cause of death and the day of the last marriage search. The
 * constructor subscribes OnEndOfMonth to the event manager so expired attribute mods are pruned
 * each month, and KillCharacter removes that subscription when the ruler dies. RunSimLogic is the
 * per-tick entry point: it first checks for natural death, then, at least 46 days after the
 * previous search, looks for a spouse among non-hostile nearby houses. When it finds one, it
 * creates the spouse inside that house and gives both houses marriage-tie opinions of each other.
 * SaveData and LoadData must keep the same field order, since the stream carries no field names.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class RulerPerson : PersonData
{
    public RulerPersonStats Stats;
    public string NonrelativePreviousRulerRelationshipName = "";
    /// <summary>
    /// Stays ShortGuid.Empty until a link is assigned; it is saved as its string value and restored
    /// only when that stored string is non-empty, as is NextRuler.
    /// </summary>
    public ShortGuid PreviousRuler = ShortGuid.Empty;
    public ShortGuid NextRuler = ShortGuid.Empty;
    public PersonRelation RelationToPreviousRuler;
    /// <summary>
    /// Backing field for HouseId; LoadData writes it directly so the stats it has just loaded are
    /// not replaced by the setter.
    /// </summary>
    private string _houseId;

    public List<SimClaimToLand> Claims = new List<SimClaimToLand>();

    
    public CauseOfDeath CauseOfDeath;
    
    
    /// <summary>
    /// Day of the last spouse search, in CurrentDaySinceStartOfTime units; RunSimLogic waits until
    /// more than 45 days have passed since it. It starts at 0, so the first search can happen after
    /// day 45.
    /// </summary>
    private int LastMarriageCheck;

    public RulerPerson()
    {
        // Each constructed ruler registers for the monthly mod cleanup; KillCharacter unregisters
        // it.
        EventManager.Instance.OnEndOfMonth += OnEndOfMonth;
    }

    ~RulerPerson()
    {
        EventManager.Instance.OnEndOfMonth -= OnEndOfMonth;
    }

    public string HouseId
    {
        get { return _houseId; }
        // Assigning a house always replaces Stats with fresh stats for that house, discarding
        // earlier stats; the error log only flags that a previous Stats existed.
        set
        {
            _houseId = value;
            if (Stats != null)
            {
                Debug.LogError("Changed the house id of a person where one was set. If this is ok then I need to update something with the stats for it to support that");
            }
            
            //For the sake of a null check just making it not null
            Stats = new RulerPersonStats(_houseId);
        }
    }

    public int Age
    {
        get { return WorldInfo.Instance.GetCurrentAgeFromBirthday(Birthday); }
    }

    public bool IsReligionEnforced
    {
        get { return Religion.IsEnforced; }
    }

    public override void SetReligion(ReligionDetails r)
    {
        // The religion changes only when the house is registered and its religion lock is off, and
        // then the house is told its ruler's faith changed; otherwise it is set only if none is
        // set yet, so a locked or unregistered house keeps its ruler's first faith.
        if (SimHouseDataManager.Instance.Houses.ContainsKey(HouseId) && !SimHouseDataManager.Instance.Houses[HouseId].AiLogicFrozen[AiLogicFrozenEnum.ReligionLocked])
        {
            base.SetReligion(r);
            SimHouseDataManager.Instance.Houses[HouseId].OnRulersFaithChanged();
        }
        else if (Religion == null) //This only happens if this ruler was just created
        {
            base.SetReligion(r);
        }
    }

    /// <summary>
    /// Writes base data, then stats, then the ruler fields, then a claim count followed by each
    /// claim; LoadData reads in exactly this order, so a new field must go in the same spot in
    /// both.
    /// </summary>
    public override void SaveData(ES2Writer writer)
    {
        base.SaveData(writer);
        Stats.SaveData(writer);
        writer.Write(_houseId); //Order is important
        writer.Write(RelationToPreviousRuler);
        writer.Write(NonrelativePreviousRulerRelationshipName);
        writer.Write(PreviousRuler.Value);
        writer.Write(NextRuler.Value);
        writer.Write(CauseOfDeath);
        writer.Write(LastMarriageCheck);
        
        //Claims to land
        writer.Write(Claims.Count);
        foreach (var claim in Claims)
        {
            claim.SaveData(writer);
        }
    }

    public override void LoadData(ES2Reader reader)
    {
        base.LoadData(reader);
        // Stats is built empty and filled from the stream instead of going through the HouseId
        // setter, which would overwrite it.
        Stats = new RulerPersonStats();
        Stats.LoadData(reader);
        _houseId = reader.Read<string>();
        RelationToPreviousRuler = reader.Read<PersonRelation>();
        NonrelativePreviousRulerRelationshipName = reader.Read<string>();
        string tempId = reader.Read<string>();
        if (tempId != "")
        {
            PreviousRuler = new ShortGuid(tempId);
        }
        tempId = reader.Read<string>();
        if (tempId != "")
        {
            NextRuler = new ShortGuid(tempId);
        }

        CauseOfDeath = reader.Read<CauseOfDeath>();
        LastMarriageCheck = reader.Read<int>();
        
        //Claims to land
        int numClaims = reader.Read<int>();
        // Loaded claims are appended to whatever Claims already holds.
        for (int i = 0; i < numClaims; i++)
        {
            SimClaimToLand claim = new SimClaimToLand();
            claim.LoadData(reader);
            Claims.Add(claim);
        }
    }

    /// <summary>
    /// Updates this house's opinion of the liege's house, HouseRep[this][liege], from their faiths:
    /// with the same faith it drops the grievance modifiers, adds OfficialReligionIsMine and one of
    /// the two enforcement modifiers by whether the liege enforces; with different faiths it drops
    /// every same-faith modifier, adds OfficialReligionIsNotMine, and adds
    /// AnotherReligionIsEnforced when the liege enforces.
    /// </summary>
    public void OnLiegeFaithChanged(RulerPerson liege)
    {
        SimHouseReputationData repData = SimHouseDataManager.Instance.HouseRep[HouseId][liege.HouseId];
        
        if (liege.ReligionName == ReligionName) //My faith is the official faith
        {
            repData.RemoveOpinionsByType(OpinionModifierEnum.AnotherReligionIsEnforced);
            repData.RemoveOpinionsByType(OpinionModifierEnum.OfficialReligionIsNotMine);
            repData.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.OfficialReligionIsMine]);

            if (liege.IsReligionEnforced)
            {
                repData.RemoveOpinionsByType(OpinionModifierEnum.MyReligionIsNotEnforced);
                repData.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.MyReligionIsEnforced]);
            }
            else
            {
                repData.RemoveOpinionsByType(OpinionModifierEnum.MyReligionIsEnforced);
                repData.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.MyReligionIsNotEnforced]);
            }
        }
        else //Have diff faiths
        {
            repData.RemoveOpinionsByType(OpinionModifierEnum.MyReligionIsNotEnforced);
            repData.RemoveOpinionsByType(OpinionModifierEnum.MyReligionIsEnforced);
            repData.RemoveOpinionsByType(OpinionModifierEnum.OfficialReligionIsMine);
            repData.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.OfficialReligionIsNotMine]);
            if (liege.IsReligionEnforced)
            {
                repData.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.AnotherReligionIsEnforced]);
            }
        }
    }

    private void OnEndOfMonth()
    {
        // Removes attribute mods that report themselves no longer valid; the index steps back
        // after RemoveAt so the element shifted into slot i is checked too.
        for (int i = 0; i < Stats.AttributeMods.Count; i++)
        {
            if (!Stats.AttributeMods[i].CheckIfStillValid())
            {
                Stats.AttributeMods.RemoveAt(i);
                i--;
            }
        }
    }


    /// <summary>
    /// Marriage candidate: the county whose ruling house supplies the spouse, its score, and what
    /// GetNextToMarry returned; SendMarriageProposal returns true for any candidate, so RunSimLogic
    /// takes the top-scored one.
    /// </summary>
    private class PotentialSpouseAlly
    {
        public CityDetails county;
        public float score;
        public NextPersonToMarryOff person;

        public bool SendMarriageProposal(RulerPerson person)
        {
            return true;
        }
    }

    /// <summary>
    /// The cause is stored before the world event is raised, so CauseOfDeath is already set on the
    /// ruler handed to HouseRulerDied listeners; unsubscribing stops further monthly cleanup for a
    /// dead ruler.
    /// </summary>
    public void KillCharacter(CauseOfDeath cause)
    {
        Debug.Log("A character was killed, cause of death : " + cause.ToString());

        CauseOfDeath = cause;
        EventManager.Instance.OnEndOfMonth -= OnEndOfMonth;
        PopulationManager.Instance.KillPerson(UniqueId);
        EventManager.Instance.TriggerWorldEventSent(WorldEvent.HouseRulerDied, this, CauseOfDeath);
    }
    


    public void RunSimLogic()
    {
        // Natural death applies only once the current day is past Deathday, only to the house's
        // current PersonInCharge, and only while the RulerCannotDie freeze is off; a ruler who
        // dies does nothing else this tick.
        if (WorldInfo.Instance.CurrentDaySinceStartOfTime > Deathday && SimHouseDataManager.Instance.Houses[HouseId].PersonInCharge == this && !SimHouseDataManager.Instance.Houses[HouseId].AiLogicFrozen[AiLogicFrozenEnum.RulerCannotDie])
        {
            KillCharacter(CauseOfDeath.NATURAL_CAUSES);
            return;
        }
        
        
        int age = Age;
        SimRulingHouse housedata = SimHouseDataManager.Instance.Houses[HouseId];
        
        // The marriage search runs only for an unmarried ruler aged 18 or more whose house holds a
        // seat, and at most once per 45-day window.
        if (housedata.Seat != null && Spouse == null && age >= 18 && WorldInfo.Instance.CurrentDaySinceStartOfTime > LastMarriageCheck + 45)
        {
            // Stamped before searching so that a search finding no one still waits for the next
            // window.
            LastMarriageCheck = WorldInfo.Instance.CurrentDaySinceStartOfTime;
            //Make a list of valid targets
            List<PotentialSpouseAlly> allAllies = new List<PotentialSpouseAlly>();

            Kingdom curKingdom = housedata.Seat.kingdom;
            // Candidates come from the seat's kingdom plus its neighbours, copied into a new list
            // so the Add below does not alter Neighbors.
            List<Kingdom> tempKingdoms = new List<Kingdom>(housedata.Seat.kingdom.Neighbors);
            tempKingdoms.Add(curKingdom);
            
            for (int k = 0; k < tempKingdoms.Count; k++)
            {
                Kingdom royalty = tempKingdoms[k];
                for (int i = 0; i < royalty.counties.Count; i++)
                {
                    CityDetails city = royalty.counties[i];
                    // A failure on one county is logged and that county skipped, so one bad entry
                    // does not abort the whole search.
                    try
                    {
                        // Null means no war with that county's ruling house; houses at war never
                        // become candidates.
                        if (housedata.GetAreWeAtWarWithHouse(city.Ruler) == null)
                        {
                            var tempAlly = new PotentialSpouseAlly();
                            tempAlly.county = city;
                            tempAlly.score = 0;
                            tempAlly.person = tempAlly.county.Ruler.GetNextToMarry();
                            
                            var curOpinion = SimHouseDataManager.Instance.GetReputationDataOfTwoHouses(tempAlly.county.Ruler, housedata).GetRelationshipStatus();

                            // Neutral houses score 10 and friendly-or-better only 3, so after
                            // sorting a neutral house comes ahead of a friendly one; anything
                            // worse scores -50 and sinks to the end but stays in the list.
                            if (curOpinion >= HouseRelationship.FRIENDLY)
                            {
                                tempAlly.score += 3;
                            }
                            else if (curOpinion == HouseRelationship.NEUTRAL)
                            {
                                tempAlly.score += 10;
                            }
                            else
                            {
                                tempAlly.score -= 50;
                            }

                            allAllies.Add(tempAlly);
                        }
                    }
                    catch (System.Exception e)
                    {
                        Debug.LogError(e.Message);
                    }
                }
            }

            //Order by who we need the most
            allAllies = Enumerable.ToList(allAllies.OrderByDescending(s => s.score));


            // After the descending sort, the first candidate whose proposal succeeds is taken;
            // with no candidates there is no marriage this window.
            PotentialSpouseAlly marriageCheckTarget = null;
            for (int i = 0; i < allAllies.Count; i++)
            {
                if (allAllies[i].SendMarriageProposal(this))
                {
                    marriageCheckTarget = allAllies[i];
                    break;
                }
            }

            if (marriageCheckTarget != null)
            {
                // The spouse's sex comes from casting 1 when this ruler is male and 0 otherwise.
                SexEnum sex = (SexEnum)(Sex == SexEnum.MALE ? 1 : 0);
                string firstName;
                string lastName = "";
                if (sex == SexEnum.MALE)
                {
                    firstName = IronOathNameGenerator.Instance.GetHumanMaleFirstName();
                }
                else
                {
                    firstName = IronOathNameGenerator.Instance.GetHumanFemaleFirstName();
                }

                // The spouse takes the surname of the chosen house's PersonInCharge.
                lastName = marriageCheckTarget.county.Ruler.PersonInCharge.LastName;

                // The spouse is created as a member of the chosen house with an age argument of 16
                // or 17, since integer Random.Range excludes its upper bound 2; both people are
                // then linked so each one's Spouse points to the other.
                SetSpouse(PopulationManager.Instance
                    .CreateNewMemberOfHouse(marriageCheckTarget.county.Ruler, firstName, lastName, sex, ShortGuid.Empty, ShortGuid.Empty, 16 + Random.Range(0, 2)).UniqueId);
                Spouse.SetSpouse(UniqueId);

                // Each house gets the MarriageTies modifier toward the other, one entry per
                // direction.
                SimHouseDataManager.Instance.HouseRep[housedata.UNIQUE_ID][marriageCheckTarget.county.Ruler.UNIQUE_ID]
                    .AddOpinionMod(OpinionModifierEnum.MarriageTies);
                SimHouseDataManager.Instance.HouseRep[marriageCheckTarget.county.Ruler.UNIQUE_ID][housedata.UNIQUE_ID]
                    .AddOpinionMod(OpinionModifierEnum.MarriageTies);

                RealmSimManager.Instance.AddLogText(housedata.HouseNameDisplay +
                                                   " just formed a non aggression pact with " +
                                                   marriageCheckTarget.county.Ruler.HouseNameDisplay +
                                                   " through marriage");
            }
        }
    }
}
