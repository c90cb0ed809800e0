/*
 * Plays stage battles end to end through GameTest's Start, ToLobby, EnterPuzzle and Do, then
 * checks HP texts, monster and player death triggers, the result screen, sounds and saved
 * progress. Private helpers build a save whose frontier sits at a chosen puzzle and close the
 * opening dialogue with a bounded number of clicks. They also replay fixed move lists, so each
 * test starts from a save it builds itself. Moves are taps and drags on a 5x5 grid whose columns
 * sit at x 0, 1.5, 3, 4.5 and 6 and whose rows sit at y 8, 6.5, 5, 3.5 and 2.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleTests : GameTest
{
    /// <summary>
    /// Builds a save past the intro and the first-lobby welcome whose furthest reached point is
    /// this stage and puzzle, so EnterPuzzle can open that puzzle.
    /// </summary>
    static UserData SaveAt(int stageId, int puzzleIndex)
    {
        return new UserData { isShownIntro = true, isFirstLobby = false, maxStageId = stageId, maxPuzzleIndex = puzzleIndex };
    }

    /// <summary>
    /// Stops as soon as no Text named dialogueText exists, because TextOf then gives null. The
    /// bound of four clicks keeps a dialogue that never closes from looping forever.
    /// </summary>
    void CloseDialogue()
    {
        for (var i = 0; i < 4 && TextOf("dialogueText") != null; i++)
        {
            Do("click nextButton");
        }
    }

    /// <summary>Enters a puzzle of a stage played before, so the monster makes no introduction.</summary>
    void EnterPlayedStage(int stageId, int puzzleIndex)
    {
        // The stats entry has to be in the save before ToLobby, because Start writes the save to
        // disk before the program reads it.
        var save = SaveAt(stageId, puzzleIndex);
        save.userStageStats.Add(new UserStageData { stageId = stageId });
        ToLobby(save);
        EnterPuzzle(stageId, puzzleIndex);
    }

    void SolveCross()
    {
        // Filling row y 5 with a drag and then tapping the middle column above and below it at y
        // 6.5 and 3.5 draws a cross, the first puzzle's picture.
        Do("drag 0 5 6 5", "tap 3 6.5", "tap 3 3.5");
    }

    void WinStage1001()
    {
        ToLobby(SaveAt(1001, 2));
        EnterPuzzle(1001, 2);
        CloseDialogue();
        // The answer is rows y 8 and y 5 plus columns x 1.5 and x 4.5 from y 6.5 down to 2. The
        // opening tap at 0 6.5 is outside it, so the win is recorded with one wrong move, and the
        // 16 s wait lets the result screen appear.
        Do("tap 0 6.5", "wait 2", "drag 0 8 6 8", "drag 0 5 6 5", "drag 1.5 6.5 1.5 2", "drag 4.5 6.5 4.5 2", "wait 16");
    }

    void LoseStage1001()
    {
        ToLobby();
        EnterPuzzle(1001, 0);
        CloseDialogue();
        // Each of the three taps at y 6.5, at x 0, 1.5 and 4.5, lies off the cross, and the 2 s
        // waits let each wrong move land. Three wrong moves take the player from 3 to 0 HP.
        Do("tap 0 6.5", "wait 2", "tap 1.5 6.5", "wait 2", "tap 4.5 6.5", "wait 5");
    }

    [Fact]
    public void AFirstPlayIntroducesTheMonsterThenTimerAndSpellHitAndThePlayerHeals()
    {
        ToLobby();
        // A fresh save is used, so this is the stage's first play and the monster introduces
        // itself.
        Do("tap 0 0", "click button 1", "wait 4");
        Assert.Equal("Meadow Slime", TextOf("monsterName"));
        Assert.Equal("Who dares to enter my land?", Find<BalloonGUI>().titleText.text);

        Do("wait 3");
        CloseDialogue();
        // With no move made the player drops from 3 to 2 HP during the wait, and the HP slider
        // follows the same number.
        Do("wait 11");
        Assert.Equal("2 / 3", TextOf("playerHpText"));
        Assert.Equal(2f, Find<UnityEngine.UI.Slider>("playerHpSlider").value);

        SolveCross();
        // Solving the cross lowers the monster to 2 of 3 HP and brings the player back to 3 of 3.
        Do("wait 6");

        Assert.Equal("2 / 3", TextOf("enemyHpText"));
        Assert.Equal("3 / 3", TextOf("playerHpText"));
        Assert.Same(Find<PlayerController>().gameObject, Find<HudController>("playerHud").target);
    }

    [Fact]
    public void ABlastStillOnThePlayerIsNotStruckAgainByTheNextBlast()
    {
        EnterPlayedStage(3001, 0);

        // Two wrong taps 1.5 s apart cost two HP, from 3 to 1. Exactly two FireImpact sounds are
        // printed, so each blast strikes once even while the earlier one is still on the player.
        var printed = Do("tap 1.5 8", "wait 1.5", "tap 4.5 8", "wait 1");

        Assert.Equal("1 / 3", TextOf("playerHpText"));
        Assert.Equal(2, printed.Split(System.Environment.NewLine).Count(line => line.StartsWith("Sound: FireImpact")));
    }

    [Fact]
    public void TheMonstersBlastLandsOnThePlayerWhileThePuzzlesSpellIsAFallingStrike()
    {
        EnterPlayedStage(3001, 3);

        // Puzzle 3 of stage 3001 has a falling-strike spell. A single wrong tap still costs
        // exactly one HP, from 3 to 2.
        Do("tap 4.5 8", "wait 1");

        Assert.Equal("2 / 3", TextOf("playerHpText"));
    }

    [Fact]
    public void WinningTheLastPuzzleKillsTheMonsterPaysOutLevelsUpAndOpensTheNextStage()
    {
        WinStage1001();

        Assert.Contains("Death", Find<EnemyController>().GetComponent<Animator>().Triggers);
        // The show output prints one line per visible star image, so counting them gives the stars
        // earned. Here that is two, after the one wrong move.
        Assert.Equal(2, Do("show").Split(System.Environment.NewLine).Count(line => line.StartsWith("image starImage")));
        Assert.Equal("9,000", TextOf("scoreText"));
        Assert.Equal("50", TextOf("rewardGoldText"));
        Assert.Equal("15", TextOf("rewardExpText"));
        Assert.Equal("2", Find<LevelUpGUI>().levelText.text);
        // Clearing the last puzzle moves the frontier to stage 1002 and opens its first puzzle.
        Assert.Equal(1002, UserManager.Instance.GetMaxStageId());
        Assert.True(UserManager.Instance.IsEnterable(1002, 0));
    }

    [Fact]
    public void ThreeWrongMovesAtLevelOneDefeatThePlayerAndRecordTheFirstLoss()
    {
        LoseStage1001();

        Assert.Equal("0 / 3", TextOf("playerHpText"));
        Assert.Contains("Death", Find<PlayerController>().GetComponent<Animator>().Triggers);
        Assert.NotNull(GameObject.Find("defeatRoot"));
        Assert.Null(GameObject.Find("completeRoot"));
        // GetIsFirstLose reads false once the first loss has been recorded.
        Assert.False(UserManager.Instance.GetIsFirstLose());
    }

    [Fact]
    public void TheResultsNextButtonLoadsTheNextStageAtItsFirstPuzzle()
    {
        WinStage1001();

        // The 7 s wait covers the loading scene, and the player lands on puzzle 0 of the next
        // stage.
        Do("click nextButton", "wait 7");

        Assert.Equal("StageScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal("Goblin Chief", TextOf("stageText"));
        Assert.Equal(0, UserManager.Instance.GetLoadingPuzzleIndex());
    }

    [Fact]
    public void PauseHoldsTheTimerTogglesSoundWithLabelAndIconAndCloses()
    {
        ToLobby();
        EnterPuzzle(1001, 0);
        CloseDialogue();

        // The pause dialog stays open for 12 s, yet HP is still 3 of 3, so the timer is held while
        // it is open.
        Do("click pauseButton", "wait 12");
        Assert.Equal("3 / 3", TextOf("playerHpText"));
        Assert.Equal("Sound On", TextOf("soundOnOffButtonText"));

        Do("click soundOnOffButton");
        Assert.Equal("Sound Off", TextOf("soundOnOffButtonText"));
        // After one toggle the label reads Sound Off, the icon's sprite is btn_sound_on, and the
        // saved sound setting is off.
        Assert.Equal("btn_sound_on", Find<UnityEngine.UI.Image>("soundOnOffImage").sprite.name);
        Assert.False(UserManager.Instance.GetIsSoundOn());

        Do("click closeButton");
        Assert.Null(Find<StagePauseUI>());
    }

    [Fact]
    public void HelpOpensOnControlsSwitchesToRulesAndCloses()
    {
        ToLobby();
        EnterPuzzle(1001, 0);
        CloseDialogue();

        // Help opens on the controls section, so no ruleSection element appears in the show output
        // until the rule tab is clicked.
        var controls = Do("click helpButton", "show");
        Assert.Contains("text controlSection3Text: ", controls);
        Assert.DoesNotContain("ruleSection", controls);

        var rules = Do("click ruleTab", "show");
        Assert.DoesNotContain("controlSection", rules);
        Assert.Contains("text ruleSection3Text: ", rules);

        Do("click closeButton");
        Assert.Null(Find<HelpUI>());
    }

    [Fact]
    public void ReplayingAnEarlierPuzzleUpToThreeStarsAsksWhetherToGoOn()
    {
        var save = SaveAt(1002, 0);
        // The earlier clear recorded one wrong move on puzzle 0 with two stars. Solving that
        // puzzle again with no wrong move lifts the stage to three stars and brings up the
        // question.
        var stats = new UserStageData { stageId = 1001, starCount = 2, score = 9000 };
        stats.wrongAnswers[0] = 1;
        save.userStageStats.Add(stats);
        ToLobby(save);
        EnterPuzzle(1001, 0);
        CloseDialogue();

        SolveCross();
        Do("wait 4");

        Assert.Equal(3, UserManager.Instance.GetStageStarCount(1001));
        Assert.StartsWith("You have earned all three stars", TextOf("messageText"));
        // Cancel declines going on and returns to the lobby.
        Do("click cancelButton", "wait 1");
        Assert.Equal("LobbyScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void MusicAndEffectsComeFromTheAudioTableAndRespectMusicAndSoundOff()
    {
        Start(SaveAt(1001, 0));
        // Start is used instead of ToLobby so the lobby music printed during the first 3 s is
        // captured.
        Assert.Contains("Sound: Lobby (loop) volume 0.8", Do("wait 3"));

        var musicOff = Do("click settingButton", "click musicOnOffButton", "click closeButton", "tap 0 0", "click button 1", "wait 7");
        Assert.Contains("Sound: Click volume 0.8", musicOff);
        // Appending NewLine keeps "volume 0" from also matching "volume 0.8". With music switched
        // off the stage music plays at 0 while the click effect stays at 0.8.
        Assert.Contains("Sound: NormalStage (loop) volume 0" + System.Environment.NewLine, musicOff);
        CloseDialogue();
        Assert.Contains("Sound: RotateCube volume 0.8", Do("tap 3 6.5"));

        // Turning sound off from the pause menu drops the effects to 0 in the same way.
        Assert.Contains("Sound: RotateCube volume 0" + System.Environment.NewLine, Do("click pauseButton", "click soundOnOffButton", "click closeButton", "tap 3 6.5"));
    }

    [Fact]
    public void AMonsterLeftWithExactlyTheSpellsDamageDiesOnAnEarlierPuzzle()
    {
        ToLobby();
        EnterPuzzle(1001, 0);
        CloseDialogue();
        // The monster is left with 1 HP, the damage of one solved puzzle. Solving puzzle 0
        // therefore kills it and shows the complete screen before the stage's later puzzles are
        // played.
        Find<EnemyController>().SetHealthPoint(1);

        SolveCross();
        Do("wait 10");

        Assert.Contains("Death", Find<EnemyController>().GetComponent<Animator>().Triggers);
        Assert.NotNull(GameObject.Find("completeRoot"));
    }

    [Fact]
    public void TheLastPuzzleOfABossStageGathersTheEarlierPicturesAroundIt()
    {
        ToLobby(SaveAt(1002, 3));
        EnterPuzzle(1002, 3);
        CloseDialogue();

        Do("drag 0 8 3 8", "tap 0 6.5", "tap 3 6.5", "drag 0 5 3 5", "drag 0 3.5 1.5 3.5", "wait 1.5");

        // The 25 cubes of this 5x5 grid are counted together with the cubes brought in for the
        // earlier puzzles' pictures, 17, 17 and 10, for 69 in all.
        Assert.Equal(25 + 17 + 17 + 10, Object.FindObjectsOfType<CubeController>().Length);
    }
}
