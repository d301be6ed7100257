/*
 * Holds a codex entry's fixed text plus a dated history of extra text. GetText joins the fixed
 * text with either the latest dated entry or a chosen one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class DynamicCodexEntryDetails
{
    public string DateOfEntry;
    public string Text;
}

public class TextLinkInfoDetails
{
    public string PhraseToLink { get; private set; }
    public string StaticText { get; private set; }

    private List<DynamicCodexEntryDetails> DynamicText = new List<DynamicCodexEntryDetails>();

    public TextLinkInfoDetails(string phrase, string staticText, string dynamicText, string date)
    {
        DynamicCodexEntryDetails entry = new DynamicCodexEntryDetails();
        // The constructor always stores one entry, even when the dynamic text is empty, and an
        // empty date becomes Default.
        if(date == "")
        {
            date = "Default";
        }

        entry.DateOfEntry = date;
        entry.Text = dynamicText;
        DynamicText.Add(entry);

        PhraseToLink = phrase;
        StaticText = staticText;
    }

    public System.Collections.Generic.IList<DynamicCodexEntryDetails> GetEntryUpdates()
    {
        return DynamicText.AsReadOnly();
    }

    public void AddDynamicText(string txt)
    {
        AddDynamicText(txt, WorldInfo.Instance.GetDateStringSimple());
    }

    public void AddDynamicText(string txt, string date)
    {
        // Only a repeat of the newest entry's text is skipped, so older duplicates can be added
        // again.
        if(DynamicText.Count > 0 
            && DynamicText[DynamicText.Count - 1].Text == txt)
        {
            return;
        }

        DynamicCodexEntryDetails entry = new DynamicCodexEntryDetails();
        entry.DateOfEntry = date;
        entry.Text = txt;
        DynamicText.Add(entry);
    }

    public string GetText()
    {
        return GetText("");
    }

    /// <summary>
    /// Uses the newest entry unless the date matches an entry, in which case the first match wins.
    /// For example, with entries Default:A and Day 3:B, an empty or unknown date gives the static
    /// text plus B, and Default gives the static text plus A.
    /// </summary>
    public string GetText(string date)
    {
        int index = DynamicText.Count - 1;
        if (date != "" && DynamicText.Count > 0)
        {
            int found = DynamicText.FindIndex(d => d.DateOfEntry == date);
            if (found != -1)
            {
                index = found;
            }
        }

        if (DynamicText.Count > 0)
        {
            return StaticText + " " + DynamicText[index].Text;
        }

        return StaticText;
    }
}
