/*
 * Shows a character's injuries on a paper-doll panel: each body-region highlight starts hidden,
 * then SetInjuries lights the region for each injury and lists every injury's label and
 * description in the hover text. Awake must run before SetInjuries, because Awake hides every
 * region and clears the text. The close handler destroys the whole panel.
 */
using UnityEngine;
using TMPro;


public class InjuryPaperDollDetails : MonoBehaviour 
{
    public TextMeshProUGUI HoverText;
    
    /// <summary>
    /// Region highlights, one per body area. Several injury locations map to the same region, so a
    /// region shows if any of its locations is injured.
    /// </summary>
    public GameObject
        Head,
        Torso,
        LeftArm,
        RightArm,
        LeftHand,
        RightHand,
        LeftLeg,
        RightLeg,
        LeftFoot,
        RightFoot;

    
    /// <summary>
    /// Starts with every region hidden and the hover text empty, so a character with no injuries
    /// shows a blank doll.
    /// </summary>
    public void Awake() 
    {
        Head.SetActive(false);
        Torso.SetActive(false);
        LeftArm.SetActive(false);
        RightArm.SetActive(false);
        LeftHand.SetActive(false);
        RightHand.SetActive(false);
        LeftLeg.SetActive(false);
        RightLeg.SetActive(false);
        LeftFoot.SetActive(false);
        RightFoot.SetActive(false);
        
        HoverText.SetText("");
    }

    public void OnCloseClicked()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Appends each injury as "label : description" followed by two line breaks. Regions are only
    /// switched on here, never off, so calling this twice on one panel keeps the regions lit for
    /// the first character.
    /// </summary>
    public void SetInjuries(BaseClass character)
    {
        string text = "";
        foreach (BodyPartInjuryTier injury in character.GetInjuries())
        {
            text += injury.InjuryLabel + " : " + injury.Description;
            text += "\n\n";

            // A location not listed in any case still adds its text but lights no region.
            switch (injury.TypeEnum)
            {
                case BodyPartLocationEnum.LeftHand:
                case BodyPartLocationEnum.LeftForearm:
                    LeftHand.SetActive(true);
                    break;
                case BodyPartLocationEnum.LeftElbow:
                case BodyPartLocationEnum.LeftShoulder:
                    LeftArm.SetActive(true);
                    break;
                case BodyPartLocationEnum.LeftAnkle:
                    LeftFoot.SetActive(true);
                    break;
                case BodyPartLocationEnum.LeftKnee:
                case BodyPartLocationEnum.LeftThigh:
                case BodyPartLocationEnum.LeftHamstring:
                    LeftLeg.SetActive(true);
                    break;
                
                case BodyPartLocationEnum.RightAnkle:
                    RightFoot.SetActive(true);
                    break;
                case BodyPartLocationEnum.RightHand:
                case BodyPartLocationEnum.RightForearm:
                    RightHand.SetActive(true);
                    break;
                case BodyPartLocationEnum.RightElbow:
                case BodyPartLocationEnum.RightShoulder:
                    RightArm.SetActive(true);
                    break;
                case BodyPartLocationEnum.RightKnee:
                case BodyPartLocationEnum.RightThigh:
                case BodyPartLocationEnum.RightHamstring:
                    RightLeg.SetActive(true);
                    break;
                
                //heads
                case BodyPartLocationEnum.Skull:
	                case BodyPartLocationEnum.LeftEye:
	                case BodyPartLocationEnum.RightEye:
	                case BodyPartLocationEnum.LeftEar:
	                case BodyPartLocationEnum.RightEar:
	                case BodyPartLocationEnum.Nose:
	                case BodyPartLocationEnum.Jaw:
	                case BodyPartLocationEnum.Neck:
                    case BodyPartLocationEnum.Concussion:

                    // Concussion counts as a head injury here, along with the skull, face and neck
                    // locations.
                    Head.SetActive(true);
                    break;
                
                //torso
                case BodyPartLocationEnum.RibCage:
	                case BodyPartLocationEnum.Spine:
	                case BodyPartLocationEnum.CollarBone:
	                case BodyPartLocationEnum.Heart:
	                case BodyPartLocationEnum.Groin:
	                case BodyPartLocationEnum.Sternum:
                    Torso.SetActive(true);
                    break;
            }
        }

        // Set once after the loop, so the text is replaced in a single update.
        HoverText.SetText(text);
    }
}
