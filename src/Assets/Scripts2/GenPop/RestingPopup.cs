using I2.Loc;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;


/// <summary>
/// Popup for choosing how many days to rest at the Inn, or to camp on the overworld. It keeps
/// FinalCost in step with the selected day count.
/// </summary>
public class RestingPopup : GenPop
{
    public TextSelector DaysToWaitSelector;							// Where to select how many days to wait
    public TextMeshProUGUI mLowerText;
    public TextMeshProUGUI mExtraText;
    public TextMeshProUGUI mLeftText;
    public TextMeshProUGUI mRightText;

    public int	CostPerDay;										// This cost will vary, but I'd like to set it myself

    private int FinalCost = 0;									// Final cost can vary from when entering the Inn and when Resting
    private bool OverworldMode;

    // This is the amount of days you want to wait at the inn to recover fatigue
    public int GetDaysToRest()
    { return DaysToWaitSelector.GetIndex() + 1; }

    /// <summary>
    /// Closing through the generic popup path shuts this popup down.
    /// </summary>
    protected override void GenericShutdownCallback()
    {
        Shutdown();
    }

    /// <summary>
    /// Each enable restores the full one-to-ten day list and drops back to one day.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();

        // Initialize the range of days in the scroll text
        DaysToWaitSelector.SetTextList(new List<String>() { "1 Day", "2 Days", "3 Days", "4 Days", "5 Days", "6 Days", "7 Days", "8 Days", "9 Days", "10 Days" }, UpdateCost, UpdateCost);

        // Default to one day to be conservative, and correctly initializes the cost
        DaysToWaitSelector.SetIndex(0);
    }

    // Update the day and cost text to reflect the days selected, characters with fatigue, and fatigue recovery
    void UpdateCost(int index)
    {
        if (!OverworldMode)
        {
            string LeftText = "\n\n" + "Characters With Fatigue";
            string characters = "";		// I "chose" the left and right to be as short as possible
            string days = "";
            int charactersWithFatigue = 0;
            int mostFatigued = 0;
            // The selector is zero-based, so index 0 means one day of rest.
            int daysToRest = DaysToWaitSelector.GetIndex() + 1;
            int fatigueRecovery = GuildManager.Instance.Upgrades.GetInnRestFatigueReuductionAmount();
            FinalCost = 0;
            int fatigueUncovered = 0;
            IList<BaseClass> roster = GuildManager.Instance.GetRoster(true);
            for (int i = 0; i < roster.Count; ++i)
            {
                BaseClass guildMember = roster[i];

                if (guildMember.FatigueDays <= 0)
                {
                    continue;
                }

                charactersWithFatigue++;

                if (guildMember.FatigueDays > mostFatigued)
                {
                    mostFatigued = guildMember.FatigueDays;
                }

                // Character Name
                characters += guildMember.CharacterInfo.FirstName + " : ";

                // Days
                days += Utility.CalendarIcon + guildMember.FatigueDays;

                if (i + 1 < roster.Count)
                {
                    characters += "\n";
                    days += "\n";
                }

                if( fatigueRecovery != 0 )
                    fatigueUncovered += daysToRest;
            }
            // Example: 3 days, 2 fatigued characters, a recovery of 2 gives (3 * 2 * 2) / 2 = 6.
            // The shown cost is then CostPerDay * 6.
            FinalCost = Utility.RoundToInt(((daysToRest * 2f) * charactersWithFatigue) / fatigueRecovery);

            if (fatigueUncovered == 0)
            {
                LeftText += "\n" + "None";
            }

            mText.SetText( "Choose how many days to rest at the Inn." );
            mLeftText.SetText(characters);
            mRightText.SetText(days);
            mExtraText.SetText( "Fatigue Recovery: " + Utility.CalendarIcon + " " + (fatigueRecovery * daysToRest) );

            // fatigueUncovered stays zero when no roster member has fatigue or when the recovery
            // amount is zero. In that case the player is told and the popup closes.
            if ( fatigueUncovered <= 0  )
			{
                GenPop popup = PopupManager.Instance.SpawnSimpleGenPop( "Attention", "You have no characters with fatigue in need of rest.", true );
				popup.AddOkButton();
				popup.Show( true );
				OnCloseBtn();
			}

			// Fill appropriate days to rest amounts
			List< string > OptionStrings = new List<string>();
			// Options stop at the first day count whose total recovery covers the most fatigued
			// character, and never go past 10. Example: a recovery of 2 with a worst fatigue of 5
			// gives 1 to 3 days, since 3 * 2 = 6 >= 5.
			for (int i = 1; i <= 10; ++i)
			{
                OptionStrings.Add( I2.Loc.LocalizationManager.GetTranslation( "tio_DaysX", i.ToString(), true, 0, true, false, null, null ) );

				if (i * fatigueRecovery >= mostFatigued)
					break;

			}

			// The index is read before the list is replaced and applied again after it, so the
			// player's choice carries over to the trimmed list.
			int prevIndex = DaysToWaitSelector.GetIndex();
			DaysToWaitSelector.SetTextList( OptionStrings, UpdateCost, UpdateCost );
			DaysToWaitSelector.SetIndex( prevIndex );

            mLowerText.SetText( "Cost: " + (CostPerDay * FinalCost).ToString() + " " + Utility.CoinAbbrev );
        }
        else
        {
            // Camping costs CostPerDay for each selected day, with no fatigue factor.
            mLowerText.SetText( "Cost: " + (CostPerDay * (index + 1)).ToString() + " " + Utility.CoinAbbrev );
        }

		// Forces the canvas to rebuild so the new text sizes apply this frame.
		Canvas.ForceUpdateCanvases();
    }

	// Fatigue you want to recover while at the Inn
	public int GetFatigueToRest()
    {
        // Total fatigue recovered is the recovery per day times the selected day count.
        return (GuildManager.Instance.Upgrades.GetInnRestFatigueReuductionAmount() * (DaysToWaitSelector.GetIndex() + 1));
    }

	// How much you'll really have to pay
	public int GetFinalCost()
    {
        // Cost is calculated from Updating the cost
        return FinalCost * CostPerDay;
    }

    public void SetText(bool overworldMode, PopupManager.PopupButtonCallback confirmCB, int costPerDay)
    {
        // OverworldMode is stored first because UpdateCost, called below, branches on it.
        OverworldMode = overworldMode;

        // If camping, some things are different
        if (overworldMode)
        {
            CostPerDay = 0;
            mHeader.SetText( "Camp" );
            mText.SetText( "Choose how many days to make camp and rest." );
            mLeftText.SetText("");
            mRightText.SetText("");
            mExtraText.SetText("");
        }
        else
        {
            mHeader.SetText( "Rest" );
        }

        // In both modes, the caller's cost per day replaces any value set in the Inspector.
        CostPerDay = costPerDay;
        // Fills the texts and FinalCost for the current selection before the popup shows.
        UpdateCost(DaysToWaitSelector.GetIndex());

        AddCancelButton();
        AddButton( I2.Loc.ScriptLocalization.tio_Confirm, confirmCB );
        
    }

    public override void Show(bool allowEscapeToExit)
    {
        AllowEscapeToCancel = allowEscapeToExit;

        mText.ForceMeshUpdate();

        // Moving Cancel to the last sibling places it after the Confirm button added in SetText.
        if (CancelButton != null)
            CancelButton.transform.SetSiblingIndex(CancelButton.transform.parent.childCount - 1);

        // The close X is shown only when escape is allowed or a Cancel button exists.
        if (CloseXButton != null)
        {
            CloseXButton.SetActive(AllowEscapeToCancel || CancelButton != null);
        }
    }
}
