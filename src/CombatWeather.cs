using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The weather effects over the dungeon: each condition is a child object named after it, shown while that condition is on.
/// </summary>
public class CombatWeather : MonoBehaviour
{
    public List<WeatherConditions> CurrentWeather = new List<WeatherConditions>();

    public void SetWeather(List<WeatherConditions> conditions)
    {
        CurrentWeather = new List<WeatherConditions>(conditions);
        foreach (WeatherConditions condition in Enum.GetValues(typeof(WeatherConditions)))
        {
            Transform effect = transform.Find(condition.ToString());
            if (effect != null)
            {
                effect.gameObject.SetActive(CurrentWeather.Contains(condition));
            }
        }
    }
}
