/*
 * Religion definition filled by Newtonsoft from each object in religions.json through its public
 * fields of matching names.
 */
using UnityEngine;

public class ReligionStats
{

    public string UniqueId;
    public string Name;
    public string Description;
    public float Aggression;

    public string DietyName;
    public string DietyDescription;

    public string[] OtherReligionRelationship;

    public int YearFounded;

    public string[] TraitsForReligiousPeople;
    public float Tithe;
}
