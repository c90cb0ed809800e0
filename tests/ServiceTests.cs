/*
 * These xUnit facts check the game's store, Play Games reporting, ads, input validators, sample
 * wheel and loading screen. Each fact starts the game through the GameTest helpers, drives it with
 * scripted Do commands, and then inspects listener captures, platform report lists, Do output text
 * or scene objects.
 */
using System.Collections.Generic;
using System.Linq;
using GoogleMobileAds.Api;
using GooglePlayGames;
using UnityEngine.UI;
using Xunit;

public class ServiceTests : GameTest
{
    [Fact]
    public void StoreReportsRemoveAdNotPurchasedAndAnswersAPurchaseUnpaid()
    {
        ToLobby(new UserData { isShownIntro = true, isFirstLobby = false });
        var commands = new List<string>();
        // The listener is added before the purchase, so the list holds exactly the commands raised
        // by that purchase attempt.
        GameEventManager.Instance.AddListener<CommandGameEvent>(e => commands.Add(e.command));

        Assert.Equal(ItemPurchaseState.NotPurchased, Purchaser.Instance.GetItemPurchaseStateRemoveAd());
        Purchaser.Instance.BuyRemoveAd();
        // The purchase answer is expected within 0.1 s of waiting, not during the BuyRemoveAd call
        // itself.
        Do("wait 0.1");
        Assert.Equal(new[] { "OnPurchaserPurchaseFailed" }, commands);
    }

    [Fact]
    public void PlayGamesGetsTheLevelOnTheLeaderboardAndAchievementsUnlockedAndStepped()
    {
        // maxPuzzleIndex = 2 is set so that puzzle 1001 can be entered at index 2.
        ToLobby(new UserData { isShownIntro = true, isFirstLobby = false, maxPuzzleIndex = 2 });

        EnterPuzzle(1001, 2);
        // The nextButton clicks step through the puzzle's opening dialogue before the moves start.
        // The trailing "wait 14" gives the clear sequence time to finish and report.
        Do("wait 2", "click nextButton", "click nextButton", "click nextButton", "click nextButton");
        Do("drag 0 8 6 8", "drag 0 5 6 5", "tap 1.5 6.5", "tap 1.5 3.5", "tap 1.5 2", "tap 4.5 6.5", "tap 4.5 3.5", "tap 4.5 2", "wait 14");
        EnterPuzzle(2006, 1);
        Do("wait 2", "tap 6 8", "tap 3 6.5", "drag 1.5 5 4.5 5", "drag 0 3.5 6 3.5", "drag 0 2 6 2", "wait 14");

        // The order is part of the expectation: the first clear yields the achievement and a score
        // of 2, and the second clear yields the math steps and a score of 3.
        Assert.Equal(new[]
        {
            "achievement ACHIEVEMENT_ID_BLOCK_PUZZLE 100",
            "score YOUR_LEADERBOARD_ID 2",
            "steps ACHIEVEMENT_ID_LEARN_MATH 3",
            "score YOUR_LEADERBOARD_ID 3",
        }, PlayGamesPlatform.Reports);
    }

    [Fact]
    public void RefusedSignInIsRememberedAndNothingIsReportedWhileSignedOut()
    {
        Start(new UserData { isFirstLobby = false });
        // Refusal is switched on after Start but before time passes, so the title's sign-in
        // attempt during "wait 3" is the one refused.
        PlayGamesPlatform.SetRefuseSignIn(true);
        Do("wait 3");
        Assert.False(UserManager.Instance.GetIsAcceptGPGLogin());

        ToLobby();
        // The stage is cleared directly through UserManager, skipping play, to show that a clear
        // alone reports nothing while signed out.
        UserManager.Instance.SetStageClearInfo(1001, 2, out _, out _);
        Assert.Empty(PlayGamesPlatform.Reports);
    }

