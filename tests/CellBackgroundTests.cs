using Xunit;

public class CellBackgroundTests
{
    // Outside the board counts as a gap: the top edge gets a top border, the corner a corner.
    [Fact]
    public void GapEdgeBordersTheBoardEdge()
    {
        int[,] layout = { { 1, 1, 1, 1, 1 }, { 1, 1, 1, 1, 1 }, { 1, 1, 0, 1, 1 }, { 1, 1, 1, 1, 1 } };
        Assert.Equal(Common.CELL_GAP_TOP, CellBackground.GapEdge(layout, 0, 2, 4, 5));
        Assert.Equal(Common.CELL_GAP_TOP_LEFT, CellBackground.GapEdge(layout, 0, 0, 4, 5));
    }
}
