/*
 * Coordinates a run. Awake enters menu mode and caps the frame rate at 60, and StartGame hides the
 * start panel and waits for the UI to turn off before starting the platforms and reporting the
 * start. EndGame switches to end mode, records the loss and starts the end UI. Restart reloads the
 * active scene, which runs every Awake again.
 */
using Assets.Scripts.DoTweenAnimations;
using Assets.Scripts.UI;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets.Scripts.Managers
{
    public class GameManager : MonoBehaviour
    {
        public static GameManager instance;

        [SerializeField]
        private GameObject panelStart;

        [SerializeField]
        private UIManager uiManager;

        [SerializeField]
        private PlatformManager platformManager;

        [SerializeField]
        private AdsManager adsManager;

        public event Action onGameEnd;

        public void Awake()
        {
            instance = this;

            GameState.Mode = GameState.GameMode.Menu;

            Application.targetFrameRate = 60;
        }

        public void StartGame()
        {
            panelStart.SetActive(false);

            StartCoroutine(InitiateStartSequence());
        }

        public void EndGame()
        {
            // Set first, so input stops calling Link from this point on.
            GameState.Mode = GameState.GameMode.End;

            adsManager.OnGameOver();
            DifficultyManager.instance.DecreaseDifficulty();

            StartCoroutine(uiManager.InitiateEndSequence());

            Analytics.instance.LevelLost(DifficultyManager.instance.CurrentLevel);

            // GetInt returns 0 for a missing key, so tutorial losses are reported until that key
            // holds a nonzero value.
            if (PlayerPrefs.GetInt("TutorialPlayed") == 0)
            {
                Analytics.instance.TutorialLose();
            }
        }

        public void Restart()
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        }

        private IEnumerator InitiateStartSequence()
        {
            SfxManager.instance.ToggleMusicVolume(true);

            yield return StartCoroutine(uiManager.TurnOffUIGameStart());

            platformManager.StartSequence();

            ProgressManager.IncrementGameStart();

            Analytics.instance.LevelStart(DifficultyManager.instance.CurrentLevel);

            uiManager.UpdateScoreText();
        }
    }
}
