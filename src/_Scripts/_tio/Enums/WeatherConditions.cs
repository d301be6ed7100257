/// <summary>
/// Weather and lighting conditions: snow levels, embers, fog, and time-of-day light.
/// </summary>
public enum WeatherConditions {
    SnowLight,
    SnowHeavy,
    SnowBlizzard,
    SnowFogOnly,
    FireEmbers,
    MediumDarkFog,
    Daytime,
    Nighttime,
    LowerLight
}
