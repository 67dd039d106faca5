/*
 * Wraps one path string in a Unity-serializable object; Path and ToString both return the stored
 * private field unchanged.
 */
using UnityEngine;
using System.IO;
[System.Serializable]
public class FolderPath
{
    public FolderPath(string path)
    {
        this.path = path;
    }
    [SerializeField]
    private string path;

    public string Path
    {
        get
        {
            return path;
        }
    }

    public override string ToString()
    {
        return path;
    }
}
