/*
 * Serializable wrapper holding an array of List values in lists.
 */
namespace EasyFeedback.APIs{
    [System.Serializable]
    public struct ListCollection {
        public List[] lists;
    }
}
