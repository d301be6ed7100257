/*
 * Records a mentor–student pairing with its start and end days, and persists it as both
 * characters' ids followed by the two days.
 */
using UnityEngine;
public class GuildMentorObject
{
    public BaseClass Mentor;

    public BaseClass Student;

    public int StartDayOfMentorship;

    public int EndDayOfMentorship = -1;

    public void SaveData(ES2Writer writer)
    {
        writer.Write(Mentor.UNIQUE_ID.ToString());
        writer.Write(Student.UNIQUE_ID.ToString());
        writer.Write(StartDayOfMentorship);
        writer.Write(EndDayOfMentorship);
    }

    public void LoadData(ES2Reader reader)
    {
        // Reads must follow SaveData's order exactly; each id string is cast to ShortGuid and
        // resolved to a live character.
        Mentor = RealmSimManager.Instance.FindCharacter((ShortGuid)reader.Read<string>());
        Student = RealmSimManager.Instance.FindCharacter((ShortGuid)reader.Read<string>());
        StartDayOfMentorship = reader.Read<int>();
        EndDayOfMentorship = reader.Read<int>();
    }
}
