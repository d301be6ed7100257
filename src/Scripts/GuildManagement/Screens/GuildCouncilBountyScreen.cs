/*
 * Lists the player's current bounties in a scroll view and lets the player bribe their creators to
 * remove them. Each row decides in SetBounty whether its bounty can be paid off. Selecting a
 * payable row opens a confirmation, which pays the bounty through the bounties manager and then
 * rebuilds the list. The list is built on enable and torn down on disable, and each input goes to
 * the scroll rect before Confirm and Cancel are handled here.
 */
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Row for one bounty; CanPayOff starts true and SetBounty may clear it.
/// </summary>
public class GuildCouncilBountRowItem : GridListItem
{
    public BountyAgainstPlayer Bounty;
    [SerializeField] private TextMeshProUGUI CreatorText;
    [SerializeField] private TextMeshProUGUI AmountText;

    public void SetBounty(BountyAgainstPlayer bounty)
    {
        Bounty = bounty;
        CreatorText.SetText(bounty.BountyCreator + " " + bounty.Severity);

        // There are three cases. A bounty less than 30 days old is not yet payable (for example,
        // one created on day 100 and seen on day 120). An older bounty whose severity is within
        // the guild's payoff level shows twice its bribe amount. Any more severe bounty cannot be
        // bribed.
        if (WorldInfo.Instance.CurrentDaySinceStartOfTime - bounty.CreationDate < 30)
        {
            AmountText.SetText("Emissary is looking into details");
            CanPayOff = false;
        }
        else if (bounty.Severity <= GuildManager.Instance.Upgrades.GetBountyPayoffLevel())
        {
            AmountText.SetText((bounty.GetBribeAmount()*2)+Utility.CoinAbbrev);
        }
        else
        {
            AmountText.SetText("Unable to bribe.");
            CanPayOff = false;
        }

        
    }

    public bool CanPayOff = true;
}
public class GuildCouncilBountyScreen : InputHandlerBase
{
    [SerializeField] private TioScrollRect Tsr;
    [SerializeField] private GameObject ListItemPrefab;

    [SerializeField] private TextMeshProUGUI Header;
    [SerializeField] private TextMeshProUGUI Description;
    
    public GuildManagementCouncil Screen;
    private FactionRowItem CurItem;
    public void Awake()
    {
        Header.SetText(ScriptLocalization.tio_GuildReputationHeader);
        // Focus changes in the scroll rect refresh the description panel.
        Tsr.FocusChangeCallback = UpdateDescription;
    }

    public override void OnEnable()
    {
        base.OnEnable();
        Inputs.Add(TioInputManager.Instance.RegisterInput("MoveAlt", HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("Confirm", HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("Cancel", HandleInput, this));

        HasSoloFocus = true;
        TioInputManager.Instance.SetReticleVisible(false);
        // Rebuilt on every enable, so the list matches the bounties manager each time the screen
        // opens.
        BuildList();

        Hints = new List<HintObject>();
        Hints.Add(new HintObject("MoveAlt", "Navigate"));
        Hints.Add(new HintObject("Cancel", "Close"));
        
        
        UpdateHints();
    }
    
    /// <summary>
    /// Rows with CanPayOff false ignore selection. The confirmation quotes GetPayoffAmount, and
    /// confirming pays the bounty and rebuilds the list from the manager's current bounties.
    /// </summary>
    public void SelectCallback(GridListItem item)
    {
        var row = item as GuildCouncilBountRowItem;
        if (!row.CanPayOff)
        {
            return;
        }

        GenPop pop = PopupManager.Instance.SpawnSimpleGenPop("PLACEHOLDER", "PLACEHOLDER : " +row.Bounty.BountyDescription + "\n\nDo you want to bribe " + row.Bounty.BountyCreator + " to remove the bounty for " + row.Bounty.GetPayoffAmount(), true);
        pop.AddButton(ScriptLocalization.tio_Confirm, () =>
        {
            RealmSimManager.Instance.BountiesManager.PayOffBounty(row.Bounty);
            BuildList();
            pop.Shutdown();
        });
        pop.AddCancelButton();
        pop.Show();
    }
    
    /// <summary>
    /// Ignores the focused item and always shows the same text.
    /// </summary>
    public void UpdateDescription(GridListItem listItem)
    {
        string desc = "Placeholder text for this.";
        
        Description.SetText(desc);
    }
    
    private void BuildList()
    {
        // Resets the scroll position before the rows are replaced.
        Tsr.verticalScrollbar.value = 1;
        foreach (Transform transform in Tsr.content.transform)
        {
            Destroy(transform.gameObject);
        }

        int i = 0;
        foreach (BountyAgainstPlayer bounty in RealmSimManager.Instance.BountiesManager.Bounties)
        {
            GameObject obj = Instantiate(ListItemPrefab, Tsr.content);
            // The prefab's first child is shown only on even rows (0, 2, 4, and so on), which
            // alternates the row backgrounds.
            obj.transform.GetChild(0).gameObject.SetActive(i % 2 == 0);
        
            obj.GetComponent<GuildCouncilBountRowItem>().SetBounty(bounty);
            obj.GetComponent<GuildCouncilBountRowItem>().SelectedCallback = SelectCallback;

            i++;
        }

        // i counts the rows built, so zero means there are no bounties and the description says
        // so.
        if (i == 0)
        {
            Description.SetText("Placeholder text, there are currently no bounties on your head so that's good.");
        }
        else
        {
            Description.SetText("Placeholder text, select a bounty to pay off.");
        }
    }

    
    /// <summary>
    /// Clears the rows so the next OnEnable starts from an empty list.
    /// </summary>
    protected override void OnDisable()
    {
        foreach (Transform transform in Tsr.content.transform)
        {
            Destroy(transform.gameObject);
        }
        
        base.OnDisable();
    }
    
    /// <summary>
    /// The scroll rect gets each action first. Only actions it does not handle reach Confirm, which
    /// selects the focused row, and Cancel, which asks the council screen to close this one. The
    /// method returns false in every case.
    /// </summary>
    private bool HandleInput(string action, HandledInputObject inputValue)
    {
        if (!Tsr.HandleInput(action, inputValue))
        {
            switch (action)
            {
                case "Confirm":
                    if (inputValue.AsBool)
                    {
                        Tsr.SelectItem();
                    }

                    break;
                case "Cancel":
                    if (inputValue.AsBool)
                    {
                        Screen.ForceCloseBountyScreen();
                    }

                    break;

            }
        }
        return false;
    }
}
