/*
 * Runs the infirmary screen of the guild hall. Awake caches its text and button references by
 * child path, writes the fixed tech tree labels, and locks the three hire buttons. All game state
 * sits in one HospitalDetails object. The upgrade handlers change its levels and then call
 * SetUpgrades, which works out from those levels which tier buttons can be clicked and which
 * "Unlocked" markers show. Each visibility change rebuilds the patient rows from that object, and
 * the hire buttons hand off to the guild UI manager's civilian list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

public class HospitalScreen : BaseGuildHallUiScreen
{
    /// <summary>
    /// Holds the building level, the three tech track levels and the patients. It is created in
    /// Awake, and every other method reads it.
    /// </summary>
    HospitalDetails mBuildingDetails;

    private Text mLevelText;
    private Text mEfficiencyText;
    private Text mPhysicianText;
    private Text mApothecaryText;
    private Text mSurgeonText;
    private Text mNameText;
    private Text mDurabilityText;

    /// <summary>
    /// Suffixes 0, 1 and 2 are the tiers of each track. Tier n can be clicked only when the
    /// building level is at least n+1 and that track's level equals n.
    /// </summary>
    private Button mPatientCareBtn0;
    private Button mPatientCareBtn1;
    private Button mPatientCareBtn2;
    private Button mResearchBtn0;
    private Button mResearchBtn1;
    private Button mResearchBtn2;
    private Button mExpertiseBtn0;
    private Button mExpertiseBtn1;
    private Button mExpertiseBtn2;

    /// <summary>
    /// These start locked in Awake. SetUpgrades unlocks the physician at building level 1, the
    /// apothecary at 2 and the surgeon at 3. No shown code locks them again.
    /// </summary>
    private Button mPhysicianButton;
    private Button mSurgeonButton;
    private Button mApothecaryButton;

    public override void Awake()
    {
        base.Awake();

        // This must be set before the SetUpgrades call at the end of Awake, because that call
        // reads its levels.
        mBuildingDetails = new HospitalDetails();

        // Transform.Find returns null when no child has that path, so a renamed child in the
        // hierarchy makes GetComponent throw here and stops Awake.
        mLevelText = transform.Find("Level").GetComponent<Text>();
        mEfficiencyText = transform.Find("Efficiency").GetComponent<Text>();
        mPhysicianText = transform.Find("Physician").GetComponent<Text>();
        mApothecaryText = transform.Find("Apothecary").GetComponent<Text>();
        mSurgeonText = transform.Find("Surgeon").GetComponent<Text>();
        mNameText = transform.Find("Name").GetComponent<Text>();
        mDurabilityText = transform.Find("Durability").GetComponent<Text>();

        mPhysicianButton = transform.Find("HirePhysicianButton").GetComponent<Button>();
        // This can be switched back on by the SetUpgrades call at the end of Awake if the building
        // level already starts at 1 or more.
        mPhysicianButton.interactable = false;

        mApothecaryButton = transform.Find("HireApothecaryButton").GetComponent<Button>();
        mApothecaryButton.interactable = false;

        mSurgeonButton = transform.Find("HireSurgeonButton").GetComponent<Button>();
        mSurgeonButton.interactable = false;

        mPatientCareBtn0 = transform.Find("TechTree/PatientCare/PatientCare0").GetComponent<Button>();
        mPatientCareBtn1 = transform.Find("TechTree/PatientCare/PatientCare1").GetComponent<Button>();
        mPatientCareBtn2 = transform.Find("TechTree/PatientCare/PatientCare2").GetComponent<Button>();

        transform.Find("TechTree/PatientCare/PatientCare0/Text").GetComponent<Text>().text = "Patient Care I";
        transform.Find("TechTree/PatientCare/PatientCare1/Text").GetComponent<Text>().text = "Patient Care II";
        transform.Find("TechTree/PatientCare/PatientCare2/Text").GetComponent<Text>().text = "Patient Care III";

        transform.Find("TechTree/PatientCare/PatientCareDesc0").GetComponent<Text>().text = "Reduce recovery time for all ailments by 10%";
        transform.Find("TechTree/PatientCare/PatientCareDesc1").GetComponent<Text>().text = "Reduce recovery time for all ailments by 20%";
        transform.Find("TechTree/PatientCare/PatientCareDesc2").GetComponent<Text>().text = "Reduce recovery time for all ailments by 30%";

        mResearchBtn0 = transform.Find("TechTree/Research/AdvancedDiagnostics").GetComponent<Button>();
        mResearchBtn1 = transform.Find("TechTree/Research/AdvancedMedicine").GetComponent<Button>();
        mResearchBtn2 = transform.Find("TechTree/Research/AdvancedSurgery").GetComponent<Button>();

        transform.Find("TechTree/Research/AdvancedDiagnostics/Text").GetComponent<Text>().text = "Advanced Diagnostics";
        transform.Find("TechTree/Research/AdvancedMedicine/Text").GetComponent<Text>().text = "Advanced Medicine";
        transform.Find("TechTree/Research/AdvancedSurgery/Text").GetComponent<Text>().text = "Advanced Surgery";

        transform.Find("TechTree/Research/AdvancedDiagnosticsDesc").GetComponent<Text>().text = "Enable treatment of minor minor injuries";
        transform.Find("TechTree/Research/AdvancedMedicineDesc").GetComponent<Text>().text = "Enable treatment of all diseases";
        transform.Find("TechTree/Research/AdvancedSurgeryDesc").GetComponent<Text>().text = "Enable treatment of all major physical injuries";

        mExpertiseBtn0 = transform.Find("TechTree/Expertise/Expertise0").GetComponent<Button>();
        mExpertiseBtn1 = transform.Find("TechTree/Expertise/Expertise1").GetComponent<Button>();
        mExpertiseBtn2 = transform.Find("TechTree/Expertise/Expertise2").GetComponent<Button>();

        transform.Find("TechTree/Expertise/Expertise0/Text").GetComponent<Text>().text = "Expertise I";
        transform.Find("TechTree/Expertise/Expertise1/Text").GetComponent<Text>().text = "Expertise II";
        transform.Find("TechTree/Expertise/Expertise2/Text").GetComponent<Text>().text = "Expertise III";

        transform.Find("TechTree/Expertise/Expertise0Desc").GetComponent<Text>().text = "Increase chance of patient making a full recovery";
        transform.Find("TechTree/Expertise/Expertise1Desc").GetComponent<Text>().text = "Increase chance of patient making a full recovery";
        transform.Find("TechTree/Expertise/Expertise2Desc").GetComponent<Text>().text = "Increase chance of patient making a full recovery";

        // Unity runs OnEnable right after Awake on first activation, so SetUpgrades runs twice
        // then. That does no harm because it rebuilds every value it sets from the current levels.
        SetUpgrades();
    }

    public override void OnEnable()
    {
        base.OnEnable();

        SetUpgrades();
    }

    public override void OnChangeVisibility(bool visible)
    {
        // Activating the object fires OnEnable, which refreshes the upgrade buttons before the
        // patient rows below are added.
        gameObject.SetActive(visible);

        if (!visible)
        {
            var patientInfoPanel = transform.Find("Patients/Content");
            // The children are copied into a list first, so the loop never walks the transform
            // while objects are being removed from it.
            List<GameObject> children = new List<GameObject>();
            
            foreach (Transform child in patientInfoPanel)
            {
                children.Add(child.gameObject);
            }
            
            children.ForEach(child => Destroy(child));
        }
        else
        {
            // Hiding clears every row, so showing adds exactly one row per patient that the
            // details object holds at this moment.
            var patientDetails = mBuildingDetails.GetPatientDetails();
            for(int i = 0; i < patientDetails.Count; ++i)
            {
                AddPatientInfoText(patientDetails[i]);
            }
        }
    }

    public void UpdateText()
    {
    }

    public void OnHirePhysicianButtonClicked()
    {
        // Opens the civilian list filtered to physicians, for hiring into the infirmary building.
        mGuildUiManager.ShowCivilianList(true, JobEnum.Physician, GuildBuildingsEnum.INFIRMARY);
    }

    public void OnHireApothecaryButtonClicked()
    {
        mGuildUiManager.ShowCivilianList(true, JobEnum.Apothecary, GuildBuildingsEnum.INFIRMARY);
    }

    public void OnHireSurgeonButtonClicked()
    {
        mGuildUiManager.ShowCivilianList(true, JobEnum.Surgeon, GuildBuildingsEnum.INFIRMARY);
    }

    public void UpdatePatientInfo()
    {
    }

    private void AddPatientInfoText(PatientInfoDetails patientInfo)
    {
    }

    public void OnDebugAddPatientClicked()
    {
        // Takes the first roster member whose location is PARTY and moves that member into the
        // infirmary as a patient.
        var roster = GuildManager.Instance.GetRoster();
        BaseClass debugPatient = null;

        for (var i = 0; i < roster.Count; ++i)
        {
            if (roster[i].CurrentLocation == PlayerLocation.PARTY)
            {
                debugPatient = roster[i];
                // The location changes before the member is registered, so the next click skips
                // this member. Repeated clicks work through the party until no PARTY member is
                // left, and then the else branch logs.
                debugPatient.CurrentLocation = PlayerLocation.INFIRMARY;
                break;
            }
        }

        if (debugPatient != null)
        {
            var patientInfo = mBuildingDetails.AddNewPatient(debugPatient);
            AddPatientInfoText(patientInfo);
        }
        else
        {
            Debug.Log("Ran out of potential patients!");
        }
    }

    /// <summary>
    /// The worker and job are not used here; hiring only refreshes the text.
    /// </summary>
    public override void NewEmployeeHired(ref Worker worker, JobEnum job)
    {
        UpdateText();
    }

    public void UpgradeBuilding()
    {
        // The level stops at mMaxLevel, so a click at the maximum changes nothing and skips the
        // refresh.
        if (mBuildingDetails.mCurLevel < mBuildingDetails.mMaxLevel)
        {
            mBuildingDetails.mCurLevel++;
            SetUpgrades();
        }
    }

    public void SetUpgrades()
    {
        // Example: at building level 2 with PatientCareLevel 1, PatientCare0 is off (1 ≠ 0) and
        // PatientCare1 is on. PatientCare2 is not touched, because level 2 fails the check at or
        // above 3, so it keeps whatever interactable state it had before.
        if (mBuildingDetails.mCurLevel >= 1)
        {
            mPatientCareBtn0.interactable = mBuildingDetails.PatientCareLevel == 0;
            mResearchBtn0.interactable = mBuildingDetails.ResearchLevel == 0;
            mExpertiseBtn0.interactable = mBuildingDetails.ExpertiseLevel == 0;
            mPhysicianButton.interactable = true;

        }

        if (mBuildingDetails.mCurLevel >= 2)
        {
            mPatientCareBtn1.interactable = mBuildingDetails.PatientCareLevel == 1;
            mResearchBtn1.interactable = mBuildingDetails.ResearchLevel == 1;
            mExpertiseBtn1.interactable = mBuildingDetails.ExpertiseLevel == 1;
            mApothecaryButton.interactable = true;
        }

        if (mBuildingDetails.mCurLevel >= 3)
        {
            mPatientCareBtn2.interactable = mBuildingDetails.PatientCareLevel == 2;
            mResearchBtn2.interactable = mBuildingDetails.ResearchLevel == 2;
            mExpertiseBtn2.interactable = mBuildingDetails.ExpertiseLevel == 2;
            mSurgeonButton.interactable = true;
        }

        // The marker for tier n shows once its track level is above n, whatever the building
        // level. For example, ResearchLevel 2 shows markers on tiers 0 and 1 but not on tier 2.
        mPatientCareBtn0.transform.Find("Unlocked").GetComponent<Image>().enabled = (1 <= mBuildingDetails.PatientCareLevel);
        mPatientCareBtn1.transform.Find("Unlocked").GetComponent<Image>().enabled = (2 <= mBuildingDetails.PatientCareLevel);
        mPatientCareBtn2.transform.Find("Unlocked").GetComponent<Image>().enabled = (3 <= mBuildingDetails.PatientCareLevel);

        mResearchBtn0.transform.Find("Unlocked").GetComponent<Image>().enabled = (1 <= mBuildingDetails.ResearchLevel);
        mResearchBtn1.transform.Find("Unlocked").GetComponent<Image>().enabled = (2 <= mBuildingDetails.ResearchLevel);
        mResearchBtn2.transform.Find("Unlocked").GetComponent<Image>().enabled = (3 <= mBuildingDetails.ResearchLevel);

        mExpertiseBtn0.transform.Find("Unlocked").GetComponent<Image>().enabled = (1 <= mBuildingDetails.ExpertiseLevel);
        mExpertiseBtn1.transform.Find("Unlocked").GetComponent<Image>().enabled = (2 <= mBuildingDetails.ExpertiseLevel);
        mExpertiseBtn2.transform.Find("Unlocked").GetComponent<Image>().enabled = (3 <= mBuildingDetails.ExpertiseLevel);

        UpdateText();
    }

    /// <summary>
    /// Each click raises the track by one tier. SetUpgrades then turns the finished tier off and
    /// turns on the next one, if the building level allows it. The method has no bounds check of
    /// its own.
    /// </summary>
    public void PatientCareUpgradeButton()
    {
        ++mBuildingDetails.PatientCareLevel;
        SetUpgrades();
    }

    public void ResearchUpgradeButton()
    {
        ++mBuildingDetails.ResearchLevel;
        SetUpgrades();
    }

    public void ExpertiseUpgradeButton()
    {
        ++mBuildingDetails.ExpertiseLevel;
        SetUpgrades();
    }

    public void OnCloseButtonClicked()
    {
        // This uses GuildBuildingsType.GUILD_INFIRMARY, which is a different enum from the
        // GuildBuildingsEnum.INFIRMARY passed when hiring.
        mGuildUiManager.ShowUiScreen(GuildBuildingsType.GUILD_INFIRMARY, false);
    }
}
