/// <summary>One of a worker's skills: its level and how keen the worker is to improve it.</summary>
public class SkillObject
{
    public WorkerSkillsEnum skill;
    public SkillAmbition ambition;
    public int value;
}
