using UnityEngine;
using UnityEngine.Assertions;

/// <summary> Determines how distances are calculated, or rather what shape a distance function should have</summary>
public enum Heuristic
{
    /// <summary> <code>abs(a.x-b.x)+abs(a.y-b.y)</code></summary>
    Manhattan,

    /// <summary> Like Manhattan, but allows diagonal movement as well.</summary>
    DiagonalManhattan,

    /// <summary> <code>sqrt(pow(a.x-b.x,2) + pow(a.y-b.y,2))</code></summary>
    Euclidean,

    /// <summary> <code>0</code></summary>
    None,
}
