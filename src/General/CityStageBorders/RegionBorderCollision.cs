/*
 * Tells the parent's RegionBorder when an object named "RegionCol" enters this trigger.
 */
using UnityEngine;

public class RegionBorderCollision : MonoBehaviour
{
    
    public void OnTriggerEnter2D(Collider2D collision) {
        if(collision.gameObject.name == "RegionCol") {
            transform.parent.GetComponent<RegionBorder>().OnTryEnterRegion();
        }
        
    }
}
