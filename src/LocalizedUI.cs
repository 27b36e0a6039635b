/*
 * Fills UI Text with a string looked up by id and picked by the language in the saved config.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedUI : MonoBehaviour
{
    public enum LocalUIType : int
    {
        None,
        Text,
        OtherText
    }

    public int id;
    public LocalUIType type;
    public GameObject other;

    void OnEnable()
    {
        // Only the Text type fills itself on enable; OtherText needs SetOther to be called.
        if (type == LocalUIType.Text)
        {
            GetComponent<Text>().text = GetText();
        }
    }

    public string GetText()
    {
        // Database and SaveManager instances must already exist when this runs.
        LocalizedString localizedString = Database.Instance.localizedObject.GetLocalText(id);
        var language = SaveManager.Instance.SaveData.config.language;
        return localizedString.GetText(language);
    }

    public void SetOther()
    {
        // With no other object set, this does nothing.
        if (other)
        {
            other.GetComponent<Text>().text = GetText();
        }
    }
}
