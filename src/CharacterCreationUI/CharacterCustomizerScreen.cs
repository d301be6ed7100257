/*
 * Builds an editor for a character's name, pronouns, portrait layers and sprite palettes, and
 * writes every choice straight into the BaseClass given to SetCharacter. SetCharacter must run
 * first. It fills each TextSelector with labels and keeps parallel XmlPortraitContent lists, so a
 * selector index maps back to a content Id. It also spawns a stage sprite, and a coroutine wires
 * that sprite's palette selectors once its PaletteSwapper exists. Changing the base or the face
 * reruns SetCharacter, because both change which layer options exist; other layer changes only
 * redraw the portrait. OnEnable hides the game canvases, OnDisable restores them, and closing
 * needs both names filled in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CharacterCustomizerScreen : InputHandlerBase
{
    /// <summary>
    /// Portrait preview, redrawn from Character at the end of SetCharacter and after every layer
    /// change that does not rerun SetCharacter.
    /// </summary>
    [SerializeField] private TioPortraits Portrait;
    [SerializeField] private TextSelector HairSelector;
    [SerializeField] private TextSelector BaseSelector;
    [SerializeField] private TextSelector FacialHairSelector;
    [SerializeField] private TextSelector BackgroundSelector;
    [SerializeField] private TextSelector TattooSelector;
    [SerializeField] private TextSelector ApparelSelector;
    [SerializeField] private TextSelector FaceSelector;
    [SerializeField] private TextSelector EyebrowsSelector;
    [SerializeField] private TextSelector EyeSelector;
    [SerializeField] private TextSelector ScarsSelector;

    /// <summary>
    /// Option order here must match the case numbers in UpdatePronouns, because the selector passes
    /// its index straight to that method.
    /// </summary>
    [SerializeField] private TextSelector PronounSelector;

    /// <summary>
    /// These three selectors are filled only by _waitUntilPalettesAreLoaded, after the stage
    /// sprite's PaletteSwapper is available.
    /// </summary>
    [SerializeField] private TextSelector PaletteHairSelector;
    [SerializeField] private TextSelector PaletteSkinSelector;
    [SerializeField] private TextSelector PaletteOutfitSelector;

    [SerializeField] private TextInput FirstNameInput;
    [SerializeField] private TextInput LastNameInput;

    /// <summary>
    /// The character being edited. Every handler writes into it directly, so SetCharacter must be
    /// called before any selector or input can fire.
    /// </summary>
    private BaseClass Character;
    /// <summary>
    /// Sprite created on the first SetCharacter call and reused on later calls; OnCloseButton
    /// destroys it together with this screen.
    /// </summary>
    private BaseUnitStageObject CharacterStageObject;

    /// <summary>
    /// Sets only the selector captions; the option lists come later from SetCharacter and the
    /// palette coroutine.
    /// </summary>
    public void Awake()
    {
        BaseSelector.SetLabel("Base");
        HairSelector.SetLabel("Hair");
        FacialHairSelector.SetLabel("Facial Hair");
        BackgroundSelector.SetLabel("Background");
        TattooSelector.SetLabel("Tattoos");
        ApparelSelector.SetLabel("Apparel");
        FaceSelector.SetLabel("Face");
        EyebrowsSelector.SetLabel("Eyebrows");
        EyeSelector.SetLabel("Eyes");
        ScarsSelector.SetLabel("Scars");
        PronounSelector.SetLabel("Pronouns");

        PaletteHairSelector.SetLabel("Hair");
        PaletteSkinSelector.SetLabel("Skin");
        PaletteOutfitSelector.SetLabel("Outfit");

        HasSoloFocus = true;
    }

    public override void OnEnable()
    {
        base.OnEnable();

        //add this as a close option when the back button or cancel button is pressed
        AddCloseOnCancel();

        // Suppress Combat Input
        HasSoloFocus = true;

        // The world-space canvas is optional and null-checked; when present it is made nearly
        // transparent, and tilt-shift is turned off while the customizer is open.
        GameObject WorldCanvas = GameObject.FindGameObjectWithTag("WorldSpaceCanvas");
        if (WorldCanvas != null)
        {
            CanvasGroup canvasGroup = WorldCanvas.GetComponent<CanvasGroup>();
            canvasGroup.alpha = 0.001f;
            CameraAnimManager.Instance.Effects.TiltShiftOff();
        }

        {
            // The main canvas is faded out and stops blocking raycasts, so its elements no longer
            // catch pointer clicks behind the customizer; the reticle is hidden as well.
            CanvasGroup canvasGroup = GameObject.FindGameObjectWithTag("Canvas").GetComponent<CanvasGroup>();
            canvasGroup.alpha = 0.001f;
            canvasGroup.blocksRaycasts = false;
            TioInputManager.Instance.SetReticleVisible(false);
        }
    }

    protected override void OnDisable()
    {
        GameObject WorldCanvas = GameObject.FindGameObjectWithTag("WorldSpaceCanvas");
        if (WorldCanvas != null)
        {
            CanvasGroup canvasGroup = WorldCanvas.GetComponent<CanvasGroup>();
            canvasGroup.alpha = 1f;

            // Tilt-shift is turned back on only when the city view is active; elsewhere it stays
            // off after the customizer closes.
            if(CityViewerController.Instance.IsInCity)
            {
                CameraAnimManager.Instance.Effects.TiltShiftOn(CameraEffects.TiltShiftType.City);
            }
        }

        {
            CanvasGroup canvasGroup = GameObject.FindGameObjectWithTag("Canvas").GetComponent<CanvasGroup>();
            canvasGroup.alpha = 1f;
            canvasGroup.blocksRaycasts = true;
        }

        base.OnDisable();
    }

    /// <summary>
    /// Public entry for a UI button, running the same name check as the cancel path.
    /// </summary>
    public void Close()
    {
        OnCloseButton();
    }

    protected override void OnCloseButton()
    {
        // Closing needs more than one non-space character in each name. For example, "Al" passes
        // but " A " trims to length 1 and keeps the screen open.
        if (FirstNameInput.GetDisplayText().Trim().Length > 1 && LastNameInput.GetDisplayText().Trim().Length > 1)
        {
            GameObject GuildManagement = GameObject.FindGameObjectWithTag("GuildManagement");
            if (GuildManagement != null)
            {
                Transform views = GuildManagement.GetComponent<GuildManagementUi>().Views;
                // Every child of the guild views transform must carry a BaseGuildManagementScreen;
                // each one is refreshed so it shows the edited name and looks.
                for (int i = 0, count = views.childCount; i < count; i++)
                {
                    views.GetChild(i).GetComponent<BaseGuildManagementScreen>().RefreshPage();
                }
            }

            // Unity's Destroy takes effect at the end of the frame, so base.OnCloseButton below
            // still runs on this instance.
            Destroy(this.CharacterStageObject.gameObject);
            Destroy(this.gameObject);
            base.OnCloseButton();
        }

        // Runs whether or not the name check passed, pushing the current edits to the player stats
        // UI while in a dungeon outside the city.
        if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON && !CityViewerController.Instance.IsInCity)
            CombatEngineTIO.Instance.UpdatePlayerStatsUI(Character);
    }

    public void OnLastNameChange()
    {
        Character.CharacterInfo.LastName = this.LastNameInput.GetDisplayText();
    }

    public void OnFirstNameChange()
    {
        Character.CharacterInfo.FirstName = this.FirstNameInput.GetDisplayText();
    }


    /// <summary>
    /// Each palette handler stores one index and then reapplies all three. UpdatePalette takes them
    /// in skin, outfit, hair order, whichever one changed. These handlers are registered only after
    /// PaletteSwapper is known to be non-null.
    /// </summary>
    public void OnChangePaletteHairColor(int index)
    {
        Character.CurrentHairPaletteIndex = index;
        this.CharacterStageObject.PaletteSwapper.
            UpdatePalette(
                Character.CurrentSkinPaletteIndex,
                Character.CurrentOutfitPaletteIndex,
                Character.CurrentHairPaletteIndex);
    }

    public void OnChangePaletteSkinColor(int index)
    {
        Character.CurrentSkinPaletteIndex = index;
        this.CharacterStageObject.PaletteSwapper.
            UpdatePalette(
                Character.CurrentSkinPaletteIndex,
                Character.CurrentOutfitPaletteIndex,
                Character.CurrentHairPaletteIndex);
    }

    public void OnChangePaletteOutfitColor(int index)
    {
        Character.CurrentOutfitPaletteIndex = index;
        this.CharacterStageObject.PaletteSwapper.
            UpdatePalette(
                Character.CurrentSkinPaletteIndex,
                Character.CurrentOutfitPaletteIndex,
                Character.CurrentHairPaletteIndex);
    }

    /// <summary>
    /// Both capitalised and lowercase forms are stored. For example, index 4 gives She/she,
    /// Them/them and Her/her. An index outside 0 to 4 leaves every pronoun field unchanged.
    /// </summary>
    public void UpdatePronouns(int index)
    {
        switch (index)
        {
            case 0:
                Character.CharacterInfo.PronounSingular = "He";
                Character.CharacterInfo.pronounSingular = "he";
                Character.CharacterInfo.PronounObjective = "Him";
                Character.CharacterInfo.pronounObjective = "him";
                Character.CharacterInfo.PronounPossessive = "His";
                Character.CharacterInfo.pronounPossessive = "his";
                break;
            case 1:
                Character.CharacterInfo.PronounSingular = "She";
                Character.CharacterInfo.pronounSingular = "she";
                Character.CharacterInfo.PronounObjective = "Her";
                Character.CharacterInfo.pronounObjective = "her";
                Character.CharacterInfo.PronounPossessive = "Her";
                Character.CharacterInfo.pronounPossessive = "her";
                break;
            case 2:
                Character.CharacterInfo.PronounSingular = "They";
                Character.CharacterInfo.pronounSingular = "they";
                Character.CharacterInfo.PronounObjective = "Them";
                Character.CharacterInfo.pronounObjective = "them";
                Character.CharacterInfo.PronounPossessive = "Their";
                Character.CharacterInfo.pronounPossessive = "their";
                break;
            case 3: // he/them
                Character.CharacterInfo.PronounSingular = "He";
                Character.CharacterInfo.pronounSingular = "he";
                Character.CharacterInfo.PronounObjective = "Them";
                Character.CharacterInfo.pronounObjective = "them";
                Character.CharacterInfo.PronounPossessive = "His";
                Character.CharacterInfo.pronounPossessive = "his";
                break;

            case 4: // she/them
                Character.CharacterInfo.PronounSingular = "She";
                Character.CharacterInfo.pronounSingular = "she";
                Character.CharacterInfo.PronounObjective = "Them";
                Character.CharacterInfo.pronounObjective = "them";
                Character.CharacterInfo.PronounPossessive = "Her";
                Character.CharacterInfo.pronounPossessive = "her";
                break;
        }
    }

    /// <summary>
    /// Rebuilds the whole editor from character and is called again by OnBaseChanged and
    /// OnFaceChanged, so every step must tolerate repeated runs.
    /// </summary>
    public void SetCharacter(BaseClass character)
    {
        this.Character = character;

        // The callbacks copy each edit of the input text into CharacterInfo as the player types.
        this.FirstNameInput.SetLabel("", "", this.OnFirstNameChange);
        this.LastNameInput.SetLabel("", "", this.OnLastNameChange);

        this.FirstNameInput.GetComponentInChildren<InputField>().text = character.CharacterInfo.FirstName;
        this.LastNameInput.GetComponentInChildren<InputField>().text = character.CharacterInfo.LastName;

        // Setup the input fields and what pieces are currently selected
        Hair = new List<XmlPortraitContent>();
        // The lists are replaced on every call, so options from a previous base or face never
        // linger; each list ends up parallel to the label list handed to its selector.
        FacialHair = new List<XmlPortraitContent>();
        Aging = new List<XmlPortraitContent>();
        Tattoos = new List<XmlPortraitContent>();
        Apparel = new List<XmlPortraitContent>();
        Face = new List<XmlPortraitContent>();
        Background = new List<XmlPortraitContent>();
        Eyebrows = new List<XmlPortraitContent>();
        Eyes = new List<XmlPortraitContent>();
        Scars = new List<XmlPortraitContent>();

        List<string> pronounsList = new List<string>();
        pronounsList.Add("he/him");
        pronounsList.Add("she/her");
        pronounsList.Add("they/them");
        pronounsList.Add("he/them");
        pronounsList.Add("she/them");

        PronounSelector.SetTextList(pronounsList, this.UpdatePronouns, this.UpdatePronouns);

        // Maps the stored lowercase pronouns back to a selector index. If no pair matches,
        // SetIndex is not called and the selector keeps its current position.
        if (Character.CharacterInfo.pronounSingular == "he" && Character.CharacterInfo.pronounObjective == "him")
        {
            PronounSelector.SetIndex(0);
        }
        else if (Character.CharacterInfo.pronounSingular == "she" && Character.CharacterInfo.pronounObjective == "her")
        {
            PronounSelector.SetIndex(1);
        }
        else if (Character.CharacterInfo.pronounSingular == "they" && Character.CharacterInfo.pronounObjective == "them")
        {
            PronounSelector.SetIndex(2);
        }
        else if (Character.CharacterInfo.pronounSingular == "he" && Character.CharacterInfo.pronounObjective == "them")
        {
            PronounSelector.SetIndex(3);
        }
        else if (Character.CharacterInfo.pronounSingular == "she" && Character.CharacterInfo.pronounObjective == "them")
        {
            PronounSelector.SetIndex(4);
        }

        // The null check keeps repeated calls from spawning a second sprite.
        if (this.CharacterStageObject == null)
        {
            float xOffset = 0;
            // Class names containing "pyro", in any letter case, are shifted 40 units further
            // left.
            if (character.ClassName.ToLowerInvariant().Contains("pyro"))
            {
                xOffset = -40;
            }

            GameObject prefab = (GameObject)Instantiate(Loader.Instance.LoadAsset(character.ResourceObject, BundleEnum.CharacterClasses), Vector3.zero, Quaternion.identity);

            this.CharacterStageObject = prefab.GetComponent<BaseUnitStageObject>();
            // The sprite is placed relative to the camera. For a camera at (0, 0) and a pyro
            // class, it lands at (-160, -315, 0); other classes land at (-120, -315, 0).
            this.CharacterStageObject.transform.position = new Vector3(CameraAnimManager.Instance.CameraPosition.x - 120f + xOffset, CameraAnimManager.Instance.CameraPosition.y - 315f, 0);
            this.CharacterStageObject.SetAsUiObject(character);
            // Links the character to its sprite before the palette coroutine starts.
            this.Character.SetStageObject(this.CharacterStageObject);

            StartCoroutine(_waitUntilPalettesAreLoaded(this.CharacterStageObject));
        }

        // The base type selected by PortraitFaceTypeId decides which images every layer below can
        // offer.
        PortraitDataObject portraitData = DynamicDataManager.Instance.PortraitCustomizationImages[character.PortraitFaceTypeId];
        List<string> hairList = new List<string>();
        List<string> facialHairList = new List<string>();
        List<string> agingList = new List<string>();
        List<string> apparelList = new List<string>();
        List<string> faceList = new List<string>();
        List<string> backgroundList = new List<string>();
        List<string> eyebrowList = new List<string>();
        List<string> eyeList = new List<string>();
        List<string> scarList = new List<string>();
        List<string> tattoosList = new List<string>();

        // A layer whose stored Id matches no option keeps index 0, so its first option becomes
        // selected.
        int hairIndex = 0, facialHairIndex = 0, apparelIndex = 0, faceIndex = 0, backgroundIndex = 0, eyebrowIndex = 0, eyeIndex = 0, scarIndex = 0, tatooIndex = 0;

        string Characterface = character.PortraitCustomizations[PortraitLayerEnum.Face];
        // Walks each layer value from Backgrounds up to, but not including, Count.
        for (PortraitLayerEnum portrait = PortraitLayerEnum.Backgrounds; portrait < PortraitLayerEnum.Count; portrait++)
        {
            foreach(XmlPortraitContent content in portraitData.Images[portrait].Values)
            {
                // Content tied to a face is offered only with that face. Content with a null or
                // empty Face is offered with every face.
                if (content.Face != null && content.Face != "" && content.Face != Characterface)
                {
                    continue;
                }
                switch (portrait)
                {
                    case PortraitLayerEnum.Hair:
                        if (character.PortraitCustomizations[PortraitLayerEnum.Hair] == content.Id)
                        {
                            // Count is read before Add, so it equals the position the matching
                            // item is about to take in both parallel lists.
                            hairIndex = Hair.Count;
                        }

                        Hair.Add(content);
                        hairList.Add(content.Label);
                        break;
                    case PortraitLayerEnum.FacialHair:
                        if (character.PortraitCustomizations[PortraitLayerEnum.FacialHair] == content.Id)
                        {
                            facialHairIndex = FacialHair.Count;
                        }

                        FacialHair.Add(content);
                        facialHairList.Add(content.Label);
                        break;
                    case PortraitLayerEnum.Aging:
                        // Aging options are collected, but there is neither a selector nor a
                        // stored index for them.
                        Aging.Add(content);
                        agingList.Add(content.Label);
                        break;
                    case PortraitLayerEnum.Apparel:
                        if (character.PortraitCustomizations[PortraitLayerEnum.Apparel] == content.Id)
                        {
                            apparelIndex = Apparel.Count;
                        }

                        Apparel.Add(content);
                        apparelList.Add(content.Label);
                        break;
                    case PortraitLayerEnum.Face:
                        if (character.PortraitCustomizations[PortraitLayerEnum.Face] == content.Id)
                        {
                            faceIndex = Face.Count;
                        }

                        Face.Add(content);
                        faceList.Add(content.Label);
                        break;
                    case PortraitLayerEnum.Eyebrows:
                        if (character.PortraitCustomizations[PortraitLayerEnum.Eyebrows] == content.Id)
                        {
                            eyebrowIndex = Eyebrows.Count;
                        }

                        Eyebrows.Add(content);
                        eyebrowList.Add(content.Label);
                        break;
                    case PortraitLayerEnum.Eyes:
                        if (character.PortraitCustomizations[PortraitLayerEnum.Eyes] == content.Id)
                        {
                            eyeIndex = Eyes.Count;
                        }

                        Eyes.Add(content);
                        eyeList.Add(content.Label);
                        break;
                    case PortraitLayerEnum.Backgrounds:
                        if (character.PortraitCustomizations[PortraitLayerEnum.Backgrounds] == content.Id)
                        {
                            backgroundIndex = Background.Count;
                        }

                        Background.Add(content);
                        backgroundList.Add(content.Label);
                        break;
                    case PortraitLayerEnum.Scars:
                        if (character.PortraitCustomizations[PortraitLayerEnum.Scars] == content.Id)
                        {
                            scarIndex = Scars.Count;
                        }

                        Scars.Add(content);
                        scarList.Add(content.Label);
                        break;
                    case PortraitLayerEnum.Tattoos:
                        if (character.PortraitCustomizations[PortraitLayerEnum.Tattoos] == content.Id)
                        {
                            tatooIndex = Tattoos.Count;
                        }

                        Tattoos.Add(content);
                        tattoosList.Add(content.Label);
                        break;
                }
            }
        }

        HairSelector.SetTextList(hairList, OnHairChanged, OnHairChanged);
        FacialHairSelector.SetTextList(facialHairList, OnFacialHairChanged, OnFacialHairChanged);
        ApparelSelector.SetTextList(apparelList, OnApparelChanged, OnApparelChanged);
        FaceSelector.SetTextList(faceList, OnFaceChanged, OnFaceChanged);
        EyebrowsSelector.SetTextList(eyebrowList, OnEyebrowsChanged, OnEyebrowsChanged);
        EyeSelector.SetTextList(eyeList, OnEyesChanged, OnEyesChanged);
        BackgroundSelector.SetTextList(backgroundList, OnBackgroundChanged, OnBackgroundChanged);
        ScarsSelector.SetTextList(scarList, OnScarsChanged, OnScarsChanged);
        TattooSelector.SetTextList(tattoosList, OnTattoosChanged, OnTattoosChanged);
        List<string> baseList = new List<string>();
        int defaultIndex = 0, curIndex = 0;
        // Base options follow the enumeration order of PortraitCustomizationImages.Values.
        // OnBaseChanged walks the same Values to turn an index back into an Id, so both depend on
        // that order being the same.
        foreach (PortraitDataObject data in DynamicDataManager.Instance.PortraitCustomizationImages.Values)
        {
            baseList.Add(data.Label);
            if (data.Id == Character.PortraitFaceTypeId)
            {
                defaultIndex = curIndex;
            }
            curIndex++;
        }
        BaseSelector.SetTextList(baseList, OnBaseChanged, OnBaseChanged);
        BaseSelector.SetIndex(defaultIndex);

        // Indices are applied only after every list is set, so each index points into its freshly
        // built list.
        HairSelector.SetIndex(hairIndex);
        FacialHairSelector.SetIndex(facialHairIndex);
        ApparelSelector.SetIndex(apparelIndex);
        FaceSelector.SetIndex(faceIndex);
        EyebrowsSelector.SetIndex(eyebrowIndex);
        EyeSelector.SetIndex(eyeIndex);
        BackgroundSelector.SetIndex(backgroundIndex);
        ScarsSelector.SetIndex(scarIndex);
        TattooSelector.SetIndex(tatooIndex);

        Portrait.SetCharacter(character);
    }

    /// <summary>
    /// Polls once per frame until the sprite's PaletteSwapper is assigned, then applies the stored
    /// palettes and builds the three palette selectors.
    /// </summary>
    private IEnumerator _waitUntilPalettesAreLoaded(BaseUnitStageObject obj)
    {
        while (obj.PaletteSwapper == null)
        {
            yield return null;
        }

        // Applies the character's saved palette indices to the sprite before any selector can
        // change them.
        obj.PaletteSwapper.UpdatePalette(Character.CurrentSkinPaletteIndex, Character.CurrentOutfitPaletteIndex, Character.CurrentHairPaletteIndex);

        List<string> colorsList = new List<string>();
        // Options are just their numbers; three hair palettes give "0", "1" and "2".
        for (int i = 0; i < obj.PaletteSwapper.NumHairPalettes; i++)
        {
            colorsList.Add(i.ToString());
        }

        // The hair palette selector is hidden when there are no hair palettes, while the outfit
        // and skin selectors below are always filled and shown.
        if (colorsList.Count == 0)
        {
            this.PaletteHairSelector.gameObject.SetActive(false);
        }
        else
        {
            this.PaletteHairSelector.gameObject.SetActive(true);
            this.PaletteHairSelector.SetTextList(colorsList, OnChangePaletteHairColor, OnChangePaletteHairColor);
            this.PaletteHairSelector.SetIndex(Character.CurrentHairPaletteIndex);
        }

        colorsList = new List<string>();
        for (int i = 0; i < obj.PaletteSwapper.NumOutfitPalettes; i++)
        {
            colorsList.Add(i.ToString());
        }

        this.PaletteOutfitSelector.SetTextList(colorsList, OnChangePaletteOutfitColor, OnChangePaletteOutfitColor);
        this.PaletteOutfitSelector.SetIndex(Character.CurrentOutfitPaletteIndex);

        colorsList = new List<string>();
        for (int i = 0; i < obj.PaletteSwapper.NumSkinPalettes; i++)
        {
            colorsList.Add(i.ToString());
        }

        this.PaletteSkinSelector.SetTextList(colorsList, OnChangePaletteSkinColor, OnChangePaletteSkinColor);
        this.PaletteSkinSelector.SetIndex(Character.CurrentSkinPaletteIndex);
    }

    /// <summary>
    /// Turns a base selector index into a portrait Id by counting through the same Values that
    /// SetCharacter listed. An index past the end keeps the "make1" fallback.
    /// </summary>
    private void OnBaseChanged(int newIndex)
    {
        string portraitId = "make1";
        int currentIndex = 0;
        foreach (PortraitDataObject data in DynamicDataManager.Instance.PortraitCustomizationImages.Values)
        {
            // Post-increment compares the count before stepping, so index 0 matches the first
            // entry.
            if (currentIndex++ == newIndex)
            {
                portraitId = data.Id;
                break;
            }
        }
        Character.PortraitFaceTypeId = portraitId;
        // A full rebuild is needed because the new base changes every layer's option list.
        SetCharacter(Character);
    }

    /// <summary>
    /// Layer handlers translate the selector index through the parallel list built in SetCharacter
    /// and store that content's Id under the layer key.
    /// </summary>
    private void OnHairChanged(int newIndex)
    {
        var keyName = PortraitLayerEnum.Hair;
        Character.PortraitCustomizations[keyName] = Hair[newIndex].Id;
        Portrait.SetCharacter(Character);
    }

    private void OnFacialHairChanged(int newIndex)
    {
        var keyName = PortraitLayerEnum.FacialHair;
        Character.PortraitCustomizations[keyName] = FacialHair[newIndex].Id;
        Portrait.SetCharacter(Character);
    }

    private void OnApparelChanged(int newIndex)
    {
        var keyName = PortraitLayerEnum.Apparel;
        Character.PortraitCustomizations[keyName] = Apparel[newIndex].Id;
        Portrait.SetCharacter(Character);
    }

    /// <summary>
    /// Unlike the other layers, a face change reruns SetCharacter, because the Face filter decides
    /// which options every other layer offers.
    /// </summary>
    private void OnFaceChanged(int newIndex)
    {
        var keyName = PortraitLayerEnum.Face;
        Character.PortraitCustomizations[keyName] = Face[newIndex].Id;

        SetCharacter(Character);
    }

    private void OnEyebrowsChanged(int newIndex)
    {
        var keyName = PortraitLayerEnum.Eyebrows;
        Character.PortraitCustomizations[keyName] = Eyebrows[newIndex].Id;
        Portrait.SetCharacter(Character);
    }

    private void OnEyesChanged(int newIndex)
    {
        var keyName = PortraitLayerEnum.Eyes;
        Character.PortraitCustomizations[keyName] = Eyes[newIndex].Id;
        Portrait.SetCharacter(Character);
    }

    private void OnBackgroundChanged(int newIndex)
    {
        var keyName = PortraitLayerEnum.Backgrounds;
        Character.PortraitCustomizations[keyName] = Background[newIndex].Id;
        Portrait.SetCharacter(Character);
    }

    private void OnScarsChanged(int newIndex)
    {
        var keyName = PortraitLayerEnum.Scars;
        Character.PortraitCustomizations[keyName] = Scars[newIndex].Id;

        Portrait.SetCharacter(Character);
    }

    private void OnTattoosChanged(int newIndex)
    {
        var keyName = PortraitLayerEnum.Tattoos;
        Character.PortraitCustomizations[keyName] = Tattoos[newIndex].Id;

        Portrait.SetCharacter(Character);
    }

    /// <summary>
    /// Parallel to the selector label lists and rebuilt by each SetCharacter call; a handler index
    /// is valid only for the list built by the latest call.
    /// </summary>
    private List<XmlPortraitContent> Hair = new List<XmlPortraitContent>();
    private List<XmlPortraitContent> FacialHair = new List<XmlPortraitContent>();
    private List<XmlPortraitContent> Aging = new List<XmlPortraitContent>();
    private List<XmlPortraitContent> Tattoos = new List<XmlPortraitContent>();
    private List<XmlPortraitContent> Apparel = new List<XmlPortraitContent>();
    private List<XmlPortraitContent> Face = new List<XmlPortraitContent>();
    private List<XmlPortraitContent> Background = new List<XmlPortraitContent>();
    private List<XmlPortraitContent> Eyebrows = new List<XmlPortraitContent>();
    private List<XmlPortraitContent> Eyes = new List<XmlPortraitContent>();
    private List<XmlPortraitContent> Scars = new List<XmlPortraitContent>();
}
