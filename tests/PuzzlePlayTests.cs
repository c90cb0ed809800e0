/*
 * Plays the first puzzles cube by cube through GameTest commands and reads the show output. Grid
 * rows print as "y <row>" followed by one character per column at x 0, 1.5, 3, 4.5 and 6: "#" for
 * filled, "x" for crossed and "." for blank. EnterFirstPuzzle reaches stage 1001's first puzzle
 * from a fresh save with its tutorial closed. Each test then taps or drags and checks the grid and
 * the player's HP.
 */
using UnityEngine;
using Xunit;

public class PuzzlePlayTests : GameTest
{
    void EnterFirstPuzzle()
    {
        ToLobby();
        // The two nextButton clicks close the tutorial's two dialogue lines.
        Do("tap 0 0", "click button 1", "wait 7", "click nextButton", "click nextButton");
    }

    [Fact]
    public void SolvingTheFirstPuzzleByTapsAndADragCastsTheSpellAndStartsTheNext()
    {
        EnterFirstPuzzle();
        Assert.Contains("columns: 1 | 1 | 3 | 1 | 1", Do("show"));

        // The column clues 1, 1, 3, 1, 1 describe a cross. Filling row y 5 and tapping x 3 at y
        // 6.5 and 3.5 solves it, and the clear text names the picture.
        Do("drag 0 5 6 5", "tap 3 6.5", "tap 3 3.5", "wait 1.5");
        Assert.Contains("text Text - Clear(Clone): Cross", Do("show"));
        Do("wait 2.5");

        var screen = Do("show");
        Assert.Contains("text enemyHpText: 2 / 3", screen);
        // The monster is at 2 of 3 HP and the next puzzle has started: its top row is blank with
        // the clue 1 1 1.
        Assert.Contains("y     8  .....  1 1 1", screen);
    }

    [Fact]
    public void TheFirstTutorialPuzzleTalksThroughTwoLinesThenShowsTheFinger()
    {
        ToLobby();
        EnterPuzzle(1001, 0);

        Assert.Equal("Tap a cube to turn it.", TextOf("dialogueText"));
        Do("click nextButton");
        Assert.NotEqual("Tap a cube to turn it.", TextOf("dialogueText"));
        Assert.Null(GameObject.Find("Finger(Clone)"));

        Do("click nextButton");

        Assert.Null(TextOf("dialogueText"));
        Assert.NotNull(GameObject.Find("Finger(Clone)"));
    }

    [Fact]
    public void InFillModeATapTurnsACubeOnAndOffAndAWrongFillIsCrossedAndAnswered()
    {
        EnterFirstPuzzle();

        Do("tap 3 6.5");
        Assert.Contains("y   6.5  ..#..", Do("show"));
        Do("tap 3 6.5");
        Assert.Contains("y   6.5  .....", Do("show"));

        // Cube 0 6.5 lies outside the cross. Filling it is wrong, so the cube is crossed and the
        // player loses one HP.
        Do("tap 0 6.5", "wait 2");

        var screen = Do("show");
        Assert.Contains("y   6.5  x....", screen);
        Assert.Contains("text playerHpText: 2 / 3", screen);
    }

    [Fact]
    public void InCrossModeABlankIsCrossedAFilledAnswerIsForcedOnAndACrossStaysLocked()
    {
        EnterFirstPuzzle();

        // The tap at -1.75 9.75 switches to cross mode. Crossing a blank there costs nothing.
        Do("tap -1.75 9.75", "tap 0 6.5");
        Assert.Contains("y   6.5  x....", Do("show"));

        // In cross mode, a tap on a cube that belongs to the answer fills it anyway and costs one
        // HP.
        Do("tap 1.5 5", "wait 2");
        var screen = Do("show");
        Assert.Contains("y     5  .#...", screen);
        Assert.Contains("text playerHpText: 2 / 3", screen);

        Do("tap -1.75 9.75", "tap 0 6.5", "wait 2");
        screen = Do("show");
        Assert.Contains("y   6.5  x....", screen);
        Assert.Contains("text playerHpText: 2 / 3", screen);

        // The cross mode switch is used midway through solving. On the next puzzle a tap on a cube
        // of its answer fills it and costs no HP.
        Do("drag 0 5 6 5", "tap 3 6.5", "tap -1.75 9.75", "tap 3 3.5", "wait 5", "click nextButton", "click nextButton");
        var hp = TextOf("playerHpText");
        Do("tap 0 6.5", "wait 2");
        Assert.Contains("y   6.5  #....", Do("show"));
        Assert.Equal(hp, TextOf("playerHpText"));
    }

    [Fact]
    public void ADragStopsAtTheFirstWrongCubeAndNeverTurnsFilledCubesOff()
    {
        EnterFirstPuzzle();

        // The cube at 0 6.5 is wrong, so the drag stops there. It is crossed, one HP is lost, and
        // no cube past it is touched.
        Do("drag 0 6.5 6 6.5", "wait 2");
        var screen = Do("show");
        Assert.Contains("y   6.5  x....", screen);
        Assert.Contains("text playerHpText: 2 / 3", screen);

        // The reverse drag over the now filled row leaves all five cubes filled.
        Do("drag 0 5 6 5", "drag 6 5 0 5");

        Assert.Contains("y     5  #####", Do("show"));
    }

    [Fact]
    public void ADragToTheLeftEndingShortOfACubesCentreIncludesThatCube()
    {
        EnterFirstPuzzle();

        // The drag ends at x 3.4, short of the x 3 centre, yet the cube at x 3 is included along
        // with those at 4.5 and 6.
        Do("drag 6 5 3.4 5");

        Assert.Contains("y     5  ..###", Do("show"));
    }
}
