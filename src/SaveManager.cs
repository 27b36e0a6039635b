using System.IO;
using UnityEngine;

/// <summary>
/// Loads the save when it wakes, or starts a new one with every wrestler of the Database in its
/// wrestler table; Save writes it back.
/// </summary>
public class SaveManager : Singleton<SaveManager>
{
    public SaveData SaveData;

    public string FileName
    {
        get { return Path.Combine(Application.persistentDataPath, "save.dat"); }
    }

    protected override void UponAwake()
    {
        SaveData = Serializer.Load<SaveData>(FileName);
        if (SaveData == null)
        {
            SaveData = new SaveData();
            foreach (Wrestler wrestler in Database.Instance.wrestlers)
            {
                while (SaveData.properties.wrestlerData.Count <= wrestler.ID)
                {
                    SaveData.properties.wrestlerData.Add(new WrestlerSaveData());
                }
                SaveData.properties.wrestlerData[wrestler.ID].locked = wrestler.SaveData.locked;
            }
        }
    }

    protected override void UponDestroy() { }

    public void Save()
    {
        Serializer.Save(FileName, SaveData);
    }
}
