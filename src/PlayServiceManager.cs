/*
 * Wraps Google Play Games sign-in, leaderboard and achievement calls. Awake configures saved games
 * and activates the platform so Social.Active becomes Play Games. Authenticate checks a consent
 * flag kept in UserManager, so a player who declined or failed sign-in is not asked again unless
 * force is set. Each attempt writes its result back to that flag. The report methods return
 * quietly when not signed in, while the two Show methods start a forced sign-in instead and return
 * without opening a screen.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class PlayServiceManager : NormalSingleton<PlayServiceManager>
{
    private void Awake()
    {
        PlayGamesClientConfiguration config =
               new PlayGamesClientConfiguration.
                   Builder()
                   .EnableSavedGames()
                   .Build();

        // InitializeInstance comes before Activate so the activated platform is built with the
        // saved-games configuration.
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.Activate();
    }

    public void Authenticate(bool force = false)
    {
        if (PlayGamesPlatform.Instance.IsAuthenticated())
        {
            Debug.Log("Already authenticated");
            return;
        }

        // force skips the stored consent check; ShowAchievements and ShowLeaderboard pass true
        // because the player asked for a Play Games screen.
        if (!force)
        {
            if (!UserManager.Instance.GetIsAcceptGPGLogin())
            {
                Debug.Log("User decline GPG login before");
                return;
            }
        }

        // The callback runs later, so the flag updates after this method has returned. A failed or
        // cancelled sign-in stores false, which blocks later non-forced calls such as the one from
        // the title screen.
        Social.localUser.Authenticate((bool success) => {
            if (success)
            {
                (Social.Active as PlayGamesPlatform).SetGravityForPopups(Gravity.TOP);
                UserManager.Instance.SetIsAcceptGPGLogin(true);
            }
            else
            {
                UserManager.Instance.SetIsAcceptGPGLogin(false);
            }
        });
    }

    public void ReportLevel(int level)
    {
        if (!PlayGamesPlatform.Instance.IsAuthenticated())
        {
            Debug.Log("Not authenticated");
            return;
        }

        Social.ReportScore(level, "YOUR_LEADERBOARD_ID", (bool success) =>
        {
            Debug.Log("Sent level successfully");
        });
    }

    public void UnlockAchievement(string achievementId)
    {
        if (!PlayGamesPlatform.Instance.IsAuthenticated())
        {
            Debug.Log("Not authenticated");
            return;
        }

        PlayGamesPlatform.Instance.ReportProgress(achievementId, 100.0f, (bool success) =>
        {
            Debug.Log("Reported achievement successfully");
        });
    }

    public void SetStepsAchievement(string achievementId, int current)
    {
        if (!PlayGamesPlatform.Instance.IsAuthenticated())
        {
            Debug.Log("Not authenticated");
            return;
        }

        // SetStepsAtLeast only raises an incremental achievement to current; passing a lower count
        // than already recorded leaves the progress as it is.
        PlayGamesPlatform.Instance.SetStepsAtLeast(achievementId, current, (bool success) =>
        {
            Debug.Log("Reported achievement successfully");
        });
    }

    public void ShowAchievements()
    {
        if(!PlayGamesPlatform.Instance.IsAuthenticated())
        {
            Debug.Log("Not authenticated");
            // Once sign-in succeeds the achievements screen is not opened; the caller has to
            // invoke this again.
            Authenticate(true);
            return;
        }

        PlayGamesPlatform.Instance.ShowAchievementsUI();
    }

    public void ShowLeaderboard()
    {
        if (!PlayGamesPlatform.Instance.IsAuthenticated())
        {
            Debug.Log("Not authenticated");
            Authenticate(true);
            return;
        }

        PlayGamesPlatform.Instance.ShowLeaderboardUI("YOUR_LEADERBOARD_ID");
    }

}
