// Stand-ins for the Unity packages the game names only in a `using` (UnityEngine.Serialization, .Assertions,
// .Analytics, .Playables, .Networking, TMPro.SpriteAssetUtilities): each holds one small
// type of its own so that the namespace exists.
using System;

namespace UnityEngine.Serialization
{
    // Stand-in for Unity's FormerlySerializedAs: the field's old serialized name (no serializer reads it here).
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { this.oldName = oldName; }
        public string oldName { get; }
    }
}

namespace UnityEngine.Assertions
{
    // Stand-in for Unity's Assert: a failed assertion throws.
    public class AssertionException : Exception
    {
        public AssertionException(string message) : base(message) { }
    }

    public static class Assert
    {
        public static void IsTrue(bool condition, string message = null)
        {
            if (!condition) throw new AssertionException(message ?? "Assertion failed: value was false");
        }
    }
}

namespace UnityEngine.Analytics
{
    // Stand-in for Unity Analytics' result codes (no analytics service is reached).
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled }
}

namespace UnityEngine.Playables
{
    // Stand-in for Unity's playable play state (no timeline runs).
    public enum PlayState { Paused, Playing }
}

namespace UnityEngine.Networking
{
    // Stand-in for Unity's web requests: the game must not reach a network, so every request ends with an error.
    public class UnityWebRequest
    {
        public UnityWebRequest(string url) { this.url = url; }
        public string url { get; }
        public string error => "No network in this build";
    }
}

namespace TMPro.SpriteAssetUtilities
{
    // Stand-in for TMP's sprite sheet import formats (no sprite assets are imported).
    public enum SpriteAssetImportFormats { None, TexturePacker }
}
