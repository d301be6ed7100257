/*
 * Row in the save/load list that shows either one save file or a whole campaign, filled from a
 * save header by SetSaveFile. SetSaveFile must run first because it stores the header, the mode
 * flags and the delete callback that OnDelete, _delete and OnSelect rely on. Deleting goes through
 * a confirmation popup, then removes the file or the campaign through SaveLoadManager. In save
 * mode, selecting asks for overwrite confirmation before the base selection runs.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SaveLoadListItem : GridListItem
{
    [SerializeField] private Image FlagSigil;
    [SerializeField] private Image FlagBG;
    [SerializeField] private TextMeshProUGUI Name;
    [SerializeField] private TextMeshProUGUI Date;
    [SerializeField] private TextMeshProUGUI Info;
    [SerializeField] private GameObject BG;
    public bool IsSingleFile = true;
    public bool IsSaveState = true;
    
    private SaveLoadManager.SaveHeaderObject SaveFile;
    private GlobalPrefabs.LoadingScreenVisibleCB DeleteCB;
    public void OnDelete()
    {
        // The wording follows IsSingleFile, and the campaign version names the guild from the
        // stored header.
        string header = IsSingleFile ? "Delete File?" : "Delete Campaign?";
        string verifyTxt = IsSingleFile ? "Are you sure you want to delete this save file?" : "Are you sure you want to delete every save file associated with this campaign (" + SaveFile.guildName + ")? Warning! This cannot be undone!";        
        GenPop genPop = PopupManager.Instance.SpawnSimpleGenPop(header, verifyTxt);
        genPop.AddButton("Delete", delegate
        {
            _delete();
            genPop.Shutdown();
        });
        genPop.AddCancelButton();
        genPop.Show();
    }

    void _delete() {
        if (IsSingleFile)
        {
            SaveLoadManager.Instance.DeleteSaveFile(SaveFile);
        }
        else
        {
            SaveLoadManager.Instance.DeleteCampaign(SaveFile);
        }

        // After deletion, save mode calls SaveData while load mode restarts the load flow, and
        // only then does the optional callback run.
        if (IsSaveState)
        {
            SaveLoadManager.Instance.SaveData();
        }
        else
        {
            SaveLoadManager.Instance.StartLoadDataFlow();
        }
        if (DeleteCB != null) DeleteCB();
    }

    public void SetSaveFile(SaveLoadManager.SaveHeaderObject header, int numFiles, bool isSave, GlobalPrefabs.LoadingScreenVisibleCB deleteCallback = null)
    {
        DeleteCB = deleteCallback;
        // A negative numFiles marks a single-file row, while zero or more marks a campaign row,
        // and the campaign info text shows that count.
        IsSingleFile = numFiles < 0;
        IsSaveState = isSave;
        SaveFile = header;
        
        // flagBG and flagSigil are used directly as indices into the global flag art arrays.
        FlagBG.overrideSprite = GlobalPrefabs.Instance.CompanyFlagBG[header.flagBG].Art;
        FlagSigil.overrideSprite = GlobalPrefabs.Instance.CompanySigil[header.flagSigil].Art;
        string diff = "";
        // The difficulty prefix appears only on campaign rows, and any other difficulty value
        // leaves it empty.
        switch (SaveFile.difficulty)
        {
            case DifficultyPresetEnum.Adventurer: diff = "Adventurer - "; break;
            case DifficultyPresetEnum.BattleHardened: diff = "Battle-Hardened - "; break;
            case DifficultyPresetEnum.Warlord: diff = " Warlord - "; break;
        }


        // Only single-file rows whose file name contains "_auto" get the auto-save suffix.
        if (IsSingleFile && header.fileName.Contains("_auto"))
        {
            Name.SetText(SaveFile.guildName + " (Auto Save)");
        }
        else
        {
            Name.SetText(SaveFile.guildName);
        }

        
        if (IsSingleFile)
        {
            // Example: a playTime of 3720 seconds gives 62 minutes, so minText becomes "2 mins"
            // (62 % 60) and hrText becomes "1 hr" (floor of 62/60), shown as "1 hr 2 mins".
            float num = SaveFile.playTime / 60; // convert seconds to min
            float hrs = num / 60;
            string minText = Mathf.Floor(num % 60).ToString();
            string hrText = Mathf.FloorToInt(hrs).ToString();
            // The singular unit is chosen by comparing the finished text with "1", so zero takes
            // the plural.
            if (minText == "1")
            {
                minText = "1 min";
            }
            else
            {
                minText += " mins";
            }
            if (hrText == "1")
            {
                hrText = "1 hr";
            }
            else
            {
                hrText += " hrs";
            }
            Date.SetText(SaveFile.DateDisplay);
            // The day shown counts from 1: daysSinceStartOfTime 10 with firstDayOfAdventure 8
            // gives day 3.
            Info.SetText(LocalizationManager.GetTranslation("tio_SaveFilePlayTime", ((1 + SaveFile.daysSinceStartOfTime)-SaveFile.firstDayOfAdventure).ToString(), hrText + " " + minText, true, 0, true, false, null, null));
        }
        else
        {
            Date.SetText(LocalizationManager.GetTranslation("tio_LastSave", SaveFile.DateDisplay, true, 0, true, false, null, null));
            // Iron-man campaigns show the iron-man label instead of the save count.
            if (header.ironManMode == IronManMode.ENABLED)
            {
                Info.SetText(diff + LocalizationManager.GetTranslation("tio_IronMan"));
            }
            else
            {
                Info.SetText(diff + LocalizationManager.GetTranslation("tio_NumSaveFiles", numFiles.ToString(), true, 0, true, false, null, null));
            }
        }
    }


    public override void OnSelect()
    {
        if (IsSaveState)
        {
            string msg = "Overwrite Save?";
            string body = "Are you sure you want to overwrite the existing save data? This cannot be undone.";
            GenPop genPop = PopupManager.Instance.SpawnSimpleGenPop(msg, body, false);
            // base.OnSelect runs only from the confirm button, after the popup is shut down, so
            // cancelling leaves the row unselected.
            genPop.AddButton("Confirm Save", delegate
            {
                genPop.Shutdown();
                base.OnSelect();
            });
            genPop.AddCancelButton();
            genPop.Show();
            return;
        }

        base.OnSelect();
    }
}
