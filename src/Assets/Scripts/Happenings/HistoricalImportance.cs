/*
 * Importance levels for happenings, ordered from LOW (0) up to TOP (3).
 */
using UnityEngine;

public enum HistoricalImportance
{
    LOW, MEDIUM, HIGH, TOP
}
