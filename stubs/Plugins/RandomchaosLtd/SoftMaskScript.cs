// Stand-in for Randomchaos Ltd's SoftMaskScript (a UI soft mask shader driver): rendering is not done here,
// so it only holds the alpha mask texture it is given.
using UnityEngine;

namespace RandomchaosLtd.SAUIM
{
    public class SoftMaskScript : MonoBehaviour
    {
        public Texture AlphaMask;
    }
}
