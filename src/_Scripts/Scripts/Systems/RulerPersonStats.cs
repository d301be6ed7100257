/*
 * Holds a ruler's five attributes and traits, where each public attribute is a stored base plus
 * the sum of the matching entries in AttributeMods. The house-id constructor rolls each base from
 * 0 to 99, then draws traits per category and appends each accepted trait's mods to AttributeMods.
 * SaveData and LoadData move the bases, traits, mods and house id in one fixed order. Traits are
 * stored as a type plus a category and are looked up again in PopulationManager's trait lists on
 * load.
 */
using ES2Types;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RulerPersonStats
{
    /// <summary>
    /// Keyed by trait type, so a ruler holds each trait at most once.
    /// </summary>
    private Dictionary<RulerTraitsEnum, RulerTraits> _Traits = new Dictionary<RulerTraitsEnum, RulerTraits>();
    public List<AttributeMod> AttributeMods = new List<AttributeMod>();
    /// <summary>
    /// Leaves the bases at 0 and the trait and mod collections empty; LoadData then fills them.
    /// </summary>
    public RulerPersonStats() { }
    public RulerPersonStats(string houseId)
    {
        HouseId = houseId;
        // Integer Range(0, 100) gives 0..99; the setters store these as bases before any trait
        // mods exist.
        Diplomacy = UnityEngine.Random.Range(0, 100);
        Scheming = UnityEngine.Random.Range(0, 100);
        Devotion = UnityEngine.Random.Range(0, 100);
        Warfare = UnityEngine.Random.Range(0, 100);
        Governance = UnityEngine.Random.Range(0, 100);

        SetupTraits(RulerTraitCategory.Personality);
        SetupTraits(RulerTraitCategory.Abilities);
        SetupTraits(RulerTraitCategory.Health);
    }

    private void SetupTraits(RulerTraitCategory category)
    {
        int numOfTraits = 0;
        var traitList = PopulationManager.Instance.TraitsByCategory[category];
        switch (category)
        {
            // Personality draws 2 or 3 traits. Abilities maps rolls 0..3 to 0,0,0,1, a 1 in 4
            // chance of one trait. Health maps rolls 0..4 to 0,0,0,0,1, a 1 in 5 chance of one
            // trait.
            case RulerTraitCategory.Personality: numOfTraits = UnityEngine.Random.Range(2, 4); break;
            case RulerTraitCategory.Abilities: numOfTraits = Mathf.Max(0, UnityEngine.Random.Range(0, 4) - 2); break;
            case RulerTraitCategory.Health: numOfTraits = Mathf.Max(0, UnityEngine.Random.Range(0, 5) - 3); break;
        }
        for (int i = 0; i < numOfTraits; i++)
        {
            // Draws with replacement; a duplicate, or a trait that conflicts with one already
            // held, is dropped and not redrawn, so a ruler can end up with fewer traits than
            // numOfTraits.
            var newTrait = traitList[UnityEngine.Random.Range(0, traitList.Count)];
            bool addTrait = !_Traits.ContainsKey(newTrait.Type);
            // Only the new trait's own conflict list is checked against the traits already held.
            for(int t=0; t < newTrait.ConflictingTraitEnums.Count; t++)
            {
                if (_Traits.ContainsKey(newTrait.ConflictingTraitEnums[t]))
                {
                    addTrait = false;
                    break;
                }
            }
            if (addTrait)
            {
                AttributeMods.AddRange(newTrait.AttributeMods);
                _Traits[newTrait.Type] = newTrait;
            }
        }
    }
    /// <summary>
    /// For example, a base of 40 with diplomacy mods of +10 and -5 reads 45; the setters change
    /// only the base, so the mods keep applying.
    /// </summary>
    public float Diplomacy { get { return _diplomacy + AttributeMods.Where(a => a.Type == RulerAttribute.Diplomacy).Sum(a => a.Value); } set { _diplomacy = value; } }
    public float Governance { get { return _governance + AttributeMods.Where(a => a.Type == RulerAttribute.Governance).Sum(a => a.Value); } set { _governance = value; } }
    public float Warfare { get { return _warfare + AttributeMods.Where(a => a.Type == RulerAttribute.Warfare).Sum(a => a.Value); } set { _warfare = value; } }
    public float Scheming { get { return _scheming + AttributeMods.Where(a => a.Type == RulerAttribute.Scheming).Sum(a => a.Value); } set { _scheming = value; } }
    public float Devotion { get { return _devotion + AttributeMods.Where(a => a.Type == RulerAttribute.Devotion).Sum(a => a.Value); } set { _devotion = value; } }
    /// <summary>
    /// Returns the dictionary itself; LoadData replaces it with a new one, so a reference taken
    /// before a load no longer tracks it.
    /// </summary>
    public IDictionary<RulerTraitsEnum, RulerTraits> Traits { get { return _Traits; } }
    private float _diplomacy;
    private float _governance;
    private float _warfare;
    private float _scheming;
    private float _devotion;
    private string HouseId;

    /// <summary>
    /// Writes the bases, the trait count with type/category pairs, the mod count with each mod,
    /// then the house id; LoadData reads them in exactly this order.
    /// </summary>
    public void SaveData(ES2Writer writer)
    {
        writer.Write(_diplomacy);
        writer.Write(_governance);
        writer.Write(_warfare);
        writer.Write(_scheming);
        writer.Write(_devotion);
        writer.Write(_Traits.Keys.Count);
        foreach (var t in _Traits)
        {
            writer.Write(t.Key);
            // The category is stored so that LoadData knows which trait list to search.
            writer.Write(t.Value.CategoryEnum);
        }
        // Mods are saved on their own, so loading restores them directly rather than rebuilding
        // them from the traits.
        writer.Write(AttributeMods.Count);
        foreach (var c in AttributeMods)
        {
            c.SaveData(writer);
        }
        writer.Write(HouseId);
    }

    public void LoadData(ES2Reader reader)
    {
        _diplomacy = reader.Read<float>();
        _governance = reader.Read<float>();
        _warfare = reader.Read<float>();
        _scheming = reader.Read<float>();
        _devotion = reader.Read<float>();
        var count = reader.Read<int>();
        _Traits = new Dictionary<RulerTraitsEnum, RulerTraits>();
        for (int i = 0; i < count; i++)
        {
            var traitEnum = reader.Read<RulerTraitsEnum>();
            var category = reader.Read<RulerTraitCategory>();
            // Resolves the saved type to the shared trait definition in that category's list.
            _Traits[traitEnum] = PopulationManager.Instance.TraitsByCategory[category].Find(d => d.Type == traitEnum);
        }
        count = reader.Read<int>();
        for (int i = 0; i < count; i++)
        {
            AttributeMod mod = new AttributeMod();
            mod.LoadData(reader);
            AttributeMods.Add(mod);
        }
        HouseId = reader.Read<string>();
    }
}
