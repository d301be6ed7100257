// Stand-ins for Unity namespaces the game only names in a `using`: each holds one small type of its own so that
// the namespace exists.
namespace UnityEngine.Audio
{
    // Stand-in for Unity's AudioMixer asset: no audio device, nothing is mixed.
    public class AudioMixer : Object { }
}

namespace UnityEngine.Animations
{
    // Stand-in for Unity's Axis flags of the animation constraints.
    [System.Flags] public enum Axis { None = 0, X = 1, Y = 2, Z = 4 }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    // Stand-in for Unity's social platform user profile: a name only (there is no platform).
    public class UserProfile
    {
        public string userName { get; set; } = "";
    }
}

namespace UnityEngine.UIElements
{
    // Stand-in for Unity's UI Toolkit element: the game builds no UI Toolkit panels.
    public class VisualElement { }
}

namespace UnityEngine.TextCore
{
    // Stand-in for Unity's font face metrics.
    public struct FaceInfo
    {
        public float pointSize { get; set; }
    }
}

namespace UnityEngine
{
    // Stand-in for Unity's legacy TextAlignment.
    public enum TextAlignment { Left = 0, Center = 1, Right = 2 }
}
