/*
 * Lists a building's idle civilians as CivilianUi rows created under this screen, and removes them
 * when the screen closes. GuildUiManager shows the screen through ShowCivilianList, which sets
 * HiringEmployeeIndex and calls UpdateCivilianList. A hired employee, reported through the base
 * class's event, closes the screen; closing restores the manager's current screen, hides this one
 * and destroys every row.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CivilianScreen : BaseGuildHallUiScreen
{
    private Text mNameText;
    private JobEnum mCurrentJob;
    private GuildBuildingsEnum mCurrentBuilding;

    public JobEnum CurrentJob
    {
        get
        {
            return this.mCurrentJob;
        }
    }

    /// <summary>
    /// Set by GuildUiManager before the list is built; the shorter ShowCivilianList overload passes
    /// -1.
    /// </summary>
    public int HiringEmployeeIndex { get; set; }

    public override void Awake()
    {
        base.Awake();
        this.mNameText = base.transform.Find("Name").GetComponent<Text>();
        this.mNameText.text = "Civilians";
    }

    public void UpdateCivilianList(JobEnum job, GuildBuildingsEnum building)
    {
        List<Worker> workers = new List<Worker>();
        this.mCurrentJob = job;
        for (int i = 0; i < workers.Count; i++)
        {
            if (workers[i].CurrentJob == JobEnum.NONE && workers[i].JobBuilding == building)
            {
                GameObject prefab = Loader.Instance.LoadAsset("Prefabs/UI/GuildHall/CivilianUi.prefab");
                // Rows stack downward 55 units apart, starting at y -100, based on how many rows
                // already exist: the third row sits at -210.
                Vector3 screenPos = new Vector3(42, -100 - (float)(this.mCivilianDetails.Count * 55), 0);
                GameObject newCivilian = UnityEngine.Object.Instantiate<GameObject>(prefab, screenPos, Quaternion.identity);
                newCivilian.transform.SetParent(base.transform, false);
                CivilianUiDetails civilianUiDetails = newCivilian.GetComponent<CivilianUiDetails>();
                Worker currentWorker = workers[i];
                civilianUiDetails.SetCivilian(ref currentWorker);
                this.mCivilianDetails.Add(civilianUiDetails);
            }
        }
    }

    public void CloseCivilianScreen()
    {
        this.mGuildUiManager.ShowCurrentScreen();
        this.mGuildUiManager.ShowCivilianList(false, this.mCurrentJob, this.mCurrentBuilding);
        for (int i = 0; i < this.mCivilianDetails.Count; i++)
        {
            UnityEngine.Object.Destroy(this.mCivilianDetails[i].gameObject);
        }
        // Clearing the list after destroying the rows makes the next list start again at -100.
        this.mCivilianDetails.Clear();
    }

    public override void NewEmployeeHired(ref Worker worker, JobEnum job)
    {
        this.CloseCivilianScreen();
    }

    private List<CivilianUiDetails> mCivilianDetails = new List<CivilianUiDetails>();
}
