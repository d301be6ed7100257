/*
 * Gives a character's paper doll its pointer behaviour. Hovering shows the scene's injuries
 * overlay for the character at this element's height, and leaving hides it. Clicking spawns the
 * injury details prefab centred under the object named "Canvas" and fills it with the character's
 * injuries.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PaperDollUI : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    private InjuriesOverlay mInjuriesOverlay;

    private BaseClass mCharacter;

    public GameObject InjuryDetailsPrefab;

    void Start()
    {
        // The enter and exit handlers use this overlay, so it is looked up once in Start.
        mInjuriesOverlay = FindObjectOfType<InjuriesOverlay>();
    }

    public void SetCharacter(BaseClass character)
    {
        mCharacter = character;
        UpdateCharacter();
    }

    public void UpdateCharacter()
    {
        BaseClass character = mCharacter;
        if (character != null)
        {
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Passes this element's world height so the overlay can line up with it.
        mInjuriesOverlay.ShowInjuries(mCharacter, this.transform.position.y);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    public void OnPointerUp(PointerEventData eventData)
    {
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        GameObject obj = GameObject.Instantiate(InjuryDetailsPrefab, Vector3.zero, Quaternion.identity);
        // Parenting keeps the world position, so the next line resets the local position to centre
        // it on the canvas.
        obj.transform.SetParent(GameObject.Find("Canvas").transform);
        obj.transform.localPosition = Vector3.zero;

        obj.GetComponent<InjuryPaperDollDetails>().SetInjuries(mCharacter);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        mInjuriesOverlay.HideInjuries();
    }
}
