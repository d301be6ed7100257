/*
 * Draws a character portrait either as a single sprite or as a stack of layer images. SetCharacter
 * chooses the path. Enemies and custom portrait data go through SetImage, which puts one sprite on
 * Face and disables every other layer. Normal characters have every layer enabled, and each layer
 * gets the sprite that matches the character's customization id for it. FadeInPortrait sets
 * Group's alpha straight to 1, and _fadeIn tweens that alpha from 0 to 1 over 0.65 seconds.
 */
using System.Collections;
using TinyTween;
using UnityEngine;
using UnityEngine.UI;

public class TioPortraits : MonoBehaviour
{
    [SerializeField]
    private Image Background;
    [SerializeField]
    private Image Face;
    [SerializeField]
    private Image Aging;
    [SerializeField]
    private Image Eyes;
    [SerializeField]
    private Image Scars;
    [SerializeField]
    private Image Tattoos;
    [SerializeField]
    private Image Eyebrows;
    [SerializeField]
    private Image Hair;
    [SerializeField]
    private Image Apparel;
    [SerializeField]
    private Image FacialHair;
    [SerializeField]
    private Image ApparelTop;
    [SerializeField]
    private CanvasGroup Group;


    public void Awake()
    {
    }

    /// <summary>
    /// Face is not enabled here, so a Face that was disabled earlier stays hidden.
    /// </summary>
    public void SetImage(Sprite image)
    {
        Background.enabled = false;
        Face.overrideSprite = image;
        Aging.enabled = false;
        Eyes.enabled = false;
        Scars.enabled = false;
        Tattoos.enabled = false;
        Eyebrows.enabled = false;
        Hair.enabled = false;
        Apparel.enabled = false;
        FacialHair.enabled = false;
        ApparelTop.enabled = false;
    }


    public void FadeInPortrait()
    {
        Group.alpha = 1;
    }


    private IEnumerator _fadeIn()
    {
        FloatTween fader = new FloatTween();
        fader.Start(0, 1, 0.65f, ScaleFuncs.Linear);
        while (fader.State == TweenState.Running)
        {
            fader.Update(Time.deltaTime);
            Group.alpha = fader.CurrentValue;
            yield return null;
        }
    }


