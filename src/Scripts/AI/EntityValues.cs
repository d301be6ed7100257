/*
 * Plain data holder that Newtonsoft.Json fills from or writes to JSON records describing a
 * scripted event. Each property maps to the JSON key named in its attribute. The four flags are
 * nullable, so an absent key stays distinguishable from false.
 */
using UnityEngine;
using Newtonsoft.Json;

using JelloPoly2Tri;


public class EntityValues
{

    [JsonProperty("ScriptedEventName")]
    public string ScriptedEventName { get; set; }

    [JsonProperty("ScriptedEvent")]
    public string ScriptedEvent { get; set; }

    [JsonProperty("EventClassification")]
    public string EventClassification { get; set; }

    [JsonProperty("Dialogue")]
    public string Dialogue { get; set; }    

    /// <summary>
    /// NullValueHandling.Ignore leaves the key out of the output when the value is null, and a
    /// missing key deserializes to null rather than false.
    /// </summary>
    [JsonProperty("IsGoal", NullValueHandling = NullValueHandling.Ignore)]
    public bool? IsGoal { get; set; }

    /// <summary>
    /// The JSON key "PossibleKey" differs from the property name, so renaming either side breaks
    /// the mapping.
    /// </summary>
    [JsonProperty("PossibleKey", NullValueHandling = NullValueHandling.Ignore)]
    public bool? PossibleKeyLocation { get; set; }

    [JsonProperty("Blocked", NullValueHandling = NullValueHandling.Ignore)]
    public bool? Blocked { get; set; }

    [JsonProperty("Locked", NullValueHandling = NullValueHandling.Ignore)]
    public bool? Locked { get; set; }

   
}
