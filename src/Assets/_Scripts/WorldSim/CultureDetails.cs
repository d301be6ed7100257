/*
 * Plain pair of a culture's display name and its description.
 */
using UnityEngine;

public class CultureDetails
{

    public string Name;
    public string Description;
}
