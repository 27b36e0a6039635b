using UnityEngine;

public static class HandheldUtils
{
    /// <summary>
    /// The device's vibration; Unity's Handheld takes no duration, so the milliseconds only name
    /// the intent.
    /// </summary>
    public static void Vibrate(long milliseconds)
    {
        Handheld.Vibrate();
    }
}
