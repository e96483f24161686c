/*
 * Publishes the component through the static instance field, which Start sets, so other code can
 * reach it without a scene lookup.
 */
using UnityEngine;
using Assets.Scripts;
using Assets.Scripts.Managers;

public class Analytics : MonoBehaviour
{
    public static Analytics instance;

    void Start()
    {
        instance = this;
    }

    public void ScoreEvent(int score)
    {
    }

    public void TutorialPass()
    {
    }

    public void TutorialLose()
    {
    }

    public void ResetCount(int number)
    {
    }

    public void LevelStart(int startLevel)
    {
    }

    public void LevelComplete(int completeLevel, int score)
    {
    }

    public void LevelLost(int lostLevel)
    {
    }
}
