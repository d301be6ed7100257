/*
 * Stores one reputation score. ModifyReputation and SetReputation clamp it to the allowed bounds.
 * The score drives a meter fraction, a four-step relationship status and its label, and it is
 * saved together with the day of last assistance.
 */
using UnityEngine;

// What a city's citizens or a ruling house think of the guild, from -100 to 100.
public class GuildReputation
{
    public const float MIN_REPUTATION = -100f;
    public const float MAX_REPUTATION = 100f;

    private float mReputation = 0f;
    public int DayOfLastAssistance = 0;

    public float Reputation
    {
        get { return mReputation; }
    }

    // 0 at -100, 1 at 100 (fills the reputation meters)
    public float ReputationPercent
    {
        // For example, a reputation of 20 gives (20 + 100) / 200 = 0.6.
        get { return (mReputation - MIN_REPUTATION) / (MAX_REPUTATION - MIN_REPUTATION); }
    }

    public RelationshipStatus Status
    {
        get
        {
            // Below -40 is ENEMIES, -40 up to but not including 40 is NEUTRAL, 40 through 80
            // inclusive is FRIENDS, and anything above 80 is GREAT_FRIENDS.
            if (mReputation < -40f)
                return RelationshipStatus.ENEMIES;
            else if (mReputation < 40f)
                return RelationshipStatus.NEUTRAL;
            else if (mReputation <= 80f)
                return RelationshipStatus.FRIENDS;
            else
                return RelationshipStatus.GREAT_FRIENDS;
        }
    }

    public string GetStatusString()
    {
        switch (Status)
        {
            case RelationshipStatus.ENEMIES:
                return "Hostile";
            case RelationshipStatus.FRIENDS:
                return "Friendly";
            case RelationshipStatus.GREAT_FRIENDS:
                return "Allied";
        }
        // NEUTRAL, and any status not matched above, falls through to this label.
        return "Neutral";
    }

    public void ModifyReputation(float amount)
    {
        // Goes through SetReputation so the sum is clamped: at 95, adding 10 gives 100.
        SetReputation(mReputation + amount);
    }

    public void SetReputation(float amount)
    {
        mReputation = Mathf.Clamp(amount, MIN_REPUTATION, MAX_REPUTATION);
    }

    public void SaveData(ES2Writer writer)
    {
        writer.Write(mReputation);
        writer.Write(DayOfLastAssistance);
    }

    public void LoadData(ES2Reader reader)
    {
        // Reads fields in the same order SaveData writes them.
        mReputation = reader.Read<float>();
        DayOfLastAssistance = reader.Read<int>();
    }
}
