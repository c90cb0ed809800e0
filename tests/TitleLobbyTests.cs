/*
 * These facts play the title and lobby flow end to end: the intro and logo, lobby status, world
 * map and tower navigation, exit prompts, the welcome dialogue, persistence and recovery from a
 * bad save. Start and ToLobby launch the game, optionally from a given UserData. Do sends scripted
 * input and time and returns the screen dump, and TextOf and Find read the resulting scene. A
 * Start with no data keeps what the previous run saved, which several facts rely on.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class TitleLobbyTests : GameTest
{
    [Fact]
    public void FirstLaunchPlaysIntroThenLogoThenLobbyAndLaterLaunchesStartAtTheLogo()
    {
        Start();
        // At 0.5 s the intro is on screen and the logo is not yet shown. The logo appears by 1.5
        // s, the title scene is still loaded, and the lobby follows by about 2.3 s.
        Do("wait 0.5");
        Assert.StartsWith("Long ago", TextOf("introTitle"));
        Assert.Null(Find<Transform>("logoGo"));
        Do("wait 1");
        Assert.NotNull(Find<Transform>("logoGo"));
        Assert.Contains("scene TitleScene", Do("show"));
        Assert.Contains("scene LobbyScene", Do("wait 0.8", "show"));

        // No UserData is passed, so the intro flag saved by the first launch applies and the run
        // starts straight at the logo.
        Start();
        Do("wait 0.5");
        Assert.Null(Find<Transform>("introGo"));
        Assert.NotNull(Find<Transform>("logoGo"));
        Assert.Contains("scene LobbyScene", Do("wait 0.7", "show"));
    }

    [Fact]
    public void SkipButtonOrEscapeCutsTheIntroShort()
    {
        Start();
        Assert.Contains("scene LobbyScene", Do("wait 0.2", "click skipButton", "wait 1.2", "show"));

        // Fresh data is passed here because a plain Start would inherit the skipped intro and
        // never show it.
        Start(new UserData());
        Assert.Contains("scene LobbyScene", Do("wait 0.2", "key Escape", "wait 1.2", "show"));
    }

    [Fact]
    public void TitleDoesNotSignInAPlayerWhoDeclinedBefore()
    {
        Start(new UserData { isShownIntro = true, isAcceptGPGLogin = false });
        Assert.Contains("User decline GPG login before", Do("wait 1.5"));
        Assert.False(UserManager.Instance.GetIsAcceptGPGLogin());
    }

    [Fact]
    public void LobbyShowsLevelExpGoldAndHpIconsBasicAddedByTheCostumeAndEmpty()
    {
        // Buying shop item 3 and equipping it is what adds the extra life icons checked below.
        ToLobby(new UserData { isShownIntro = true, isFirstLobby = false, level = 3, exp = 7, gold = 123, boughtShopIdList = { 3 }, equipCostumeShopId = 3 });

        Assert.Equal("3", TextOf("levelText"));
        // Seven of the 40 exp needed at level 3.
        Assert.Equal("7/40", TextOf("expText"));
        Assert.Equal("123", TextOf("goldText"));
        var icons = Enumerable.Range(0, 10).Select(i => Find<Image>("hpImage" + i).sprite.name.Replace("status_icon_life", "life"));
        // With the costume, the ten slots are 5 basic, 3 added and 2 empty icons.
        Assert.Equal("life life life life life life_add life_add life_add life_empty life_empty", string.Join(" ", icons));
    }

    [Fact]
    public void AtTheLastLevelTheExpNeededShowsZero()
    {
        ToLobby(new UserData { isShownIntro = true, isFirstLobby = false, level = 5 });
        // At level 5 there is no next level, so both numbers show 0.
        Assert.Equal("0/0", TextOf("expText"));
    }

    [Fact]
    public void WorldMapOpensAtTheFurthestStageWithPlayerMarkerAndStarsAndSwitchesWorlds()
    {
        var save = new UserData { isShownIntro = true, isFirstLobby = false, maxStageId = 2006 };
        save.userStageStats.Add(new UserStageData { stageId = 1001, starCount = 3 });
        save.userStageStats.Add(new UserStageData { stageId = 1002, starCount = 2 });
        ToLobby(save);

        var screen = Do("show");
        Assert.Equal("Golden Desert", TextOf("worldTitleText"));
        // The camera sits over the furthest stage, 2006 at x = 40, at height 10. The marker is 2
        // units above that stage and the wizard is at 0.2.
        Assert.Contains("camera at (40, 10)", screen);
        Assert.Contains("object marker at (40, 2)", screen);
        Assert.Contains("object Wizard(Clone) at (40, 0.2)", screen);
        Assert.Contains("object Stage1001 at (0, 0) stars 3", screen);
        // Stage 1002 is 4 units to the right of 1001. Stages with no record show 0 stars.
        Assert.Contains("object Stage1002 at (4, 0) stars 2", screen);
        Assert.Contains("object Stage2006 at (40, 0) stars 0", screen);

        Do("click prevWorldButton", "wait 1");
        Assert.Equal("Green Meadow", TextOf("worldTitleText"));
        Assert.Contains("camera at (0, 10)", Do("show"));

        Do("click nextWorldButton", "wait 1");
        Assert.Equal("Golden Desert", TextOf("worldTitleText"));
        Assert.Contains("camera at (40, 10)", Do("show"));
    }

    [Fact]
    public void WorldPastTheFurthestStageIsRefusedAndADragPastTheEdgeEasesBack()
    {
        ToLobby(new UserData { isShownIntro = true, isFirstLobby = false, maxStageId = 1002 });

        // Only 1002 is reached, so the next world is refused with a message and the title stays on
        // the first world.
        Do("click nextWorldButton");
        Assert.Equal("This world is still locked. Clear the stages before it first.", TextOf("messageText"));
        Assert.Equal("Green Meadow", TextOf("worldTitleText"));

        // Dragging from x = 4 to x = -1 pushes the camera past the last reachable stage at 4, to
        // beyond 6. Within 0.5 s it eases back to 4.
        Do("click okButton", "drag 4 0 -1 0");
        Assert.True(Camera.main.transform.position.x > 6f);
        Assert.Contains("camera at (4, 10)", Do("wait 0.5", "show"));
    }

    [Fact]
    public void TowerBuildsClearedAndOpenFloorsAndEntersAtTheOpenFloor()
    {
        ToLobby(new UserData { isShownIntro = true, isFirstLobby = false, maxStageId = 2006, maxTowerStageId = 100002 });
        var lobby = Do("show");
        // Tower floors are stacked at x = 200, 1.75 units apart: cleared at -3, open at -1.25, and
        // not reached at 0.5.
        Assert.Contains("object TowerFloorCleared at (200, -3) stars 0", lobby);
        Assert.Contains("object TowerFloor at (200, -1.25) stars 0", lobby);
        // The appended newline checks that nothing, such as a star count, follows the
        // not-yet-reached floor's entry.
        Assert.Contains("object TowerFloorYet at (200, 0.5)" + Environment.NewLine, lobby);

        var tower = Do("click towerEnterButton", "wait 1", "show");
        // The camera height is 10 plus the open floor's rise over the bottom one: 10 + (-1.25 + 3)
        // = 11.75.
        Assert.Contains("camera at (200, 11.75)", tower);
        Assert.Contains("text worldTitleText: Tower of Trials", tower);
        Assert.Contains("towerExitButton", tower);
        Assert.DoesNotContain("WorldButton", tower);

        var world = Do("click towerExitButton", "wait 1", "show");
        // Leaving the tower returns to the world of the furthest stage, not to the first world.
        Assert.Contains("camera at (40, 10)", world);
        Assert.Contains("text worldTitleText: Golden Desert", world);
    }

    [Fact]
    public void LobbyLastLeftInTheTowerReopensThereWithFloorsNotReachedWithoutStars()
    {
        // lastWorldId = 101 reopens the lobby in the tower. With no tower progress saved, the
        // bottom floor is the open one.
        ToLobby(new UserData { isShownIntro = true, isFirstLobby = false, lastWorldId = 101 });

        var screen = Do("wait 1", "show");
        Assert.Contains("camera at (200, 10)", screen);
        Assert.Contains("object TowerFloor at (200, -3) stars 0", screen);
        Assert.Contains("object TowerFloorYet at (200, -1.25)" + Environment.NewLine, screen);
        Assert.Contains("object TowerFloorYet at (200, 0.5)" + Environment.NewLine, screen);
    }

    [Fact]
    public void ShareOpensTheStorePageAndExitQuitsOnceConfirmed()
    {
        ToLobby(new UserData { isShownIntro = true, isFirstLobby = false });

        // The share button opens the game's store page.
        Assert.Contains("OpenURL http://play.google.com/store/apps/details?id=", Do("click shareButton"));
        Do("click exitButton");
        Assert.Equal("Do you want to exit the game?", TextOf("messageText"));
        Assert.Contains("Quit", Do("click okButton"));
        Assert.True(Program.Quit);
    }

    [Fact]
    public void EscapeOpensOneExitBoxAtATimeAndAgainAfterACancel()
    {
        ToLobby(new UserData { isShownIntro = true, isFirstLobby = false });

        // A second Escape while the box is open does not stack another box.
        Do("key Escape", "key Escape");
        Assert.Single(Object.FindObjectsOfType<MessageBoxGUI>());
        // After a cancel, Escape opens a box again, but still only one, and the game does not
        // quit.
        Do("click cancelButton", "key Escape");
        Assert.Single(Object.FindObjectsOfType<MessageBoxGUI>());
        Assert.False(Program.Quit);
    }

    [Fact]
    public void FirstLobbyVisitTellsAThreeLineWelcomeOnlyOnce()
    {
        Start();
        Do("wait 3");
        Assert.StartsWith("Welcome, young wizard!", TextOf("dialogueText"));
        Do("click nextButton");
        Assert.StartsWith("Tap a stage on the map", TextOf("dialogueText"));
        Do("click nextButton");
        Assert.StartsWith("Collect gold", TextOf("dialogueText"));
        Do("click nextButton");
        // After the third line, the dialogue is gone.
        Assert.Null(TextOf("dialogueText"));

        // The restart keeps the saved first-lobby flag, so the welcome does not repeat.
        Start();
        Do("wait 3");
        Assert.Null(TextOf("dialogueText"));
    }

    [Fact]
    public void ProgressGoldCostumeAndSettingsSurviveARestart()
    {
        ToLobby(new UserData { isShownIntro = true, isFirstLobby = false, gold = 100 });
        // This sequence plays and clears the first stage, then returns to the lobby. It spends all
        // 100 gold on the first shop item, switches the language to Korean and turns sound off.
        Do("tap 0 0", "click button 1", "wait 7", "click nextButton", "click nextButton", "drag 0 5 6 5", "tap 3 6.5", "tap 3 3.5", "wait 4");
        Do("click pauseButton", "click lobbyButton", "wait 2");
        Do("click shopButton", "click buyButton", "click okButton", "click okButton", "click okButton", "click closeButton");
        Do("click settingButton", "click koreanButton", "click soundOnOffButton", "click closeButton");

        // ToLobby with no data reloads what was saved above. Gold 0, Korean labels, the Knight
        // costume and the sound-off label all have to come from the save.
        ToLobby();
        Assert.Equal("0", TextOf("goldText"));
        Assert.Equal("상점", TextOf("shopText"));
        Assert.Equal("Knight(Clone)", Find<Animator>().name);
        Assert.Contains("text soundOnOffButtonText: 사운드 / 끔", Do("click settingButton", "show"));
        Assert.Contains("scene LoadingScene", Do("click closeButton", "tap 0 0", "click button 2", "show"));
    }

    [Fact]
    public void ClearingTheTopTowerFloorLeavesEveryFloorClearedAndReplayable()
    {
        ToLobby(new UserData { isShownIntro = true, isFirstLobby = false, level = 3, maxTowerStageId = 100002, lastWorldId = 101 });
        EnterPuzzle(100002, 0);
        // This clears floor 100002, which is the open floor when maxTowerStageId = 100002.
        Do("wait 2", "tap 0 8", "tap 3 8", "tap 6 8", "drag 0 6.5 6 6.5", "drag 0 5 6 5", "drag 0 3.5 6 3.5", "wait 14");
        Do("click closeButton", "click lobbyButton", "wait 3");

        var screen = Do("show");
        Assert.Contains("object TowerFloorCleared at (200, -3)", screen);
        Assert.Contains("object TowerFloorCleared at (200, -1.25)", screen);
        Assert.Contains("object TowerFloor at (200, 0.5)", screen);
        // Tapping the now-cleared middle floor still opens the stage panel, so a cleared floor can
        // be replayed.
        Do("tap 200 -1.25");
        Assert.NotNull(Find<StageUI>());
    }

    [Fact]
    public void UnreadableSaveStartsAfreshWithDefaults()
    {
        Directory.CreateDirectory(folder);
        // Malformed content is written in place of the save before launch. The game then behaves
        // as on a first run: the intro plays, and the lobby shows level 1 and 0 gold.
        File.WriteAllText(Path.Combine(folder, "ES2.txt"), "{ not a save");
        Start();

        Do("wait 0.5");
        Assert.StartsWith("Long ago", TextOf("introTitle"));
        Do("wait 2");
        Assert.Equal("1", TextOf("levelText"));
        Assert.Equal("0", TextOf("goldText"));
    }
}
