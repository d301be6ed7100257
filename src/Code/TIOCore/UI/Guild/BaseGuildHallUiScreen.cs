/*
 * Base class for the guild hall screens. Awake finds the GuildUiManager on the object tagged
 * GuildHallUi. While the screen is enabled, it is subscribed to the new-employee-hired event,
 * which calls the overridable NewEmployeeHired hook, and OnDisable removes that subscription.
 */
using UnityEngine;

public class BaseGuildHallUiScreen : MonoBehaviour
{
    protected GuildUiManager mGuildUiManager;

    public virtual void Awake()
    {
        mGuildUiManager = GameObject.FindGameObjectWithTag("GuildHallUi").GetComponent<GuildUiManager>();
    }

    public virtual void OnChangeVisibility(bool visible)
    {
    }

    public virtual void OnEnable()
    {
        EventManager.Instance.OnNewEmployeeHired += new EventManager.NewEmployeeHired(NewEmployeeHired);
    }

    public virtual void OnDisable()
    {
        EventManager.Instance.OnNewEmployeeHired -= new EventManager.NewEmployeeHired(NewEmployeeHired);
    }

    public virtual void NewEmployeeHired(ref Worker worker, JobEnum job)
    {
    }
}
