/*
 * Rates an event as positive, neutral, negative or unknown.
 */
using UnityEngine;

public enum EventClassificationEnum
{
    Positive,
    Neutral,
    Negative,
    Unknown
}
