/*
 * Static helpers for the game's UI text, math, timing and scene objects. Text goes first through
 * ReplaceTags, which expands world-level tags such as [coin] and {npcName:id}. It then goes
 * through ReplaceTagsInStringForScriptedEvents or ReplaceTagsInStringForDialogue, which expand
 * per-character tags by reading the party, roster and NPC singletons at call time. The icon fields
 * hold rich-text sprite tags that are joined into tooltip and label strings. Timed effects such as
 * arrow flight and canvas fades are coroutines started through SystemsManager. Other members
 * format dates on a 120-day year, find paths on a tile grid, and create and initialise characters
 * or enemies from an id.
 */
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using TinyTween;
using TIO.CombatGrid;
using TIO.Quests;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


/// <summary>
/// Holds no instance state. The only mutable statics are DEBUG_VERSION, RNG and the public icon
/// strings; every other value is read from game singletons when a method runs.
/// </summary>
public static class Utility
{
    #region Constants

    /// <summary>
    /// These return a fixed 1920x1080 reference size and do not follow the real display;
    /// RoundToNearestPixel reads Screen.height for the live size instead.
    /// </summary>
    public static int ScreenHeight
    {
        get { return 1080; }
    }
    public static int ScreenWidth
    {
        get { return 1920; }
    }

    /// <summary>
    /// Not const, so it can be changed at runtime; nothing in this class reads it.
    /// </summary>
    public static bool DEBUG_VERSION = true;

    /// <summary>
    /// A single shared System.Random, which is not thread-safe. Every random pick in this class
    /// uses UnityEngine.Random instead, so the two sequences are independent.
    /// </summary>
    public static System.Random RNG = new System.Random();

    /// <summary>
    /// Each string is a rich-text sprite tag that shows the named icon inline when rendered;
    /// ReplaceTags expands the [coin] text tag into CoinAbbrev.
    /// </summary>
    public static string CoinAbbrev = "<sprite name=\"coin\">";
    public static string CoinBigAbbrev = "<sprite name=\"coinBig\">";
    public static string CoinSmallAbbrev = "<sprite name=\"coinSmall\">";
    public static string LoyaltyIcon = "<sprite name=\"loyalty\">";
    public static string TraitsIcon = "<sprite name=\"traits\">";
    public static string UpIcon = "<sprite name=\"increase\">";
    public static string DownIcon = "<sprite name=\"decrease\">";
    public static string RenownIcon = "<sprite name=\"renown\">";
    public static string CompanyPerksIcon = "<sprite name=\"companyPerks\">";
    public static string ReputationIcon = "<sprite name=\"reputation\">";
    public static string CheckMarkIcon = "<sprite name=\"checkMark\">";
    public static string TimeCostIcon = "<sprite name=\"timeCost\">";
    public static string RosterIcon = "<sprite name=\"rosterSize\">";
    public static string CheckMarkCircleIcon = "<sprite name=\"checkCircle\">";
    public static string DateIconSpring = "<sprite name=\"dateIconSpring\">";
    public static string DateIconSummer = "<sprite name=\"dateIconSummer\">";
    public static string DateIconAutumn = "<sprite name=\"dateIconAutumn\">";
    public static string DateIconWinter = "<sprite name=\"dateIconWinter\">";
    public static string LocationIcon = "<sprite name=\"locationIcon\">";
    public static string SkullIcon = "<sprite name=\"difficultySkull\">";
    public static string SkullEmptyIcon = "<sprite name=\"difficultySkullEmpty\">";
    public static string AttackPwrIcon = "<sprite name=\"attributeIconAttackPower\">";
    public static string DefIcon = "<sprite name=\"attributeIconDefense\">";
    public static string DurabilityIcon = "<sprite name=\"durabilityIcon\">";
    public static string BulletPointIcon = "<sprite name=\"bulletpoint\">";
    public static string AilmentIcon = "<sprite name=\"ailments\">";

    /// <summary>
    /// Injury icons come in plain and stabilized pairs; GetInjuryIconBasedOnCategory returns only
    /// the plain ones.
    /// </summary>
    public static string HeadInjuryIcon = "<sprite name=\"headInjury\">";
    public static string HeadInjuryBandagedIcon = "<sprite name=\"headInjuryStabilized\">";
    public static string LegInjuryIcon = "<sprite name=\"legInjury\">";
    public static string LegInjuryBandagedIcon = "<sprite name=\"legInjuryStabilized\">";
    public static string ArmInjuryIcon = "<sprite name=\"armInjury\">";
    public static string ArmInjuryBandagedIcon = "<sprite name=\"armInjuryStabilized\">";
    public static string TorsoInjuryIcon = "<sprite name=\"torsoInjury\">";
    public static string TorsoInjuryBandagedIcon = "<sprite name=\"torsoInjuryStabilized\">";
    public static string CalendarIcon = "<sprite name=\"councillorStatus\">";

    public static string AttentionIcon = "<sprite name=\"iconAttention\">";
    public static string DamageShieldIcon = "<sprite name=\"dmgShieldIcon\">";
    public static string HealIcon = "<sprite name=\"healIcon\">";
    public static string SpiritUpIcon = "<sprite name=\"spiritUpIcon\">";
    public static string SpiritDownIcon = "<sprite name=\"spiritDownIcon\">";
    public static string EliteIcon = "<sprite name=\"portraitEliteIcon\">";
    public static string DestinationIcon = "<sprite name=\"destinationIcon\">";


    public static string ObjectiveComplete = "<sprite name=\"objectiveStatusComplete\">";
    public static string ObjectiveIncomplete = "<sprite name=\"objectiveStatusIncomplete\">";
    public static string StarIcon = "<sprite name=\"cityCapitalIcon\">";
    public static string BattleIcon = "<sprite name=\"battlesiteVsIcon\">";
    public static string IncensePointsIcon = "<sprite name=\"incensePointsIcon\">";
    public static string DiceIcon = "<sprite name=\"diceIcon\">";
    public static string TooltipPowerIcon = "<sprite name=\"tooltipPowerIcon\">";
    public static string PlusIcon = "<sprite name=\"unlockAbilityIcon\">";
    public static string MultiArrowsIcon = "<sprite name=\"multiArrows\">";
    /// <summary>
    /// Bare hex colour digits with no leading '#', which a rich-text color tag needs in front of
    /// them.
    /// </summary>
    public static string BetterGearColor = "4a9db5";
    #endregion

    #region Dictionary

    /// <summary>
    /// Try to get the value associated with the specified key. If no value found, return defaultValue instead
    /// </summary>
    /// <typeparam name="TK">Type of the key</typeparam>
    /// <typeparam name="TV">Type of the value</typeparam>
    /// <param name="dict">Source dictionary were value are stored</param>
    /// <param name="key">The key for which to search the value to associate</param>
    /// <param name="defaultValue">The default value to return if key was not found in the dict</param>
    /// <returns>The found value or the defaultValue if key was not found</returns>
    public static TV GetValue<TK, TV>(this System.Collections.Generic.IDictionary<TK, TV> dict, TK key, TV defaultValue = default(TV))
    {
        TV value;
        return dict.TryGetValue(key, out value) ? value : defaultValue;
    }

    #endregion

    /// <summary>
    /// Returns the start index of every non-overlapping occurrence of value in str, in ascending
    /// order. For example, "aaaa" searched for "aa" gives [0, 2], not [0, 1, 2], because the search
    /// resumes after each whole match. A null or empty value returns an empty list, so the loop
    /// never runs with a zero step.
    /// </summary>
    public static List<int> AllIndexesOf(this string str, string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return new List<int>();
        }


