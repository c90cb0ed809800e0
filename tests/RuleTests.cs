/*
 * Checks the progress rules, partly by calling UserManager and UserData directly after Start and
 * partly by playing a puzzle through Win. The rules covered are the frontier, stage rewards, stars
 * and score, experience and levels, refusals of the next stage, retries and interstitial ads. Win
 * opens a puzzle from a given save and closes its dialogue with at most four clicks. It then
 * replays the moves and waits 20 s so the result or defeat screen is up before the test asserts.
 */
using Xunit;

public class RuleTests : GameTest
{
    static UserData SaveAt(int stageId, int puzzleIndex)
    {
        return new UserData { isShownIntro = true, isFirstLobby = false, maxStageId = stageId, maxPuzzleIndex = puzzleIndex };
    }

    void Win(int stageId, int puzzleIndex, UserData save, params string[] moves)
    {
        ToLobby(save);
        EnterPuzzle(stageId, puzzleIndex);
        for (var i = 0; i < 4 && TextOf("dialogueText") != null; i++)
        {
            Do("click nextButton");
        }
        Do(moves);
        Do("wait 20");
    }

    static string Scene()
    {
        return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
    }

    [Fact]
    public void ClearingPuzzlesMovesEachTracksFrontierAndPaysTheStageRewardOnce()
    {
        Start();
        var user = UserManager.Instance;
        Assert.True(user.IsEnterable(1001, 0));
        Assert.False(user.IsClearedPuzzle(1001, 0));
        Assert.False(user.IsEnterable(1001, 1));

        // Clearing a puzzle that is not the stage's last pays no reward but makes the following
        // puzzle enterable.
        user.SetStageClearInfo(1001, 0, out var gold, out var exp);
        Assert.Equal((0L, 0L), (gold, exp));
        Assert.True(user.IsClearedPuzzle(1001, 0));
        Assert.True(user.IsEnterable(1001, 1));
        Assert.False(user.IsEnterable(1001, 2));

        // Clearing the last puzzle, 2, pays the stage's 50 gold and 15 exp and counts puzzle 1 as
        // cleared too. It also opens stage 1002 and raises the level to 2.
        user.SetStageClearInfo(1001, 2, out gold, out exp);
        Assert.Equal((50L, 15L), (gold, exp));
        Assert.True(user.IsClearedPuzzle(1001, 1));
        Assert.True(user.IsEnterable(1002, 0));
        Assert.Equal(2, user.GetLevel());

        // The reward is paid once: a second clear of the last puzzle pays nothing and gold stays
        // at 50.
        user.SetStageClearInfo(1001, 2, out gold, out exp);
        Assert.Equal((0L, 0L), (gold, exp));
        Assert.Equal(50, user.GetGold());

        // The tower stage pays 100 gold and opens 100002 but leaves the normal frontier at 1002,
        // puzzle 0.
        user.SetStageClearInfo(100001, 0, out gold, out _);
        Assert.Equal(100, gold);
        Assert.True(user.IsEnterable(100002, 0));
        Assert.Equal(1002, user.GetMaxStageId());
        Assert.Equal(0, user.GetMaxPuzzleIndex());
    }

    [Fact]
    public void StarsAndScoreFollowTheWrongMovesOfEveryPuzzleOfTheStage()
    {
        Start();
        var user = UserManager.Instance;
        // Puzzle index -1 records nothing, so the stage does not count as played.
        user.UpdatePuzzleStat(3001, -1, 5);
        Assert.False(user.GetIsPlayedStage(3001));

        user.UpdatePuzzleStat(3001, 0, 0);
        Assert.Equal((3, 30000L), (user.GetStarCount(3001), user.GetScore(3001)));

        user.UpdatePuzzleStat(3001, 1, 4);
        // The scores fit 30000 less 1000 per wrong move summed over the stage: 0 gives 30000, 4
        // gives 26000 and 4 + 7 = 11 gives 19000.
        Assert.Equal((2, 26000L), (user.GetStarCount(3001), user.GetScore(3001)));

        user.UpdatePuzzleStat(3001, 2, 7);
        Assert.Equal((1, 19000L), (user.GetStarCount(3001), user.GetScore(3001)));

        // The fewest wrong moves are kept, so 1 replaces 4 and the total becomes 8, which still
        // gives two stars.
        user.UpdatePuzzleStat(3001, 1, 1);
        Assert.Equal(2, user.GetStarCount(3001));
    }

    [Fact]
    public void AReplayOfAClearedPuzzleKeepsItsFewestWrongMoves()
    {
        Start(SaveAt(4001, 0));
        var user = UserManager.Instance;
        user.UpdatePuzzleStat(3001, 1, 2);

        user.UpdatePuzzleStat(3001, 1, 5);
        // A worse replay with 5 wrong moves leaves the recorded 2, while a better one with 0
        // replaces it.
        Assert.Equal(2, user.GetPuzzleWrongAnswer(3001, 1));

        user.UpdatePuzzleStat(3001, 1, 0);
        Assert.Equal(0, user.GetPuzzleWrongAnswer(3001, 1));
    }

