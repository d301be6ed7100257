/*

Allows extra data to be sent to the skill tooltip panel of the skill menu

*/
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A skill that sets nothing gets full details, AOE text "1", cast time "Instant" and the "Center"
/// preview animation.
/// </summary>
public class SkillToolTipInfo {

    //////////////////
    // Data members
    //////////////////

    // If true, the tooltip won't show what kind of weapon interacts with the Onx delta formula
    public bool minimalDetails = false;

    // Text about the AOE type - the hex display is separate, but this would give some added info
    public string aoeDetails = "1";

    // Text about an abilities cast time, since we don't necessarily have a number for the cast time
    // and rather a string
    public string castTimeInfo = "Instant";

    // What animation to play on the hex display panel
    public string hexPreviewAnim = "Center";

}
