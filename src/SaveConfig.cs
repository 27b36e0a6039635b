/*
 * Settings part of the save; a new one starts at each enum's first value.
 */
using System;

[Serializable]
public class SaveConfig
{
    public DifficultyMode difficultyMode;
    public LanguageType language;
    public ResolutionType resolution;
}
