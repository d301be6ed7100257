/*
 * Tracks a character's profit share: ProcessPayment floors the cut of incoming coin (250 at 0.1
 * gives 25) and adds it to a running total. Saving stores the character's id, which is resolved
 * through the guild on load.
 */
using UnityEngine;
public class OwnershipContract
{
    public float CutOfProfits;

    public BaseClass Character;

    public int PaymentsReceived;

    public int ProcessPayment(int coin)
    {
        int num = Mathf.FloorToInt(coin * CutOfProfits);
        PaymentsReceived += num;
        return num;
    }

    public void SaveData(ES2Writer writer)
    {
        writer.Write(Character.UNIQUE_ID.Value);
        writer.Write(CutOfProfits);
        writer.Write(PaymentsReceived);
    }

    public void LoadData(ES2Reader reader)
    {
        Character = GuildManager.Instance.GetCharacterById(new ShortGuid(reader.Read<string>()));
        CutOfProfits = reader.Read<float>();
        PaymentsReceived = reader.Read<int>();
    }
}