    [Fact]
    public void BannerShowsAtStartAndEachStageLoadsAnInterstitialShownEveryThirdPlay()
    {
        // playCount = 2 makes the restart below the third play, which is the one expected to show
        // the interstitial.
        Start(new UserData { isShownIntro = true, isFirstLobby = false, maxStageId = 2006, playCount = 2 });
        Assert.Contains("Ad: banner shown", Do("wait 3"));

        EnterPuzzle(2006, 0);
        Assert.Contains("Ad: interstitial shown", Do("click pauseButton", "click restartButton"));
    }

    [Fact]
    public void FailedBannerLoadIsRetriedThreeSecondsLater()
    {
        Start(new UserData { isShownIntro = true, isFirstLobby = false });
        MobileAds.SetLoadsFail(true);
        // Timeline: loads fail for the first 1.5 s. Loads then succeed, yet no banner appears by
        // 3.5 s. The banner shows by 4.5 s, which matches one retry three seconds after the
        // failure.
        Assert.DoesNotContain("banner shown", Do("wait 1.5"));

        MobileAds.SetLoadsFail(false);
        Assert.DoesNotContain("banner shown", Do("wait 2"));
        Assert.Contains("Ad: banner shown", Do("wait 1"));
    }

    [Fact]
    public void DigitValidatorTakesOnlyDigitsAndPhoneValidatorFormatsTheNumber()
    {
        var digits = Do("validate digit 4a2").Trim().Split('\n');
        // Index 1 is the second typed character, 'a'. It is refused, so the text stays "4" with
        // the caret after it.
        Assert.Equal("'a' refused text \"4\" caret 1", digits[1]);
        Assert.Equal("'2' accepted text \"42\" caret 2", digits[2]);

        // Only the per-character lines, which start with a quote, are kept, so each index matches
        // a typed character.
        var phone = Do("validate phone 3135552222x9").Trim().Split('\n').Where(l => l.StartsWith("'")).ToArray();
        // The third digit completes the area code, and the formatter adds "(...) ", which moves
        // the caret to 6.
        Assert.Equal("'3' accepted text \"(313) \" caret 6", phone[2]);
        Assert.Equal("'2' accepted text \"(313) 555-2222\" caret 14", phone[9]);
        Assert.Equal("'x' refused text \"(313) 555-2222\" caret 14", phone[10]);
        // Once the ten-digit layout is full, a further digit is reported as accepted but leaves
        // the text and caret unchanged.
        Assert.Equal("'9' accepted text \"(313) 555-2222\" caret 14", phone[11]);
    }

    [Fact]
    public void ArrowKeysSpinTheSampleWheelAndFeedItsClampedSpeedToTheMaterial()
    {
        ToLobby(new UserData { isShownIntro = true, isFirstLobby = false });

        // Holding up for 1 s gives 0.2, and a second second gives only 0.25, not 0.4, so the speed
        // is capped. Holding down for 3 s settles at -0.2.
        Assert.Contains("_MotionAmount 0.2", Do("wheel up 1"));
        Assert.Contains("_MotionAmount 0.25", Do("wheel up 1"));
        Assert.Contains("_MotionAmount -0.2", Do("wheel down 3"));
    }

    [Fact]
    public void LoadingGuiShowsTitleTipAndARisingBarWhileItLoadsTheSceneThenCloses()
    {
        ToLobby(new UserData { isShownIntro = true, isFirstLobby = false });

        Do("loadgui Travel Patience StageScene");
        Assert.Equal("Travel", TextOf("loadingTitle"));
        Assert.Equal("Patience", TextOf("loadingTip"));
        var bar = new List<float>();
        // The loop records the slider once per frame for up to 100 frames. It stops when the
        // slider no longer exists, that is, when the loading screen has closed.
        for (var i = 0; i < 100 && Find<Slider>("loadingSlider") is Slider slider; i++)
        {
            bar.Add(slider.value);
            Do("wait 0");
        }
        // At least two samples, with the last higher than the first, show the bar rose while the
        // scene loaded.
        Assert.True(bar.Count > 1 && bar.Last() > bar.First());
        Assert.Contains("scene StageScene", Do("show"));
        Assert.Null(Find<LoadingGUI>());
    }
}
