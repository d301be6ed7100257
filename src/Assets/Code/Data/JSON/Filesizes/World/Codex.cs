/*
 * Plain data holder with a Name and a Description string, both null until assigned.
 */
using EasyLocalization;
using UnityEngine;

public class CodexJson
{
    public string Name;
    public string Description;
}
