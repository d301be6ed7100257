/*
 * Records a dated event in the world's history, with an importance, an optional city and a list of
 * city-specific tags. Three constructors cover a full date, a year with a city, and a year alone.
 * Each one stamps the event with a fresh Guid, so two events with identical fields still get
 * different ids.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class HistoricalEvent
{
    public Guid UNIQUE_ID;

    public string Description;
    public int Year;
    /// <summary>
    /// Month and Day are -1 when only the year is known, as set by the two shorter constructors.
    /// </summary>
    public int Month;
    public int Day;
    public string City;
    public HistoricalImportance Importance;
    /// <summary>
    /// AddTag appends to this list without checking for duplicates.
    /// </summary>
    public List<EventTagDetails> mTags = new List<EventTagDetails>();

    public HistoricalEvent(HistoricalImportance importance, int year, int month, int day, string city, string description)
    {
        UNIQUE_ID = Guid.NewGuid();
        Importance = importance;
        Description = description;
        Year = year;
        Month = month;
        Day = day;
        City = city;
    }

    public HistoricalEvent(HistoricalImportance importance, int year, string city, string description)
    {
        UNIQUE_ID = Guid.NewGuid();
        Importance = importance;
        Description = description;
        Year = year;
        Month = -1;
        Day = -1;
        City = city;
    }

    public HistoricalEvent(HistoricalImportance importance, int year, string description)
    {
        UNIQUE_ID = Guid.NewGuid();
        Importance = importance;
        Description = description;
        Year = year;
        Month = -1;
        Day = -1;
        // An empty City means the event is tied to no city.
        City = "";
    }

    public void AddTag(EventTagDetails tag)
    {
        mTags.Add(tag);
    }
}