        List<int> indexes = new List<int>();
        // The loop has no exit condition of its own; it ends only when IndexOf returns -1.
        for (int index = 0; ; index += value.Length)
        {
            // string.IndexOf(string, int) compares using the current culture, so some characters
            // can match differently than in an ordinal search.
            index = str.IndexOf(value, index);
            if (index == -1)
                return indexes;
            indexes.Add(index);
        }
    }

    /// <summary>
    /// Rounds halves away from zero, unlike Math.Round's default banker's rounding: 2.5 gives 3 and
    /// -2.5 gives -3, where the default would give 2 and -2.
    /// </summary>
    public static int RoundToInt(double value)
    {
        return (int)Math.Round(value, MidpointRounding.AwayFromZero);
    }

    /// <summary>
    /// Returns v0 minus v1 component-wise; for example, (3,5) and (1,2) give (2,3).
    /// </summary>
    public static Vector2 Subtract2Vector3(Vector2 v0, Vector2 v1)
    {
        return v0 - v1;
    }

    /// <summary>
    /// Maps a body-part category to its unbandaged injury icon tag. Any category outside the four
    /// handled returns an empty string, which adds nothing when concatenated.
    /// </summary>
    public static string GetInjuryIconBasedOnCategory(InjuryLocationCategory category)
    {
        switch (category)
        {
            case InjuryLocationCategory.arm:
                return Utility.ArmInjuryIcon;
            case InjuryLocationCategory.head:
                return Utility.HeadInjuryIcon;
            case InjuryLocationCategory.leg:
                return Utility.LegInjuryIcon;
            case InjuryLocationCategory.torso:
                return Utility.TorsoInjuryIcon;
            default:
                return "";
        }
    }

    /// <summary>
    /// Wraps the text in a rich-text link tag with the fixed id customTag, so the wrapped span can
    /// be found by that link id.
    /// </summary>
    static public string AddLinkTextTagsToText(string displayText)
    {
        return "<link=\"customTag\">" + displayText + "</link>";
    }

    /// <summary>
    /// Builds the tooltip for one body-part category from the character's current injuries and
    /// reports whether there is anything to show. Each matching injury adds a coloured label
    /// followed by its description or, when showRecoveryTime is set, a localized day count.
    /// Injuries are separated by a blank line. Advice about bandaging or the infirmary is appended
    /// last, chosen by the current world state.
    /// </summary>
    public static bool GetInjuryTooltipText(BaseClass Character, InjuryLocationCategory Category, bool showRecoveryTime, out string title, out string description)
    {
        title = "";
        description = "";
        switch (Category)
        {
            case InjuryLocationCategory.head:
                title = "Head Injury";
                break;
            case InjuryLocationCategory.torso:
                title = "Torso Injury";
                break;
            case InjuryLocationCategory.arm:
                title = "Arm Injury";
                break;
            case InjuryLocationCategory.leg:
                title = "Leg Injury";
                break;
        }

        // appendCount drives the separator before every injury after the first, and at the end it
        // tells whether the category had any injuries at all.
        int appendCount = 0;
        bool hasCriticalInjuries = false;
        foreach (BodyPartInjuryTier injury in Character.GetInjuries())
        {
            if (injury.InjuryCategory == Category)
            {
                // Post-increment means the test sees the old count, so the first injury gets no
                // leading blank line and each later one does.
                if (appendCount++ > 0)
                {
                    description += "\n\n";
                }

                // Colour precedence: any positive DaysUntilInjuryWorsens makes the label red and
                // marks the tooltip critical. Otherwise a tier-1 injury is yellow, and anything
                // else keeps the default tint.
                string color = "<color=#E0DBCA>";
                if (injury.DaysUntilInjuryWorsens > 0)
                {
                    hasCriticalInjuries = true;
                    color = "<color=red>";
                }
                else if (injury.InjuryTier == 1)
                {
                    color = "<color=yellow>";
                }
                string text = injury.Description;
                string positionText = "\n";
                // When recovery time is shown, the description is replaced by a day count on the
                // same line as the label, after a space. Without it, the description goes on the
                // next line.
                if (showRecoveryTime)
                {
                    // A value of 0 or more selects the worsening countdown. An injury at exactly 0
                    // days therefore shows that text without being red, because the colour test
                    // needs a value above 0. Negative values switch to days-until-healed.
                    if (injury.DaysUntilInjuryWorsens >= 0)
                    {
                        text = LocalizationManager.GetTranslation("tio_DaysUntilInjuryGetsWorseX", injury.DaysUntilInjuryWorsens.ToString(), true, 0, true, false, null, null);
                    }
                    else
                    {
                        text = LocalizationManager.GetTranslation("tio_DaysUntilHealedX", injury.DaysToHeal.ToString(), true, 0, true, false, null, null);
                    }
                    positionText = " ";
                }
                description += color + injury.InjuryLabel + "</color>" + positionText + text;
            }
        }

        // No injury matched this category. Both outputs are reset, because the title was already
        // set by the switch, and false tells the caller there is no tooltip.
        if (appendCount == 0)
        {
            title = "";
            description = "";
            return false;
        }

        // On the world map outside a city, only the bandage status or advice is added. Elsewhere
        // the infirmary warning is added only when some injury was red and the character is not
        // already at the infirmary.
        if (GameSceneManager.Instance.CurrentWorldState == WorldState.WORLD_MAP && !CityViewerController.Instance.IsInCity)
        {
            if (Character.IsBandaged)
            {
                title += " (Bandaged)";
                description += "\n\nYou've bandaged your injuries so your chance of making an existing injury worse has been greatly reduced.";
            }
            else
            {
                description += "\n\n<color=yellow>Bandage your injuries to greatly reduce the chance that you will worsen a current injury.</color>";
            }
        }
        else if (hasCriticalInjuries && Character.CurrentLocation != PlayerLocation.INFIRMARY)
        {
            description += "\n\n<color=red>Seek out an infirmary in a nearby town to heal a critical injury before it worsens.</color>";
        }

        return true;
    }

    /// <summary>
    /// Formats the RGB channels as an uppercase six-digit hex string with a leading '#'; alpha is
    /// dropped. ToByte clamps and truncates each channel, so 0.5 becomes 127 ("7F") and white gives
    /// "#FFFFFF".
    /// </summary>
    public static string ColorToHex(Color c)
    {
        return string.Format("#{0:X2}{1:X2}{2:X2}", ToByte(c.r), ToByte(c.g), ToByte(c.b));
    }

    /// <summary>
    /// Thin wrapper that returns whatever location name the name generator singleton produces.
    /// </summary>
    public static string GetRandomLocationName()
    {
        return IronOathNameGenerator.Instance.GetLocationName();
    }

    /// <summary>
    /// Builds a row of skull icons: difficulty filled skulls, then, when showEmptySkulls is set,
    /// empty skulls up to a total of five. For example, 3 gives three filled and two empty, 0 gives
    /// five empty, and 7 gives seven filled with no padding, since padding only runs below five.
    /// </summary>
    public static string GetDifficultySkulls(int difficulty, bool showEmptySkulls = true)
    {
        string displayString = "";
        for (int i = 0; i < difficulty; ++i)
        {
            displayString += SkullIcon;
        }

        // Fill it up to 5
        if (showEmptySkulls)
        {
            if (difficulty < 5)
            {
                for (int j = 0; j < 5 - difficulty; ++j)
                {
                    displayString += SkullEmptyIcon ;
                }
            }
        }
        return displayString;
    }

    /// <summary>
    /// Pick a random point in the given Bounds object.
    /// </summary>
    public static Vector3 RandomPointInBounds(UnityEngine.Bounds bounds)
    {
        // Each axis is drawn independently with the float overload of Random.Range, which can
        // return either end, so the point can lie on the box surface.
        return new Vector3(
            UnityEngine.Random.Range(bounds.min.x, bounds.max.x),
            UnityEngine.Random.Range(bounds.min.y, bounds.max.y),
            UnityEngine.Random.Range(bounds.min.z, bounds.max.z)
        );
    }

    /// <summary>
    /// Returns a point of the 2D space found between [-(size.x / 2), (size.x / 2)], [-(size.y / 2), (size.y / 2)]
    /// </summary>
    /// <returns>The point in box.</returns>
    /// <param name="size">Size.</param>
    public static Vector3 RandomPointInBox(Vector2 size)
    {
        // Random.value lies in [0, 1], so subtracting 0.5 centres each axis on the origin before
        // scaling by the size; z is always 0.
        return new Vector3((UnityEngine.Random.value - 0.5f) * size.x, (UnityEngine.Random.value - 0.5f) * size.y, 0);
    }

    /// <summary>
    /// Get the angler of a line formed between given vector2
    /// </summary>
    public static float AngleBetweenVector2(Vector2 vec1, Vector2 vec2)
    {
        Vector2 diference = vec2 - vec1;
        // Vector2.Angle gives an unsigned 0..180 angle from the +x axis, so the sign is added
        // here: positive when vec2 lies below vec1, otherwise negative. For example, (0,0) to
        // (0,-1) gives 90, (0,0) to (0,1) gives -90, and a level line to the left gives -180.
        float sign = (vec2.y < vec1.y) ? 1.0f : -1.0f;
        return Vector2.Angle(Vector2.right, diference) * sign;
    }

    /// <summary>
    /// Returns a bracketed arrow tag plus the magnitude rounded with Mathf.Round. Zero and positive
    /// values get the increase icon; negative values get the decrease icon with the number in red.
    /// For example, -3.4 gives the decrease icon and a red 3, and because halves round to the even
    /// neighbour, 2.5 shows 2.
    /// </summary>
    public static string PositiveOrNegativeArrowsWithText(float number)
    {
        string text = "";
        if (number >= 0)
        {
            text = "(<sprite name=\"increase\">" + Mathf.Round(number) + ")";
        }
        else
        {
            text = "(<sprite name=\"decrease\"><color=#cc0000>" + Mathf.Round(-number) + "</color>)";
        }
        return text;
    }

    /// <summary>
    /// Converts a 0..1 channel to a byte by clamping and then truncating, so out-of-range floats
    /// become 0 or 255 instead of wrapping.
    /// </summary>
    private static byte ToByte(float f)
    {
        f = Mathf.Clamp01(f);
        return (byte)(f * 255);
    }

    /// <summary>
    /// Parses an enum member name, ignoring case, into T. T must be an enum type, and Enum.Parse
    /// throws when the text matches no member; it also accepts numeric strings.
    /// </summary>
    public static T GetEnumFromString<T>(string text)
    {
        return (T)Enum.Parse(typeof(T), text, true);
    }

    /// <summary>
    /// Creates a new buff icon instance at the world origin, swaps in the large status sprite for
    /// the resist type, and returns its tooltip component. The sprite path is the status folder
    /// plus Resist.LargeIconPrefab indexed by the enum's integer value, so that array needs an
    /// entry for every value passed in. The new GameObject is unparented and belongs to the caller.
    /// </summary>
    public static UiElementWithTooltip GetDebuffIconImage(ResistType type)
    {
        GameObject iconGO = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Combat/Buffs/BuffIcon/BuffIcon.prefab"), Vector3.zero, Quaternion.identity);
        iconGO.GetComponentInChildren<Image>().sprite = Loader.Instance.LoadSpriteAsset(BuffBase.RESOURCE_STATUS_FOLDER + Resist.LargeIconPrefab[(int)type] + ".png", BundleEnum.UiArt);
        return iconGO.GetComponent<UiElementWithTooltip>();
    }

    /// <summary>
    /// Removes every brace-delimited block. A block of the form {npcName:id} is replaced by that
    /// global NPC's name when the NPC exists; any other block simply disappears. Each pass uses the
    /// first '{' and the first '}' in the current text and repeats until either one is missing. For
    /// example, "Hi {npcName:x}!" becomes "Hi " plus the name plus "!".
    /// </summary>
    public static string InsertNpcNames(string text)
    {
        while (true)
        {
            int openBrack = text.IndexOf('{');
            if (openBrack == -1)
            {
                break;
            }
            int closeBrack = text.IndexOf('}');
            if (closeBrack == -1)
            {
                break;
            }
            // content is the text between the braces; the whole block, both braces included, is
            // removed before any name is inserted at the same index.
            string content = text.Substring(openBrack + 1, closeBrack - openBrack - 1);
            text = text.Remove(openBrack, closeBrack - openBrack + 1);
            string[] splits = content.Split(':');
            // Only the npcName prefix is recognised, and such a block needs a second
            // colon-separated part, which is used as the NPC id.
            if (splits[0] == "npcName")
            {
                EventNpcData eventNpc = ScriptedDialogueSceneManager.Instance.GetGlobalNpc(splits[1]);
                if (eventNpc != null)
                {
                    text = text.Insert(openBrack, eventNpc.Name);
                }
            }
        }
        return text;
    }


    /// Sorting through Dialog Files for Bundles
    /// 
    public static List<string> GetDataFromFiles(string file)
    {
        int curlyBrackets = 0;
        string data = (new System.IO.StreamReader(file)).ReadToEnd();

        List<string> strings = new List<string>();
        StringBuilder builder = new StringBuilder();

        foreach (var c in data)
        {
            if (c == '{')
            {
                ++curlyBrackets;
            }
            else if (c == '}')
            {
                --curlyBrackets;
            }

            builder.Append(c);
            // Text still in the builder when the file ends at a depth other than 0 is never added
            // to the result.
            if (curlyBrackets == 0 && c != ' ')
            {
                strings.Add(builder.ToString());
                builder = new StringBuilder();
            }
        }
        return strings;
    }

    /// <summary>
    /// RectTransform sets helpers
    /// </summary>
    public static void RectSetLeft(this RectTransform rt, float left)
    {
        // Left and bottom go straight into offsetMin, while right and top are negated into
        // offsetMax, which is measured from the upper-right anchor. Passing 10 to RectSetRight
        // stores -10, an inset of 10 units.
        rt.offsetMin = new Vector2(left, rt.offsetMin.y);
    }
    public static void RectSetRight(this RectTransform rt, float right)
    {
        rt.offsetMax = new Vector2(-right, rt.offsetMax.y);
    }
    public static void RectSetTop(this RectTransform rt, float top)
    {
        rt.offsetMax = new Vector2(rt.offsetMax.x, -top);
    }
    public static void RectSetBottom(this RectTransform rt, float bottom)
    {
        rt.offsetMin = new Vector2(rt.offsetMin.x, bottom);
    }

    /// <summary>
    /// Unpacks a 0xRRGGBB integer into an opaque Color: bits 16-23 are red, 8-15 green and 0-7
    /// blue, each divided by 255. For example, 0xFF8000 gives (1, 0.502, 0, 1); bits above 23 are
    /// ignored.
    /// </summary>
    public static Color HexToColor(int hex)
    {
        float r = ((hex >> 16) & 0xFF) / 255.0f;
        float g = ((hex >> 8) & 0xFF) / 255.0f;
        float b = ((hex) & 0xFF) / 255.0f;
        return new Color(r, g, b);
    }
    /// <summary>
    /// Returns a new CPU-readable copy of a texture by drawing it into a temporary render texture
    /// and reading the pixels back, so the source itself need not be readable. The previously
    /// active render texture is restored and the temporary one released. The returned Texture2D is
    /// a new object owned by the caller.
    /// </summary>
    public static Texture2D DuplicateTexture(Texture2D source)
    {
        RenderTexture renderTex = RenderTexture.GetTemporary(
                    source.width,
                    source.height,
                    0,
                    RenderTextureFormat.Default,
                    RenderTextureReadWrite.Linear);

        Graphics.Blit(source, renderTex);
        RenderTexture previous = RenderTexture.active;
        // ReadPixels copies from whichever render texture is active, so the temporary one must be
        // made active first and swapped back only after the read.
        RenderTexture.active = renderTex;
        Texture2D readableText = new Texture2D(source.width, source.height);
        readableText.ReadPixels(new Rect(0, 0, renderTex.width, renderTex.height), 0, 0);
        readableText.Apply();
        RenderTexture.active = previous;
        RenderTexture.ReleaseTemporary(renderTex);
        return readableText;
    }

    /// <summary>
    /// Converts 0..3999 to Roman numerals by looking up each decimal digit in a per-place table.
    /// For example, 1994 splits into 1, 9, 9, 4 and gives "M" + "CM" + "XC" + "IV" = "MCMXCIV". 0
    /// gives an empty string; negative values or values of 4000 and above index outside the tables
    /// and throw.
    /// </summary>
    public static string intToRoman(int num)
    {
        string[] thousands = { "", "M", "MM", "MMM" };
        string[] hundreds = { "", "C", "CC", "CCC", "CD", "D", "DC", "DCC", "DCCC", "CM" };
        string[] tens = { "", "X", "XX", "XXX", "XL", "L", "LX", "LXX", "LXXX", "XC" };
        string[] ones = { "", "I", "II", "III", "IV", "V", "VI", "VII", "VIII", "IX" };

        string thousandsString = thousands[num / 1000];
        string hundredsString = hundreds[(num % 1000) / 100];
        string tensString = tens[(num % 100) / 10];
        string onesString = ones[num % 10];
        return thousandsString + hundredsString + tensString + onesString;
    }

    /// <summary>
    /// First stage of text substitution: expands the fixed world tags and then every {npcName:id}
    /// tag. Null input becomes an empty string. Both per-character replacers below call this before
    /// handling their own tags.
    /// </summary>
    public static string ReplaceTags(string text)
    {
        if (text == null)
        {
            text = "";
        }
        text = text.Replace("[CurrentYear]", WorldInfo.Instance.CurrentYear.ToString());
        text = text.Replace("[coin]", CoinAbbrev);
        text = text.Replace("[tempName]", TIO.Quests.QuestAndDialogueLoader.TempName);
        // When the global NPC is missing, ?. yields null. string.Replace with a null replacement
        // removes the tag, so the text shows nothing there instead of the raw tag.
        text = text.Replace("[FNameAdvisor]", ScriptedDialogueSceneManager.Instance.GetGlobalNpc("CompanyAdvisor")?.Name);
        text = text.Replace("[FNameMerchant]", ScriptedDialogueSceneManager.Instance.GetGlobalNpc("CompanyMerchant")?.Name);

        // Unlike InsertNpcNames, this touches only blocks that begin with {npcName:, and the
        // closing brace is searched from that point, so other braces in the text survive. Each
        // pass removes one tag. An unknown NPC id leaves nothing in its place, and a tag with no
        // closing brace stops the loop and stays in the text.
        while (true)
        {
            int openBrack = text.IndexOf("{npcName:");
            if (openBrack == -1)
            {
                break;
            }
            int closeBrack = text.IndexOf('}', openBrack);
            if (closeBrack == -1)
            {
                break;
            }
            string content = text.Substring(openBrack + 1, closeBrack - openBrack - 1);
            text = text.Remove(openBrack, closeBrack - openBrack + 1);
            string[] splits = content.Split(':');

            string npcString = splits[1];
            EventNpcData eventNpc = ScriptedDialogueSceneManager.Instance.GetGlobalNpc(npcString);
            if (eventNpc != null)
            {
                text = text.Insert(openBrack, eventNpc.Name);
            }
        }
        return text;
    }

    /// <summary>
    /// Second stage for scripted events. After ReplaceTags, it replaces tags of the form [Prefix#],
    /// where # is one digit that selects a character. Characters come from
    /// eventObject.CharactersInvolved when it has any, otherwise from the party. The C and A name
    /// forms read fixed special characters and global NPCs instead.
    /// </summary>
    public static string ReplaceTagsInStringForScriptedEvents(string text, ScriptedEventObject eventObject)
    {
        text = ReplaceTags(text);

        // tags1 holds the searchable prefixes and tags2 the full tags, with '#' standing for the
        // digit; tags2 is used only for its length. The two arrays must stay in the same order,
        // because one loop index picks the prefix, the tag length and the switch case.
        string[] tags1 = new string[]
        {
            "[FNameP",
            "[FLNameP",
            "[FNameC",
            "[FNameA",
            "[PronounSing",
            "[PronounObj",
            "[PronounPoss",
            "[pronounSing",
            "[pronounObj",
            "[pronounPoss",
            "[BirthTown"
        };
        string[] tags2 = new string[]
        {
            "[FNameP#]",
            "[FLNameP#]",
            "[FNameC#]",
            "[FNameA#]",
            "[PronounSing#]",
            "[PronounObj#]",
            "[PronounPoss#]",
            "[pronounSing#]",
            "[pronounObj#]",
            "[pronounPoss#]",
            "[BirthTown#]"
        };

        // On the world map or in a city, an event with no involved characters is filled in place
        // with the roster, which also changes the event object for later calls. If the roster is
        // empty too, the text is returned with its per-character tags still present.
        if (GameSceneManager.Instance.CurrentWorldState == WorldState.WORLD_MAP || CityViewerController.Instance.IsInCity)
        {
            if (eventObject.CharactersInvolved.Count == 0)
            {
                eventObject.CharactersInvolved.AddRange(GuildManager.Instance.GetRoster(true));
                if (eventObject.CharactersInvolved.Count == 0)
                {
                    return text;
                }
            }
        }

        // Each pass scans all eleven prefixes and handles at most the first occurrence of each.
        // done is cleared whenever a prefix is found, so repeated tags are consumed over several
        // passes.
        bool done = false;
        while (!done)
        {
            done = true;
            for (int i = 0; i < tags1.Length; ++i)
            {
                // IndexOf is case-sensitive, which is what separates the capitalised Pronoun tags
                // from the lower-case pronoun tags.
                int index = text.IndexOf(tags1[i]);
                if (index != -1)
                {
                    done = false;
                    switch (i)
                    {
                        case 0:
                            {
                                // The character after the prefix must be a single digit, since
                                // int.Parse throws on anything else, so indices above 9 cannot be
                                // written. For example, in "[FNameP1]" the prefix is 7 characters,
                                // '1' selects the second character, and the 9-character tags2
                                // length removes the whole tag.
                                char num = text[index + tags1[i].Length];
                                int charNum = int.Parse(num.ToString());

                                IList<BaseClass> characters;
                                // Only this tag falls back to GetCurrentAliveParty; the other
                                // per-character tags in this method fall back to GetCurrentParty.
                                if (eventObject.CharactersInvolved.Count > 0)
                                {
                                    characters = eventObject.CharactersInvolved;
                                }
                                else
                                {
                                    characters = PartyManager.Instance.GetCurrentAliveParty(false, true);
                                }

                                // An index past the end of the list leaves the tag in the text and
                                // sets done. The outer loop then stops with the tag unexpanded,
                                // unless another tag is replaced later in the same pass.
                                if (charNum >= characters.Count)
                                {
                                    done = true;
                                    break;
                                }
                                BaseClass basechar = characters[charNum];
                                text = text.Remove(index, tags2[i].Length);
                                text = text.Insert(index, basechar.CharacterInfo.FirstName);
                            }
                            break;
                        case 1:
                            {
                                char num = text[index + tags1[i].Length];
                                int charNum = int.Parse(num.ToString());

                                IList<BaseClass> characters;
                                if (eventObject.CharactersInvolved.Count > 0)
                                {
                                    characters = eventObject.CharactersInvolved;
                                }
                                else
                                {
                                    characters = PartyManager.Instance.GetCurrentParty();
                                }

                                if (charNum >= characters.Count)
                                {
                                    done = true;
                                    break;
                                }
                                BaseClass basechar = characters[charNum];
                                text = text.Remove(index, tags2[i].Length);
                                text = text.Insert(index, basechar.CharacterInfo.FirstLastName);
                            }
                            break;
                        // Digit 0 names the special character registered as mainChar0 and digit 1
                        // the global NPC mainChar1; any other digit replaces nothing.
                        case 2:
                            {
                                char num = text[index + tags1[i].Length];
                                int charNum = int.Parse(num.ToString());

                                string[] namedCharacters = new string[] { "mainChar0", "mainChar1" };
                                if (charNum == 0)
                                {
                                    BaseClass basechar = GuildManager.Instance.GetSpecialCharacter(namedCharacters[charNum]);

                                    text = text.Remove(index, tags2[i].Length);
                                    text = text.Insert(index, basechar.CharacterInfo.FirstName);
                                }
                                else if (charNum == 1)
                                {
                                    EventNpcData eventNpc = ScriptedDialogueSceneManager.Instance.GetGlobalNpc(namedCharacters[charNum]);

                                    text = text.Remove(index, tags2[i].Length);
                                    text = text.Insert(index, eventNpc.Name);
                                }
                            }
                            break;
                        // Digits 0 to 3 select one of four global NPC ids. The NPC must exist,
                        // because its Name is read without a null check.
                        case 3:
                            {
                                char num = text[index + tags1[i].Length];
                                int charNum = int.Parse(num.ToString());

                                string[] namedCharacters = new string[] { "mainAnt0", "mainAnt1", "mainAnt2", "mainAnt3" };
                                EventNpcData eventNpc = ScriptedDialogueSceneManager.Instance.GetGlobalNpc(namedCharacters[charNum]);

                                text = text.Remove(index, tags2[i].Length);
                                text = text.Insert(index, eventNpc.Name);
                            }
                            break;
                        // Cases 4 to 9 follow one pattern and differ only in which pronoun field
                        // they insert; the capitalised and lower-case tags read separately named
                        // CharacterInfo fields.
                        case 4:
                            {
                                char num = text[index + tags1[i].Length];
                                int charNum = int.Parse(num.ToString());
                                IList<BaseClass> characters;
                                if (eventObject.CharactersInvolved.Count > 0)
                                {
                                    characters = eventObject.CharactersInvolved;
                                }
                                else
                                {
                                    characters = PartyManager.Instance.GetCurrentParty();
                                }

                                if (charNum >= characters.Count)
                                {
                                    done = true;
                                    break;
                                }
                                // take pronoun from selected natural character
                                BaseClass basechar = characters[charNum];

                                text = text.Remove(index, tags2[i].Length);
                                text = text.Insert(index, basechar.CharacterInfo.PronounSingular);
                            }
                            break;
                        case 5:
                            {
                                char num = text[index + tags1[i].Length];
                                int charNum = int.Parse(num.ToString());
                                IList<BaseClass> characters;
                                if (eventObject.CharactersInvolved.Count > 0)
                                {
                                    characters = eventObject.CharactersInvolved;
                                }
                                else
                                {
                                    characters = PartyManager.Instance.GetCurrentParty();
                                }

                                if (charNum >= characters.Count)
                                {
                                    done = true;
                                    break;
                                }

                                // take pronoun from selected natural character
                                BaseClass basechar = characters[charNum];

                                text = text.Remove(index, tags2[i].Length);
                                text = text.Insert(index, basechar.CharacterInfo.PronounObjective);
                            }
                            break;
                        case 6:
                            {
                                char num = text[index + tags1[i].Length];
                                int charNum = int.Parse(num.ToString());
                                IList<BaseClass> characters;
                                if (eventObject.CharactersInvolved.Count > 0)
                                {
                                    characters = eventObject.CharactersInvolved;
                                }
                                else
                                {
                                    characters = PartyManager.Instance.GetCurrentParty();
                                }

                                if (charNum >= characters.Count)
                                {
                                    done = true;
                                    break;
                                }

                                // take pronoun from selected natural character
                                BaseClass basechar = characters[charNum];

                                text = text.Remove(index, tags2[i].Length);
                                text = text.Insert(index, basechar.CharacterInfo.PronounPossessive);
                            }
                            break;
                        case 7:
                            {
                                char num = text[index + tags1[i].Length];
                                int charNum = int.Parse(num.ToString());
                                IList<BaseClass> characters;
                                if (eventObject.CharactersInvolved.Count > 0)
                                {
                                    characters = eventObject.CharactersInvolved;
                                }
                                else
                                {
                                    characters = PartyManager.Instance.GetCurrentParty();
                                }

                                if (charNum >= characters.Count)
                                {
                                    done = true;
                                    break;
                                }

                                // take pronoun from selected natural character
                                BaseClass basechar = characters[charNum];

                                text = text.Remove(index, tags2[i].Length);
                                text = text.Insert(index, basechar.CharacterInfo.pronounSingular);
                            }
                            break;
                        case 8:
                            {
                                char num = text[index + tags1[i].Length];
                                int charNum = int.Parse(num.ToString());
                                IList<BaseClass> characters;
                                if (eventObject.CharactersInvolved.Count > 0)
                                {
                                    characters = eventObject.CharactersInvolved;
                                }
                                else
                                {
                                    characters = PartyManager.Instance.GetCurrentParty();
                                }

                                if (charNum >= characters.Count)
                                {
                                    done = true;
                                    break;
                                }

                                // take pronoun from selected natural character
                                BaseClass basechar = characters[charNum];

                                text = text.Remove(index, tags2[i].Length);
                                text = text.Insert(index, basechar.CharacterInfo.pronounObjective);
                            }
                            break;
                        case 9:
                            {
                                char num = text[index + tags1[i].Length];
                                int charNum = int.Parse(num.ToString());
                                IList<BaseClass> characters;
                                if (eventObject.CharactersInvolved.Count > 0)
                                {
                                    characters = eventObject.CharactersInvolved;
                                }
                                else
                                {
                                    characters = PartyManager.Instance.GetCurrentParty();
                                }

                                if (charNum >= characters.Count)
                                {
                                    done = true;
                                    break;
                                }

                                // take pronoun from selected natural character
                                BaseClass basechar = characters[charNum];

                                text = text.Remove(index, tags2[i].Length);
                                text = text.Insert(index, basechar.CharacterInfo.pronounPossessive);
                            }
                            break;
                        case 10:
                            {
                                char num = text[index + tags1[i].Length];
                                int charNum = int.Parse(num.ToString());
                                IList<BaseClass> characters;
                                if (eventObject.CharactersInvolved.Count > 0)
                                {
                                    characters = eventObject.CharactersInvolved;
                                }
                                else
                                {
                                    characters = PartyManager.Instance.GetCurrentParty();
                                }

                                if (charNum >= characters.Count)
                                {
                                    done = true;
                                    break;
                                }

                                BaseClass basechar = characters[charNum];

                                text = text.Remove(index, tags2[i].Length);
                                // Birth-town tags look up the character's PlaceOfBirth in the
                                // realm's city dictionary and insert that city's display name, so
                                // the place of birth must be a key in that dictionary.
                                text = text.Insert(index, RealmSimManager.Instance.CitiesDictionary[basechar.CharacterInfo.PlaceOfBirth].CityNameDisplay);
                            }
                            break;
                    }
                }
            }
        }
        return text;
    }
    /// <summary>
    /// Dialogue counterpart of the scripted-event replacer: after ReplaceTags, it expands only the
    /// four name tags. Characters come from the current conversation's party rules rather than an
    /// event list, so ConversationManager needs a current dialogue object whenever [FNameP#]
    /// appears.
    /// </summary>
    public static string ReplaceTagsInStringForDialogue(string text)
    {
        text = ReplaceTags(text);

        string[] tags1 = new string[]
{
            "[FNameP",
            "[FLNameP",
            "[FNameC",
            "[FNameA",
};
        string[] tags2 = new string[]
        {
            "[FNameP#]",
            "[FLNameP#]",
            "[FNameC#]",
            "[FNameA#]",
};

        bool done = false;
        while (!done)
        {
            done = true;
            for (int i = 0; i < tags1.Length; ++i)
            {
                int index = text.IndexOf(tags1[i]);
                if (index != -1)
                {
                    done = false;
                    switch (i)
                    {
                        case 0:
                            {
                                char num = text[index + tags1[i].Length];
                                int charNum = int.Parse(num.ToString());

                                BaseClass basechar = null;
                                // With no party-makeup requirement, the digit indexes the alive
                                // party, and an out-of-range digit falls back to index 0.
                                // Otherwise the digit indexes the dialogue's RequiredPartyMembers
                                // and resolves that entry's playerId.
                                if (ConversationManager.Instance.CurrentDialogueObject.PartyMakeupReq == PartyMakeupEnum.ANY)
                                {
                                    IList<BaseClass> characters = PartyManager.Instance.GetCurrentAliveParty(true, true);
                                    if (charNum >= characters.Count)
                                    {
                                        charNum = 0;
                                    }
                                    basechar = characters[charNum];
                                }
                                else
                                {
                                    basechar = PartyManager.Instance.GetPlayerById(ConversationManager.Instance.CurrentDialogueObject.RequiredPartyMembers[charNum].playerId);
                                }

                                text = text.Remove(index, tags2[i].Length);
                                text = text.Insert(index, basechar.CharacterInfo.FirstName);
                            }
                            break;
                        case 1:
                            {
                                char num = text[index + tags1[i].Length];
                                int charNum = int.Parse(num.ToString());

                                // [FLNameP#] ignores the dialogue's requirements and indexes the
                                // current party directly; an out-of-range digit leaves the tag in
                                // place, as in the event version.
                                IList<BaseClass> characters = PartyManager.Instance.GetCurrentParty();
                                if (charNum >= characters.Count)
                                {
                                    done = true;
                                    break;
                                }
                                BaseClass basechar = characters[charNum];
                                text = text.Remove(index, tags2[i].Length);
                                text = text.Insert(index, basechar.CharacterInfo.FirstLastName);
                            }
                            break;
                        case 2:
                            {
                                char num = text[index + tags1[i].Length];
                                int charNum = int.Parse(num.ToString());

                                string[] namedCharacters = new string[] { "mainChar0", "mainChar1" };
                                if (charNum == 0)
                                {
                                    BaseClass basechar = GuildManager.Instance.GetSpecialCharacter(namedCharacters[charNum]);

                                    text = text.Remove(index, tags2[i].Length);
                                    text = text.Insert(index, basechar.CharacterInfo.FirstName);
                                }
                                else if (charNum == 1)
                                {
                                    EventNpcData eventNpc = ScriptedDialogueSceneManager.Instance.GetGlobalNpc(namedCharacters[charNum]);

                                    text = text.Remove(index, tags2[i].Length);
                                    text = text.Insert(index, eventNpc.Name);
                                }
                            }
                            break;
                        case 3:
                            {
                                char num = text[index + tags1[i].Length];
                                int charNum = int.Parse(num.ToString());

                                string[] namedCharacters = new string[] { "mainAnt0", "mainAnt1", "mainAnt2", "mainAnt3" };
                                EventNpcData eventNpc = ScriptedDialogueSceneManager.Instance.GetGlobalNpc(namedCharacters[charNum]);

                                text = text.Remove(index, tags2[i].Length);
                                text = text.Insert(index, eventNpc.Name);
                            }
                            break;
                    }
                }
            }
        }
        return text;
    }

    /// <summary>
    /// Spawns an arrow at startPosition, aims it at position, and animates it there in a coroutine;
    /// the call returns at once, before the arrow arrives.
    /// </summary>
    public static void ShootArrowAtTargetAnimForCutscenes(Vector3 startPosition, Vector3 position, float speed = 1f)
    {
        GameObject arrow = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/Objects/ArrowProjectile.prefab"));
        arrow.transform.position = startPosition;
        // Mirrors the arrow on X; the extra 180 degrees added below works together with this flip
        // to face the sprite toward the target.
        arrow.transform.localScale = new Vector3(-1f, 1f, 1f);

        Vector3 diff = position - arrow.transform.position;
        // Atan2 of the offset gives the direction in degrees counter-clockwise from +x; for
        // example, a target at offset (1,1) gives 45.
        float angle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;

        Quaternion rotationTo = Quaternion.LookRotation(Vector3.forward);
        rotationTo *= Quaternion.Euler(0, 0, angle + 180);
        arrow.transform.localRotation = rotationTo;

        // Runs on SystemsManager because a static class cannot host a coroutine itself.
        SystemsManager.Instance.StartChildCoroutine(DoArrowAnim(position, arrow, speed));
    }
    /// <summary>
    /// Moves the arrow linearly from its current position to fireAtPosition, with the release sound
    /// at the start and the hit sound on arrival. The duration is distance / 1500 times speed, so a
    /// larger speed lengthens the flight: 750 units at speed 1 takes 0.5 seconds, and at speed 2 it
    /// takes 1 second.
    /// </summary>
    public static IEnumerator DoArrowAnim(Vector3 fireAtPosition, GameObject arrow, float speed)
    {
        FModSounds.Instance.PlayOneShot(FModEvents.ArrowReleased);

        var tween = new TinyTween.Vector3Tween();
        float dist = Vector3.Distance(fireAtPosition, arrow.transform.position);
        tween.Start(arrow.transform.position, fireAtPosition, (dist / 1500) * speed, TinyTween.ScaleFuncs.Linear);
        while (tween.State == TweenState.Running)
        {
            tween.Update(Time.deltaTime);
            arrow.transform.position = tween.CurrentValue;
            yield return null;
        }
        // Clears QuestAndDialogueLoader's WaitOnCharacterAttackAnimToFinish flag only after the
        // tween has finished, then plays the hit sound and destroys the arrow.
        QuestAndDialogueLoader.Instance.WaitOnCharacterAttackAnimToFinish = false;
        FModSounds.Instance.PlayOneShot(FModEvents.HitByArrow);
        GameObject.Destroy(arrow);
    }

    /// <summary>
    /// Euclidean distance in double precision; for example, (0,0) to (3,4) gives 5.
    /// </summary>
    public static double GetLengthOfLine(Vector2 start, Vector2 end)
    {
        return System.Math.Sqrt(System.Math.Pow(end.x - start.x, 2) + System.Math.Pow(end.y - start.y, 2));
    }

    /// <summary>
    /// Mathf.Round sends halves to the even neighbour, so 2.5 becomes 2 and 3.5 becomes 4.
    /// </summary>
    public static Vector3 RoundVectorToNearestWhole(Vector3 v)
    {
        return new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z));
    }

    /// <summary>
    /// Creates one of six named classes, initialises it and, when obj is given, attaches it to that
    /// stage object. id must exactly match a case label, and the match is case-sensitive. The new
    /// instance is returned whether or not it was attached.
    /// </summary>
    public static BaseClass AddCharacterToObject(BaseUnitStageObject obj, string id)
    {
        BaseClass enemy = null;
        switch (id)
        {
            case "Stormcaller":
                enemy = new Stormcaller();
                break;
            case "Pugilist":
                enemy = new Pugilist();
                break;
            case "Huntress":
                enemy = new Huntress();
                break;
            case "Valkyrie":
                enemy = new Valkyrie();
                break;
            case "Guardian":
                enemy = new Guardian();
                break;
            case "Pyrolancer":
                enemy = new Pyrolancer();
                break;
        }
        enemy.Init(false, "", "", -1);

        if (obj != null)
        {
            obj.SetCharacterClassObject(enemy);
        }

        return enemy;
    }

    /// <summary>
    /// Enemy factory keyed by EnemyIds; some ids create classes with different names, such as
    /// DeathLord creating NecromancerBoss. With initRightAway false, Init is left to the caller,
    /// and the enemy is attached to obj before it has been initialised.
    /// </summary>
    public static BaseEnemy AddEnemyToObject(BaseUnitStageObject obj, EnemyIds id, bool initRightAway = true)
    {
        BaseEnemy enemy = null;
        switch (id)
        {
            case EnemyIds.Skeleton:
                enemy = new SkeletonEnemy();
                break;
            case EnemyIds.SkeletonArcher:
                enemy = new SkeletonArcherEnemy();
                break;
            case EnemyIds.SkeletonBrute:
                enemy = new SkeletonBruteEnemy();
                break;
            case EnemyIds.SoulConjurer:
                enemy = new SoulConjurerEnemy();
                break;
            case EnemyIds.DeathLord:
                enemy = new NecromancerBoss();
                break;
            case EnemyIds.Necrocat:
                enemy = new NecrocatEnemy();
                break;
            case EnemyIds.Undead:
                enemy = new UndeadEnemy();
                break;
            case EnemyIds.BountyHunter:
                enemy = new BountyHunterEnemy();
                break;
            case EnemyIds.OutlawEnforcer:
                enemy = new OutlawEnforcer();
                break;
            case EnemyIds.OutlawScout:
                enemy = new OutlawScout();
                break;
            case EnemyIds.VanguardSoldier:
                enemy = new VanguardSoldier();
                break;
            case EnemyIds.Adventurer:
                enemy = new Adventurer();
                break;
            case EnemyIds.RisenGhoul:
                enemy = new RisenGhoul();
                break;
            case EnemyIds.RisenFamiliar:
                enemy = new RisenFamiliar();
                break;
            case EnemyIds.Anguished:
                enemy = new Anguished();
                break;
            case EnemyIds.OutlawMarksman:
                enemy = new OutlawMarksman();
                break;
            case EnemyIds.MercArcher:
                enemy = new MercArcher();
                break;
            case EnemyIds.Warlord:
                enemy = new Warlord();
                break;
            case EnemyIds.MercSwordsman:
                enemy = new MercSwordsman();
                break;
            case EnemyIds.Ritualist:
                enemy = new Ritualist();
                break;
            case EnemyIds.OutlawBackstabber:
                enemy = new OutlawBackstabber();
                break;
            case EnemyIds.OutlawChief:
                enemy = new OutlawChief();
                break;
            case EnemyIds.HouseCommander:
                enemy = new HouseCommander();
                break;
            case EnemyIds.Warhound:
                enemy = new Warhound();
                break;
            case EnemyIds.RisenGeneral:
                enemy = new RisenGeneral();
                break;
            case EnemyIds.AdultHoarwulf:
                enemy = new AdultHoarwulf();
                break;
            case EnemyIds.DireHoarwulf:
                enemy = new DireHoarwulf();
                break;
            case EnemyIds.RisenScourge:
                enemy = new RisenScourge();
                break;
            case EnemyIds.YoungHoarwulf:
                enemy = new YoungHoarwulf();
                break;
            case EnemyIds.AncientWealdere:
                enemy = new AncientWealdere();
                break;
            case EnemyIds.BuckWealdere:
                enemy = new BuckWealdere();
                break;
            case EnemyIds.DoeWealdere:
                enemy = new DoeWealdere();
                break;
            case EnemyIds.CharionBehemoth:
                enemy = new CharionBehemoth();
                break;
            case EnemyIds.MatureCharion:
                enemy = new MatureCharion();
                break;
            case EnemyIds.CharionBroodling:
                enemy = new CharionBroodling();
                break;
            case EnemyIds.OutlawBladedancer:
                enemy = new OutlawBladedancer();
                break;
            case EnemyIds.Assassin:
                enemy = new Assassin();
                break;
            case EnemyIds.SpectralWeeper:
                enemy = new SpectralWeeper();
                break;
            case EnemyIds.NullbeastDisrupter:
                enemy = new NullbeastDisrupter();
                break;
            case EnemyIds.NullbeastPrime:
                enemy = new NullbeastPrime();
                break;
            case EnemyIds.NullbeastStalker:
                enemy = new NullbeastStalker();
                break;
            case EnemyIds.BrightmaneCub:
                enemy = new BrightmaneCub();
                break;
            case EnemyIds.BrightmaneHunter:
                enemy = new BrightmaneHunter();
                break;
            case EnemyIds.BrightmaneKing:
                enemy = new BrightmaneKing();
                break;
            case EnemyIds.Dreadknight:
                enemy = new Dreadknight();
                break;
            case EnemyIds.BlightedHulk:
                enemy = new BlightedHulk();
                break;
            case EnemyIds.BlightedWretch:
                enemy = new BlightedWretch();
                break;
            case EnemyIds.Temptress:
                enemy = new Temptress();
                break;
            case EnemyIds.Tormentor:
                enemy = new Tormentor();
                break;
            case EnemyIds.Flayer:
                enemy = new Flayer();
                break;
            case EnemyIds.HouseBannerman:
                enemy = new HouseBannerman();
                break;
            case EnemyIds.HouseKnight:
                enemy = new HouseKnight();
                break;
            case EnemyIds.HouseSkirmisher:
                enemy = new HouseSkirmisher();
                break;
            case EnemyIds.SpectralReaper:
                enemy = new SpectralReaper();
                break;
            case EnemyIds.SpectralSoulpiercer:
                enemy = new SpectralSoulpiercer();
                break;
            case EnemyIds.HouseGrenadier:
                enemy = new HouseGrenadier();
                break;
        }

        if (initRightAway)
        {
            enemy.Init(false, "", "", -1);
        }

        if (obj != null)
        {
            obj.SetCharacterClassObject(enemy);
        }

        return enemy;
    }
    #region Date
    /// <summary>
    /// Formats an absolute day count on a calendar of four 30-day seasons per 120-day year, where
    /// day 0 is the 1st of the first season of year 0. For example, day 95 gives season 95/30 % 4 =
    /// 3, day 95 % 30 + 1 = 6 and year 0, so "6" + DAY_ENDING[5] + " of " + MONTH_NAMES[3] + ", 0".
    /// DAY_ENDING therefore needs 30 entries and MONTH_NAMES 4.
    /// </summary>
    public static string GetDateString(int currentDaySinceStartOfTime)
    {
        //0, 30, 60, 90
        //0-29 % 4
        int season = (currentDaySinceStartOfTime / 30) % 4;
        int day = currentDaySinceStartOfTime % 30 + 1;
        int year = currentDaySinceStartOfTime / 120;
        string month = WorldInfo.MONTH_NAMES[season];
        string dayString = day + WorldInfo.DAY_ENDING[day - 1];
        return dayString + " of " + month + ", " + year;
    }
    /// <summary>
    /// Numeric season/day/year form with the season counted from 1; day 95 gives "4/6/0".
    /// </summary>
    public static string GetDateSimpleString(int currentDaySinceStartOfTime)
    {
        //0, 30, 60, 90
        //0-29 % 4
        int season = ((currentDaySinceStartOfTime / 30) % 4) + 1;
        int day = (currentDaySinceStartOfTime % 30) + 1;
        int year = currentDaySinceStartOfTime / 120;
        return season + "/" + day + "/" + year;
    }

    /// <summary>
    /// Describes an elapsed day count as whole 120-day years plus the remaining days, leaving out
    /// the years part when it is zero. For example, curDate 400 and oldDate 150 differ by 250,
    /// giving "2 years, 10 days"; a difference of 121 gives "1 year, 1 day".
    /// </summary>
    public static string GetDateDifferenceString(int curDate, int oldDate)
    {
        string text = "";
        int diff = curDate - oldDate;
        // diff / 120 is already integer division, so FloorToInt receives a whole number and does
        // not change it.
        int years = Mathf.FloorToInt(diff / 120);
        int months = diff % 120;
        if (years > 1)
        {
            text = years + " years, ";
        }
        else if (years == 1)
        {
            text = years + " year, ";
        }
        if (months == 1)
        {
            text += months + " day";
        }
        else
        {
            text += months + " days";
        }
        return text;
    }
    #endregion
    /// <summary>
    /// Separating-axis test of a line segment against an axis-aligned box that returns false as
    /// soon as one axis separates them. The axes tested are world x, world y and the segment's
    /// normal. The normal test has a fixed slack of 1 in cross-product units, which counts slightly
    /// more near-misses as hits, less so for longer segments.
    /// </summary>
    public static bool CheckForAABBWithLine(Vector2 p1, Vector2 p2, Vector2 min, Vector2 max)
    {
        // half is half the segment vector and half2 the box half-extents; delta is the segment
        // midpoint minus the box centre, and delta2 holds the segment's half-extents on each axis.
        Vector2 half = (p2 - p1) * 0.5f;
        Vector2 half2 = (max - min) * 0.5f;
        //translate to origin
        Vector2 delta = p1 + half - (min + max) * 0.5f;
        Vector2 delta2 = new Vector2(Math.Abs(half.x), Math.Abs(half.y));

        float epsilon = 1f;

        // Example: segment (0,0)-(10,0) against box (4,2)-(6,4) gives half (5,0), half2 (1,1) and
        // delta (0,-3). The x test passes, but on y, 3 > 1 + 0, so there is no hit.
        if (Mathf.Abs(delta[0]) > half2[0] + delta2[0])
            return false;
        if (Mathf.Abs(delta[1]) > half2[1] + delta2[1])
            return false;
        // The cross product of half and delta is the midpoint's offset along the segment normal,
        // scaled by the half-length; the right side is the box's projected radius on that normal
        // at the same scale.
        if (Mathf.Abs(half[0] * delta[1] - half[1] * delta[0]) > half2[0] * delta2[1] + half2[1] * delta2[0] + epsilon)
            return false;
        return true;
    }


    #region IList extensions
    /// <summary>
    /// In-place Fisher-Yates shuffle; empty and single-element lists are left unchanged.
    /// </summary>
    public static void Shuffle<T>(this IList<T> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            T temp = list[i];
            // The int overload of Random.Range excludes its maximum, so randomIndex lies in [i,
            // Count - 1] and can be i itself, which an unbiased shuffle needs.
            int randomIndex = UnityEngine.Random.Range(i, list.Count);
            list[i] = list[randomIndex];
            list[randomIndex] = temp;
        }
    }
    #endregion
    /// <summary>
    /// Casts a ray from the game camera through the cursor position and returns the point along it
    /// at a distance equal to the camera's z coordinate.
    /// </summary>
    public static Vector3 GetMouseToWorldCoord()
    {
        Ray ray = CameraAnimManager.GetCamera().ScreenPointToRay(TioInputManager.Instance.CursorPosition);
        return ray.origin + ray.direction * CameraAnimManager.GetCamera().transform.position.z;
    }
    /// <summary>
    /// 1000 XP per level, starting at level 1: 0-999 is level 1 and 2500 is level 3.
    /// </summary>
    public static int GetCurrentLevelBasedOnXP(int xp)
    {
        return (xp / 1000) + 1;
    }

    /// <summary>
    /// Ten ResistType values count as magical; any value not listed here is treated as non-magical.
    /// </summary>
    public static bool IsMagicalDamageType(ResistType type)
    {
        return (type == ResistType.CHARM ||
            type == ResistType.DARK ||
            type == ResistType.FEAR ||
            type == ResistType.FIRE ||
            type == ResistType.FORCE ||
            type == ResistType.FREEZE ||
            type == ResistType.FROST ||
            type == ResistType.HOLY ||
            type == ResistType.LIGHTNING ||
            type == ResistType.EARTH);
    }

    /// <summary>
    /// Sets alpha to startVal at once, so the group shows that value during any delay, then tweens
    /// linearly to endVal over time seconds on SystemsManager.
    /// </summary>
    public static void FadeInOutCanvasGroup(CanvasGroup group, float time, float startVal, float endVal, float delay)
    {
        group.alpha = startVal;
        SystemsManager.Instance.StartChildCoroutine(_fader(group, time, startVal, endVal, delay));
    }

    private static IEnumerator _fader(CanvasGroup group, float time, float startVal, float endVal, float delay)
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }

        var tween = new TinyTween.FloatTween();
        tween.Start(startVal, endVal, time, TinyTween.ScaleFuncs.Linear);
        // Unity's overloaded null check stops the loop if the group is destroyed mid-fade, and the
        // final write below is guarded the same way.
        while (tween.State == TweenState.Running && group != null)
        {
            tween.Update(Time.deltaTime);
            group.alpha = tween.CurrentValue;
            yield return null;
        }

        if (group != null)
        {
            group.alpha = tween.CurrentValue;
        }
    }

    /// <summary>
    /// No-delay overload that returns the iterator from the four-argument version; the caller still
    /// has to start it as a coroutine.
    /// </summary>
    public static IEnumerator ShowHide(bool show, CanvasGroup group, float speed = 1f)
    {
        return ShowHide(show, group, speed, 0);
    }
    /// <summary>
    /// Alpha changes by 3 per second, so a full fade between 0 and 1 takes about a third of a
    /// second. The final assignment snaps to exactly 1 or 0, because the last step usually
    /// overshoots.
    /// </summary>
    public static IEnumerator ShowHide(bool show, CanvasGroup group, float speed, float delay)
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        if (show)
        {
            // group must stay alive while this runs; unlike _fader, there is no null check here.
            while (group.alpha < 1)
            {
                group.alpha += (3 * Time.deltaTime);
                yield return null;
            }

            group.alpha = 1;
        }
        else
        {
            while (group.alpha > 0)
            {
                group.alpha -= (3 * Time.deltaTime);
                yield return null;
            }
            group.alpha = 0;
        }
    }

    /// <summary>
    /// Reads a render texture into a new Texture2D by making it the active render texture;
    /// RenderTexture.active is left pointing at rTex afterwards.
    /// </summary>
    static public Texture2D getTexture2DFromRenderTexture(RenderTexture rTex)
    {
        Texture2D txt2D = new Texture2D(rTex.width, rTex.height);
        RenderTexture.active = rTex;
        txt2D.ReadPixels(new Rect(0, 0, rTex.width, rTex.height), 0, 0);
        txt2D.Apply();
        return txt2D;
    }

    /// <summary>
    /// Picks a uniformly random point in the collider's world-space bounding box with z set to 0;
    /// for a rotated collider, that box can be larger than the collider.
    /// </summary>
    public static Vector3 GetPointInCollider(BoxCollider2D area)
    {
        Bounds areaBounds = area.bounds;
        Vector3 pos = areaBounds.center;
        float extendedX = UnityEngine.Random.Range(pos.x - areaBounds.extents.x, pos.x + areaBounds.extents.x);
        float extendedY = UnityEngine.Random.Range(pos.y - areaBounds.extents.y, pos.y + areaBounds.extents.y);
        return new Vector3(extendedX, extendedY, 0);
    }

    /// <summary>
    /// Snaps a length to the pixel grid of an orthographic camera and returns it in whole Unity
    /// units. Pixels per unit are Screen.height / (2 * orthographicSize), which is 108 for a
    /// 1080-pixel screen and size 5. So 0.51 units becomes 55.08 pixels, rounds to 55, converts
    /// back to about 0.509 units, and RoundToInt returns 1.
    /// </summary>
    public static int RoundToNearestPixel(float unityUnits, Camera viewingCamera)
    {
        float valueInPixels = unityUnits * (Screen.height / (viewingCamera.orthographicSize * 2));
        valueInPixels = Mathf.Round(valueInPixels);
        float roundedValueInUnityUnits = valueInPixels * ((viewingCamera.orthographicSize * 2) / Screen.height);
        return RoundToInt(roundedValueInUnityUnits);
    }

    /// <summary>
    /// Finds a path across a tile grid, stepping only onto non-null tiles whose occupied flag is
    /// set, so the goal must be such a tile as well. It runs the greedy search from each qualifying
    /// neighbour of the start, keeps the shortest non-empty result and puts the start tile in
    /// front. Coordinates are truncated to ints. The result is empty when start equals goal or no
    /// neighbour qualifies; if every search fails, it holds only the start tile.
    /// </summary>
    public static List<TileObject> Pathfind(TileObject[,] grid, Vector2 startingPoint, Vector2 goal)
    {
        if (startingPoint != goal)
        {
            List<List<TileObject>> paths = new List<List<TileObject>>();
            //Left
            if (startingPoint.x + 1 < grid.GetLength(0) && grid[(int)startingPoint.x + 1, (int)startingPoint.y] != null && grid[(int)startingPoint.x + 1, (int)startingPoint.y].occupied)
            {
                var toi = grid[(int)startingPoint.x + 1, (int)startingPoint.y];
                List<TileObject> left = _pathFind(grid, new Vector2(toi.x, toi.y), goal);
                paths.Add(left);
            }
            //Right
            if (startingPoint.x - 1 >= 0 && grid[(int)startingPoint.x - 1, (int)startingPoint.y] != null && grid[(int)startingPoint.x - 1, (int)startingPoint.y].occupied)
            {
                var toi = grid[(int)startingPoint.x - 1, (int)startingPoint.y];
                List<TileObject> right = _pathFind(grid, new Vector2(toi.x, toi.y), goal);
                paths.Add(right);
            }
            //Up
            if (startingPoint.y + 1 < grid.GetLength(1) && grid[(int)startingPoint.x, (int)startingPoint.y + 1] != null && grid[(int)startingPoint.x, (int)startingPoint.y + 1].occupied)
            {
                var toi = grid[(int)startingPoint.x, (int)startingPoint.y + 1];
                List<TileObject> up = _pathFind(grid, new Vector2(toi.x, toi.y), goal);
                paths.Add(up);
            }
            //Down
            if (startingPoint.y - 1 >= 0 && grid[(int)startingPoint.x, (int)startingPoint.y - 1] != null && grid[(int)startingPoint.x, (int)startingPoint.y - 1].occupied)
            {
                var toi = grid[(int)startingPoint.x, (int)startingPoint.y - 1];
                List<TileObject> down = _pathFind(grid, new Vector2(toi.x, toi.y), goal);
                paths.Add(down);
            }
            if (paths.Count > 0)
            {
                List<TileObject> shortestPath = paths[0];
                for (int i = 1; i < paths.Count; ++i)
                {
                    // Ties keep the earlier candidate in the order x+1, x-1, y+1, y-1, and an
                    // empty list, meaning no route from that neighbour, never replaces a non-empty
                    // one.
                    if (paths[i].Count > 0 && (shortestPath.Count == 0 || paths[i].Count < shortestPath.Count))
                    {
                        shortestPath = paths[i];
                    }
                }
                shortestPath.Insert(0, grid[(int)startingPoint.x, (int)startingPoint.y]);
                return shortestPath;
            }
        }
        return new List<TileObject>();
    }
    /// <summary>
    /// Greedy depth-first search in which openList is a stack that is also the current path. Each
    /// step moves to the unvisited qualifying neighbour closest to the goal in straight-line
    /// distance. A dead end pops the top tile into closeList and resumes from the tile below it.
    /// The path found is therefore not necessarily the shortest.
    /// </summary>
    static private List<TileObject> _pathFind(TileObject[,] grid, Vector2 startingPoint, Vector2 goal)
    {
        List<TileObject> openList = new List<TileObject>();
        List<TileObject> closeList = new List<TileObject>();
        openList.Add(grid[(int)startingPoint.x, (int)startingPoint.y]);
        while (openList.Count > 0)
        {
            TileObject lastPath = openList[openList.Count - 1];
            if (lastPath.x == goal.x && lastPath.y == goal.y)
            {
                break;
            }
            // Slots 0-3 hold the x+1, x-1, y+1 and y-1 neighbours; a slot stays null when that
            // cell is off the grid, null or not occupied.
            TileObject[] neighbours = new TileObject[4];
            if (lastPath.x + 1 < grid.GetLength(0) && grid[lastPath.x + 1, lastPath.y] != null && grid[lastPath.x + 1, lastPath.y].occupied)
            {
                neighbours[0] = grid[lastPath.x + 1, lastPath.y];
            }
            if (lastPath.x - 1 >= 0 && grid[lastPath.x - 1, lastPath.y] != null && grid[lastPath.x - 1, lastPath.y].occupied)
            {
                neighbours[1] = grid[lastPath.x - 1, lastPath.y];
            }
            if (lastPath.y + 1 < grid.GetLength(1) && grid[lastPath.x, lastPath.y + 1] != null && grid[lastPath.x, lastPath.y + 1].occupied)
            {
                neighbours[2] = grid[lastPath.x, lastPath.y + 1];
            }
            if (lastPath.y - 1 >= 0 && grid[lastPath.x, lastPath.y - 1] != null && grid[lastPath.x, lastPath.y - 1].occupied)
            {
                neighbours[3] = grid[lastPath.x, lastPath.y - 1];
            }

            float min = 99999f;
            TileObject next = null;
            for (int i = 0; i < neighbours.Length; ++i)
            {
                // Tiles already on the current path or already known to be dead ends are skipped,
                // which keeps the walk from cycling; the strict < lets the first neighbour win a
                // distance tie.
                if (neighbours[i] != null && !closeList.Contains(neighbours[i]) && !openList.Contains(neighbours[i]))
                {
                    float newDist = Vector2.Distance(new Vector2(neighbours[i].x, neighbours[i].y), goal);
                    if (newDist < min)
                    {
                        min = newDist;
                        next = neighbours[i];
                    }
                }
            }
            if (next != null)
            {
                openList.Add(next);
            }
            else //Backtrack
            {
                closeList.Add(openList[openList.Count - 1]);
                openList.RemoveAt(openList.Count - 1);
            }
        }
        // When the loop broke on the goal, this is the path from start to goal inclusive; when the
        // stack ran out, it is empty.
        return openList;
    }

    /// <summary>
    /// Given a transform position AND a canvas, we want to know the anchored position of that transform position within the canvas
    /// So basically we want to know where to place a UI element if we only know one element's world position, and the other element's canvas
    /// </summary>
    public static Vector3 GetScreenPositionForUI(Transform transform, RectTransform canvas, Camera cam)
    {
        return GetScreenPositionForUI(transform.position, canvas, cam);
    }

    /// <summary>
    /// Projects the world point with the game camera's WorldToScreenPoint and subtracts the canvas
    /// width and height scaled by CameraAnimManager's zoom level; the result's z is 0. For example,
    /// a screen x of 1200, a canvas width of 1920 and a zoom of 0.5 give 1200 - 960 = 240.
    /// </summary>
    public static Vector3 GetScreenPositionForUI(Vector3 transformPos, RectTransform canvas, Camera cam)
    {

        var CanvasRect = canvas.sizeDelta.x;
        var CanvasRect2 = canvas.sizeDelta.y;

        var ViewportPosition = CameraAnimManager.GetCamera().WorldToScreenPoint(transformPos).x;
        var ViewportPosition2 = CameraAnimManager.GetCamera().WorldToScreenPoint(transformPos).y;
        return new Vector3((ViewportPosition - (CanvasRect * CameraAnimManager.Instance.CameraZoomLevel)), (ViewportPosition2 - (CanvasRect2 * CameraAnimManager.Instance.CameraZoomLevel)));
    }

    /// <summary>
    /// Given a world position and a canvas rect; find use screen position approperiate for the canvas.
    /// This should be used for adding a UI element to a UI layer canvas so the position comes out the same
    /// as if screenposition was used in the UI layer. This solves problems that arise when you try using
    /// camera.WorldToScreenPoint but the camera transform or rotation is not aligned with screen X, Y and with Z facing out.
    /// 
    /// Example of use: 
    /// // This offsets the label to be slightly above my object so it dose not block the view.
    /// screenPoint = Camera.WorldToScreenPoint(worldPos + new Vector3(0, 1f, 0));
    /// screenPoint = GetScreenPosFromWorldPosWithCanvas(screenPoint, MyUiLayerRt);
    /// UiLabel.GetComponent<RectTransform>().position = screenPoint;
    /// </summary>
    /// 
    public static Vector3 GetScreenPosFromWorldPosWithCanvas(Vector3 worldPos, RectTransform CanvasRT, bool adjustForScreenOffset = true)
    {
        //Point in viewportSpace is (0,0) for lower left, (1,1) for top right, anything outside this range is not shown
        Vector2 viewportPosition = Camera.main.WorldToViewportPoint(worldPos);

        // Canvas is set to Screen Space Camera so stretch the vieport to a world plane using the canvas height and width
        float sizeY = CanvasRT.rect.height;
        // The projection above uses Camera.main rather than CameraAnimManager's camera. Scaling
        // the 0..1 viewport position by the canvas rect size maps viewport (0.5, 0.5) on a
        // 1920x1080 canvas to (960, 540).
        float sizeX = CanvasRT.rect.width;
        Vector2 newPosition = new Vector2(viewportPosition.x * sizeX, viewportPosition.y * sizeY);

        // The newPosition is now relative to the bottom left of the canvas, but in local space the 0,0 is at the center of the canvas:
        Vector2 canvasOrigin = Vector2.zero;
        if (adjustForScreenOffset)
        {
            // Shifting by half the size moves the origin to the canvas centre, so that same point
            // becomes (0, 0); with adjustForScreenOffset false, coordinates stay relative to the
            // bottom-left corner.
            canvasOrigin = newPosition + new Vector2(-sizeX / 2f, -sizeY / 2f);
        }
        else
        {
            canvasOrigin = newPosition;
        }

        // the 3d object can be seen floating above the usual position when the camera is on an is an isometric view because we are using the height of
        // the world object to position the UI, forcing the WorldToViewportPoint to compute as though the object is at a Z closer to the camera.
        // a quick way to get close to the correct position for the UI, is to round the position to whole numbers.
        canvasOrigin = new Vector2((Mathf.Round(canvasOrigin.x)), (Mathf.Round(canvasOrigin.y)));
        return canvasOrigin;
    }
    /// <summary>
    /// Screen-pixel position of a world point as seen by the game camera; z is the point's distance
    /// in front of the camera in world units.
    /// </summary>
    public static Vector3 GetScreenPositionFromWorldPosition(Vector3 worldPos)
    {
        return CameraAnimManager.GetCamera().WorldToScreenPoint(worldPos);
    }

    /// <summary>
    /// Searches every loaded assembly for a type by full name, namespace included, or by simple
    /// name, using ordinal comparison that can ignore case. It returns the first match in
    /// enumeration order, or null, and returns null at once for a null or empty name. Types in
    /// different namespaces can share a simple name; in that case, whichever is found first wins.
    /// </summary>
    public static System.Type FindType(string typeName, bool useFullName = false, bool ignoreCase = false)
    {
        if (string.IsNullOrEmpty(typeName))
        {
            return null;
        }

        var compare = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
        if (useFullName)
        {
            foreach (var assembly in System.AppDomain.CurrentDomain.GetAssemblies())
            {
                foreach (var type in assembly.GetTypes())
                {
                    if (string.Equals(type.FullName, typeName, compare))
                        return type;
                }
            }
        }
        else
        {
            foreach (var assembly in System.AppDomain.CurrentDomain.GetAssemblies())
            {
                foreach (var type in assembly.GetTypes())
                {
                    if (string.Equals(type.Name, typeName, compare))
                        return type;
                }
            }
        }

        return null;
    }
    /// <summary>
    /// Yields the text between each start and end marker, both matched literally. The lazy group
    /// stops at the first end after each start, and '.' does not cross line breaks. For example,
    /// "a[x]b[yy]" with "[" and "]" yields "x" and then "yy". Matching runs only when the result is
    /// enumerated.
    /// </summary>
    static public IEnumerable<string> GetSubStrings(string input, string start, string end)
    {
        Regex r = new Regex(Regex.Escape(start) + "(.*?)" + Regex.Escape(end));
        MatchCollection matches = r.Matches(input);
        foreach (Match match in matches)
            yield return match.Groups[1].Value;
    }
    /// <summary>
    /// Removes every shortest span from begin to end, both delimiters included; for example,
    /// "a(b)c(d)e" with '(' and ')' gives "ace". Each delimiter gets a backslash prefix in the
    /// pattern. That makes punctuation literal but gives letters and digits special regex meanings,
    /// so pass punctuation characters.
    /// </summary>
    static public string RemoveBetween(string s, char begin, char end)
    {
        Regex regex = new Regex(string.Format("\\{0}.*?\\{1}", begin, end));
        return regex.Replace(s, string.Empty);
    }
}
