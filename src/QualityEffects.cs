/*
 * On Awake, deactivates its own GameObject unless the current quality level's name is in the list.
 * An empty list therefore always deactivates it.
 */
using UnityEngine;
public class QualityEffects : MonoBehaviour
{
    public string[] qualitySettings;
    void Awake()
    {
        string qualityLevel = QualitySettings.names[QualitySettings.GetQualityLevel()];
        for(int i = 0; i < qualitySettings.Length; i++)
        {
            if(qualityLevel == qualitySettings[i])
            {
                return;
            }
        }
        gameObject.SetActive(false);
    }
}
