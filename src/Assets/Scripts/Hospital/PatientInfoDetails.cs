// A guild member being treated in the guild infirmary.
public class PatientInfoDetails
{
    public BaseClass Patient;
    public int DayAdmitted;

    public PatientInfoDetails(BaseClass patient, int dayAdmitted)
    {
        Patient = patient;
        DayAdmitted = dayAdmitted;
    }
}
