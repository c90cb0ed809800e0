using Xunit;

public class PuzzlePlayTests : GameTest
{
    [Fact]
    public void SolvingTheFirstPuzzleByTapsAndADragCastsTheSpellAndStartsTheNext()
    {
        ToLobby();
        Do("tap 0 0", "click button 1", "wait 7", "click nextButton", "click nextButton");
        Assert.Contains("columns: 1 | 1 | 3 | 1 | 1", Do("show"));

        Do("drag 0 5 6 5", "tap 3 6.5", "tap 3 3.5", "wait 4");

        var screen = Do("show");
        Assert.Contains("text enemyHpText: 2 / 3", screen);
        Assert.Contains("y     8  .....  1 1 1", screen);
    }
}
