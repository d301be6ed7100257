using UnityEngine;

/// <summary>
/// UnityThread is zero, so an unset field of this type runs on Unity's thread. SeparateAndUnityInit
/// never calls Apply, so work placed there will not run.
/// </summary>
public enum GraphUpdateThreading
{
    /// <summary>Called during Unity's Late Update call</summary>
    UnityThread,

    /// <summary>
    /// Called when pathfinding threads are active.
    /// For example you cannot modify any UnityEngine data here
    /// nor can you call any methods that does, because although
    /// it will often work, it can cause race conditions which
    /// corrupt the game.\n
    /// This function allows the ability to perform updates in a
    /// completely safe way without pausing pathfinding threads
    /// at all. However only a very limited number of functions can
    /// be called using this approach.\n
    /// An init function is also called on the same thread, right
    /// before the Apply function is called (but after the Unity Thread function has been called)
    /// </summary>
    SeparateThread,

    /// <summary>
    /// An Init call is made as a SeparateThread call,
    /// but no call is made for Apply. An additional call
    /// is made in Unity Thread too.
    /// </summary>
    SeparateAndUnityInit
}
