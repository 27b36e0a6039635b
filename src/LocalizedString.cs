/*
 * Holds translated variants of one text as a serializable list of language and text pairs.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LocalizedString
{
    public List<LocalizedText> values;

    /// <summary>
    /// Returns the first entry for the language, or an empty string when none matches.
    /// </summary>
    public string GetText(LanguageType language)
    {
        string text = string.Empty;
        foreach (LocalizedText val in values)
        {
            if(val.language == language)
            {
                text = val.text;
                break;
            }
        }
        return text;
    }
}

[System.Serializable]
public class LocalizedText
{
    public string text;
    public LanguageType language;
}
