// Stand-in for the EasyFeedback asset's Trello API records that the collections in src (BoardCollection,
// ListCollection, LabelCollection) hold: each is known by its id and name.
namespace EasyFeedback.APIs
{
    [System.Serializable]
    public struct Board { public string id, name; }

    [System.Serializable]
    public struct List { public string id, name; }

    [System.Serializable]
    public struct Label { public string id, name, color; }
}
