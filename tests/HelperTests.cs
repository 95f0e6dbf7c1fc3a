/*
 * Checks static helpers on small hand-built arrays: background edge and border choice in
 * CellBackground, empty-cell counting in Fall, stored values and random integers in Common, and
 * the level files that ship with the game. The array helpers take their row and column counts as
 * separate arguments. Only the stored-value and random tests touch global state: PlayerPrefs and
 * Unity's Random seed.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class HelperTests
{
    // Outside the board counts as a gap; a cell with no side gap, or no diagonal gap, is plain.
    [Fact]
    public void GapEdgeAndPatchEdgeFollowTheLayout()
    {
        // A 4x5 grid of 1s with a single 0 at (2,2).
        int[,] layout = { { 1, 1, 1, 1, 1 }, { 1, 1, 1, 1, 1 }, { 1, 1, 0, 1, 1 }, { 1, 1, 1, 1, 1 } };
        Assert.Equal(Common.CELL_GAP_TOP, CellBackground.GapEdge(layout, 0, 2, 4, 5));
        Assert.Equal(Common.CELL_GAP_LEFT, CellBackground.GapEdge(layout, 2, 0, 4, 5));
        // (0,0) lies past both the top and the left edge, giving the corner value; the other three
        // corners work the same way.
        Assert.Equal(Common.CELL_GAP_TOP_LEFT, CellBackground.GapEdge(layout, 0, 0, 4, 5));
        Assert.Equal(Common.CELL_GAP_TOP_RIGHT, CellBackground.GapEdge(layout, 0, 4, 4, 5));
        Assert.Equal(Common.CELL_GAP_BOTTOM_RIGHT, CellBackground.GapEdge(layout, 3, 4, 4, 5));
        Assert.Equal(Common.CELL_GAP_BOTTOM_LEFT, CellBackground.GapEdge(layout, 3, 0, 4, 5));
        Assert.Equal(Common.CELL_NORMAL, CellBackground.GapEdge(layout, 1, 1, 4, 5));
        // (1,2) sits just above the 0 at (2,2) and still reads as normal in GapEdge.
        Assert.Equal(Common.CELL_NORMAL, CellBackground.GapEdge(layout, 1, 2, 4, 5));
        int[,] peak = { { 0, 1, 0 }, { 1, 1, 1 } };
        // (0,1) has gaps above, left and right, giving FULL_TOP; (1,0) has gaps above, left and
        // below, giving FULL_LEFT.
        Assert.Equal(Common.CELL_GAP_FULL_TOP, CellBackground.GapEdge(peak, 0, 1, 2, 3));
        Assert.Equal(Common.CELL_GAP_FULL_LEFT, CellBackground.GapEdge(peak, 1, 0, 2, 3));

        // Relative to the 0 at (2,2): the cell diagonally above-left gives FULL, the one directly
        // above gives FULL_TOP and the one directly left gives FULL_LEFT.
        Assert.Equal(Common.CELL_PATCH_FULL, CellBackground.PatchEdge(layout, 1, 1, 4, 5));
        Assert.Equal(Common.CELL_PATCH_FULL_TOP, CellBackground.PatchEdge(layout, 1, 2, 4, 5));
        Assert.Equal(Common.CELL_PATCH_FULL_LEFT, CellBackground.PatchEdge(layout, 2, 1, 4, 5));
        Assert.Equal(Common.CELL_PATCH_BOTTOM_RIGHT, CellBackground.PatchEdge(layout, 0, 0, 4, 5));
        Assert.Equal(Common.CELL_PATCH_TOP_LEFT, CellBackground.PatchEdge(layout, 3, 4, 4, 5));
        // (3,2), directly below the 0, gets -1.
        Assert.Equal(-1, CellBackground.PatchEdge(layout, 3, 2, 4, 5));
    }

    [Fact]
    public void BorderIndexesSkipHoles()
    {
        int h = Common.CELL_DEFAULT_HOLE;
        int[,] m = { { h, 1, h }, { h, 1, 1 }, { h, h, h } };
        // Top and bottom take a column and return its first or last row that is not a hole. Column
        // 2's only non-hole is row 1, so both give 1, and an all-hole column gives -1.
        Assert.Equal(0, CellBackground.TopBorderIndex(m, 3, 1));
        Assert.Equal(1, CellBackground.TopBorderIndex(m, 3, 2));
        Assert.Equal(-1, CellBackground.TopBorderIndex(m, 3, 0));
        Assert.Equal(1, CellBackground.BottomBorderIndex(m, 3, 2));
        Assert.Equal(-1, CellBackground.BottomBorderIndex(m, 3, 0));
        // Left and right take a row instead; row 0's only non-hole is column 1.
        Assert.Equal(1, CellBackground.LeftBorderIndex(m, 3, 0));
        Assert.Equal(-1, CellBackground.LeftBorderIndex(m, 3, 2));
        Assert.Equal(1, CellBackground.RightBorderIndex(m, 3, 0));
        // Row 1 runs on to column 2, so its right border is 2.
        Assert.Equal(2, CellBackground.RightBorderIndex(m, 3, 1));
        Assert.Equal(-1, CellBackground.RightBorderIndex(m, 3, 2));
    }

    [Fact]
    public void CountColHoleCountsEmptyCellsOnly()
    {
        // CELL_EMPTY sits at (0,0), (1,1) and (2,0), and (0,1) is a hole.
        int[,] vals = { { Common.CELL_EMPTY, Common.CELL_DEFAULT_HOLE }, { 2, Common.CELL_EMPTY }, { Common.CELL_EMPTY, 3 } };
        ITEM_INFO[,] info = new ITEM_INFO[3, 2];
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 2; j++) info[i, j] = new ITEM_INFO(null, i, j, vals[i, j]);
        }
        // Column 0 has two empties; column 1 has one because the hole is not counted. Columns 2
        // and -1 lie outside the two columns and give -1.
        Assert.Equal(2, Fall.CountColHole(info, 0, 3, 2));
        Assert.Equal(1, Fall.CountColHole(info, 1, 3, 2));
        Assert.Equal(-1, Fall.CountColHole(info, 2, 3, 2));
        Assert.Equal(-1, Fall.CountColHole(info, -1, 3, 2));
    }

    [Fact]
    public void StoredValuesReadBackWithDefaults()
    {
        // Clearing PlayerPrefs first makes sure "missing" really is unset.
        PlayerPrefs.DeleteAll();
        Assert.Equal(0, Common.GetIntVal("missing"));
        Assert.False(Common.GetBoolVal("missing"));
        Assert.Equal("", Common.GetStringVal("missing"));
        Common.SetIntVal("int", 7);
        Common.SetBoolVal("bool", true);
        Common.SetStringVal("text", "abc");
        Assert.Equal(7, Common.GetIntVal("int"));
        Assert.True(Common.GetBoolVal("bool"));
        // Ints and bools share keys: a stored 7 reads back as true, and false stored as a bool
        // reads back as the int 0.
        Assert.True(Common.GetBoolVal("int"));
        Assert.Equal("abc", Common.GetStringVal("text"));
        Common.SetBoolVal("bool", false);
        Assert.False(Common.GetBoolVal("bool"));
        Assert.Equal(0, Common.GetIntVal("bool"));
    }

    [Fact]
    public void RndIntExcludesTheUpperBound()
    {
        // A fixed seed makes the 300 draws repeatable; 2, 3 and 4 all appear, and 5 never does.
        Random.InitState(1);
        HashSet<int> seen = new HashSet<int>();
        for (int k = 0; k < 300; k++) seen.Add(Common.RndInt(2, 5));
        Assert.Equal(new HashSet<int> { 2, 3, 4 }, seen);
        // A range one wide returns its lower bound.
        Assert.Equal(7, Common.RndInt(7, 8));
    }

    [Fact]
    public void ShippedLevelsLoad()
    {
        // Level k reads Data/target_k for moves, goals, star scores, limit and fall, and
        // Data/level_k for the cell matrix.
        for (int k = 0; k < Common.MAX_LEVEL; k++)
        {
            int moves = 0, limit = 0, fall = -1, rows = 0, cols = 0;
            List<ITEM_COLLECT_INPUT> goals = new List<ITEM_COLLECT_INPUT>();
            List<int> stars = new List<int>();
            Common.GetLevelInfo("Data/target_" + k, ref moves, goals, stars, ref limit, ref fall);
            int[,] matrix = Common.GetLevelMatrix("Data/level_" + k, ref rows, ref cols);
            Assert.True(moves > 0, "level " + k);
            Assert.InRange(goals.Count, 1, 3);
            // Star scores must rise strictly, as in 300 < 800 < 1500 for level 0.
            Assert.True(stars.Count == 3 && stars[0] < stars[1] && stars[1] < stars[2], "level " + k);
            Assert.Contains(fall, new[] { 0, 1, Common.ITEM_COLLECT_RND });
            Assert.InRange(cols, 1, 9);
            Assert.Equal(rows, matrix.GetLength(0));
            // Exact values are checked for level 0 only.
            if (k > 0) continue;
            Assert.Equal((25, 5, 0, 9, 9), (moves, limit, fall, rows, cols));
            Assert.Equal(new[] { "0:10", "1:10" }, goals.ConvertAll(g => g.itemIndex + ":" + g.max));
            Assert.Equal(new[] { 300, 800, 1500 }, stars);
            Assert.Equal(1, matrix[8, 8]);
        }
    }
}
