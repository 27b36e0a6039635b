/*
 * Saves and loads objects to files using BinaryFormatter.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public static class Serializer
{
    /// <summary>
    /// Returns null when the file is missing, when reading or deserializing throws (the message is
    /// logged), or when the stored object is not a T.
    /// </summary>
    public static T Load<T>(string fileName) where T : class
    {
        if (File.Exists(fileName))
        {
            try
            {
                using (Stream s = File.OpenRead(fileName))
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    return formatter.Deserialize(s) as T;
                }
            }
            catch (Exception e)
            {
                Debug.Log("Save error! " + e.Message);
            }
        }
        return null;
    }

    /// <summary>
    /// Unlike Load, exceptions from opening or writing pass to the caller.
    /// </summary>
    public static void Save<T>(string fileName, T data) where T : class
    {
        using (Stream s = File.OpenWrite(fileName))
        {
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(s, data);
        }
    }

    /// <summary>
    /// Only checks that the file exists; T is not used.
    /// </summary>
    public static bool SaveExists<T>(string fileName) where T : class
    {
        return File.Exists(fileName);
    }
}
