using System;
using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class BuildVersion {

#if UNITY_EDITOR
    [InitializeOnLoadMethod]
    static void SetVersion() {
        // register an event handler when the class is initialized
        EditorApplication.update += UpdateVersion;
    }

    static void UpdateVersion() {
        EditorApplication.update -= UpdateVersion;
        string[] dateTime = System.DateTime.Now.ToString("dd-MM-yyyy hh:mm:ss tt", System.Globalization.CultureInfo.InvariantCulture).Split(' ');
        string[] dayMonthYear = dateTime[0].Split('-');
        DateTime = dayMonthYear[0] + "-" + dayMonthYear[1].ToString() + "-" +  dayMonthYear[2].ToString() + " " + dateTime[1] + " " + dateTime[2];
    }
#endif

    public static int MajorVersion = 1;
    public static int MinorVersion = 0;

    public static int CurrentBuildVersion = 0;

    public static string DateTime = "30-10-2017 03:20:00 PM";
}

public class BundleCacheID {
    public static int ID = 100;
}
