/*
 * One clickable poster on the bounty board, bound to a single cached bounty and the BountyView
 * that shows its details. Hovering shows the poster's highlight child and previews the bounty in
 * the view. Selecting it accepts the bounty: the notice comes off the city board, joins the
 * guild's active bounties, the poster art is hidden and this component removes itself.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

class BountyNotice : GridListItem, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    private CachedBounty Bounty;
    private BountyView View;
    [SerializeField] private GameObject[] Posters;
    [SerializeField] private GameObject Images;
    [SerializeField] private GameObject PosterImage;
    [SerializeField] private TextMeshProUGUI Difficulty;

    public override void Awake()
    {
        foreach (GameObject go in Posters)
            go.SetActive(false);

        // Shows one randomly chosen poster variant, so Posters must not be empty. The serialized
        // PosterImage value is replaced here.
        PosterImage = Posters[UnityEngine.Random.Range(0, Posters.Length)];
        PosterImage.SetActive(true);
    }

    public void SetBounty(CachedBounty bounty, BountyView view)
    {
        Bounty = bounty;
        View = view;

        Difficulty.SetText(Utility.GetDifficultySkulls(Bounty.Difficulty, false));
    }

    public override void OnSelect()
    {
        base.OnSelect();
        FModSounds.Instance.PlayOneShot(FModEvents.RipPaper);

        // Removes the original board entry wrapped by the cached bounty, so the notice is not
        // rebuilt the next time the board opens.
        View.City.BountyBoardNotices.Remove(Bounty.Bounty);
        View.SetCurrentBounty(null);
        GuildManager.Instance.AddActiveBounty(Bounty);
        Images.SetActive(false);
        
        SetHighlight(false);
        CityViewerController.Instance.InsideTownHubScreen.UpdateNotifications();
        // Destroys only this component, not its GameObject, so the row stays in the list but stops
        // reacting to hover and clicks.
        Destroy(this);
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        // The first child of each poster variant serves as its hover highlight.
        PosterImage.transform.GetChild(0).gameObject.SetActive(true);
        View.SetCurrentBounty(Bounty);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        PosterImage.transform.GetChild(0).gameObject.SetActive(false);
        View.SetCurrentBounty(null);
    }
}
