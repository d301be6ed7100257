/*
 * Fills a monthly report panel from guild state. Awake sets the localized static labels and hides
 * the portraits of empty council seats, then calls UpdateOverview. UpdateOverview fetches the
 * latest report from GuildManager and writes the council suggestions and quest counts. Unspent
 * perk points and total renown come from the live upgrade state rather than from the report.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GuildMonthlyReportOverview : MonoBehaviour
{
    public TextMeshProUGUI AdviserTitle;
    public TextMeshProUGUI AdviserText;

    public TextMeshProUGUI BattlemasterTitle;
    public TextMeshProUGUI BattlemasterText;

    public TextMeshProUGUI EmissaryTitle;
    public TextMeshProUGUI EmissaryText;

    public TextMeshProUGUI SpymasterTitle;
    public TextMeshProUGUI SpymasterText;

    public TextMeshProUGUI MissionsHeader;
    public TextMeshProUGUI RenownHeader;

    public TextMeshProUGUI CompletedText;
    public TextMeshProUGUI CompletedValue;
    public TextMeshProUGUI AttemptedText;
    public TextMeshProUGUI AttemptedValue;
    public TextMeshProUGUI AbortedText;
    public TextMeshProUGUI AbortedValue;
    public TextMeshProUGUI FailedText;
    public TextMeshProUGUI FailedValue;

    public TextMeshProUGUI EarnedText;
    public TextMeshProUGUI EarnedValue;

    public TextMeshProUGUI UnspentText;
    public TextMeshProUGUI UnspentValue;

    public TextMeshProUGUI TotalRenown;

    public Image AdviserPortait;
    public Image BattlemasterPortait;
    public Image EmissaryPortait;
    public Image SpymasterPortait;

    public void Awake()
    {
        AdviserTitle.SetText(ScriptLocalization.tio_Adviser);
        BattlemasterTitle.SetText(ScriptLocalization.tio_Battlemaster);
        EmissaryTitle.SetText(ScriptLocalization.tio_Emissary);
        SpymasterTitle.SetText(ScriptLocalization.tio_Spymaster);

        MissionsHeader.SetText(ScriptLocalization.tio_Missions);
        RenownHeader.SetText(ScriptLocalization.tio_Renown);

        CompletedText.SetText(ScriptLocalization.tio_Completed);
        AttemptedText.SetText(ScriptLocalization.tio_Attempted);
        AbortedText.SetText(ScriptLocalization.tio_Aborted);
        FailedText.SetText(ScriptLocalization.tio_Failed);

        EarnedText.SetText(ScriptLocalization.tio_GuildPointsEarned);
        UnspentText.SetText(ScriptLocalization.tio_GuildPointsRemaining);

        // Only the Battlemaster, Emissary and Spymaster seats are checked, so the adviser portrait
        // is never hidden. This runs only in Awake, so a seat filled later does not re-enable its
        // portrait.
        if (GuildManager.Instance.GuildCouncil.Battlemaster == null)
        {
            BattlemasterPortait.enabled = false;
        }
        if (GuildManager.Instance.GuildCouncil.Emissary == null)
        {
            EmissaryPortait.enabled = false;
        }
        if (GuildManager.Instance.GuildCouncil.Spymaster == null)
        {
            SpymasterPortait.enabled = false;
        }

        // Filling the values here means the panel shows data on first appearance without a
        // separate call; UpdateOverview stays public so it can be called again to refresh.
        UpdateOverview();
    }

    public void UpdateOverview()
    {
        // When no report exists, every value field keeps its current text, including unspent
        // points and total renown, even though those two do not depend on the report.
        GuildMonthlyReportData report = GuildManager.Instance.GetLatestMonthlyReport();

        if (report != null)
        {
            AdviserText.SetText(report.AdviserSuggestion);
            BattlemasterText.SetText(report.BattlemasterSuggestion);
            EmissaryText.SetText(report.EmissarySuggestion);
            SpymasterText.SetText(report.SpymasterSuggestion);

            CompletedValue.SetText(report.QuestsCompleted.ToString());
            AttemptedValue.SetText(report.TotalAttemptedQuests.ToString());
            AbortedValue.SetText(report.QuestsAborted.ToString());
            FailedValue.SetText(report.QuestsFailed.ToString());

            EarnedValue.SetText(report.GuildPointsEarned.ToString());
            // These two values come from GuildManager.Instance.Upgrades, not from the report, so
            // they show the totals at refresh time rather than figures frozen with the report.
            UnspentValue.SetText(GuildManager.Instance.Upgrades.PerkPoints.ToString());

            TotalRenown.SetText(GuildManager.Instance.Upgrades.RenownPoints.ToString());
        }
    }
}
