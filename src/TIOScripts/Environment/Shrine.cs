/*
 * Turns JSON shrine records into ShrineDataObject instances and saves or loads them through ES2.
 * The constructor splits the comma-separated tags and parses the enum names. It also splits each
 * option string on '|' into text, effect, variable, an optional amount and an optional extra
 * field. SaveData and LoadData use one fixed field order, with the option count written ahead of
 * the option records, so the two must stay in step. getCopy is shallow, so copies share the tag
 * and option lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class ShrineDataJson
{
    public string ID;
    public string Visual;
    public string Tags;
    public string Name;
    public string Text;
    public string Type;
    public string SacrificeType;
    public string WrongSacrificeMsg;
    /// <summary>
    /// Each entry has the form "text|effect|variable", optionally followed by "|amount" and then
    /// "|other".
    /// </summary>
    public string[] Options;
}

public class ShrineDataObject
{
    public ShrineTypeEnum ShrineType { get; private set; }

    public ShrineSacrificeTypeEnum SacrificeType { get; private set; }

    /// <summary>
    /// The only publicly writable flag, and it is saved and loaded with the rest of the shrine.
    /// </summary>
    public bool ShrineCompleted = false;

    public string ShrineName { get; private set; }

    public string ShrineText { get; private set; }

    public string ShrineId { get; private set; }

    public string Visual { get; private set; }

    public string WrongSacrificeMsg { get; private set; }

    public List<string> ShrineTags = new List<string>();

    public List<ShrineOption> ShrineOptions = new List<ShrineOption>();

    //------------------------------------------------------------

    public ShrineDataObject() { }

    public ShrineDataObject(ShrineDataJson data)
    {
        this.ShrineName = data.Name;
        this.ShrineText = data.Text;
        this.ShrineId = data.ID;
        this.Visual = data.Visual;
        this.WrongSacrificeMsg = data.WrongSacrificeMsg;

        // Only the empty string is tested, so Tags must not be null. Splitting "a,b" gives "a" and
        // "b", with spaces left untrimmed.
        if (data.Tags != "")
        {
            this.ShrineTags = data.Tags.Split(',').ToList();
        }

        this.ShrineType = Utility.GetEnumFromString<ShrineTypeEnum>(data.Type);
        // A missing or empty SacrificeType falls back to None, while Type is always parsed.
        this.SacrificeType = string.IsNullOrEmpty(data.SacrificeType)
            ? ShrineSacrificeTypeEnum.None
            : Utility.GetEnumFromString<ShrineSacrificeTypeEnum>(data.SacrificeType);

        // Options must not be null.
        for(int i = 0; i < data.Options.Length; ++i)
        {
            // "A|B|C" gives Text "A" after tag replacement, Effect parsed from "B", Variable "C",
            // RequirementAmount 0 and Other "". "A|B|C||D" keeps amount 0 and sets Other to "D".
            // Fewer than three parts throws on the index, and a non-numeric amount makes int.Parse
            // throw.
            string[] options = data.Options[i].Split('|');

            ShrineOption newOption = new ShrineOption();
            newOption.Text = Utility.ReplaceTags(options[0]);
            newOption.Effect = Utility.GetEnumFromString<ShrineEffectEnum>(options[1]);
            newOption.Variable = options[2];
            newOption.RequirementAmount = options.Length > 3 && options[3] != "" ? int.Parse(options[3]) : 0;
            newOption.Other = options.Length > 4 ? options[4] : "";

            this.ShrineOptions.Add(newOption);
        }
    }

    public ShrineDataObject getCopy()
    {
        // A shallow copy: ShrineTags, ShrineOptions and the ShrineOption objects are shared with
        // the original, and only the value fields are copied.
        return (ShrineDataObject)this.MemberwiseClone();
    }

    //------------------------------------------------------------

    public void SaveData(ES2Writer writer)
    {
        // LoadData reads in exactly this order; adding or moving a field needs the same change
        // there.
        writer.Write<ShrineTypeEnum>(this.ShrineType);
        writer.Write<ShrineSacrificeTypeEnum>(this.SacrificeType);
        writer.Write<string>(this.ShrineName);
        writer.Write<string>(this.ShrineText);
        writer.Write<string>(this.ShrineId);
        writer.Write<string>(this.Visual);
        writer.Write<string>(this.WrongSacrificeMsg);
        writer.Write<string>(this.ShrineTags);
        writer.Write<bool>(this.ShrineCompleted);

        // The count comes first so LoadData knows how many five-field option records follow.
        writer.Write<int>(this.ShrineOptions.Count);
        for (int i = 0; i < this.ShrineOptions.Count; ++i)
        {
            writer.Write<string>(this.ShrineOptions[i].Text);
            writer.Write<ShrineEffectEnum>(this.ShrineOptions[i].Effect);
            writer.Write<string>(this.ShrineOptions[i].Variable);
            writer.Write<int>(this.ShrineOptions[i].RequirementAmount);
            writer.Write<string>(this.ShrineOptions[i].Other);
        }
    }

    public void LoadData(ES2Reader reader)
    {
        this.ShrineType = reader.Read<ShrineTypeEnum>();
        this.SacrificeType = reader.Read<ShrineSacrificeTypeEnum>();
        this.ShrineName = reader.Read<string>();
        this.ShrineText = reader.Read<string>();
        this.ShrineId = reader.Read<string>();
        this.Visual = reader.Read<string>();
        this.WrongSacrificeMsg = reader.Read<string>();
        this.ShrineTags = reader.ReadList<string>();
        this.ShrineCompleted = reader.Read<bool>();

        int optionCount = reader.Read<int>();
        // A fresh list makes loading replace the options rather than append to them.
        this.ShrineOptions = new List<ShrineOption>();
        for (int i = 0; i < optionCount; ++i)
        {
            ShrineOption loadedOption = new ShrineOption();
            loadedOption.Text = reader.Read<string>();
            loadedOption.Effect = reader.Read<ShrineEffectEnum>();
            loadedOption.Variable = reader.Read<string>();
            loadedOption.RequirementAmount = reader.Read<int>();
            loadedOption.Other = reader.Read<string>();

            this.ShrineOptions.Add(loadedOption);
        }
    }

    //------------------------------------------------------------

    public class ShrineOption
    {
        public string Text;
        public ShrineEffectEnum Effect;
        public string Variable;
        /// <summary>
        /// 0 when the option string has no amount or an empty one.
        /// </summary>
        public int RequirementAmount;
        /// <summary>
        /// "" when the option string has no fifth part.
        /// </summary>
        public string Other;
    }
}
