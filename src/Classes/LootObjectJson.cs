/*
 * Data shape for one loot item read from JSON with Newtonsoft.Json. Public field names match the
 * JSON keys, and any key a record leaves out keeps the default set here. Most stats and flags are
 * stored as strings such as "0" or "true" and are left for other code to parse.
 */
using Newtonsoft.Json;

public class LootObjectJson
{
    // JSON STORED VARIABLES
    public string uniqueId;
    public string icon;
    public string type;
    public bool isTwoHanded;
    public int rarity;
    public bool isGenericDrop;

    // OPTIONAL
    public string[] buff = new string[] { };
    public string[] effects = new string[] { };
    public string requiredPerk = "";
    public string requiredTrait = "";
    public string lackTraitToUseMessage = "";
    public string convertsToResourceAtEndOfDungeon = "";
    public string castable = "true";
    public string canDiscard = "false";

    public string name = "";
    public string description = "";
    public string def = "0";
    public string durability = "100";
    public string eva = "0";
    public string move = "0";
    public string speed = "0";
    public string[] resist = new string[] { };
    public string[] immune = new string[] { };
    public string[] vulnerabilities = new string[] { };
    public string value = "0";
    public string fittingCost = "0";
    public string turnIntoThisWhenBroken = "";

    public string[] classReq = new string[] { };

    public string atk = "0";
    public string acc = "0";
    public string crit = "0";
    public string critDmg = "0";
    public string usableInCombat = "true";
    public string appliesToEveryone = "false";
    public string[] extraText = new string[] { };
    public string[] tags = new string[] { };
    public string purchasable = "false";
    /// <summary>
    /// Stored as a float, unlike most numeric fields here, and defaults to 1.
    /// </summary>
    public float chanceToLootFromSpecialEnemy = 1f;

    public bool canDrop = true;
    public bool isStealable = true;
    public bool lootable = true;

    public string repairMat = "";
    public string repairMatCount = "";
    public string repairScrapCount = "";
    public string repairCoin = "100";
    /// <summary>
    /// Stack limit falls back to 10 when the JSON gives none.
    /// </summary>
    public int maxStack = 10;
}
