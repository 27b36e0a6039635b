/*
 * The save SaveManager loads and writes; a new one creates all three parts.
 */
using System;

[Serializable]
public class SaveData
{
    public SaveConfig config = new SaveConfig();
    public SaveProgress progress = new SaveProgress();
    public SaveProperties properties = new SaveProperties();
}
