/*
 * Begins the fight as the scene starts: plays and unpauses the Bgm2 music, has FightManager start
 * the fight, then presets the sibling FightUIManager.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class FightStarter : MonoBehaviour
{
    public FightUIManager uiScript;

    private void Awake()
    {
        uiScript = GetComponent<FightUIManager>();
        Debug.Log("FIGHT STARTING...");
    }

    private void Start()
    {
        SoundManager.Instance.PlayBGM("Bgm2");
        SoundManager.Instance.PauseBGM(false);
        FightManager.Instance.StartFight();
        uiScript.PresetInfo();
    }
}
