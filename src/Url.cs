/*
 * Asset holding a single URL string, marked obsolete in favor of CompositePath.
 */
using UnityEngine;

[System.Obsolete("Use CompositePath instead")]
public class Url : ScriptableObject
{
    public string value = "http://";
}
