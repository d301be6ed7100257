/*
 * Serializable pair of key codes, primary and secondary, for one binding.
 */
using UnityEngine;

namespace NordaVik.CompleteControl {

    [System.Serializable]
    public struct hInputBundle {
        public KeyCode Primary;
        public KeyCode Secondary;
    }
}
