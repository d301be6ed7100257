/*
 * A harvestable node on the map that overlapping cities compete over. City triggers register
 * potential harvesters; SetActive then picks one harvester, marks the node contested, or hands out
 * land claims based on faction, war, need and military strength. RunNodeTickLogic moves each
 * tick's amount into the harvester's stock or, while contested, runs timed raids between the two
 * rulers and settles the node once they share a faction. SetInactive takes back the claims
 * SetActive created. Subclasses supply the resource id, tick amount, wealth bonus and maximum
 * through the virtual members.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResourceNodeBase : MonoBehaviour
{
    /// <summary>
    /// Each node gets its own ShortGuid when the component is constructed.
    /// </summary>
    public ShortGuid ID = ShortGuid.NewGuid();

    /// <summary>
    /// Remaining stock; SetActive refills it to MaxAmount, while ticks and raids drain it.
    /// </summary>
    public float CurAmount = 100f;

    //these need to be set in each resource node type
    public virtual float MaxAmount => 0f;
    /// <summary>
    /// Multiplier on what a city receives: with a tick of 2 the node loses 2 while the harvester
    /// gains 3.
    /// </summary>
    private float CurrentYield = 1.5f;
    /// <summary>
    /// City that receives ticks; null while the node is contested or when SetActive assigns no one.
    /// </summary>
    public CityDetails Harvester;
    
    /// <summary>
    /// Cities whose trigger overlapped this node; the two-city logic indexes entries 0 and 1
    /// directly.
    /// </summary>
    public List<CityDetails> PotentialHarvesters = new List<CityDetails>();
    public bool IsContested = false;

    /// <summary>
    /// Claims handed out by SetActive, kept so SetInactive can remove them from the rulers.
    /// </summary>
    private List<SimClaimToLand> ClaimsFromThisNode = new List<SimClaimToLand>();

    /// <summary>
    /// Day after which this node may be raided; set 120 days past activation and pushed 120 further
    /// on each raid attempt.
    /// </summary>
    public int NextDayOfRaid;
    public virtual ResourceId ResourceId => ResourceId.Count;
    /// <summary>
    /// Hides the sprite on load; SetActive and SetInactive change only its color, not this enabled
    /// flag.
    /// </summary>
    public void Awake()
    {
        GetComponent<SpriteRenderer>().enabled = false;
    }
    
    /// <summary>
    /// The base logs an error and returns 0, so a subclass without the override drains and grants
    /// nothing per tick.
    /// </summary>
    protected virtual float GetResourceTickAmount()
    {
        Debug.LogError("Need to specify tick amount for this resource");
        return 0;
    }    
    protected virtual float GetResourceOverLimitConvertToWealthAmount()
    {
        Debug.LogError("Need to specify tick amount for this resource");
        return 0;
    }

    /// <summary>
    /// Removes each claim this node created from the ruler named in it, then clears the contest
    /// flag and harvester; CurAmount and the cities' contested lists are left as they are.
    /// </summary>
    public void SetInactive()
    {
        //cancel the existing claims people have on the node
        for (int i = 0; i < ClaimsFromThisNode.Count; i++)
        {
            (PopulationManager.Instance.GetPerson(ClaimsFromThisNode[i].PersonWithClaim.Value) as RulerPerson).Claims.Remove(ClaimsFromThisNode[i]);
        }
        ClaimsFromThisNode = new List<SimClaimToLand>();
        
        //put everything back to zero
        IsContested = false;
        Harvester = null;
        GetComponent<SpriteRenderer>().color = new Color(0.35f,0.35f,0.35f,1f);
    }

    /// <summary>
    /// Refills the node, restarts its raid timer, and decides who harvests it from how many cities
    /// overlap it.
    /// </summary>
    public void SetActive()
    {
        NextDayOfRaid = WorldInfo.Instance.CurrentDaySinceStartOfTime + 120;
        CurAmount = MaxAmount;
        GetComponent<SpriteRenderer>().color = new Color(1,1,1,1);
        
        if (PotentialHarvesters.Count == 2)
        {
            // Need levels are fetched up front but only consulted when the cities are in different
            // factions and not at war.
            var needFirst = PotentialHarvesters[0].GetResource(ResourceId).HowBadlyDoWeNeedThis();
            var needSecond = PotentialHarvesters[1].GetResource(ResourceId).HowBadlyDoWeNeedThis();
            
            if (PotentialHarvesters[0].AreWeInSameFaction(PotentialHarvesters[1]))
            {
                // Same faction: the city with the lower or equal fill percent harvests, so 30%
                // against 45% picks index 0, and a tie also picks index 0.
                if (PotentialHarvesters[0].GetResource(ResourceId).CurPercent <= PotentialHarvesters[1].GetResource(ResourceId).CurPercent)
                {
                    Harvester = PotentialHarvesters[0];
                }
                else
                {
                    Harvester = PotentialHarvesters[1];
                }
            }
            else
            {
                //player added war check
                if (PotentialHarvesters[0].Ruler.GetAreWeAtWarWithHouse(PotentialHarvesters[1].Ruler) != null)
                {
                    // At war: both cities list the node as contested and no one harvests, which
                    // lets RunNodeTickLogic run raids.
                    foreach (var city in PotentialHarvesters)
                    {
                        city.ContestedResourceNodes.Add(this);
                    }
                    IsContested = true;
                    Harvester = null;
                }
                else
                {
                    // A need at or below NeedDesireEnum.Full counts as needing the resource; if
                    // neither city needs it, no harvester is set.
                    if (needFirst <= NeedDesireEnum.Full || needSecond <= NeedDesireEnum.Full)
                    {
                        if (needFirst <= NeedDesireEnum.Full && needSecond <= NeedDesireEnum.Full)
                        {
                            //both kings need it, see who has more power and give both claims on the other
                            var aWeight = PotentialHarvesters[0].Ruler.GetMilitaryStrength();
                            var bWeight = PotentialHarvesters[1].Ruler.GetMilitaryStrength();
                            // One side needs at least double the other's strength: 100 against 250
                            // gives city 1, while 100 against 150 leaves the node contested with
                            // no harvester.
                            if (aWeight * 2f <= bWeight)
                            {
                                Harvester = PotentialHarvesters[1];
                            }
                            else
                            {
                                if (bWeight * 2f <= aWeight)
                                {
                                    Harvester = PotentialHarvesters[0];
                                }
                                else
                                {
                                    //neither are in control
                                    IsContested = true;
                                    Harvester = null;
                                }
                            }

                            // Whatever the outcome above, each ruler gets a resource claim on the
                            // other city, recorded for SetInactive.
                            for (int i = 0; i < PotentialHarvesters.Count; i++)
                            {
                                var newClaim = new SimClaimToLand();
                                newClaim.ClaimedArea = (i == 0 ? PotentialHarvesters[1] : PotentialHarvesters[0]);
                                newClaim.ClaimType = ClaimToLandType.RESOURCES;
                                newClaim.PersonWithClaim = PotentialHarvesters[i].Ruler.PersonInCharge.UniqueId;
                                
                                PotentialHarvesters[i].Ruler.PersonInCharge.Claims.Add(newClaim);
                                ClaimsFromThisNode.Add(newClaim);
                            }
                        }
                        else
                        {
                            CityDetails cityNeeds;
                            CityDetails cityGives;

                            // Exactly one city needs it here; it becomes cityNeeds and the other
                            // cityGives.
                            if (needFirst <= NeedDesireEnum.Full)
                            {
                                cityNeeds = PotentialHarvesters[0];
                                cityGives = PotentialHarvesters[1];
                            }
                            else
                            {
                                cityNeeds = PotentialHarvesters[1];
                                cityGives = PotentialHarvesters[0];
                            }

                            //cityNeeds take resource from the other city, which makes it open for war, but only if not super friendly
                            var other = cityGives.FindResourceWeNeedTheMost(ResourceId);
                            // Poor relations end the decision with a claim instead of a trade: a
                            // status at or below -50 within one faction, or at or below 0 across
                            // factions, gives the needy ruler a claim on the other city and
                            // returns with no harvester.
                            if ((cityNeeds.Ruler.Faction == cityGives.Ruler.Faction && (int)SimHouseDataManager.Instance.HouseRep[cityNeeds.Ruler.UNIQUE_ID][cityGives.Ruler.UNIQUE_ID].GetRelationshipStatus() <= -50)
                                || (cityNeeds.Ruler.Faction != cityGives.Ruler.Faction && (int)SimHouseDataManager.Instance.HouseRep[cityNeeds.Ruler.UNIQUE_ID][cityGives.Ruler.UNIQUE_ID].GetRelationshipStatus() <= 0))
                            {
                                var newClaim = new SimClaimToLand();
                                newClaim.ClaimedArea = cityGives;
                                newClaim.ClaimType = ClaimToLandType.RESOURCES;
                                newClaim.PersonWithClaim = cityNeeds.Ruler.PersonInCharge.UniqueId;
                                
                                cityNeeds.Ruler.PersonInCharge.Claims.Add(newClaim);
                                ClaimsFromThisNode.Add(newClaim);
                                return;
                            }
                            
                            // Trades the good the giving city needs most, only when the needy city
                            // holds a higher percent of it than of this node's resource: wealth
                            // moves a flat 50, any other good 5 percent, and the needy city
                            // harvests. Otherwise no harvester is set.
                            if (cityNeeds.GetResource(other.ResourceId).CurPercent > cityNeeds.GetResource(ResourceId).CurPercent)
                            {
                                if (other.ResourceId == ResourceId.Wealth)
                                {
                                    cityNeeds.CityResources.GetResource(ResourceId.Wealth).RemoveResource(50f);
                                    cityGives.CityResources.GetResource(ResourceId.Wealth).AddResource(50f);
                                }
                                else
                                {
                                    cityNeeds.GetResource(other.ResourceId).RemovePercent(5f);
                                    cityGives.GetResource(other.ResourceId).AddPercent(5f);
                                }

                                Harvester = cityNeeds;
                            }
                        }
                    }
                }
            }
        }
        else if(PotentialHarvesters.Count == 0)
        {
            // With no overlapping city the node destroys itself.
            Debug.LogWarning("No harvestors so deleting");
            Destroy(gameObject);
        }
        else
        {
            // One city, or more than two, leaves the first listed city as harvester.
            Harvester = PotentialHarvesters[0];
        }
    }
    private void OnTriggerEnter2D(Collider2D collision) //trigger is city overlap circle collider
    {
        // Only colliders tagged City count; the city is registered once its data exists.
        if (collision.tag == "City") {
            //wait for the city data to finish loading before using it
            StartCoroutine(AddHarvesterAfterLoaded(collision.gameObject.GetComponent<CityStageObject>()));
        }
    }
    
    private System.Collections.IEnumerator AddHarvesterAfterLoaded(CityStageObject city)
    {
        // Polls once per frame until the city's data is assigned.
        while (city.Data == null)
        {
            yield return null;
        }
        // This path keeps at most two harvesters; a third is dropped with a warning.
        if (PotentialHarvesters.Count < 2)
        {
            PotentialHarvesters.Add(city.Data);
        }
        else
        {
            Debug.LogWarning("Tried to add a third harvester from a resource node. This shouldnt be possible! 2 is the max!");
        }
    }

    //turn node back on if taken from raid
    public void SetFactionOwner(SimFaction faction)
    {
        // Only a contested node changes: it leaves both cities' contested lists and goes to city 0
        // if the faction holds it, else to city 1, even when the faction holds neither.
        if (IsContested)
        {
            IsContested = false;
            PotentialHarvesters[0].ContestedResourceNodes.Remove(this);
            PotentialHarvesters[1].ContestedResourceNodes.Remove(this);

            if (faction.GetCitiesInFaction().Contains(PotentialHarvesters[0]))
            {
                Harvester = PotentialHarvesters[0];
            }
            else
            {
                Harvester = PotentialHarvesters[1];
            }
        }
    }

    /// <summary>
    /// Runs one tick and returns true when the caller should drop the node: uncontested and empty,
    /// with no harvester, or with an inactive harvester.
    /// </summary>
    public bool RunNodeTickLogic()
    {
        if (!IsContested)
        {
            if (CurAmount > 0 && Harvester != null && Harvester.ActiveCity)
            {
                // With tick 2 and yield 1.5, CurAmount 100 becomes 98 and the harvester gains 3;
                // with 1 left it becomes -1, since the whole tick is subtracted.
                var aThisTickOfResource = GetResourceTickAmount();
                CurAmount -= aThisTickOfResource;
               
                // A true result from AddResource adds the over-limit wealth bonus on top.
                if (Harvester.GetResource(ResourceId).AddResource(aThisTickOfResource*CurrentYield))
                {
                    Harvester.CityResources.GetResource(ResourceId.Wealth).AddResource(GetResourceOverLimitConvertToWealthAmount());
                }
            }
            else
            {
                return true; //delete this tick node
            }
        }
        else
        {
            // A raid needs both the shared map-wide day gate and this node's own day gate to have
            // passed.
            if (WorldInfo.Instance.CurrentDaySinceStartOfTime > SimHouseDataManager.Instance.NextDayOfResourceRaidAllowed) //need global check, only one raid per day
            {
                if (WorldInfo.Instance.CurrentDaySinceStartOfTime > NextDayOfRaid)  //local check, see if this node is raidable
                {
                    // Advanced before an attacker is chosen, so an attempt that finds no attacker
                    // still uses up this window.
                    NextDayOfRaid += 120;
                    //attacker is the one with the highest scheming 
                    SimRulingHouse attacker = null;
                    SimRulingHouse defender = null;
                    CityDetails attackerCity = null;
                    CityDetails defenderCity = null;

                    // Each ruler's scheming counts only if it can go to war with the other, else
                    // 0; the higher score attacks, and a tie, including both 0, means no raid.
                    var barwai = 0f;
                    var ryldai = 0f;
                    if (PotentialHarvesters[0].Ruler.CanWeGoToWarWithHouse(PotentialHarvesters[1].Ruler) && PotentialHarvesters[0].Ruler.CanWeGoToWarWithHouse(PotentialHarvesters[1].Ruler))
                    {
                        barwai = PotentialHarvesters[0].Ruler.PersonInCharge.Stats.Scheming;
                    }
                    if (PotentialHarvesters[1].Ruler.CanWeGoToWarWithHouse(PotentialHarvesters[0].Ruler) && PotentialHarvesters[1].Ruler.CanWeGoToWarWithHouse(PotentialHarvesters[0].Ruler))
                    {
                        ryldai = PotentialHarvesters[1].Ruler.PersonInCharge.Stats.Scheming;
                    }

                    if (barwai > ryldai)
                    {
                        attacker = PotentialHarvesters[0].Ruler;
                        defender = PotentialHarvesters[1].Ruler;
                        attackerCity = PotentialHarvesters[0];
                        defenderCity = PotentialHarvesters[1];
                    }
                    else if (ryldai > barwai)
                    {
                        attacker = PotentialHarvesters[1].Ruler;
                        defender = PotentialHarvesters[0].Ruler;
                        attackerCity = PotentialHarvesters[1];
                        defenderCity = PotentialHarvesters[0];
                    }

                    if (attacker != null)
                    {
                        // A raid here blocks raids on every node sharing this gate for the next
                        // 240 days.
                        SimHouseDataManager.Instance.NextDayOfResourceRaidAllowed = WorldInfo.Instance.CurrentDaySinceStartOfTime + 120 * 2; //global timer, only one raid allowed on the map at a time
                       
                        // Weight is strength plus ten times warfare plus scheming: strength 500,
                        // warfare 8 and scheming 6 give 640.
                        var attackerWeight = attacker.GetMilitaryStrength(false) + (attacker.PersonInCharge.Stats.Warfare + attacker.PersonInCharge.Stats.Scheming) * 10f;
                        var defenderWeight = defender.GetMilitaryStrength(false) + (defender.PersonInCharge.Stats.Warfare + defender.PersonInCharge.Stats.Scheming) * 10f;
                        // These opinion penalties apply whether or not the raid succeeds.
                        SimHouseDataManager.Instance.HouseRep[defender.UNIQUE_ID][attacker.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.RaidedMyLands, false);
                        
                        var allRulersCloseByToHate = new List<SimRulingHouse>();
                        foreach (var city in defenderCity.GetNearbyCities(4000f))
                        {
                            if (!allRulersCloseByToHate.Contains(city.City.Ruler))
                            {
                                allRulersCloseByToHate.Add(city.City.Ruler);
                            }
                        }
                        // Rulers of cities within 4000 of the defender, minus the attacker, each
                        // mark the attacker as a raider.
                        allRulersCloseByToHate.Remove(attacker);
                        foreach (var ruler in allRulersCloseByToHate)
                        {
                            SimHouseDataManager.Instance.HouseRep[ruler.UNIQUE_ID][attacker.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.Raider, true);
                        }
                       
                        // The attacker must be strictly heavier; equal weights fail.
                        if (attackerWeight > defenderWeight)
                        {
                            //big potential for this to put food in negative, but they really should not have been gone that long
                            var amountgained = CurAmount - MaxAmount/2f;
                            // The raid takes stock down to half of MaxAmount, or all of it if
                            // already below half: with max 100, 80 yields 30 and leaves 50, while
                            // 40 yields 40 and leaves 0.
                            if (CurAmount < MaxAmount/2f)
                            {
                                amountgained = CurAmount;
                            }
                            CurAmount -= amountgained;
                            if (attackerCity.GetResource(ResourceId).AddResource(amountgained*CurrentYield))
                            {
                                attackerCity.CityResources.GetResource(ResourceId.Wealth).AddResource(GetResourceOverLimitConvertToWealthAmount());
                            }
                            // The defender also pays WealthLostFromRaid to the attacker.
                            defenderCity.CityResources.GetResource(ResourceId.Wealth).RemoveResource(RealmSimManager.Instance.Variables.Data.WealthLostFromRaid);
                            attackerCity.CityResources.GetResource(ResourceId.Wealth).AddResource(RealmSimManager.Instance.Variables.Data.WealthLostFromRaid);
                        }
                    }
                }
            }

            //if both areas now belong to the same faction, the node is no longer contested
            if (PotentialHarvesters[0].Ruler.Faction == PotentialHarvesters[1].Ruler.Faction)
            {
                // Checked on every contested tick, raid or not; once both rulers share a faction
                // the node goes to the lower-percent city, with ties going to index 0.
                IsContested = false;
                PotentialHarvesters[0].ContestedResourceNodes.Remove(this);
                PotentialHarvesters[1].ContestedResourceNodes.Remove(this);
                if (PotentialHarvesters[0].GetResource(ResourceId).CurPercent <= PotentialHarvesters[1].GetResource(ResourceId).CurPercent)
                {
                    Harvester = PotentialHarvesters[0];
                }
                else
                {
                    Harvester = PotentialHarvesters[1];
                }
            }
        }
        
        return false;
    }

    /// <summary>
    /// Clicking the node logs its current and maximum amount.
    /// </summary>
    public void OnMouseDown()
    {
        var text = "Node Details ";
        text += "| "+CurAmount+" / "+MaxAmount;
        RealmSimManager.Instance.AddLogText(text);
    }
}
