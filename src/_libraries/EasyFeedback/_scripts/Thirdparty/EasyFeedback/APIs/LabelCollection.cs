/*
 * Serializable wrapper holding an array of Label values in labels.
 */
namespace EasyFeedback.APIs {
    [System.Serializable]
    public struct LabelCollection {
        public Label[] labels;
    }
}
