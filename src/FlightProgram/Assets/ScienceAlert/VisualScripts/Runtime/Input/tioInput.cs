/*
 * Declares an empty public class with no fields, properties or methods.
 */
using UnityEngine;

public class tioInput
{
}
