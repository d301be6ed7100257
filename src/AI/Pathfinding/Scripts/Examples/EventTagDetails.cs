/*
 * Pairs an event tag with the id of the city it applies to.
 */
using UnityEngine;

public class EventTagDetails
{
    public EventTag eventTag;
    public string cityId;

    public EventTagDetails(EventTag tag, string city)
    {
        eventTag = tag;
        cityId = city;
    }
}
