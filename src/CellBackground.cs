/*
 * Classifies grid cells by their neighbours to pick edge and corner shapes. CellGap counts a
 * neighbour as a gap when it is off the grid or holds 0 or less. GapEdge and PatchEdge read
 * neighbours through it and map the pattern to a Common constant, with the first matching branch
 * winning. The four BorderIndex methods scan one column or row from an end for the first entry
 * that is not CELL_DEFAULT_HOLE.
 */
using UnityEngine;

public class CellBackground : MonoBehaviour
{

    /// <summary>
    /// Off-grid positions count as gaps, so cells on the array's outer edge see the outside as
    /// open. Example: i = -1 gives true, a stored 3 gives false, and 0 or a negative value gives
    /// true.
    /// </summary>
    private static bool CellGap (int[,] mArr, int i, int j, int maxRow, int maxCol)
    {
        bool b = true;
        bool isRange = (i >= 0 && i < maxRow && j >= 0 && j < maxCol);
        if (isRange) {
            if (mArr [i, j] > 0) {
                b = false;
            } else {
                b = true;
            }
        }
        return b;
    }

    /// <summary>
    /// Every branch assigns a constant, so the initial -1 is never returned. Branch order matters
    /// because several patterns overlap.
    /// </summary>
    public static int GapEdge (int[,] mArr, int i, int j, int maxRow, int maxCol)
    {
        int ret = -1;
        bool isTopGap = CellGap (mArr, i - 1, j, maxRow, maxCol);
        bool isDownGap = CellGap (mArr, i + 1, j, maxRow, maxCol);
        bool isLeftGap = CellGap (mArr, i, j - 1, maxRow, maxCol);
        bool isRightGap = CellGap (mArr, i, j + 1, maxRow, maxCol);
        bool isDownLeftGap = CellGap (mArr, i + 1, j - 1, maxRow, maxCol);
        bool isDownRightGap = CellGap (mArr, i + 1, j + 1, maxRow, maxCol);
        bool isTopLeftGap = CellGap (mArr, i - 1, j - 1, maxRow, maxCol);
        bool isTopRightGap = CellGap (mArr, i - 1, j + 1, maxRow, maxCol);
        if (!isTopGap && !isDownGap && !isLeftGap && !isRightGap) {
            ret = Common.CELL_NORMAL;
        } else if (!isDownLeftGap && !isDownRightGap && !isTopLeftGap && !isTopRightGap) {
            // Reached when some side is open but all four diagonals are filled. For example, a
            // lone top gap with filled diagonals gives CELL_NORMAL, not CELL_GAP_TOP.
            ret = Common.CELL_NORMAL;
        } else if (isTopGap && (!isDownGap && !isLeftGap && !isRightGap)) {
            // Exactly one open side, and the constant names that side.
            ret = Common.CELL_GAP_TOP;
        } else if (isRightGap && (!isTopGap && !isLeftGap && !isDownGap)) {
            ret = Common.CELL_GAP_RIGHT;
        } else if (isDownGap && (!isTopGap && !isLeftGap && !isRightGap)) {
            ret = Common.CELL_GAP_BOTTOM;
        } else if (isLeftGap && (!isTopGap && !isDownGap && !isRightGap)) {
            ret = Common.CELL_GAP_LEFT;
        } else if (isTopGap && isLeftGap && isTopLeftGap && (!isDownGap && !isRightGap || (!isDownGap && !isTopRightGap || (!isDownLeftGap && !isRightGap || !isDownLeftGap && !isDownRightGap && !isTopRightGap)))) {
            // Top, left and top-left are open, plus one of several patterns for the remaining
            // neighbours. The next three branches are the same test rotated to the other corners.
            ret = Common.CELL_GAP_TOP_LEFT;
        } else if (isTopGap && isRightGap && isTopRightGap && (!isLeftGap && !isDownGap || (!isLeftGap && !isDownRightGap || (!isDownGap && !isTopLeftGap || !isTopLeftGap && !isDownLeftGap && !isDownRightGap)))) {
            ret = Common.CELL_GAP_TOP_RIGHT;
        } else if (isRightGap && isDownGap && isDownRightGap && (!isTopGap && !isLeftGap || (!isTopGap && !isDownLeftGap || (!isLeftGap && !isTopRightGap || !isTopRightGap && !isTopLeftGap && !isDownLeftGap)))) {
            ret = Common.CELL_GAP_BOTTOM_RIGHT;
        } else if (isDownGap && isLeftGap && isDownLeftGap && (!isTopGap && !isRightGap || (!isTopGap && !isDownRightGap || (!isRightGap && !isTopLeftGap || !isTopLeftGap && !isTopRightGap && !isDownRightGap)))) {
            ret = Common.CELL_GAP_BOTTOM_LEFT;
        } else if (isTopGap && isLeftGap && isRightGap && isTopLeftGap && isTopRightGap && (!isDownGap || !isDownLeftGap && !isDownRightGap)) {
            // Three sides and both diagonals on the named side are open. The opposite side, or
            // both of its diagonals, must be filled.
            ret = Common.CELL_GAP_FULL_TOP;
        } else if (isTopGap && isDownGap && isRightGap && isDownRightGap && isTopRightGap && (!isLeftGap || !isTopLeftGap && !isDownLeftGap)) {
            ret = Common.CELL_GAP_FULL_RIGHT;
        } else if (isLeftGap && isDownGap && isRightGap && isDownLeftGap && isDownRightGap && (!isTopGap || !isTopLeftGap && !isTopRightGap)) {
            ret = Common.CELL_GAP_FULL_BOTTOM;
        } else if (isTopGap && isLeftGap && isDownGap && isDownLeftGap && isTopLeftGap && (!isRightGap || !isTopRightGap && !isDownRightGap)) {
            ret = Common.CELL_GAP_FULL_LEFT;
        } else if (isTopGap && isLeftGap && isDownGap && isRightGap && isTopLeftGap && isTopRightGap && isDownLeftGap && !isDownRightGap) {
            // All four sides are open and only the diagonal opposite the named corner is filled.
            // Here only down-right is filled.
            ret = Common.CELL_GAP_FULL_TOP_LEFT;
        } else if (isTopGap && isLeftGap && isDownGap && isRightGap && isTopLeftGap && isTopRightGap && isDownRightGap && !isDownLeftGap) {
            ret = Common.CELL_GAP_FULL_TOP_RIGHT;
        } else if (isTopGap && isLeftGap && isDownGap && isRightGap && isDownLeftGap && isDownRightGap && isTopRightGap && !isTopLeftGap) {
            ret = Common.CELL_GAP_FULL_BOTTOM_RIGHT;
        } else if (isTopGap && isLeftGap && isDownGap && isRightGap && isDownLeftGap && isDownRightGap && isTopLeftGap && !isTopRightGap) {
            ret = Common.CELL_GAP_FULL_BOTTOM_LEFT;
        } else if (isTopGap && isTopRightGap && isRightGap && isDownGap && isLeftGap && isDownLeftGap && !isTopLeftGap && !isDownRightGap) {
            // All sides are open, with top-right and down-left open and top-left and down-right
            // filled. CELL_DIAMOND_UP below is the mirror case.
            ret = Common.CELL_DIAMOND_DOWN;
        } else if (isTopGap && isLeftGap && isTopLeftGap && isDownGap && isRightGap && isDownRightGap && !isDownLeftGap && !isTopRightGap) {
            ret = Common.CELL_DIAMOND_UP;
        } else {
            // This includes an isolated cell with all eight neighbours open, which matches none of
            // the branches above.
            ret = Common.CELL_NORMAL;
        }
        return ret;
    }

