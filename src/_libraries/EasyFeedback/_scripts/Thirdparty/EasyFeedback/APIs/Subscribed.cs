/*
 * Serializable holder for one subscription flag in _value, false by default.
 */
namespace EasyFeedback.APIs {
    [System.Serializable]
    public struct Subscribed {
#pragma warning disable 0649
        public bool _value;
#pragma warning restore 0649
    }
}
