/*
 * A scene-persistent singleton that makes Google Play Games the active Social platform on Awake,
 * signs the user in and reports scores to one leaderboard. leaderboardInitialized records whether
 * the last sign-in succeeded, and ShowLeaderboardUI uses it to either open the leaderboard or sign
 * in first and retry. ReportScore is static and goes straight to Social without checking that
 * flag.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

namespace Assets.Scripts.Managers
{
    public class SocialManager : MonoBehaviour
    {
        private const string LeaderboardID = "YOUR_LEADERBOARD_ID";
        public static SocialManager instance;
        private bool leaderboardInitialized;
        
        /// <summary>
        /// When not signed in, it authenticates and calls itself again only on success, so a failed
        /// or refused sign-in ends the attempt instead of looping.
        /// </summary>
        public void ShowLeaderboardUI()
        {
            if (leaderboardInitialized)
            {
                PlayGamesPlatform.Instance.ShowLeaderboardUI(LeaderboardID);
            }
            else
            {
                Social.localUser.Authenticate(success =>
                {
                    OnAuthenticateComplete(success);
                    if (success)
                    {
                        ShowLeaderboardUI();
                    }
                });
            }
        }
        
        public static void ReportScore(int score)
        {
            Social.ReportScore(score, LeaderboardID, OnReportScore);
        }
        
        private static void OnReportScore(bool success)
        {
            if (success)
            {
                Debug.Log("Score reported successfully");
            }
            else
            {
                Debug.Log("Failed to report score");
            }
        }
        
        /// <summary>
        /// The first instance is kept across scene loads and any later one destroys itself, so Play
        /// Games is set up once.
        /// </summary>
        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
                DontDestroyOnLoad(this);
                InitializeGameCenter();
            }
            else
            {
                Destroy(gameObject);
            }
        }
        
        private void InitializeGameCenter()
        {
            PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
                .Build();
            // InitializeInstance must come before Activate, which installs PlayGamesPlatform as
            // Social.Active so that Social.localUser and Social.ReportScore go through Play Games.
            PlayGamesPlatform.InitializeInstance(config);
            PlayGamesPlatform.Activate();
            Social.localUser.Authenticate(OnAuthenticateComplete);
        }
        
        /// <summary>
        /// Shared by the startup sign-in and by ShowLeaderboardUI; on success it also logs the
        /// user's name, id and underage flag.
        /// </summary>
        private void OnAuthenticateComplete(bool success)
        {
            if (success)
            {
                leaderboardInitialized = true;
                Debug.Log("Authentication successful");
                string userInfo = "Username: " + Social.localUser.userName + 
                                "\nUser ID: " + Social.localUser.id + 
                                "\nIsUnderage: " + Social.localUser.underage;
                Debug.Log(userInfo);
            }
            else
            {
                Debug.Log("Authentication failed");
                leaderboardInitialized = false;
            }
        }
    }
}
