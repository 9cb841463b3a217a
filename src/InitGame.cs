/*
 * On Awake, starts music through GameGlobal and resets the current level to 0.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class InitGame : MonoBehaviour
{
    void Awake()
    {
        GameGlobal.instance.initMusic();
        GameGlobal.instance.currentLevel = 0;
    }
}