    [Fact]
    public void ExpCarriesOverSeveralLevelsAndTheLastLevelTakesNone()
    {
        Start();
        var user = new UserData { level = 1, exp = 5 };
        // AddExp returns true only when the level rises. At level 1, 5 + 3 = 8 stays below the
        // first step.
        Assert.False(user.AddExp(3));
        Assert.Equal((1L, 8L), (user.level, user.exp));

        // Adding 32 gives 40 in all, which climbs two levels and carries 10 over, so the two steps
        // together took 30.
        Assert.True(user.AddExp(32));
        Assert.Equal((3L, 10L), (user.level, user.exp));

        var top = new UserData { level = 5, exp = 7 };
        // At level 5 the exp is not added and false is returned.
        Assert.False(top.AddExp(100));
        Assert.Equal((5L, 7L), (top.level, top.exp));
    }

    [Fact]
    public void NextAfterTheLastPlayableStageIsRefusedWithAMessageThenTheLobby()
    {
        Win(3001, 3, SaveAt(3001, 3), "drag 0 8 3 8", "tap 0 6.5", "tap 3 6.5", "drag 0 5 1.5 5", "drag 1.5 3.5 3 3.5", "tap 1.5 2", "tap 4.5 2");

        // Stage 3001 is the last playable one, so Next is refused with only an OK button, and OK
        // returns to the lobby.
        Do("click nextButton");
        Assert.Equal("This stage can't be played yet.", TextOf("messageText"));
        Assert.Null(Find<UnityEngine.UI.Button>("cancelButton"));

        Do("click okButton", "wait 1");
        Assert.Equal("LobbyScene", Scene());
    }

    [Fact]
    public void NextToATowerStageAboveThePlayersLevelIsRefusedWithTheRequiredLevel()
    {
        // Winning tower stage 100001 from level 1 raises the level to 2. The next tower stage asks
        // for level 3.
        Win(100001, 0, SaveAt(1001, 0), "tap 1.5 8", "tap 4.5 8", "drag 0 6.5 6 6.5", "drag 0 5 6 5", "drag 1.5 3.5 4.5 3.5", "tap 3 2");
        Assert.Equal(2, UserManager.Instance.GetLevel());

        Do("click nextButton");
        Assert.Equal("You need to be level 3 or higher to try this stage.", TextOf("messageText"));

        Do("click okButton", "wait 1");
        Assert.Equal("LobbyScene", Scene());
    }

    [Fact]
    public void RetryAfterADefeatReplaysThePuzzleThatWasLost()
    {
        ToLobby(SaveAt(1001, 1));
        EnterPuzzle(1001, 1);
        // The three clicks close puzzle 1's dialogue. The three taps are all wrong moves and take
        // the player to 0 HP.
        Do("click nextButton", "click nextButton", "click nextButton");
        Do("tap 1.5 8", "wait 2", "tap 4.5 8", "wait 2", "tap 3 3.5", "wait 5");

        Assert.Equal("0 / 3", TextOf("playerHpText"));

        Do("click defeatRestartButton", "wait 7");

        // The retry reloads the lost puzzle, whose column clues are 5, 4, 3, 4 and 5, with full
        // HP.
        Assert.Equal("3 / 3", TextOf("playerHpText"));
        Assert.Equal(1, UserManager.Instance.GetLoadingPuzzleIndex());
        Assert.Contains("columns: 5 | 4 | 3 | 4 | 5", Do("show"));
    }

    [Fact]
    public void EveryThirdPlayFromStage2006OnShowsAnInterstitialWhenLeavingTheResult()
    {
        var save = SaveAt(2006, 1);
        save.playCount = 2;
        // A playCount of 2 makes this win the third play. Leaving the result through lobbyButton
        // shows an interstitial before the lobby.
        Win(2006, 1, save, "tap 6 8", "tap 3 6.5", "drag 1.5 5 4.5 5", "drag 0 3.5 6 3.5", "drag 0 2 6 2");

        var printed = Do("click lobbyButton", "wait 1");

        Assert.Contains("Ad: interstitial shown", printed);
        Assert.Equal("LobbyScene", Scene());

        save.playCount = 2;
        // The same save is written again, so the losing play is again the third, and leaving the
        // defeat screen through retry also shows the ad.
        Win(2006, 1, save, "tap 0 8", "wait 2", "tap 1.5 8", "wait 2", "tap 3 8");
        Assert.Equal("0 / 3", TextOf("playerHpText"));
        Assert.Contains("Ad: interstitial shown", Do("click defeatRestartButton", "wait 1"));
    }
}