    /// <summary>
    /// Only the four sides decide the result, and the constant names the side away from the open
    /// ones. A lone top gap gives CELL_PATCH_FULL_BOTTOM, and top plus left gives
    /// CELL_PATCH_BOTTOM_RIGHT. Opposite open sides, or three or more open sides, return -1.
    /// </summary>
    public static int PatchEdge (int[,] mArr, int i, int j, int maxRow, int maxCol)
    {
        int ret = -1;
        bool isTopLeftGap = CellGap (mArr, i - 1, j - 1, maxRow, maxCol);
        bool isTopGap = CellGap (mArr, i - 1, j, maxRow, maxCol);
        bool isTopRightGap = CellGap (mArr, i - 1, j + 1, maxRow, maxCol);
        bool isLeftGap = CellGap (mArr, i, j - 1, maxRow, maxCol);
        bool isRightGap = CellGap (mArr, i, j + 1, maxRow, maxCol);
        bool isDownLeftGap = CellGap (mArr, i + 1, j - 1, maxRow, maxCol);
        bool isDownGap = CellGap (mArr, i + 1, j, maxRow, maxCol);
        bool isDownRightGap = CellGap (mArr, i + 1, j + 1, maxRow, maxCol);
        if (!isTopGap && !isDownGap && !isLeftGap && !isRightGap) {
            ret = Common.CELL_PATCH_FULL;
        } else if (isTopGap && !isLeftGap && !isRightGap && !isDownGap) {
            ret = Common.CELL_PATCH_FULL_BOTTOM;
        } else if (isDownGap && !isTopGap && !isLeftGap && !isRightGap) {
            ret = Common.CELL_PATCH_FULL_TOP;
        } else if (isRightGap && !isLeftGap && !isTopGap && !isDownGap) {
            ret = Common.CELL_PATCH_FULL_LEFT;
        } else if (isLeftGap && !isTopGap && !isDownGap && !isRightGap) {
            ret = Common.CELL_PATCH_FULL_RIGHT;
        } else if (isTopGap && isLeftGap && !isDownGap && !isRightGap) {
            ret = Common.CELL_PATCH_BOTTOM_RIGHT;
        } else if (isLeftGap && isDownGap && !isTopGap && !isRightGap) {
            ret = Common.CELL_PATCH_TOP_RIGHT;
        } else if (isRightGap && isDownGap && !isLeftGap && !isTopGap) {
            ret = Common.CELL_PATCH_TOP_LEFT;
        } else if (isTopGap && isRightGap && !isLeftGap && !isDownGap) {
            ret = Common.CELL_PATCH_BOTTOM_LEFT;
        } else {
            ret = -1;
        }
        return ret;
    }

