/// <summary>
/// Which council task is running: two Battlemaster, two Emissary and two Spymaster tasks.
/// </summary>
public enum CouncilTaskRunning
{
    BattlemasterTeach,
    BattlemasterDiscipline,
    EmissaryToCityOrHouse,
    EmissaryRemoveBounty,
    SpymasterSpreadRumors,
    SpymasterSpy
}
