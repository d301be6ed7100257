/*
 * Holds an infirmary's level, upgrade counters and patient records; AddNewPatient stamps each
 * record with the world's current day, and GetPatientDetails returns a new list, so callers can't
 * add or remove patients through it.
 */
using System.Collections.Generic;

// The guild infirmary building: its level, its three upgrade lines and its patients.
public class HospitalDetails
{
    public int mCurLevel = 1;
    public int mMaxLevel = 3;
    public int PatientCareLevel;
    public int ResearchLevel;
    public int ExpertiseLevel;

    private List<PatientInfoDetails> mPatients = new List<PatientInfoDetails>();

    public List<PatientInfoDetails> GetPatientDetails()
    {
        return new List<PatientInfoDetails>(mPatients);
    }

    public PatientInfoDetails AddNewPatient(BaseClass patient)
    {
        PatientInfoDetails info = new PatientInfoDetails(patient, WorldInfo.Instance.CurrentDaySinceStartOfTime);
        mPatients.Add(info);
        return info;
    }
}