    /// <summary>
    /// Walks down column _colIndex from row 0 past holes and returns the first other row, or -1 if
    /// the whole column is holes. Example: hole, hole, 5 gives 2. _colIndex must be a valid column
    /// and maxRow must not exceed the row count, or the indexer throws.
    /// </summary>
    public static int TopBorderIndex (int[,] mArr, int maxRow, int _colIndex)
    {
        int ret = -1;
        int i = 0;
        
        while (i < maxRow) {
            if (mArr [i, _colIndex] == Common.CELL_DEFAULT_HOLE) {
                ++i;
                continue;
            }
            
            break;
        }
        if (i >= maxRow) {
            ret = -1;
        } else {
            ret = i;
        }
        return ret;
    }

    /// <summary>
    /// Walks up from the last row. When every entry is a hole, the loop leaves i at -1, so -1 comes
    /// out without a separate check.
    /// </summary>
    public static int BottomBorderIndex (int[,] mArr, int maxRow, int _colIndex)
    {
        int ret = -1;
        int i = maxRow - 1;
        
        while (i >= 0) {
            if (mArr [i, _colIndex] == Common.CELL_DEFAULT_HOLE) {
                --i;
                continue;
            }
            
            break;
        }
        
        ret = i;
        return ret;
    }

    /// <summary>
    /// Same scan as TopBorderIndex, but along row _rowIndex from column 0. It returns -1 when the
    /// row is all holes.
    /// </summary>
    public static int LeftBorderIndex (int[,] mArr, int maxCol, int _rowIndex)
    {
        int ret = -1;
        int i = 0;
        while (i < maxCol) {
            if (mArr [_rowIndex, i] == Common.CELL_DEFAULT_HOLE) {
                ++i;
                continue;
            }
            break;
        }
        if (i >= maxCol) {
            ret = -1;
        } else {
            ret = i;
        }
        return ret;
    }

    /// <summary>
    /// Mirror of BottomBorderIndex along a row. For example, a four-column row of 1, 1, hole, hole
    /// returns 1.
    /// </summary>
    public static int RightBorderIndex (int[,] mArr, int maxCol, int _rowIndex)
    {
        int ret = -1;
        int i = maxCol - 1;
        while (i >= 0) {
            if (mArr [_rowIndex, i] == Common.CELL_DEFAULT_HOLE) {
                --i;
                continue;
            }
            break;
        }
        ret = i;
        return ret;
    }
}
