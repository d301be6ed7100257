/*
 * Fills a council member panel from a GuildCouncilMemberBase, or hides the panel when given null.
 * UpdateInfo picks the title icon and task button labels from the member's concrete type, and it
 * shows the two task buttons only while that member has no task under way. The name, skill meter,
 * stats description, age, monthly cost and current task are then filled the same way for every
 * type.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GuildCouncilUiComponent : MonoBehaviour
{
    public TextMeshProUGUI Title;
    public TextMeshProUGUI Name;
    public TextMeshProUGUI Description;
    public TextMeshProUGUI Info;
    public TextMeshProUGUI InfoValues;
    public TextMeshProUGUI DetailsHeader;
    public TextMeshProUGUI CurrentTask;
    public TioPortraits Portrait;
    public TioMeter SkillMeter;

    public Button TaskButton1;
    public Button TaskButton2;
    
    /// <summary>
    /// The static labels are set once here; UpdateInfo fills in only the values.
    /// </summary>
    public void Awake()
    {
        Info.SetText(ScriptLocalization.tio_SkillAgeSalary);
        DetailsHeader.SetText(ScriptLocalization.tio_TasksAndBonuses);
    }

    public void UpdateInfo(GuildCouncilMemberBase person)
    {
        // Null hides the whole panel and skips the rest, and a later non-null call shows it again.
        if (person == null)
        {
            gameObject.SetActive(false);
            return;
        }
        else
        {
            gameObject.SetActive(true);
        }
        
        
        Portrait.SetCharacter(person.Character);

        // Only Battlemaster, Emissary and Spymaster are matched. For any other type, the title and
        // button labels keep whatever an earlier call set.
        if (person is GuildCouncilBattlemaster)
        {
            Title.SetText("<sprite name=\"battlemaster\">"+ScriptLocalization.tio_Battlemaster);
            TaskButton1.GetComponentInChildren<TextMeshProUGUI>().SetText(ScriptLocalization.tio_Teach);
            TaskButton2.GetComponentInChildren<TextMeshProUGUI>().SetText(ScriptLocalization.tio_Discipline);
            var cb = person as GuildCouncilBattlemaster;

            // A battlemaster who is teaching or removing traits for anyone counts as busy, and
            // both task buttons are hidden.
            if (cb.CharactersLearningTraits.Count > 0 || cb.CharactersRemovingTraits.Count > 0)
            {
                TaskButton1.gameObject.SetActive(false);
                TaskButton2.gameObject.SetActive(false);
            }
            else
            {
                TaskButton1.gameObject.SetActive(true);
                TaskButton2.gameObject.SetActive(true);
            }
        }
        else if (person is GuildCouncilEmissary)
        {
            Title.SetText("<sprite name=\"emissary\">"+ScriptLocalization.tio_Emissary);
            TaskButton1.GetComponentInChildren<TextMeshProUGUI>().SetText(ScriptLocalization.tio_EmissaryTaskRelations);
            TaskButton2.GetComponentInChildren<TextMeshProUGUI>().SetText(ScriptLocalization.tio_EmissaryTaskBribes);
            var emisary = person as GuildCouncilEmissary;

            // An emissary working with either a city or a house counts as busy.
            if (emisary.CityWorkingWith != null || emisary.HouseWorkingWith != null)
            {
                TaskButton1.gameObject.SetActive(false);
                TaskButton2.gameObject.SetActive(false);
            }
            else
            {
                TaskButton1.gameObject.SetActive(true);
                TaskButton2.gameObject.SetActive(true);
            }
        }
        else if (person is GuildCouncilSpymaster)
        {
            Title.SetText("<sprite name=\"spymaster\">"+ScriptLocalization.tio_Spymaster);
            TaskButton1.GetComponentInChildren<TextMeshProUGUI>().SetText(ScriptLocalization.tio_SpymasterTaskDisrupt);
            TaskButton2.GetComponentInChildren<TextMeshProUGUI>().SetText(ScriptLocalization.tio_SpymasterTaskPlots);
            var spymaster = person as GuildCouncilSpymaster;
            // A spymaster infiltrating a house or working against one counts as busy.
            if (spymaster.HouseInfiltratedA != null || spymaster.HouseWorkingAgainst != null)
            {
                TaskButton1.gameObject.SetActive(false);
                TaskButton2.gameObject.SetActive(false);
            }
            else
            {
                TaskButton1.gameObject.SetActive(true);
                TaskButton2.gameObject.SetActive(true);
            }
            // This runs after the busy check, so a spymaster's second task button stays hidden
            // whether the spymaster is busy or not.
            TaskButton2.gameObject.SetActive(false);
        }
        
        
        Name.SetText(person.FirstLastName);
        // Skill is passed as the fill fraction and scaled by 100 for the label; for example, 0.5
        // fills half the meter and reads 50.
        SkillMeter.SetFillPercent(((person.Skill) * 100).ToString(), person.Skill);
        Description.SetText(person.GetStatsDescriptionTextForCouncilScreen());
        // Age and monthly cost go on separate lines, next to the Info label set in Awake.
        InfoValues.SetText(person.GetAge() + "\n" + person.CostPerMonth);
        CurrentTask.SetText(person.GetCurrentTaskInfo());
        
    }
}
