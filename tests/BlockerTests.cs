using UnityEngine;
using Xunit;

// Goals and the blockers they rest on, each broken as a player breaks it, and the two ways of falling.
public class BlockerTests
{
    static GameController Game => GameController.inst;

    static int Goal(int k) => int.Parse(Play.Goal(k));

    static int Objects(string name)
    {
        int n = 0;
        foreach (GameObject go in Engine.Objects) n += go.name == name ? 1 : 0;
        return n;
    }

    // The controller's coroutines still to run that are the named method.
    static int Pending(string method)
    {
        int n = 0;
        foreach (object c in Play.Get<System.Collections.IList>(Game, "coroutines"))
            n += !Play.Get<bool>(c, "done") && Play.Get<object>(c, "routine").GetType().Name.Contains("<" + method + ">") ? 1 : 0;
        return n;
    }

    // Row 7 of the tiling reads 2 3 2 …: three 4s line up at columns 0 to 2 by a swipe down.
    static void RunOnRow7()
    {
        Play.Checker();
        Play.Put(4, 7, 0);
        Play.Put(4, 7, 1);
        Play.Put(4, 6, 2);
        Play.Swipe(6, 2, "down");
        Play.Settle();
    }

    [Fact]
    public void GoalsCountDownInTheHeaderAndTickWhenDone()
    {
        Play.Level(1);
        Play.Checker();
        int left = Goal(0);
        Play.Put(0, 5, 1);
        Play.Swipe(5, 1, "up");
        Play.Settle();
        Engine.Run(1f);
        Assert.True(Goal(0) <= left - 3);

        GameFace.Inst.itemTaskLst[0].count = GameFace.Inst.itemTaskLst[0].max - 1;
        Play.Checker();
        Play.Put(0, 5, 1);
        Play.Swipe(5, 1, "up");
        Play.Settle();
        Engine.Run(1f);
        Assert.Equal("done", Play.Goal(0));
        Assert.NotEqual("done", Play.Goal(1));
    }

    [Fact]
    public void BackgroundLayersBreakUnderMatchesOneLayerAMatch()
    {
        Play.Level(3);
        Play.Checker();
        int left = Goal(0);
        Play.Put(4, 3, 2);
        Play.Put(4, 3, 3);
        Play.Put(4, 4, 4);
        Play.Swipe(4, 4, "up");
        Play.Settle();
        Assert.Equal(0, Objects("bg_blur_3_2"));
        Assert.Equal(left - 3, Goal(0));

        Assert.Equal(2, Objects("bg_blur_4_6"));
        Play.Checker();
        Play.Put(4, 4, 6);
        Play.Put(4, 4, 5);
        Play.Put(4, 5, 4);
        Play.Swipe(5, 4, "up");
        Play.Settle();
        Assert.Equal(1, Objects("bg_blur_4_6"));
        Assert.Equal(left - 3, Goal(0));
    }

    [Fact]
    public void LocksHoldTheirPieceUntilAMatchRunsThrough()
    {
        Play.Level(4);
        Play.Checker();
        int locks = Goal(1);
        Play.Swipe(8, 0, "up");
        Engine.Run(1f);
        Assert.Equal(30, Play.Moves);

        Play.Put(4, 8, 0);
        Play.Put(4, 7, 0);
        Play.Put(4, 6, 1);
        Play.Swipe(6, 1, "left");
        Play.Settle();
        Assert.Equal(0, Objects("lock_8_0"));
        Assert.Equal("Normal4", Play.Kind(8, 0));
        Assert.Equal(locks - 1, Goal(1));
    }

    [Fact]
    public void StaticAndTileUnderPiecesBreakByMatchesBesideThem()
    {
        Play.Level(4);
        int statics = Goal(0);
        RunOnRow7();
        Assert.Null(Play.Find("40_8_1"));
        Assert.Equal(statics - 1, Goal(0));

        Play.Level(5);
        int tiles = Goal(0);
        RunOnRow7();
        Assert.Equal(0, Objects("OnTop_8_0"));
        Assert.Equal(0, Objects("OnTop_8_2"));
        Assert.Equal(tiles, Goal(0));
        RunOnRow7();
        Assert.Null(Play.Find("60_8_0"));
        Assert.Equal(tiles - 2, Goal(0));

        // tests/Data/level_202 is level 5 with the on-top pieces as its goal; seed 3 leaves them all
        // on the first board.
        Play.TestLevel(202, 3);
        Play.Settle();
        int tops = Goal(0);
        RunOnRow7();
        Assert.Equal(tops - 2, Goal(0));
    }

    // Two runs at once take the pieces under the collect tile at (6, 1); it falls to the bottom and
    // is taken, and with fall option 801 a new collect tile drops in.
    [Fact]
    public void CollectTilesAreTakenAtTheBottomAndNewOnesDropIn()
    {
        Play.Level(6);
        Play.Checker();
        int tiles = Goal(0);
        int onBoard = Play.Count(Common.ITEM_TILE_COLLECT);
        Play.Put(4, 7, 0);
        Play.Put(4, 7, 2);
        Play.Put(4, 8, 1);
        Play.Put(2, 8, 0);
        Play.Put(2, 8, 2);
        Play.Put(2, 7, 1);
        Play.Swipe(7, 1, "down");
        Play.Settle();
        Engine.Run(1f);
        Assert.Equal(tiles - 1, Goal(0));
        Assert.True(Play.Count(Common.ITEM_TILE_COLLECT) >= onBoard);
    }

    // A run on row 4 of tests/Data/level_20x pulls down the piece under the static one at (2, 2):
    // straight falling leaves that cell empty, diagonal falling fills it from the side, one column
    // step at a time.
    [Fact]
    public void StraightFallLeavesTheCellUnderABlockerAndDiagonalFallFillsIt()
    {
        foreach (int level in new[] { 200, 201 })
        {
            Play.TestLevel(level);
            Play.Checker();
            Play.Put(4, 4, 1);
            Play.Put(4, 4, 3);
            Play.Put(4, 5, 2);
            Play.Swipe(5, 2, "up");
            int steps = 0;
            for (int f = 0; f < 600 && !Game.touchAllowed; f++, Engine.Step()) steps = System.Math.Max(steps, Pending("NextZicZacCol"));
            Assert.True(steps <= 1);
            Assert.Equal(level == 200, Program.Board()[3, 2] == null);
            Assert.NotNull(Play.Find("40_2_2"));
        }
    }
}
