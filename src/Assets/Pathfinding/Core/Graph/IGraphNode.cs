/// <summary> Node of a graph.</summary>
public interface IGraphNode
{
    /// <summary> Returns the distance to the specified node</summary>
    int GetDistance(IGraphNode other);
}