    public void SetCharacter(BaseClass character)
    {
        // With no character, this falls back to the first roster entry and draws it through the
        // recursive call. The checks below are then skipped, because both require a non-null
        // character. If the first roster entry is also null, nothing is drawn.
        if (character == null)
        {
            Debug.LogWarning("Need to figure out what to do for a council member that doesn't have a BaseClass associated with it");
            if (GuildManager.Instance.GetRoster()[0] != null)
            {
                SetCharacter(GuildManager.Instance.GetRoster()[0]);
            }
        }
        // Enemies carry a single PortraitImage, so they skip the layered path entirely.
        if (character is BaseEnemy)
        {
            SetImage(((BaseEnemy)character).PortraitImage);
            return;
        }
        if (character != null)
        {
            // Portrait data is looked up by the character's face type id. For custom data, the
            // Backgrounds image under the data's own Id becomes the whole portrait, and nothing is
            // drawn if that entry is null.
            PortraitDataObject partySelections = DynamicDataManager.Instance.PortraitCustomizationImages[character.PortraitFaceTypeId];
            if (partySelections.IsCustom)
            {
                if (partySelections.Images[PortraitLayerEnum.Backgrounds][partySelections.Id] != null)
                {
                    SetImage(partySelections.Images[PortraitLayerEnum.Backgrounds][partySelections.Id].SpriteImage);
                    return;
                }
            }
            else
            {
                // Every layer is enabled first, which undoes any SetImage call made for an earlier
                // character on this component.
                Background.enabled = true;
                Face.enabled = true;
                Aging.enabled = true;
                Eyes.enabled = true;
                Scars.enabled = true;
                Tattoos.enabled = true;
                Eyebrows.enabled = true;
                Hair.enabled = true;
                Apparel.enabled = true;
                FacialHair.enabled = true;
                ApparelTop.enabled = true;
                // A layer keeps its previous sprite when the character's id for that layer is
                // missing from the data.
                if (partySelections.Images[PortraitLayerEnum.Backgrounds].ContainsKey(character.PortraitCustomizations[PortraitLayerEnum.Backgrounds]))
                {
                    Background.overrideSprite = partySelections.Images[PortraitLayerEnum.Backgrounds][character.PortraitCustomizations[PortraitLayerEnum.Backgrounds]].SpriteImage;
                }
                if (partySelections.Images[PortraitLayerEnum.Face].ContainsKey(character.PortraitCustomizations[PortraitLayerEnum.Face]))
                {
                    Face.overrideSprite = partySelections.Images[PortraitLayerEnum.Face][character.PortraitCustomizations[PortraitLayerEnum.Face]].SpriteImage;
                }
                // Aging is keyed by the Face id, not by an Aging id, so the aging art follows the
                // chosen face.
                if (partySelections.Images[PortraitLayerEnum.Aging].ContainsKey(character.PortraitCustomizations[PortraitLayerEnum.Face]))
                {
                    Aging.overrideSprite = partySelections.Images[PortraitLayerEnum.Aging][character.PortraitCustomizations[PortraitLayerEnum.Face]].SpriteImage;
                }
                if (partySelections.Images[PortraitLayerEnum.Eyes].ContainsKey(character.PortraitCustomizations[PortraitLayerEnum.Eyes]))
                {
                    Eyes.overrideSprite = partySelections.Images[PortraitLayerEnum.Eyes][character.PortraitCustomizations[PortraitLayerEnum.Eyes]].SpriteImage;
                }
                if (partySelections.Images[PortraitLayerEnum.Scars].ContainsKey(character.PortraitCustomizations[PortraitLayerEnum.Scars]))
                {
                    Scars.overrideSprite = partySelections.Images[PortraitLayerEnum.Scars][character.PortraitCustomizations[PortraitLayerEnum.Scars]].SpriteImage;
                }
                if (partySelections.Images[PortraitLayerEnum.Tattoos].ContainsKey(character.PortraitCustomizations[PortraitLayerEnum.Tattoos]))
                {
                    Tattoos.overrideSprite = partySelections.Images[PortraitLayerEnum.Tattoos][character.PortraitCustomizations[PortraitLayerEnum.Tattoos]].SpriteImage;
                }
                if (partySelections.Images[PortraitLayerEnum.Eyebrows].ContainsKey(character.PortraitCustomizations[PortraitLayerEnum.Eyebrows]))
                {
                    Eyebrows.overrideSprite = partySelections.Images[PortraitLayerEnum.Eyebrows][character.PortraitCustomizations[PortraitLayerEnum.Eyebrows]].SpriteImage;
                }
                if (partySelections.Images[PortraitLayerEnum.Hair].ContainsKey(character.PortraitCustomizations[PortraitLayerEnum.Hair]))
                {
                    Hair.overrideSprite = partySelections.Images[PortraitLayerEnum.Hair][character.PortraitCustomizations[PortraitLayerEnum.Hair]].SpriteImage;
                }
                if (partySelections.Images[PortraitLayerEnum.Apparel].ContainsKey(character.PortraitCustomizations[PortraitLayerEnum.Apparel]))
                {
                    Apparel.overrideSprite = partySelections.Images[PortraitLayerEnum.Apparel][character.PortraitCustomizations[PortraitLayerEnum.Apparel]].SpriteImage;
                }
                if (partySelections.Images[PortraitLayerEnum.FacialHair].ContainsKey(character.PortraitCustomizations[PortraitLayerEnum.FacialHair]))
                {
                    FacialHair.overrideSprite = partySelections.Images[PortraitLayerEnum.FacialHair][character.PortraitCustomizations[PortraitLayerEnum.FacialHair]].SpriteImage;
                }
                else
                {
                    character.PortraitCustomizations[PortraitLayerEnum.FacialHair] = "empty";
                    FacialHair.overrideSprite = partySelections.Images[PortraitLayerEnum.FacialHair]["empty"].SpriteImage;
                }
                // ApparelTop is shown only when one of its entries has an Id equal to the
                // character's apparel id; otherwise it stays disabled.
                ApparelTop.enabled = false;
                foreach (XmlPortraitContent content in partySelections.Images[PortraitLayerEnum.ApparelTop].Values)
                {
                    if (content.Id == character.PortraitCustomizations[PortraitLayerEnum.Apparel].ToString())
                    {
                        ApparelTop.enabled = true;
                        ApparelTop.overrideSprite = content.SpriteImage;
                        break;
                    }
                }
                // Hair is hidden while an apparel top is shown, unless that top's sprite is named
                // "empty".
                Hair.gameObject.SetActive(!ApparelTop.enabled || ApparelTop.overrideSprite.name == "empty");
                // The aging layer appears from age 50 upward: age 49 hides it and age 50 shows it.
                Aging.gameObject.SetActive(character.CharacterInfo.GetAge() >= 50);
            }
        }
    }
}
