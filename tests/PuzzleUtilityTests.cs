/*
 * Checks PuzzleUtility.CreateMap's clue lists for a 4x4 map in which B marks an empty cell and 1 a
 * filled one.
 */
using System.Collections.Generic;
using Xunit;

public class PuzzleUtilityTests
{
    const int B = 0xffffff;

    [Fact]
    public void CreateMapGivesRunsPerRowAndColumnAndZeroForEmptyLines()
    {
        var map = new int[,]
        {
            { 1, 1, B, 1 },
            { B, B, B, B },
            { 1, B, 1, 1 },
            { 1, B, B, 1 },
        };

        PuzzleUtility.CreateMap(4, map, out List<List<int>> top, out List<List<int>> left);

        // Each list gives the runs counted from the line's highest index back to its lowest. Row
        // 0, 1 1 B 1, therefore reads 1 then 2, and an empty row gives a single 0.
        Assert.Equal(new[] { 1, 2 }, left[0]);
        Assert.Equal(new[] { 0 }, left[1]);
        Assert.Equal(new[] { 2, 1 }, left[2]);
        Assert.Equal(new[] { 1, 1 }, left[3]);
        Assert.Equal(new[] { 2, 1 }, top[0]);
        Assert.Equal(new[] { 1 }, top[1]);
        Assert.Equal(new[] { 2, 1 }, top[3]);
    }
}
