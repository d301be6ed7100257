/*
 * Serializable wrapper holding an array of Board values in boards.
 */
namespace EasyFeedback.APIs {
    [System.Serializable]
    public struct BoardCollection {
        public Board[] boards;
    }
}
