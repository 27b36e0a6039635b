/*
 * Holds two transforms marking spots for the first and second player.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class FightReferencer : MonoBehaviour
{
    public Transform firstPlayerSpot;
    public Transform secondPlayerSpot;
}
