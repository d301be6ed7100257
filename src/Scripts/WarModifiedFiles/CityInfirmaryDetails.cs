/*
 * Tracks the characters resting at one city's infirmary. Adding or removing a patient also sets or
 * clears that character's RestingAtInfirmary field. Saving and loading store patients by character
 * id and the city by its id.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CityInfirmaryDetails
{
    protected CityDetails City;
    public List<BaseClass> Patients = new List<BaseClass>();
    /// <summary>
    /// Capacity grows with the city's size; a size that casts to 3 allows 5 patients. AddPatient
    /// does not consult it.
    /// </summary>
    public int MaxPatients { get { return (int)City.Size + 2; } }
    public string CityId { get { return City.UniqueId; } }

    public void RemovePatient(BaseClass bc)
    {
        Patients.Remove(bc);
        // An empty RestingAtInfirmary marks the character as resting nowhere.
        bc.RestingAtInfirmary = "";
    }
    public void AddPatient(BaseClass bc)
    {
        Patients.Add(bc);
        bc.RestingAtInfirmary = City.UniqueId;
    }

    public void SetCity(CityDetails city)
    {
        City = city;
    }

    public void SaveData(ES2Writer writer)
    {
        // Null patients are pruned before counting; i-- keeps the loop from skipping the entry
        // that shifts into the removed slot.
        for (int i = 0; i < Patients.Count; i++)
        {
            if (Patients[i] == null)
            {
                Patients.RemoveAt(i--);
            }
        }
        writer.Write(Patients.Count);
        foreach (BaseClass bc in Patients)
        {
            writer.Write(bc.UNIQUE_ID.ToString());
        }
        writer.Write(City.UniqueId);
    }
    public void LoadData(ES2Reader reader)
    {
        // Whatever FindCharacter returns is added as is; null entries are dropped on the next
        // save.
        Patients = new List<BaseClass>();
        int numPatients = reader.Read<int>();
        for (int i = 0; i < numPatients; i++)
        {
            ShortGuid bcId = new ShortGuid(reader.Read<string>());
            BaseClass bc = RealmSimManager.Instance.FindCharacter(bcId);
            Patients.Add(bc);
        }
        string cityId = reader.Read<string>();
        SetCity(RealmSimManager.Instance.CitiesDictionary[cityId]);
    }
}
