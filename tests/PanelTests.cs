/*
 * Drives the lobby's panels through GameTest commands and checks what each one shows or refuses.
 * The panels covered are the stage panel and its puzzle buttons, the loading screen, the costume
 * shop, settings, Play Games sign-in and rewarded-video gold. Message opens a dialog, reads its
 * text and dismisses it with okButton, so the next command starts with no dialog open. Library
 * stubs are switched with PlayGamesPlatform.SetRefuseSignIn and MobileAds.SetLoadsFail to reach
 * the failing paths.
 */
using System.Collections.Generic;
using System.Linq;
using GoogleMobileAds.Api;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class PanelTests : GameTest
{
    /// <summary>
    /// This one message is given both for stage markers and for puzzle buttons beyond the furthest
    /// point reached.
    /// </summary>
    const string NotReached = "You haven't reached this stage yet. Clear the stages before it first.";

    [Fact]
    public void TappingAStageMarkerOpensItsPuzzlesWithTitleBossNameAndNeighbourStages()
    {
        ToLobby(new UserData { isShownIntro = true, isFirstLobby = false, maxStageId = 2006 });

        // The marker at 4 0 opens the Goblin Chief stage, which shows a boss name and four
        // puzzles. The stage before it has no boss text at all, so TextOf gives null, and it has
        // three puzzles.
        Do("tap 4 0");
        Assert.Equal("Goblin Chief", TextOf("bossText"));
        Assert.Equal(4, Object.FindObjectsOfType<PuzzleElement>().Length);

        Do("click prevStageButton");
        Assert.Equal("Meadow Slime", TextOf("titleText"));
        Assert.Null(TextOf("bossText"));
        Assert.Equal(3, Object.FindObjectsOfType<PuzzleElement>().Length);

        // Two clicks forward from Meadow Slime go past Goblin Chief to Sand Golem. That stage has
        // no next-stage button.
        var last = Do("click nextStageButton", "click nextStageButton", "show");
        Assert.Contains("text titleText: Sand Golem", last);
        Assert.DoesNotContain("nextStageButton", last);
    }

    [Fact]
    public void StagePanelRefusesStagesNotPlayableTowerStagesAboveTheLevelAndStagesNotReached()
    {
        ToLobby(new UserData { isShownIntro = true, isFirstLobby = false, maxStageId = 1002, maxTowerStageId = 100002, level = 1 });

        // Each refusal is checked with a save at level 1 whose furthest stage is 1002 and whose
        // furthest tower stage is 100002. No stage panel opens for any of these markers.
        Assert.Equal("This stage can't be played yet.", Message("tap 120 0"));
        Assert.Equal("You need to be level 3 or higher to try this stage.", Message("tap 200 -1.25"));
        Assert.Equal(NotReached, Message("tap 40 0"));
        Assert.Null(Find<StageUI>());

        Do("tap 4 0");
        // maxPuzzleIndex is left at its default here, so the second puzzle button is refused and
        // the scene stays LobbyScene.
        Assert.Equal(NotReached, Message("click button 2"));
        Assert.Contains("scene LobbyScene", Do("show"));
    }

    [Fact]
    public void PressingAReachedPuzzleShowsTheLoadingScreenAndOpensTheStageAtThatPuzzle()
    {
        ToLobby(new UserData { isShownIntro = true, isFirstLobby = false, maxStageId = 1002, maxPuzzleIndex = 1 });

        Do("tap 4 0", "click button 2", "wait 0");
        Assert.Equal("Loading", TextOf("titleText"));
        Assert.StartsWith("Tip: ", TextOf("detailText"));
        var percents = new List<int>();
        // Each "wait 0" samples the percent text until the loading screen, and with it
        // percentText, is gone. The loop is bounded by 100 steps.
        for (var i = 0; i < 100 && TextOf("percentText") is string percent; i++)
        {
            percents.Add(int.Parse(percent.TrimEnd('%')));
            Do("wait 0");
        }
        Assert.Equal(100, percents.Last());
        // OrderBy is a stable sort, so this checks that the percents never go down; repeated
        // values are allowed.
        Assert.Equal(percents.OrderBy(p => p), percents);

        // After the load the stage opens on the pressed puzzle, whose column clues are 4, 4, 3, 4
        // and 2.
        Assert.Contains("columns: 4 | 4 | 3 | 4 | 2", Do("wait 8", "show"));
    }

    [Fact]
    public void ShopListsCostumesBuysOneAndEquipsItOnThePlayerAndHpIcons()
    {
        ToLobby(new UserData { isShownIntro = true, isFirstLobby = false, gold = 150 });

        Do("click shopButton");
        var names = Object.FindObjectsOfType<Text>().Where(t => t.name == "shopItemName").Select(t => t.text);
        Assert.Equal(new[] { "Wizard Robe", "Knight Armor", "Ranger Cloak" }, names);

        // The first buyButton buys Knight Armor, and gold drops from 150 to 50, so it costs 100.
        Do("click buyButton");
        Assert.Equal("You bought the Knight Armor!", TextOf("messageText"));
        Assert.Equal("50", TextOf("goldText"));
        Do("click okButton");
        Assert.Equal("Do you want to wear it now?", TextOf("messageText"));
        Do("click okButton");
        Assert.Equal("You are now wearing the Knight Armor.", TextOf("messageText"));
        // Wearing it swaps the player's model and the third HP icon's sprite.
        Assert.Equal("Knight(Clone)", Find<Animator>().name);
        Assert.Equal("status_icon_life_add", Find<Image>("hpImage3").sprite.name);
        Assert.Equal(50, UserManager.Instance.GetGold());
    }

    [Fact]
    public void ShopRefusesLowLevelShortGoldOwnedItemsAndTheCostumeAlreadyWorn()
    {
        ToLobby(new UserData { isShownIntro = true, isFirstLobby = false, gold = 300, level = 1 });
        Do("click shopButton");

        // At level 1 the second buy button is refused for level. The equip button is refused
        // because that costume is already worn.
        Assert.Equal("Your level is too low.", Message("click buyButton 2"));
        Assert.Equal("You are already wearing this costume.", Message("click equipButton"));

        var buyKnight = Object.FindObjectsOfType<Button>().First(b => b.name == "buyButton");
        // Pressing the same button twice bypasses the click command and leaves both answer dialogs
        // open at once. The second press is refused and charges nothing, so gold goes from 300 to
        // 200 only once.
        buyKnight.Press();
        buyKnight.Press();
        var answers = Object.FindObjectsOfType<Text>().Where(t => t.name == "messageText").Select(t => t.text);
        Assert.Equal(new[] { "You bought the Knight Armor!", "You already own this item." }, answers);
        Do("click okButton", "click okButton", "click cancelButton");
        Assert.Equal(200, UserManager.Instance.GetGold());

        // With 200 gold left the next buy is refused and gold is unchanged.
        Assert.Equal("You don't have enough gold.", Message("click buyButton"));
        Assert.Equal(200, UserManager.Instance.GetGold());
    }

    [Fact]
    public void SettingsSwitchTogglesLanguageHelpStoreLinksAndResetKeepsTheLanguage()
    {
        ToLobby(new UserData { isShownIntro = true, isFirstLobby = false, gold = 77 });

        // Each switch is clicked once. The labels then read Off and the sound and music icons use
        // their btn_*_on sprites.
        var toggled = Do("click settingButton", "click soundOnOffButton", "click musicOnOffButton", "click vibrateOnOffButon", "show");
        Assert.Contains("text soundOnOffButtonText: Sound / Off", toggled);
        Assert.Contains("text musicOnOffButtonText: Music / Off", toggled);
        Assert.Contains("text vibrateOnOffButtonText: Vibration / Off", toggled);
        Assert.Contains("image soundOnOffImage: btn_sound_on", toggled);
        Assert.Contains("image musicOnOffImage: btn_music_on", toggled);

        Assert.Equal("This feature is not supported.", Message("click removeAdButton"));
        Assert.Contains("OpenURL http://play.google.com/store/apps/details?id=", Do("click reviewButton"));
        Do("click helpButton");
        Assert.NotNull(Find<HelpUI>());

        // Switching language relabels the open settings screen at once.
        var japanese = Do("click japaneseButton", "show");
        Assert.Contains("text titleText: 設定", japanese);
        Assert.Contains("text shopText: ショップ", japanese);

        // The reset question is already in Japanese. Half a second after confirming, the intro
        // plays in Japanese, gold is back to 0 and the sound and music settings are restored,
        // while the language is kept.
        Assert.Equal("すべての進行状況をリセットしますか？元に戻せません。", Message("click resetButton"));
        Do("wait 0.5");
        Assert.StartsWith("むかしむかし", TextOf("introTitle"));
        Assert.Equal(SystemLanguage.Japanese, UserManager.Instance.GetLanguage());
        Assert.Equal(0, UserManager.Instance.GetGold());
        Assert.Equal(1f, AudioListener.volume);
        Assert.NotEqual(0f, Find<SoundManager>().GetComponent<AudioSource>().volume);
    }

    [Fact]
    public void AchievementsAndLeaderboardSignInFirstWhenSignedOut()
    {
        Start(new UserData { isFirstLobby = false });
        // The sign-in stub now refuses, so neither button opens its Play Games screen.
        PlayGamesPlatform.SetRefuseSignIn(true);
        Do("wait 3");
        Assert.DoesNotContain("would open", Do("click settingButton", "click achievementButton", "click leaderboardButton"));

        PlayGamesPlatform.SetRefuseSignIn(false);
        // Once sign-in succeeds, the click that signed in still opens nothing and only sets the
        // accepted flag. The clicks after it open the screens.
        Assert.DoesNotContain("would open", Do("click leaderboardButton"));
        Assert.True(UserManager.Instance.GetIsAcceptGPGLogin());
        Assert.Contains("PlayGames: achievements list would open", Do("click achievementButton"));
        Assert.Contains("PlayGames: leaderboard", Do("click leaderboardButton"));
    }

    [Fact]
    public void GiftAndMoreGoldPayARewardedVideoOf100To499GoldWithAMessage()
    {
        ToLobby(new UserData { isShownIntro = true, isFirstLobby = false, gold = 10 });

        Assert.Equal("Watch a short video to receive a gift?", Message("click giftButton"));
        Do("wait 0.2");
        // The reward is the gold gained over the starting 10. It must lie from 100 to 499 and
        // match the message and the gold label.
        var gift = UserManager.Instance.GetGold() - 10;
        Assert.InRange(gift, 100, 499);
        Assert.Equal("You received " + gift + " gold!", TextOf("messageText"));
        Assert.Equal((10 + gift).ToString(), TextOf("goldText"));

        Do("click okButton", "click moreGoldButton", "wait 0.2");
        // The second video adds its own 100 to 499 on top of the gift.
        Assert.InRange(UserManager.Instance.GetGold() - 10 - gift, 100, 499);
    }

    [Fact]
    public void DeclinedGiftOrAVideoThatFailsToLoadPaysNothingAndTheBlockLifts()
    {
        ToLobby(new UserData { isShownIntro = true, isFirstLobby = false, gold = 10 });

        // Cancelling the gift dialog pays nothing.
        Do("click giftButton", "click cancelButton", "wait 1");
        MobileAds.SetLoadsFail(true);
        // With video loads failing, the BlockGUI overlay stays up after 1 s and is gone within 30
        // s, and gold is still 10.
        Do("click moreGoldButton", "wait 1");
        Assert.NotNull(Find<BlockGUI>());
        Assert.Equal(10, UserManager.Instance.GetGold());
        Do("wait 30");
        Assert.Null(Find<BlockGUI>());
    }

    string Message(string command)
    {
        Do(command);
        var message = TextOf("messageText");
        Do("click okButton");
        return message;
    }
}
