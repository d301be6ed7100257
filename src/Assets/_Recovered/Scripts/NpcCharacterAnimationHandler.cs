/*
 * Component whose Awake and OnStep handlers are empty and do nothing when called.
 */
using UnityEngine;

public class NpcCharacterAnimationHandler : MonoBehaviour {
    public void Awake() {
    }

    public void OnStep() {
    }
}
