/*
 * Records a hit's damage type and tints each sprite under the effect with that type's colour.
 * Types absent from the table, such as NONE or SLASHING, fall back to white.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The impact effect of a magical hit, tinted by the damage type.
/// </summary>
public class MagicHitEffect : MonoBehaviour
{
    public ResistType Type { get; private set; }

    /// <summary>
    /// FREEZE and SLOW share the same pale blue.
    /// </summary>
    private static readonly Dictionary<ResistType, Color> Colors = new Dictionary<ResistType, Color>
    {
        { ResistType.BURN, new Color(1f, 0.45f, 0.1f) },
        { ResistType.FREEZE, new Color(0.55f, 0.85f, 1f) },
        { ResistType.SLOW, new Color(0.55f, 0.85f, 1f) },
        { ResistType.CHARM, new Color(1f, 0.45f, 0.8f) },
        { ResistType.SLEEP, new Color(0.6f, 0.5f, 1f) },
        { ResistType.SILENCE, new Color(0.8f, 0.8f, 0.8f) },
        { ResistType.BLIND, new Color(0.3f, 0.3f, 0.3f) },
        { ResistType.TAUNT, new Color(1f, 0.2f, 0.2f) },
        { ResistType.SPIRIT, new Color(0.4f, 1f, 0.9f) },
        { ResistType.NECROTIC, new Color(0.45f, 0.9f, 0.3f) },
        { ResistType.DECAY, new Color(0.5f, 0.6f, 0.2f) },
    };

    public void SetType(ResistType type)
    {
        Type = type;
        Color color;
        if (!Colors.TryGetValue(type, out color))
        {
            color = Color.white;
        }
        // Sprites on inactive children are not tinted, because GetComponentsInChildren skips them
        // by default.
        foreach (SpriteRenderer sprite in GetComponentsInChildren<SpriteRenderer>())
        {
            sprite.color = color;
        }
    }
}
