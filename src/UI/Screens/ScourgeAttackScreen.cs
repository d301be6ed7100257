/*
 * Destroys itself once the world map's scourge attack camera animation has run. Update waits for
 * the flag to turn true, latches IsActive, then destroys the screen when the flag turns false.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScourgeAttackScreen : InputHandlerBase
{
    private bool IsActive;

    public void Awake()
    {
        Hints = new List<HintObject>();
    }

    public override void OnEnable()
    {
        base.OnEnable();
        HasSoloFocus = true;
    }

    public void Update()
    {
        if (!IsActive)
        {
            IsActive = WorldInfo.Instance.WorldMap._animatingScourgeAttackCamera;
        }
        else
        {
            if (!WorldInfo.Instance.WorldMap._animatingScourgeAttackCamera)
            {
                Destroy(gameObject);
            }
        }
    }
}
