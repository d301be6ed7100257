/*
 * Names map features, with ExitCity as the only value.
 */
using UnityEngine;

public enum FeatureNameEnum
{
    ExitCity
}
