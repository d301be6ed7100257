/*
 * Spawns popups from prefabs and keeps them in a list that works like a stack, with the newest
 * entry last. By default, a spawn first closes the newest popup, then instantiates the prefab,
 * sets its text, parents it under the object named "Canvas", applies the width and adds it to the
 * list. ShutdownCurrentPop closes only the newest one.
 */
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

public class PopupManager : MonoBehaviour
{
    private static PopupManager _instance;
    public static PopupManager Instance
    {
        get
        {
            // Found lazily and searched for again on each access while it is still null.
            if (_instance == null) _instance = FindObjectOfType(typeof(PopupManager)) as PopupManager;
            return _instance;
        }
    }

    public delegate void PopupButtonCallback();
    public static int DEFAULT_POP_SIZE = 600;

    private List<GenPop> mCurrentPop = new List<GenPop>();

    /// <summary>
    /// Popups destroyed elsewhere still count here until the next ShutdownCurrentPop prunes them.
    /// </summary>
    public bool DoesPopupExist { get => mCurrentPop.Count > 0; }

    public GenPop SpawnGenPop(string header, string body)
    {
        return SpawnGenPop(header, body, DEFAULT_POP_SIZE, "Prefabs/UI/Popup/Popup.prefab");
    }

    public GenPop SpawnGenPop(string header, string body, int width, string prefab = "Prefabs/UI/Popup/Popup.prefab", bool isSolo = true)
    {
        // With isSolo false, the new popup stacks on top of the existing ones.
        if (isSolo) ShutdownCurrentPop();
        GameObject popObj = Instantiate(Loader.Instance.LoadAsset(prefab), new Vector2(0.0f, 0.0f), Quaternion.identity);
        GenPop gpop = popObj.GetComponent<GenPop>();
        gpop.SetText(header, body);
        // Needs a scene object named "Canvas"; passing false keeps the prefab's local layout.
        popObj.transform.SetParent(GameObject.Find("Canvas").transform, false);
        gpop.SetWidth(width);
        mCurrentPop.Add(gpop);
        return gpop;
    }

    public GenPop SpawnGenPopWithHeader(string header, string body, int width)
    {
        return SpawnGenPop(header, body, width, "Prefabs/UI/Popup/PopupWithHeader.prefab");
    }

    public GenPop SpawnSimpleGenPop(string header, string body, bool isSolo = true)
    {
        return SpawnGenPop(header, body, DEFAULT_POP_SIZE, "Prefabs/UI/Popup/SimplePopup.prefab", isSolo);
    }

    public void ShutdownCurrentPop()
    {
        // Destroyed popups compare equal to null in Unity, so pruning them ensures the last entry
        // is a live popup.
        mCurrentPop.RemoveAll(d => d == null);
        if (mCurrentPop.Count > 0)
        {
            mCurrentPop[mCurrentPop.Count - 1].Shutdown();
            mCurrentPop.RemoveAt(mCurrentPop.Count - 1);
        }
    }
}
