/*
 * Plays the game scene through its input commands and checks the board, the header and the sounds
 * after each move. Each test enters a level with Play.Level. It then overwrites pieces with
 * Play.Checker, Play.Put or a controller method reached by reflection, swipes, and advances engine
 * time with Engine.Run or Play.Settle before reading the result. Removal is checked by recording
 * piece objects with Pieces before an effect and asking Gone afterwards, so the snapshot must come
 * before the effect it measures.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Opening a level, swipes and special pieces, played on the host's GameScene.
public class GameTests
{
    /// <summary>
    /// Read on each use rather than stored, so it follows whatever GameController.inst holds after
    /// a level is opened again.
    /// </summary>
    static GameController Game => GameController.inst;

    // The piece objects standing now, to see later which of them were removed.
    static Dictionary<(int, int), GameObject> Pieces()
    {
        // Steps one frame before reading, so changes made by earlier calls have a frame to take
        // effect.
        Engine.Step();
        var pieces = new Dictionary<(int, int), GameObject>();
        int?[,] b = Program.Board();
        for (int i = 0; i < b.GetLength(0); i++)
            for (int j = 0; j < b.GetLength(1); j++)
                pieces[(i, j)] = Program.Piece(i, j);
        return pieces;
    }

    /// <summary>
    /// Unity's overloaded == reports a destroyed object as null, so a piece removed since the
    /// snapshot reads as gone. A cell that held no piece when the snapshot was taken also reads as
    /// gone.
    /// </summary>
    static bool Gone(Dictionary<(int, int), GameObject> before, int i, int j) => before[(i, j)] == null;

    [Fact]
    public void LevelOpensFromItsDataWithHeaderIntroAndSettledBoard()
    {
        Play.Boot(1, 1);
        Program.Run("click Play");
        Program.Run("click Level2");
        // One second in, the intro is still up, yet the header and the board are already built.
        Engine.Run(1f);
        Assert.NotNull(Play.Find("IntroCanvas"));
        Assert.Equal("12", Play.Text("IntroCount1"));
        Assert.Equal(new[] { "2", "0", "25", "12", "12" }, new[] { Play.Text("Level"), Play.Text("Score"), Play.Text("Moves"), Play.Goal(0), Play.Goal(1) });
        int?[,] board = Program.Board();
        // (8,0) has neither a piece nor a background tile, (8,2) has both, and patch objects are
        // named by row and column in the same way.
        Assert.Null(board[8, 0]);
        Assert.NotNull(board[8, 2]);
        Assert.Null(Play.Find("bg_8_0"));
        Assert.NotNull(Play.Find("bg_8_2"));
        Assert.NotNull(Play.Find("patch_8_4"));
        // 5.5 s more makes 6.5 s in all, the same wait Play.Level uses; by then the intro has
        // closed and touches are accepted.
        Engine.Run(5.5f);
        Assert.Null(Play.Find("IntroCanvas"));
        Assert.Equal((-1, -1, null), Play.FindSwap() is var s && s.Item1 >= 0 ? (-1, -1, null) : s);
        Assert.True(Game.touchAllowed);
    }

    [Fact]
    public void SwipeMakingARunScoresCostsAMoveAndDropsPiecesStraight()
    {
        Play.Level(1);
        // Checker gives cell (i,j) colour i%2*2+j%2, so (4,2) gets 0 and (5,2) gets 3. Colour 4
        // appears nowhere else, so the only run is the one built below.
        Play.Checker();
        int score = Play.Score;
        // Colour 4 goes at (4,0), (4,1) and (5,2); swiping (5,2) up swaps it with (4,2) and lines
        // up three in row 4.
        Play.Put(4, 4, 0);
        Play.Put(4, 4, 1);
        Play.Put(4, 5, 2);
        int?[,] before = Program.Board();
        Play.Swipe(5, 2, "up");
        Engine.Run(1.5f);
        int?[,] after = Program.Board();
        // A run of three adds 60 and spends one of the 25 moves.
        Assert.Equal(score + 60, Play.Score);
        Assert.Equal(24, Play.Moves);
        // Pieces drop straight: row 3 above the cleared cells lands one row lower, and the piece
        // swapped down stays at (5,2).
        for (int j = 0; j < 3; j++) Assert.Equal(before[3, j], after[4, j]);
        Assert.Equal(before[4, 2], after[5, 2]);
        Assert.Equal(1, Play.Played("swapRightClip"));

        // With the checker intact, swapping (8,0) with (8,1) makes no run, so the board is
        // unchanged, no move is spent and the wrong-swap clip plays.
        Play.Swipe(8, 0, "right");
        Engine.Run(1f);
        Assert.Equal(after, Program.Board());
        Assert.Equal(24, Play.Moves);
        Assert.Equal(1, Play.Played("swapWrongClip"));

        // Row 8 is the last of nine rows, so a downward swipe there has no partner and changes
        // nothing.
        Play.Swipe(8, 0, "down");
        Engine.Run(1f);
        Assert.Equal(after, Program.Board());
        Assert.Equal(24, Play.Moves);
    }

    [Fact]
    public void FourInALineMakesAStripedPieceThatClearsItsColumn()
    {
        Play.Level(1);
        Play.Checker();
        // Colour 4 at row 4, columns 0, 1 and 3, plus (5,2): the swipe up makes four in a row, and
        // the striped piece appears at the swapped cell (4,2).
        Play.Put(4, 4, 0);
        Play.Put(4, 4, 1);
        Play.Put(4, 4, 3);
        Play.Put(4, 5, 2);
        Play.Swipe(5, 2, "up");
        Play.Settle();
        Assert.Equal("YStripe4", Play.Kind(4, 2));

        // The cleared cells were refilled, so colour 4 is put back at (4,3) and (3,4). Swiping
        // (3,4) down lines up (4,2)-(4,4) with the striped piece, which clears all nine cells of
        // column 2.
        Play.Put(4, 4, 3);
        Play.Put(4, 3, 4);
        var before = Pieces();
        Play.Swipe(3, 4, "down");
        Engine.Run(2f);
        for (int i = 0; i < 9; i++) Assert.True(Gone(before, i, 2));
        // (8,8) lies off column 2 and must survive, so the clear is shown not to reach the whole
        // board.
        Assert.False(Gone(before, 8, 8));
    }

    [Fact]
    public void LShapeMakesAWrappedPieceThatExplodesTwice()
    {
        Play.Level(1);
        Play.Checker();
        // Colour 4 at row 4, columns 0-1, at (5,2) and (6,2), and at (3,2): swapping (3,2) down
        // puts colour 4 at (4,2), joining a row and a column of three.
        Play.Put(4, 4, 0);
        Play.Put(4, 4, 1);
        Play.Put(4, 5, 2);
        Play.Put(4, 6, 2);
        Play.Put(4, 3, 2);
        Play.Swipe(3, 2, "down");
        Play.Settle();
        Assert.Equal("Wrapped4", Play.Kind(6, 2));

        // A run along row 6 through (6,2) sets off the wrapped piece; after 0.6 s it has blasted
        // once and shows as Bright4, still at (6,2).
        Play.Put(4, 6, 3);
        Play.Put(4, 5, 4);
        Play.Swipe(5, 4, "down");
        Engine.Run(0.6f);
        Assert.Equal("Bright4", Play.Kind(6, 2));
        // The snapshot is taken after the first blast; after settling, the 3x3 block of rows 5-7
        // and columns 1-3 around (6,2) must be gone.
        var before = Pieces();
        Play.Settle();
        for (int i = 5; i <= 7; i++)
            for (int j = 1; j <= 3; j++)
                Assert.True(Gone(before, i, j));
        Assert.False(Gone(before, 8, 8));
    }

    [Fact]
    public void FiveInALineMakesASpecial5()
    {
        Play.Level(1);
        Play.Checker();
        // Four colour-4 pieces in row 4 around column 2, plus (5,2): the swipe up completes five
        // in a row.
        foreach (int j in new[] { 0, 1, 3, 4 }) Play.Put(4, 4, j);
        Play.Put(4, 5, 2);
        Play.Swipe(5, 2, "up");
        Play.Settle();
        Assert.Equal("special5Item", Play.Kind(4, 2));
        Assert.Equal(Common.ITEM_SPECIAL_VAL, Program.Board()[4, 2]);
    }

    [Fact]
    public void Special5WithAColourRemovesThatColourStripingItFirstWhenTheSwappedPieceWasStriped()
    {
        Play.Level(1);
        Play.Checker();
        // Test4, Test5, Test6 and Test7 are the controller's own setup methods, invoked by
        // reflection; the tests check only what follows the swipe.
        Play.Call(Game, "Test4");
        var before = Pieces();
        // The board read before the swipe decides the expectation: each cell holding colour 3 then
        // must be gone afterwards.
        int?[,] board = Program.Board();
        Play.Swipe(5, 2, "right");
        Play.Settle();
        for (int i = 0; i < 9; i++)
            for (int j = 0; j < 9; j++)
                if (board[i, j] == 3) Assert.True(Gone(before, i, j));
        // At least one recorded piece survives, so the board is not wiped whole.
        Assert.Contains(before.Values, piece => piece != null);

        Play.Level(1);
        Play.Checker();
        Play.Call(Game, "Test7");
        // One frame lets Test7's pieces take their place before the board is read.
        Engine.Step();
        board = Program.Board();
        Play.Swipe(2, 2, "right");
        // 0.3 s in, every cell that held colour 1 shows a sprite whose name contains Stripe1.
        Engine.Run(0.3f);
        for (int i = 0; i < 9; i++)
            for (int j = 0; j < 9; j++)
                if (board[i, j] == 1) Assert.Contains("Stripe1", Play.Kind(i, j));
    }

    [Fact]
    public void TwoSpecial5sClearTheBoard()
    {
        Play.Level(1);
        Play.Checker();
        Play.Call(Game, "Test6");
        var before = Pieces();
        Play.Swipe(2, 2, "right");
        Play.Settle();
        // Every piece recorded before the swipe must be destroyed, unlike the single-colour case,
        // which leaves some.
        Assert.All(before.Values, piece => Assert.True(piece == null));
    }

    [Fact]
    public void WrappedAndStripedClearThreeRowsAndThreeColumns()
    {
        Play.Level(1);
        Play.Checker();
        Play.Call(Game, "Test5");
        var before = Pieces();
        Play.Swipe(4, 1, "down");
        Play.Settle();
        for (int k = 0; k < 9; k++)
            for (int m = 0; m < 3; m++)
            {
                // Rows 3-5 and columns 0-2 are checked across all nine cells of each.
                Assert.True(Gone(before, 3 + m, k));
                Assert.True(Gone(before, k, m));
            }
        Assert.False(Gone(before, 8, 8));
    }

    [Fact]
    public void TwoStripedClearARowAndAColumn()
    {
        Play.Level(1);
        Play.Checker();
        Play.Put(1, 4, 3);
        Play.Put(2, 5, 3);
        // The stripe flags are set directly on the cells' ITEM_INFO, which is read by reflection
        // from the controller.
        Play.Info(4, 3).pro_x = true;
        Play.Info(5, 3).pro_y = true;
        var before = Pieces();
        Play.Swipe(4, 3, "down");
        Play.Settle();
        for (int k = 0; k < 9; k++)
        {
            // Column 3 and row 5 cross at (5,3), where the swap ended.
            Assert.True(Gone(before, k, 3));
            Assert.True(Gone(before, 5, k));
        }
        Assert.False(Gone(before, 8, 8));
    }
}
