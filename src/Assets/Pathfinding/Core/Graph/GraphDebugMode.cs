using UnityEngine;

/// <summary>
/// Determines how a graph should be drawn in the editor.
/// </summary>
public enum GraphDebugMode
{
    Areas,
    G,
    H,
    F,
    Penalty,
    Connections,
    /// <summary>
    /// Add new modes at the end so existing stored integers keep their meaning.
    /// </summary>
    Tags
}
