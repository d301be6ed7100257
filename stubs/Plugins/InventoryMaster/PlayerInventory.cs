// Stand-in for Inventory Master's PlayerInventory (as the game uses it): the party object's component that knows the
// character equipment panel and the use-item window, and opens/closes that window.
using UnityEngine;

public class PlayerInventory : MonoBehaviour
{
    public static PlayerInventory Instance { get; private set; }

    public GameObject characterSystem;
    public GameObject useItemUi;

    private void Awake()
    {
        Instance = this;
    }

    // Toggles the use-item window.
    public void OpenInventory()
    {
        if (useItemUi != null) useItemUi.SetActive(!useItemUi.activeSelf);
    }

    public void ForceCloseUseItemUi()
    {
        if (useItemUi != null) useItemUi.SetActive(false);
    }
}
