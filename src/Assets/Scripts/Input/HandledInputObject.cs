using UnityEngine;

/// <summary>
/// The value of an action as TioInputManager.HandleInput read it this frame: a bool for buttons, a Vector2 for sticks
/// and movement, a float for the scroll wheel.
/// </summary>
public class HandledInputObject
{
    public object Obj;

    public bool AsBool => Obj is bool b && b;

    public Vector2 AsVector2
    {
        get
        {
            if (Obj is Vector2 v2) return v2;
            if (Obj is Vector3 v3) return new Vector2(v3.x, v3.y);
            return Vector2.zero;
        }
    }

    public float AsFloat
    {
        get
        {
            if (Obj is float f) return f;
            if (Obj is bool b) return b ? 1f : 0f;
            return 0f;
        }
    }
}
