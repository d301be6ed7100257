// Info shown on the right side of a quest's details panel; Quest keeps one but nothing fills it yet.
public class QuestInfoDetails
{
}
