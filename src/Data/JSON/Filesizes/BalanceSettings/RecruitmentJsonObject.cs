/// <summary>
/// Integer arrays for salary, duration and bonus, the first two each paired with a float
/// value-point weight.
/// </summary>
public class RecruitmentJsonObject
{
    public int[] Salary;
    public float SalaryValuePointAssignment;
    public int[] Duration;
    public float DurationValuePointAssignment;
    public int[] Bonus;
}
