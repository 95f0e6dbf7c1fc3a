/*
 * Runs one level of a match-three board. It loads the level's layout and goals, fits a grid of
 * cell positions to the screen, builds the background tiles and item objects, and reads swipes. It
 * then resolves swaps, matches, special-item combos, falling, refilling and goal collection, with
 * DOTween animations. The board state is held in itemInfo (value, special flags and object per
 * cell) and extraItemInfo (background layers and overlays), and each step rewrites these arrays in
 * place. Control moves through coroutines and tween callbacks: SpecialCase or CheckMatches, then
 * RemoveItem counted against estimatingCount, CheckForFall, ScanFall, and finally FallDone or
 * StraightFallDone, whose SameTask collects tiles or checks matches again. Input is accepted only
 * while touchAllowed is set; it is cleared when a swap starts and set again after a rejected swap
 * or once the board settles with moves left.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Single controller for the level. Cells are addressed as [i, j], with row i counted from the top
/// of the board and column j from the left. GetPos, the fall code and the swipe mapping in Update
/// all rely on this, so a swipe up targets row i - 1.
/// </summary>
public class GameController : MonoBehaviour {
    /// <summary>
    /// Background tiles for playable cells. InstBgItem picks one of these for each cell from the
    /// edge code that CellBackground.GapEdge computes from the layout.
    /// </summary>
    public GameObject cellBgTopLeft;
    public GameObject cellBgTopRight;
    public GameObject cellBgBottomLeft;
    public GameObject cellBgBottomRight;
    public GameObject cellBgNormal;
    public GameObject cellBgFullRight;
    public GameObject cellBgFullLeft;
    public GameObject cellBgFullTop;
    public GameObject cellBgFullBottom;
    public GameObject cellBgFullTopLeft;
    public GameObject cellBgFullTopRight;
    public GameObject cellBgFullBottomLeft;
    public GameObject cellBgFullBottomRight;
    /// <summary>
    /// Patch tiles drawn on hole cells. InstBgPatch chooses one from the code that
    /// CellBackground.PatchEdge returns.
    /// </summary>
    public GameObject cellBgPatchFull;
    public GameObject cellBgPatchTop;
    public GameObject cellBgPatchLeft;
    public GameObject cellBgPatchRight;
    public GameObject cellBgPatchBottom;
    public GameObject cellBgPatchTopLeft;
    public GameObject cellBgPatchTopRight;
    public GameObject cellBgPatchBottomLeft;
    public GameObject cellBgPatchBottomRight;
    public GameObject cellBgDiamondUp;
    public GameObject cellBgDiamondDown;
    public GameObject borderBgTopLeft;
    public GameObject borderBgBottomLeft;
    public GameObject borderBgRightTop;
    public GameObject borderBgBottomRight;
    public GameObject borderNormalTop;
    public GameObject borderNormalBottom;
    public GameObject borderNormalLeft;
    public GameObject borderNormalRight;
    public GameObject borderABottomLeft;
    public GameObject borderLineNormal;
    public GameObject borderLineRight;
    public GameObject borderLineBottom;
    /// <summary>
    /// Per-colour prefab sets, indexed by item value 0 to itemLimit - 1. Each entry supplies the
    /// normal, wrapped, bright, x-stripe and y-stripe variants that InstRightItem, RemoveItem,
    /// FindSameType and Turn swap in when a cell changes kind.
    /// </summary>
    public List<ITEMS> items;
    public GameObject[] fixItems;
    /// <summary>
    /// Prefab shown for a cell whose value is Common.ITEM_SPECIAL_VAL. The special5_ready branch of
    /// RemoveItem creates it.
    /// </summary>
    public GameObject special5Item;
    /// <summary>
    /// Burst sprites. InstCircleBlur selects one by index 0 or 1, grows it and then destroys it.
    /// </summary>
    public GameObject[] circleBlurArr;
    /// <summary>
    /// Floating score prefab. InstScore writes currScore into its TextMeshPro child.
    /// </summary>
    public GameObject scoreGO;
    public GameObject swapCircleBlurrGO;
    public GameObject xStripeLeft;
    public GameObject xStripeRight;
    public GameObject yStripeTop;
    public GameObject yStripeDown;
    /// <summary>
    /// Prefab lists indexed by offset from the start of their value range (ITEM_BG_BLUR,
    /// ITEM_STATIC, ITEM_UP_FIX_COVER, ITEM_TILE_ON_TOP, ITEM_TILE_UNDER, ITEM_TILE_COLLECT).
    /// GetRightGO turns a cell value into one element of these lists.
    /// </summary>
    public List<GameObject> bgBlurLst;
    public List<GameObject> itemStaticLst;
    public List<GameObject> itemUpFixCoverLst;
    public List<GameObject> itemOnTopLst;
    public List<GameObject> itemTileUnderLst;
    public List<GameObject> itemTileCollectLst;
    /// <summary>
    /// Pulsing arrow that InstArrowDown places under the exit cells for collect tiles.
    /// </summary>
    public GameObject arrowDownGO;
    /// <summary>
    /// Beam sprites that RemoveARow and RemoveACol stretch across a row or a column.
    /// </summary>
    public GameObject xStripeGO;
    public GameObject yStripeGO;
    /// <summary>
    /// Banners that InstAlertText pops up when no swap is possible, when moves run out, and when
    /// the bonus phase starts.
    /// </summary>
    public GameObject noMoreSwapGO;
    public GameObject noMoreMoveGO;
    public GameObject bonusTimeGO;
    /// <summary>
    /// One of these is picked at random when a cascade produced five or more runs.
    /// </summary>
    public List<GameObject> cheerGOLst;
    /// <summary>
    /// Particle sprite lists. RndParticles picks a list by the value of what broke and scatters
    /// every sprite in it.
    /// </summary>
    public List<GameObject> blurParLst;
    public List<GameObject> par40Lst;
    public List<GameObject> par41Lst;
    public List<GameObject> par42Lst;
    public List<GameObject> par50Lst;
    public List<GameObject> par60Lst;
    public List<GameObject> par61Lst;
    public List<GameObject> par62Lst;
    public List<GameObject> par70Lst;
    public List<GameObject> par71Lst;
    public List<GameObject> par72Lst;


    /// <summary>
    /// Width budget for the board. GetPos sizes cells as if there were MAX_COL + 0.4 columns, and
    /// RemoveItem caps its fall-delay factor at MAX_COL.
    /// </summary>
    private int MAX_COL = 9;
    private int MAX_ROW = 9;
    /// <summary>
    /// Raw level layout from Common.GetLevelMatrix: 0 marks a hole and positive values select the
    /// cell kind in Init. It is assigned only in Start, so GenItemBg and IsSpawnPos read the
    /// original board shape from it during play.
    /// </summary>
    private int[,] gIArr;
    /// <summary>
    /// World-space centre of each cell, filled once by GetPos. Every item, overlay and effect is
    /// placed at, or tweened to, one of these points.
    /// </summary>
    private Vector2[,] gPosArr;
    /// <summary>
    /// The same cell centres in screen pixels. They are used where an offset is measured in pixels:
    /// placing the arrows and the first drop of a collect tile in FlyUp.
    /// </summary>
    private Vector2[,] gScrPosArr;
    private int gNumRow, gNumCol;

    /// <summary>
    /// Item width in screen pixels, 94% of a cell. It is also the unit for swipe thresholds, spawn
    /// heights, particle offsets and beam sizes.
    /// </summary>
    private float gDesignWidth = 1f;
    /// <summary>
    /// Full cell width in pixels. Background tiles use it so neighbouring tiles touch without gaps.
    /// </summary>
    private float gBgDesignWidth = 1f;

    /// <summary>
    /// Live per-cell state: value, special flags and the GameObject shown. After ResetItemInfo an
    /// empty cell has itemVal CELL_EMPTY and a null itemInst. A layout hole keeps CELL_DEFAULT_HOLE
    /// for the whole level.
    /// </summary>
    private ITEM_INFO[,] itemInfo;
    private bool checkFinishOnce = false;


    /// <summary>
    /// Set when the current diagonal pass slid at least one item. At the last column, ZicZacCol
    /// uses it to decide whether to rerun the straight fall.
    /// </summary>
    private bool isZicZac = false;
    /// <summary>
    /// True for fallOption 0. In this mode the diagonal pass is skipped, and IsBlockCell stops
    /// treating layout holes as blocks.
    /// </summary>
    private bool isStraight = false;
    /// <summary>
    /// Cleared by ScanFall and set when falling has settled. ZicZacCol checks it so that a settle
    /// is not handled twice.
    /// </summary>
    public bool fallDone = false;


    private int countZZFall = 0;
    private int zzFall = 0;
    /// <summary>
    /// Counts diagonal passes in a row that slid nothing. ZicZacCol sets it back to 0 whenever an
    /// item slides and ends the fall on the second empty pass.
    /// </summary>
    private int lastZZFall = 0;

    /// <summary>
    /// Cells of the current swipe, with -1 meaning unset. After a successful swap they stay set, so
    /// CheckMatches can place a newly made special item on a swapped cell; CheckMatches then resets
    /// them.
    /// </summary>
    private INDEXES swapStart;
    private INDEXES swapEnd;

    public bool testMatch = false;
    /// <summary>
    /// Number of runs found across one cascade. It is reset when the board settles with no runs,
    /// right after the cheer check at five or more.
    /// </summary>
    private int continuousMatches = 0;
    /// <summary>
    /// Gate for Update. SwapMove clears it while a swap and its effects play out.
    /// </summary>
    public bool touchAllowed = false;
    /// <summary>
    /// Set by CheckGameDone when all goals are met, or by CheckMatches when moves run out. It stops
    /// goal counting in RemoveItem and BreakBkg and suppresses cheers.
    /// </summary>
    private bool gameEnd = false;


    private Vector2 mousePosDown;
    private Vector2 mousePosUp;
    /// <summary>
    /// Single instance, assigned in Awake.
    /// </summary>
    public static GameController inst;
    private bool testOnce = false;
    /// <summary>
    /// Points that each removed plain item earns in InstScore. CheckMatches adds START_SCORE per
    /// cascade step, a combo sets it to a multiple of START_SCORE, and it returns to 0 when the
    /// board settles.
    /// </summary>
    private int currScore;
    private int totalScore = 0;
    /// <summary>
    /// Fall mode from the level data: 0 is straight, 1 is diagonal, and Common.ITEM_COLLECT_RND is
    /// diagonal with collect tiles mixed into the newly spawned items.
    /// </summary>
    private int fallOption;
    /// <summary>
    /// Bonus-phase flag. While it is set, CheckMatches fires the remaining stripes one at a time
    /// instead of handing control back to the player.
    /// </summary>
    private bool isLast = false;
    /// <summary>
    /// Guards that stop FinishLevel from opening the win frame twice or after a game over.
    /// </summary>
    private bool gameWinOpen = false;
    private bool isGameOver = false;

    /// <summary>
    /// Level goals, each an item value and the amount required. The list position is also the goal
    /// slot index that FlyUp flies toward.
    /// </summary>
    private List<ITEM_COLLECT_INPUT> itemCollectLst = new List<ITEM_COLLECT_INPUT>();
    /// <summary>
    /// Score thresholds that GetCurrStarLevel reads at indexes 0 to 2.
    /// </summary>
    private List<int> starScoreLst = new List<int>();
    /// <summary>
    /// Number of colours in play; item values 0 to itemLimit - 1 are plain items.
    /// </summary>
    private int itemLimit = 6;
    private int totalMove = 5;
    /// <summary>
    /// Per-cell extras. itemBgLst holds background layers, broken one per hit starting with the
    /// last added. itemOnTopLst holds overlays (locks and tile covers), each of which absorbs one
    /// hit before the item itself can be removed.
    /// </summary>
    private EXTRA_ITEM[,] extraItemInfo;

    /// <summary>
    /// Cell that was swapped with a special item. DoScaleForSpecialItem sets it, and RemoveItem
    /// reads it once to show a burst there before setting it back to -1.
    /// </summary>
    private INDEXES specialIndex = new INDEXES(-1, -1);
    private List<POSSIBLE_SWAP> pSwapLst = new List<POSSIBLE_SWAP>();
    /// <summary>
    /// Star levels already reported, so GameFace.StarLevel is called at most once per level.
    /// </summary>
    private bool[] starLevelReach = new bool[3];
    /// <summary>
    /// Hint state. The flag stops a second hint coroutine from starting, currSwapLst holds the
    /// three cells being pulsed, and swapCor is the running coroutine.
    /// </summary>
    private bool isSuggestingSwap;
    private List<INDEXES> currSwapLst;
    private Coroutine swapCor;
    /// <summary>
    /// Random-collect state. bRndCollect arms one collect-tile spawn, and rndCollectCount counts
    /// spawns until the second one becomes the tile.
    /// </summary>
    private bool bRndCollect = false;
    private int rndCollectCount = 0;

    /// <summary>
    /// localScale of a normal-size item, computed in Start. Scale tweens multiply it, so 2f *
    /// item_scale means twice the normal size.
    /// </summary>
    private float item_scale = 1f;
    private float scanFallExtraTime = 0f;
    /// <summary>
    /// Number of RemoveItem calls since the last fall started. It is compared with estimatingCount
    /// to decide when removals are over.
    /// </summary>
    private int accumulatingCount = 0;
    /// <summary>
    /// Expected number of RemoveItem calls for the current effect, set by whichever code starts the
    /// removals. CheckForFall raises it to the observed count when chain effects add more calls.
    /// </summary>
    private int estimatingCount = 0;
    private bool lastCheck = false;
    private int levelForTut;
    private bool bTutDone = false;

    void Awake() {
        // Awake runs before Start, so the camera size is set before GetPos converts screen pixels
        // into world positions with it.
        Application.targetFrameRate = 60;
        // Half the screen height divided by PPU, so one world unit spans 100 screen pixels.
        Camera.main.orthographicSize = Screen.height / Common.PPU / 2f;

        //Check if instance already exists
        if (inst == null) {
            //if not, set instance to this
            inst = this;
        }
        else if (inst != this) {
            //Destroy this GameObject component
            Destroy(gameObject);
        }
    }


    // Start is called before the first frame update
    void Start() {
        // If the stored level equals MAX_LEVEL, it is reduced by one before the data file names
        // are built.
        int level = Common.GetIntVal(Common.KEY_CURR_LEVEL);
        if (level == Common.MAX_LEVEL) {
            level = level - 1;
        }
        levelForTut = level;
        // Fills in moves, goals, star thresholds, colour count and fall mode from the target file.
        // This has to happen before anything reads itemLimit or itemCollectLst.
        Common.GetLevelInfo(
            "Data/target_" + level.ToString(),
            ref totalMove,
            itemCollectLst,
            starScoreLst,
            ref itemLimit,
            ref fallOption
        );

        // set Input
        List<ITEM_SET> iSet = new List<ITEM_SET>();
        // Builds the goal display entries from each goal's prefab sprite and required amount.
        for (int i = 0; i < itemCollectLst.Count; i++) {
            int itemIndex = itemCollectLst[i].itemIndex;
            GameObject tempGO = GetRightGO(itemIndex);
            int amount = itemCollectLst[i].max;
            iSet.Add(new ITEM_SET(
                tempGO.GetComponent<SpriteRenderer>().sprite,
                itemIndex,
                amount));
        }


        // Hands the goal list to PrevGameController; its TotalTimeWait later delays the first
        // CheckMatches.
        PrevGameController.Inst.SetInput(iSet);

        swapStart = new INDEXES(-1, -1);
        swapEnd = new INDEXES(-1, -1);

        mousePosDown = new Vector2(0, 0);
        mousePosUp = new Vector2(0, 0);

        // Any other fallOption value keeps the defaults: diagonal falling with random collect off.
        if (fallOption == 0) {
            isStraight = true;
        }
        else if (fallOption == 1) {
            isStraight = false;
        }
        else if (fallOption == Common.ITEM_COLLECT_RND) {
            isStraight = false;
            bRndCollect = true;
        }

        // The order here matters. GetPos sets gDesignWidth, which every InstGO call uses, and Init
        // and the background passes need both gIArr and gPosArr.
        gIArr = Common.GetLevelMatrix("Data/level_" + level.ToString(), ref gNumRow, ref gNumCol);

        gPosArr = GetPos(gNumRow, gNumCol);
        gScrPosArr = GetScreenPos(gPosArr);
        GenItemBg();

        Init();
        InstArrowDown();
        // Design width divided by the prefab's rendered width in pixels (its bounds width times
        // PPU). Scale tweens use the result as the 1x size.
        item_scale = gDesignWidth / (items[0].normalItem.GetComponent<SpriteRenderer>().bounds.size.x * Common.PPU);
        GameFace.Inst.UpdTxtLevel(level + 1);
        GameFace.Inst.UpdTxtScore(totalScore);

        GameFace.Inst.UpdTxtMove(totalMove);
        GameFace.Inst.ItemTask(iSet);
        // The first match check waits for PrevGameController's intro plus 1.5 s. It also clears
        // any runs produced by the random fill in Init.
        StartCoroutine(CheckMatches(PrevGameController.Inst.TotalTimeWait() + 1.5f));
        Common.CreateAds();
    }

    /// <summary>
    /// Converts each world cell centre to screen pixels once, for the pixel offsets used by
    /// InstArrowDown and FlyUp.
    /// </summary>
    private Vector2[,] GetScreenPos(Vector2[,] pArr) {
        Vector2[,] posArr = new Vector2[gNumRow, gNumCol];
        for (int i = 0; i < gNumRow; i++) {
            for (int j = 0; j < gNumCol; j++) {
                posArr[i, j] = Camera.main.WorldToScreenPoint(pArr[i, j]);
            }
        }
        return posArr;
    }

    private void Test() {
        InitItem(0, 0, Common.RndInt(0, itemLimit));
        InitItem(4, 0, Common.ITEM_STATIC);
        InitItem(6, 0, Common.RndInt(0, itemLimit));

        InitItem(0, 1, Common.ITEM_STATIC);

        InitItem(0, 3, Common.RndInt(0, itemLimit));
        InitItem(3, 3, Common.ITEM_STATIC);
        InitItem(6, 3, Common.ITEM_STATIC);
        InitItem(7, 3, Common.RndInt(0, itemLimit));

        InitItem(5, 7, Common.RndInt(0, itemLimit));
        InitItem(1, 7, Common.RndInt(0, itemLimit));
    }

    /// <summary>
    /// Starts a full fall pass. It clears fallDone, then handles the columns from left to right;
    /// only the last column's handling moves on to the diagonal pass or to StraightFallDone.
    /// </summary>
    private IEnumerator ScanFall(float waitTime) {
        yield return new WaitForSeconds(waitTime);
        fallDone = false;
        for (int i = 0; i < gNumCol; i++) {
            ColFallDetect(i);
        }
    }

    /// <summary>
    /// Same pass as ScanFall, but fallDone is left as it is. ZicZacCol uses it for one extra check
    /// after a diagonal pass that slid nothing.
    /// </summary>
    private IEnumerator ScanFallExtra(float waitTime) {
        yield return new WaitForSeconds(waitTime);
        for (int i = 0; i < gNumCol; i++) {
            ColFallDetect(i);
        }
    }

    /// <summary>
    /// Refills one column. GetFallList already writes the moved and spawned items into itemInfo, so
    /// Fall only animates them. Every column except the last just animates. The last column hands
    /// over to ZicZacFall or StraightFallDone, either when its final listed tween ends or at once
    /// when it has nothing to move.
    /// </summary>
    private void ColFallDetect(int _colIndex) {
        if (CountColHole(_colIndex) > 0) {
            List<ITEM_FALL_INFO> itemFallLst = GetFallList(_colIndex);
            if (_colIndex < gNumCol - 1) {
                Fall(itemFallLst);
            }
            else if (itemFallLst.Count > 0) {
                Fall(itemFallLst, true);
            }
            else {
                if (!isStraight) {
                    StartCoroutine(ZicZacFall(Common.TIME_FALL, 0));
                }
                else {
                    StraightFallDone();
                }
            }
        }
        else {
            // A last column with no empty cells still has to start the next stage, or the fall
            // chain would stop here.
            if (_colIndex == gNumCol - 1) {
                if (!isStraight) {
                    StartCoroutine(ZicZacFall(Common.TIME_FALL, 0));
                }
                else {
                    StraightFallDone();
                }
            }
        }
    }

    private void InitItem(int i, int j, int val) {
        if (val >= 0 && val < itemLimit) {
            GameObject instObj = InstGO(items[val].normalItem,
                                    gPosArr[i, j],
                                    gDesignWidth,
                                    GetItemName(val, i, j),
                                    Common.ITEM_ZORDER);
            itemInfo[i, j].itemInst = instObj;
        }
        else if (val >= Common.ITEM_STATIC && val < Common.ITEM_STATIC + Common.ITEM_RANGE) {
            GameObject instObj = InstGO(itemStaticLst[val - Common.ITEM_STATIC],
                                    gPosArr[i, j],
                                    gDesignWidth,
                                    GetItemName(val, i, j),
                                    Common.ITEM_ZORDER);
            itemInfo[i, j].itemInst = instObj;
        }
        itemInfo[i, j].itemVal = val;
    }

    private IEnumerator CheckTest(float waitTime, int _colVal) {
        yield return new WaitForSeconds(waitTime);
        Debug.Log(CountColHole(_colVal));
    }




    /// <summary>
    /// Arrows are placed only when one of the goals is a collect tile.
    /// </summary>
    private void InstArrowDown() {
        bool isCollectTile = false;
        for (int i = 0; i < itemCollectLst.Count; i++) {
            int val = itemCollectLst[i].itemIndex;
            if (val >= Common.ITEM_TILE_COLLECT && val < Common.ITEM_TILE_COLLECT + Common.ITEM_RANGE) {
                isCollectTile = true;
                break;
            }
        }

        if (isCollectTile) {
            // An arrow goes under each column whose bottom playable row lies past the middle. On a
            // 9-row board, 9 / 2f is 4.5, so rows 5 to 8 qualify. QueryTileCollect uses the same
            // rule to take tiles off the board.
            for (int j = 0; j < gNumCol; j++) {
                int bottomIndex = BottomColIndex(j);
                if (bottomIndex > gNumRow / 2f) {
                    // Placed half an item width below the cell centre. The offset is measured in
                    // screen pixels and then converted back to world space.
                    Vector2 pos = Camera.main.ScreenToWorldPoint(new Vector2(gScrPosArr[bottomIndex, j].x,
                                                                            gScrPosArr[bottomIndex, j].y - gDesignWidth / 2f));
                    GameObject inst = InstGO(arrowDownGO,
                                        pos,
                                        0.7f * gDesignWidth,
                                        "arrow_down",
                                        Common.ITEM_ZORDER - 1);
                    // Recomputes the base scale the same way InstGO does, so the tween can stretch
                    // y to 1.2 times it. SetLoops(-1, Yoyo) keeps the pulse running for the rest
                    // of the level.
                    float scale = (0.7f * gDesignWidth) / inst.GetComponent<SpriteRenderer>().sprite.rect.width;
                    Tweener scaler = inst.transform.DOScale(
                        new Vector2(scale, 1.2f * scale),
                        10f * Common.TIME_DELAY
                    );
                    scaler.SetLoops(-1, LoopType.Yoyo);
                }
            }
        }
    }

    /// <summary>
    /// Builds itemInfo and extraItemInfo from the layout. Each cell gets its item according to the
    /// value ranges below. Background layers go into itemBgLst at sort orders below ITEM_ZORDER and
    /// overlays into itemOnTopLst above it, so they draw under and over the item.
    /// </summary>
    private void Init() {
        itemInfo = new ITEM_INFO[gNumRow, gNumCol];
        extraItemInfo = new EXTRA_ITEM[gNumRow, gNumCol];

        // Every cell gets an EXTRA_ITEM before any item is placed, so later code can read its
        // lists for any cell, holes included.
        for (int i = 0; i < gNumRow; i++) {
            for (int j = 0; j < gNumCol; j++) {
                extraItemInfo[i, j] = new EXTRA_ITEM();
            }
        }


        for (int i = 0; i < gNumRow; i++) {
            for (int j = 0; j < gNumCol; j++) {
                int val = gIArr[i, j];
                // A layout hole has no object and the value CELL_DEFAULT_HOLE, which TopColIndex
                // and BottomColIndex skip when they look for the playable part of a column.
                if (gIArr[i, j] == 0) {
                    itemInfo[i, j] = new ITEM_INFO(null, i, j, Common.CELL_DEFAULT_HOLE);
                }

                else if (gIArr[i, j] == 1 || gIArr[i, j] == Common.ITEM_UP_FIX_COVER) {   // normal items

                    // Colours are chosen at random, so the starting board can contain runs; the
                    // first CheckMatches scheduled in Start clears them.
                    int rndVal = RndInt(0, itemLimit);
                    GameObject go = InstGO(items[rndVal].normalItem,
                                            gPosArr[i, j],
                                            gDesignWidth,
                                            GetItemName(rndVal, i, j),
                                            Common.ITEM_ZORDER);
                    itemInfo[i, j] = new ITEM_INFO(go, i, j, rndVal);

                    // The lock is recorded with the value ITEM_LOCK whatever its prefab is. That
                    // value is what OnTopLock and FindSameType test.
                    if (gIArr[i, j] >= Common.ITEM_UP_FIX_COVER && gIArr[i, j] < Common.ITEM_UP_FIX_COVER + Common.ITEM_RANGE) {
                        GameObject tempGO = InstGO(
                            itemUpFixCoverLst[gIArr[i, j] - Common.ITEM_UP_FIX_COVER],
                            gPosArr[i, j],
                            gDesignWidth,
                            "lock_" + i.ToString() + "_" + j.ToString(),
                            Common.ITEM_ZORDER + 1
                        );

                        GPair gPair = new GPair(tempGO, Common.ITEM_LOCK);
                        extraItemInfo[i, j].itemOnTopLst.Add(gPair);
                    }

                }
                else if (val >= Common.ITEM_BG_BLUR && val < Common.ITEM_BG_BLUR + Common.ITEM_RANGE) {   //backgound with items
                    int rndVal = RndInt(0, itemLimit);
                    GameObject go = InstGO(items[rndVal].normalItem,
                                            gPosArr[i, j],
                                            gDesignWidth,
                                            GetItemName(rndVal, i, j),
                                            Common.ITEM_ZORDER);
                    itemInfo[i, j] = new ITEM_INFO(go, i, j, rndVal);
                    // Layers are counted from the start of the range. For example, val =
                    // ITEM_BG_BLUR + 2 gives three layers using prefabs ITEM_BG_BLUR, +1 and +2,
                    // at sort orders ITEM_ZORDER - 3, - 2 and - 1. BreakBkg removes the last one
                    // added first.
                    for (int k = 0; k < val - (Common.ITEM_BG_BLUR) + 1; k++) {
                        GameObject tempGO = InstGO(
                            GetRightGO(Common.ITEM_BG_BLUR + k),
                            gPosArr[i, j],
                            gDesignWidth,
                            "bg_blur_" + i.ToString() + "_" + j.ToString(),
                            Common.ITEM_ZORDER - 3 + k
                        );
                        GPair gPair = new GPair(tempGO, Common.ITEM_BG_BLUR + k);
                        extraItemInfo[i, j].itemBgLst.Add(gPair);
                    }

                }
                else if (gIArr[i, j] >= Common.ITEM_STATIC && gIArr[i, j] < Common.ITEM_STATIC + Common.ITEM_RANGE) {   //static items
                    GameObject go = InstGO(itemStaticLst[gIArr[i, j] - Common.ITEM_STATIC],
                                            gPosArr[i, j],
                                            gDesignWidth,
                                            GetItemName(gIArr[i, j], i, j),
                                            Common.ITEM_ZORDER);
                    itemInfo[i, j] = new ITEM_INFO(go, i, j, gIArr[i, j]);
                }
                else if (val >= Common.ITEM_TILE_UNDER && val < Common.ITEM_TILE_UNDER + Common.ITEM_RANGE) {
                    // A tile-under cell keeps its raw value as itemVal, which makes IsBlockCell
                    // treat it as a block. Its cover comes from the same offset in the
                    // ITEM_TILE_ON_TOP range and is stored under its own value rather than
                    // ITEM_LOCK, so OnTopLock does not report the cell as locked.
                    GameObject go = InstGO(GetRightGO(val),
                                            gPosArr[i, j],
                                            gDesignWidth,
                                            GetItemName(val, i, j),
                                            Common.ITEM_ZORDER);
                    itemInfo[i, j] = new ITEM_INFO(go, i, j, val);

                    int onTopIndex = Common.ITEM_TILE_ON_TOP + val - Common.ITEM_TILE_UNDER;
                    GameObject tempGO = InstGO(GetRightGO(onTopIndex),
                                                gPosArr[i, j],
                                                Common.ITEM_ON_TOP_SCALE * gDesignWidth,
                                                "OnTop_" + i.ToString() + "_" + j.ToString(),
                                                Common.ITEM_ZORDER + 1);
                    GPair gPair = new GPair(tempGO, onTopIndex);
                    extraItemInfo[i, j].itemOnTopLst.Add(gPair);

                }
                else if (val >= Common.ITEM_TILE_COLLECT && val < Common.ITEM_TILE_COLLECT + Common.ITEM_RANGE) {
                    // A collect tile sits in the cell as an item of its own value. IsActiveItem
                    // lets it be swapped and fall, and RemoveItem leaves it in place.
                    GameObject go = InstGO(GetRightGO(val),
                                            gPosArr[i, j],
                                            gDesignWidth,
                                            GetItemName(val, i, j),
                                            Common.ITEM_ZORDER);
                    itemInfo[i, j] = new ITEM_INFO(go, i, j, val);
                }
                else if (val >= Common.ITEM_COMBINE_BG_STATIC && val < Common.ITEM_COMBINE_BG_STATIC + Common.ITEM_RANGE) {
                    // staticVal keeps the offset within the static range. Substituting val =
                    // ITEM_COMBINE_BG_STATIC + offset into bgVal leaves ITEM_COMBINE_BG_STATIC -
                    // 200, so every value in this range gets the same background value.
                    int staticVal = val - Common.ITEM_COMBINE_BG_STATIC + Common.ITEM_STATIC;
                    int bgVal = val - 200 - (staticVal - Common.ITEM_STATIC);


                    // cnt is 0 for a fresh cell, so the layer is drawn at sort order ITEM_ZORDER -
                    // 1, just under the item.
                    int cnt = extraItemInfo[i, j].itemBgLst.Count;
                    GameObject tempBGGO = InstGO(
                        GetRightGO(bgVal),
                        gPosArr[i, j],
                        gDesignWidth,
                        "bg_blur_" + i.ToString() + "_" + j.ToString(),
                        Common.ITEM_ZORDER - (cnt + 1)
                    );
                    GPair gPair = new GPair(tempBGGO, bgVal);
                    extraItemInfo[i, j].itemBgLst.Add(gPair);

                    GameObject go = InstGO(GetRightGO(staticVal),
                                            gPosArr[i, j],
                                            gDesignWidth,
                                            GetItemName(staticVal, i, j),
                                            Common.ITEM_ZORDER);
                    itemInfo[i, j] = new ITEM_INFO(go, i, j, staticVal);
                }
                else if (val >= Common.ITEM_COMBINE_BG_UP_FIX && val < Common.ITEM_COMBINE_BG_UP_FIX + Common.ITEM_RANGE) {
                    // The offset within this range is reused in the ITEM_BG_BLUR and
                    // ITEM_UP_FIX_COVER ranges. The cell gets one background layer, a random
                    // colour and a lock on top.
                    int bgVal = val - Common.ITEM_COMBINE_BG_UP_FIX + Common.ITEM_BG_BLUR;


                    int cnt = extraItemInfo[i, j].itemBgLst.Count;
                    GameObject tempBGGO = InstGO(
                        GetRightGO(bgVal),
                        gPosArr[i, j],
                        gDesignWidth,
                        "bg_blur_" + i.ToString() + "_" + j.ToString(),
                        Common.ITEM_ZORDER - (cnt + 1)
                    );
                    GPair bgGPair = new GPair(tempBGGO, bgVal);
                    extraItemInfo[i, j].itemBgLst.Add(bgGPair);

                    int rndVal = RndInt(0, itemLimit);
                    GameObject go = InstGO(items[rndVal].normalItem,
                                            gPosArr[i, j],
                                            gDesignWidth,
                                            GetItemName(rndVal, i, j),
                                            Common.ITEM_ZORDER);
                    itemInfo[i, j] = new ITEM_INFO(go, i, j, rndVal);

                    int upFixIndex = val - Common.ITEM_COMBINE_BG_UP_FIX + Common.ITEM_UP_FIX_COVER;
                    GameObject tempGO = InstGO(
                        GetRightGO(upFixIndex),
                        gPosArr[i, j],
                        gDesignWidth,
                        "top_lock_" + i.ToString() + "_" + j.ToString(),
                        Common.ITEM_ZORDER + 1
                    );

                    GPair gPair = new GPair(tempGO, Common.ITEM_LOCK);
                    extraItemInfo[i, j].itemOnTopLst.Add(gPair);
                }

            }
        }
    }

    /// <summary>
    /// Maps a PatchEdge code to its patch prefab at background sort order. An unknown code is only
    /// logged and nothing is placed.
    /// </summary>
    private void InstBgPatch(int val, int i, int j) {
        string name = "patch_" + i.ToString() + "_" + j.ToString();
        int order = Common.ITEM_BG_ZORDER;
        if (val == Common.CELL_PATCH_FULL) {
            InstGO(cellBgPatchFull, gPosArr[i, j], gBgDesignWidth, name, order);
        }
        else if (val == Common.CELL_PATCH_FULL_TOP) {
            InstGO(cellBgPatchTop, gPosArr[i, j], gBgDesignWidth, name, order);
        }
        else if (val == Common.CELL_PATCH_FULL_BOTTOM) {
            InstGO(cellBgPatchBottom, gPosArr[i, j], gBgDesignWidth, name, order);
        }
        else if (val == Common.CELL_PATCH_FULL_LEFT) {
            InstGO(cellBgPatchLeft, gPosArr[i, j], gBgDesignWidth, name, order);
        }
        else if (val == Common.CELL_PATCH_FULL_RIGHT) {
            InstGO(cellBgPatchRight, gPosArr[i, j], gBgDesignWidth, name, order);
        }
        else if (val == Common.CELL_PATCH_TOP_LEFT) {
            InstGO(cellBgPatchTopLeft, gPosArr[i, j], gBgDesignWidth, name, order);
        }
        else if (val == Common.CELL_PATCH_TOP_RIGHT) {
            InstGO(cellBgPatchTopRight, gPosArr[i, j], gBgDesignWidth, name, order);
        }
        else if (val == Common.CELL_PATCH_BOTTOM_LEFT) {
            InstGO(cellBgPatchBottomLeft, gPosArr[i, j], gBgDesignWidth, name, order);
        }
        else if (val == Common.CELL_PATCH_BOTTOM_RIGHT) {
            InstGO(cellBgPatchBottomRight, gPosArr[i, j], gBgDesignWidth, name, order);
        }
        else {
            Debug.Log("Different val : " + val);
        }
    }

    /// <summary>
    /// Maps a GapEdge code to a tile prefab. The four single-side gap codes all use the plain tile;
    /// an unknown code is logged and nothing is placed.
    /// </summary>
    private void InstBgItem(int val, int i, int j, int corner = 0) {
        string name = "bg_" + i.ToString() + "_" + j.ToString();
        int order = Common.ITEM_BG_ZORDER;
        if (val == Common.CELL_NORMAL) {
            InstGO(cellBgNormal, gPosArr[i, j], gBgDesignWidth, name, order);
        }
        else if (val == Common.CELL_GAP_LEFT) {
            InstGO(cellBgNormal, gPosArr[i, j], gBgDesignWidth, name, order);
        }
        else if (val == Common.CELL_GAP_RIGHT) {
            InstGO(cellBgNormal, gPosArr[i, j], gBgDesignWidth, name, order);
        }
        else if (val == Common.CELL_GAP_TOP) {
            InstGO(cellBgNormal, gPosArr[i, j], gBgDesignWidth, name, order);
        }
        else if (val == Common.CELL_GAP_BOTTOM) {
            InstGO(cellBgNormal, gPosArr[i, j], gBgDesignWidth, name, order);
        }
        else if (val == Common.CELL_GAP_TOP_LEFT) {
            InstGO(cellBgTopLeft, gPosArr[i, j], gBgDesignWidth, name, order);
        }
        else if (val == Common.CELL_GAP_TOP_RIGHT) {
            InstGO(cellBgTopRight, gPosArr[i, j], gBgDesignWidth, name, order);
        }
        else if (val == Common.CELL_GAP_BOTTOM_LEFT) {
            InstGO(cellBgBottomLeft, gPosArr[i, j], gBgDesignWidth, name, order);
        }
        else if (val == Common.CELL_GAP_BOTTOM_RIGHT) {
            InstGO(cellBgBottomRight, gPosArr[i, j], gBgDesignWidth, name, order);
        }
        else if (val == Common.CELL_GAP_FULL_TOP) {
            InstGO(cellBgFullTop, gPosArr[i, j], gBgDesignWidth, name, order);
        }
        else if (val == Common.CELL_GAP_FULL_RIGHT) {
            InstGO(cellBgFullRight, gPosArr[i, j], gBgDesignWidth, name, order);
        }
        else if (val == Common.CELL_GAP_FULL_BOTTOM) {
            InstGO(cellBgFullBottom, gPosArr[i, j], gBgDesignWidth, name, order);
        }
        else if (val == Common.CELL_GAP_FULL_LEFT) {
            InstGO(cellBgFullLeft, gPosArr[i, j], gBgDesignWidth, name, order);
        }
        else if (val == Common.CELL_GAP_FULL_TOP_LEFT) {
            InstGO(cellBgFullTopLeft, gPosArr[i, j], gBgDesignWidth, name, order);
        }
        else if (val == Common.CELL_GAP_FULL_TOP_RIGHT) {
            InstGO(cellBgFullTopRight, gPosArr[i, j], gBgDesignWidth, name, order);
        }
        else if (val == Common.CELL_GAP_FULL_BOTTOM_RIGHT) {
            InstGO(cellBgFullBottomRight, gPosArr[i, j], gBgDesignWidth, name, order);
        }
        else if (val == Common.CELL_GAP_FULL_BOTTOM_LEFT) {
            InstGO(cellBgFullBottomLeft, gPosArr[i, j], gBgDesignWidth, name, order);
        }
        else if (val == Common.CELL_DIAMOND_UP) {
            InstGO(cellBgDiamondUp, gPosArr[i, j], gBgDesignWidth, name, order);
        }
        else if (val == Common.CELL_DIAMOND_DOWN) {
            InstGO(cellBgDiamondDown, gPosArr[i, j], gBgDesignWidth, name, order);
        }
        else {
            Debug.Log("Something wrong !!! - val : " + val);
        }
    }

    /// <summary>
    /// Two passes: tiles under every playable cell, then patches on hole cells wherever PatchEdge
    /// returns a code of 0 or more.
    /// </summary>
    private void GenItemBg() {
        for (int i = 0; i < gNumRow; i++) {
            for (int j = 0; j < gNumCol; j++) {
                if (gIArr[i, j] > 0) {
                    int val = CellBackground.GapEdge(gIArr, i, j, gNumRow, gNumCol);
                    InstBgItem(val, i, j);
                }
            }
        }

        for (int i = 0; i < gNumRow; i++) {
            for (int j = 0; j < gNumCol; j++) {
                if (gIArr[i, j] == 0) {
                    int val = CellBackground.PatchEdge(gIArr, i, j, gNumRow, gNumCol);
                    if (val >= 0) {
                        InstBgPatch(val, i, j);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Lays out the grid in screen pixels and converts each centre to world space. It also sets
    /// gDesignWidth and gBgDesignWidth, which every later InstGO call depends on.
    /// </summary>
    private Vector2[,] GetPos(int num_row, int num_col) {
        if (num_col > MAX_COL) {
            Debug.Log("Num of cols is too big !!!");
        }
        Vector2[,] posArr = new Vector2[num_row, num_col];

        // A cell fits MAX_COL columns plus 0.4 of a cell of margin. For example, a screen 1080 px
        // wide gives 1080 / 9.4 ≈ 114.9 px per cell.
        float row_width = Screen.width / (MAX_COL + 0.4f);

        float score_height = 164f;
        // If the rows, three TOP_BOTTOM_SPACE margins and a 164-px score band do not fit in the
        // screen height, the cell size is taken from the height instead.
        float totalSpace = 3f * Common.TOP_BOTTOM_SPACE + num_row * row_width + score_height;

        if (totalSpace > Screen.height) {
            row_width = (Screen.height - 3f * Common.TOP_BOTTOM_SPACE - score_height) / num_row;
        }

        // Items use 94% of a cell, which leaves a gap between them; backgrounds use the full cell.
        gDesignWidth = row_width * 0.94f;
        gBgDesignWidth = row_width;

        // The paddings centre the grid. With 9 columns of 114.9 px on 1080 px, paddingLeft ≈ 23 px
        // and the centre of column 0 sits at x ≈ 80.4.
        float paddingLeft = (Screen.width - num_col * row_width) / 2f;
        float paddingBottom = (Screen.height - num_row * row_width) / 2f;

        // tempY is lowered by one cell before each row, so row 0's centre ends up half a cell
        // below the grid's top edge. The whole grid sits 60 px lower than a centred one, and rows
        // go downward as i grows.
        float tempY = paddingBottom + num_row * row_width;
        tempY += row_width / 2f;
        tempY -= 60f;
        for (int i = 0; i < num_row; i++) {
            tempY -= row_width;
            float tempX = paddingLeft - row_width / 2f;
            for (int j = 0; j < num_col; j++) {
                tempX += row_width;
                posArr[i, j] = Camera.main.ScreenToWorldPoint(new Vector2(tempX, tempY));
            }
        }
        return posArr;
    }

    /// <summary>
    /// Classifies a drag measured in screen pixels. A drag shorter than 0.6 or longer than 2 item
    /// widths returns -1; with 108-px items, drags of 64.8 to 216 px count. Otherwise the longer
    /// axis decides. Screen y grows upward, so a lower end point means SWIPE_DOWN, which Update
    /// maps to row i + 1.
    /// </summary>
    private int SwipeDir(Vector2 startPos, Vector2 endPos) {
        int direction = -1;
        float dis = Vector2.Distance(startPos, endPos);
        if (dis > 0.6f * gDesignWidth && dis < 2f * gDesignWidth) {
            float xVal = Mathf.Abs(startPos.x - endPos.x);
            float yVal = Mathf.Abs(startPos.y - endPos.y);
            if (xVal > yVal) {
                if (endPos.x > startPos.x) {
                    direction = Common.SWIPE_RIGHT;
                }
                else {
                    direction = Common.SWIPE_LEFT;
                }
            }
            else {
                if (endPos.y < startPos.y) {
                    direction = Common.SWIPE_DOWN;
                }
                else {
                    direction = Common.SWIPE_UP;
                }
            }
        }
        return direction;
    }

    /// <summary>
    /// The swipe target must be on the board and must hold an unlocked item that can be swapped.
    /// </summary>
    private bool NextIndexValid(int i, int j) {
        bool isValid = (i >= 0 && i < gNumRow) && (j >= 0 && j < gNumCol);
        if (isValid) {
            if (IsActiveItem(i, j)) {
                isValid = true;
            }
            else {
                isValid = false;
            }
        }
        return isValid;
    }

    /// <summary>
    /// Picks the prefab from the cell's flags in this order: special5, wrapped, bright (unWrapped),
    /// x stripe, y stripe, then the plain value prefab. The object is placed at the cell centre and
    /// named val_i_j, which is the format Update parses back.
    /// </summary>
    private GameObject InstRightItem(int val, int i, int j) {
        GameObject instItem;
        if (itemInfo[i, j].pro_special5) {
            instItem = special5Item;
        }
        else if (itemInfo[i, j].pro_wrapped) {
            instItem = items[val].wrappedItem;
        }
        else if (itemInfo[i, j].pro_unWrapped) {
            instItem = items[val].brightItem;
        }
        else if (itemInfo[i, j].pro_x) {
            instItem = items[val].xItem;
        }
        else if (itemInfo[i, j].pro_y) {
            instItem = items[val].yItem;
        }
        else {
            instItem = GetRightGO(val);
        }
        return InstGO(instItem,
         gPosArr[i, j],
         gDesignWidth,
         GetItemName(val, i, j),
         Common.ITEM_ZORDER);
    }

    /// <summary>
    /// Rebuilds both objects after SwapItem has exchanged their data. A new object is created at
    /// each cell's centre from that cell's new flags, then the old ones are destroyed.
    /// </summary>
    private void SwapInst(int i0, int j0, int i1, int j1) {
        int temp0 = itemInfo[i0, j0].itemVal;
        int temp1 = itemInfo[i1, j1].itemVal;

        GameObject go0 = itemInfo[i0, j0].itemInst;
        GameObject go1 = itemInfo[i1, j1].itemInst;

        itemInfo[i0, j0].itemInst = InstRightItem(temp0, i0, j0);
        itemInfo[i1, j1].itemInst = InstRightItem(temp1, i1, j1);

        Destroy(go0);
        Destroy(go1);
    }


    private void SwapBoolVal(ref bool b0, ref bool b1) {
        bool temp = b0;
        b0 = b1;
        b1 = temp;
    }

    private void SwapIntVal(ref int i0, ref int i1) {
        int temp = i0;
        i0 = i1;
        i1 = temp;
    }

    /// <summary>
    /// Exchanges every field of two cells, then their objects. NewItemInfo copies the same set of
    /// fields, so a flag added to ITEM_INFO has to be added to both lists.
    /// </summary>
    private void SwapItem(int i0, int j0, int i1, int j1) {
        SwapBoolVal(ref itemInfo[i0, j0].pro_x, ref itemInfo[i1, j1].pro_x);
        SwapBoolVal(ref itemInfo[i0, j0].pro_x_ready, ref itemInfo[i1, j1].pro_x_ready);
        SwapBoolVal(ref itemInfo[i0, j0].pro_y, ref itemInfo[i1, j1].pro_y);
        SwapBoolVal(ref itemInfo[i0, j0].pro_y_ready, ref itemInfo[i1, j1].pro_y_ready);
        SwapBoolVal(ref itemInfo[i0, j0].pro_bomb, ref itemInfo[i1, j1].pro_bomb);
        SwapBoolVal(ref itemInfo[i0, j0].pro_wrapped, ref itemInfo[i1, j1].pro_wrapped);
        SwapBoolVal(ref itemInfo[i0, j0].pro_wrapped_ready, ref itemInfo[i1, j1].pro_wrapped_ready);
        SwapBoolVal(ref itemInfo[i0, j0].pro_unWrapped, ref itemInfo[i1, j1].pro_unWrapped);
        SwapBoolVal(ref itemInfo[i0, j0].pro_special5_ready, ref itemInfo[i1, j1].pro_special5_ready);
        SwapBoolVal(ref itemInfo[i0, j0].pro_special5, ref itemInfo[i1, j1].pro_special5);

        SwapIntVal(ref itemInfo[i0, j0].byWeapon, ref itemInfo[i1, j1].byWeapon);
        SwapIntVal(ref itemInfo[i0, j0].itemVal, ref itemInfo[i1, j1].itemVal);

        SwapInst(i0, j0, i1, j1);
    }

    private bool IsIndexInBound(int index, int bound) {
        return index >= 0 && index < bound;
    }

    /// <summary>
    /// Cells off the board never match. This is what lets RowMatchAt and ColMatchAt look up to two
    /// cells past an edge.
    /// </summary>
    private bool IsSameVal(int i0, int j0, int i1, int j1) {
        bool suitableIndex = IsIndexInBound(i0, gNumRow) &&
                             IsIndexInBound(i1, gNumRow) &&
                             IsIndexInBound(j0, gNumCol) &&
                             IsIndexInBound(j1, gNumCol);
        if (suitableIndex) {
            if (itemInfo[i0, j0].itemVal == itemInfo[i1, j1].itemVal) {
                return true;
            }
            else {
                return false;
            }
        }
        else {
            return false;
        }
    }

    /// <summary>
    /// True when (i, j) is part of a horizontal run of three: the window ending at it, the one
    /// centred on it, or the one starting at it. At j = 0 only the rightward window can hold.
    /// </summary>
    private bool RowMatchAt(int i, int j) {
        bool leftVal = IsSameVal(i, j, i, j - 1) && IsSameVal(i, j, i, j - 2);
        bool middleVal = IsSameVal(i, j, i, j - 1) && IsSameVal(i, j, i, j + 1);
        bool rightVal = IsSameVal(i, j, i, j + 1) && IsSameVal(i, j, i, j + 2);
        return leftVal || middleVal || rightVal;
    }

    /// <summary>
    /// Vertical version of RowMatchAt, using rows i - 2 to i + 2.
    /// </summary>
    private bool ColMatchAt(int i, int j) {
        bool upVal = IsSameVal(i, j, i - 1, j) && IsSameVal(i, j, i - 2, j);
        bool midVal = IsSameVal(i, j, i - 1, j) && IsSameVal(i, j, i + 1, j);
        bool downVal = IsSameVal(i, j, i + 1, j) && IsSameVal(i, j, i + 2, j);
        return upVal || midVal || downVal;
    }

    /// <summary>
    /// Compares values only. SwapMove therefore calls it after its trial SwapVal and before any
    /// objects move.
    /// </summary>
    private bool MatchExist(int i0, int j0, int i1, int j1) {
        bool result = false;
        bool row0Match = RowMatchAt(i0, j0);
        bool row1Match = RowMatchAt(i1, j1);
        bool col0Match = ColMatchAt(i0, j0);
        bool col1Match = ColMatchAt(i1, j1);
        result = row0Match || row1Match || col0Match || col1Match;
        return result;
    }

    /// <summary>
    /// Exchanges the values alone and leaves flags and objects as they are. SwapMove uses it both
    /// for the trial swap and to undo it.
    /// </summary>
    private void SwapVal(int i0, int j0, int i1, int j1) {
        int temp0 = itemInfo[i0, j0].itemVal;
        itemInfo[i0, j0].itemVal = itemInfo[i1, j1].itemVal;
        itemInfo[i1, j1].itemVal = temp0;
    }

    /// <summary>
    /// Slides an object back to its own cell after a rejected swap. Only the visual position has to
    /// be undone, because itemInfo ends up unchanged.
    /// </summary>
    private IEnumerator MoveBack(float waitTime, int i, int j) {
        yield return new WaitForSeconds(waitTime);

        itemInfo[i, j].itemInst.transform.DOMove(
                gPosArr[i, j],
                Common.TIME_SWAP_MOVE, false
            ).OnComplete(
                delegate () {
                }
            ).SetEase(Ease.InOutBack);

    }

    private void ResetSwapIndex() {
        swapStart.i = -1;
        swapStart.j = -1;
        swapEnd.i = -1;
        swapEnd.j = -1;
    }

    /// <summary>
    /// Colour-bomb sweep. It collects every cell holding the given colour. If the swap partner was
    /// a stripe, each of those cells becomes an x or y stripe at random; if it was wrapped, each
    /// gets a wrapped object. Unlocked cells pop to 2x and settle at 1.5x, while locked ones wobble
    /// twice. One RemoveLst call then removes the whole list.
    /// </summary>
    private void FindSameType(int val, int type) {
        List<INDEXES> removeLst = new List<INDEXES>();
        for (int i = 0; i < gNumRow; i++) {
            for (int j = 0; j < gNumCol; j++) {
                int tempI = i;
                int tempJ = j;
                if (itemInfo[i, j].itemVal == val) {
                    removeLst.Add(new INDEXES(i, j));
                    if (type == Common.TYPE_ITEM_NORMAL) {

                    }
                    else if (type == Common.TYPE_ITEM_X_STRIPE || type == Common.TYPE_ITEM_Y_STRIPE) {
                        // Random.Range with int bounds excludes the upper bound, so this returns 0
                        // or 1.
                        int rndDecision = Random.Range(0, 2);
                        if (rndDecision == 0) {
                            itemInfo[i, j].itemInst.GetComponent<SpriteRenderer>().sprite = items[val].xItem.GetComponent<SpriteRenderer>().sprite;
                            itemInfo[i, j].pro_x = true;

                        }
                        else {
                            itemInfo[i, j].itemInst.GetComponent<SpriteRenderer>().sprite = items[val].yItem.GetComponent<SpriteRenderer>().sprite;
                            itemInfo[i, j].pro_y = true;
                        }
                    }
                    else if (type == Common.TYPE_ITEM_WRAPPED) {
                        GameObject go = itemInfo[i, j].itemInst;
                        itemInfo[i, j].itemInst = InstGO(items[val].wrappedItem,
                                                            gPosArr[i, j],
                                                            gDesignWidth,
                                                            GetItemName(val, i, j),
                                                            Common.ITEM_ZORDER);
                        itemInfo[i, j].pro_wrapped = true;
                        Destroy(go);

                    }

                    // The top overlay is the last entry in itemOnTopLst.
                    int onTopCnt = extraItemInfo[i, j].itemOnTopLst.Count - 1;
                    bool isLocked = false;
                    if (onTopCnt >= 0) {
                        GPair gp = extraItemInfo[i, j].itemOnTopLst[onTopCnt];
                        if (gp.val == Common.ITEM_LOCK) {
                            isLocked = true;
                        }
                    }
                    GameObject inst = itemInfo[i, j].itemInst;
                    if (!isLocked) {
                        inst.transform.DOScale(
                            new Vector2(2f * item_scale, 2f * item_scale),
                            Common.TIME_ITEM_SCALE_UP
                        ).OnComplete(
                            delegate () {
                                inst.transform.DOScale(
                                    new Vector2(1.5f * item_scale, 1.5f * item_scale),
                                    Common.TIME_ITEM_SCALE_UP * 0.3f
                                );
                            }
                        );
                    }
                    else {
                        Tweener tempTW = inst.transform.DOScale(
                                new Vector2(2f * item_scale, 2f * item_scale),
                                Common.TIME_ITEM_SCALE_UP
                            );
                        tempTW.SetLoops(2, LoopType.Yoyo);
                    }
                }
                // This check sits outside the colour test, so it runs once, at the final cell of
                // the grid, after the list is complete.
                if (tempI == gNumRow - 1 && tempJ == gNumCol - 1) {
                    StartCoroutine(RemoveLst(1.1f * Common.TIME_ITEM_SCALE_UP, removeLst, 0));
                }
            }
        }
    }

    /// <summary>
    /// Removes a list of cells after a delay. estimatingCount is the list size plus one because the
    /// special item that triggered the sweep is not in the list: DoScaleForSpecialItem removes it
    /// separately, and that removal also goes through RemoveItem.
    /// </summary>
    private IEnumerator RemoveLst(float waitTime,
                                List<INDEXES> lst,
                                int typeOfRev) {
        yield return new WaitForSeconds(waitTime);
        estimatingCount = lst.Count + 1;
        for (int i = 0; i < lst.Count; i++) {
            int tempI = i;
            // Cells emptied while the delay ran are skipped.
            if (itemInfo[lst[tempI].i, lst[tempI].j].itemInst != null) {
                StartCoroutine(RemoveItem(Common.TIME_TINY_DELAY,
                    lst[tempI].i, lst[tempI].j, typeOfRev));
            }
            if (tempI == lst.Count - 1) {
            }
        }
    }

    /// <summary>
    /// Checks flags in the order x, y, wrapped, special5, which is not the order InstRightItem
    /// uses; a cell with several flags is reported as its first match here.
    /// </summary>
    private int GetItemType(int i, int j) {
        int type = Common.TYPE_ITEM_NORMAL;
        if (itemInfo[i, j].pro_x) {
            type = Common.TYPE_ITEM_X_STRIPE;
        }
        else if (itemInfo[i, j].pro_y) {
            type = Common.TYPE_ITEM_Y_STRIPE;
        }
        else if (itemInfo[i, j].pro_wrapped) {
            type = Common.TYPE_ITEM_WRAPPED;
        }
        else if (itemInfo[i, j].pro_special5) {
            type = Common.TYPE_ITEM_SPECIAL5;
        }
        else {
            type = Common.TYPE_ITEM_NORMAL;
        }
        return type;
    }

    /// <summary>
    /// One step of the double-special sweep. It removes the item at (i, j) and fires that column.
    /// RemoveACol skips row i, which is why this cell is removed here.
    /// </summary>
    private IEnumerator EveryCol(float waitTime, int i, int j) {
        yield return new WaitForSeconds(waitTime);
        if (itemInfo[i, j].itemInst != null) {
            StartCoroutine(RemoveItem(Common.TIME_TINY_DELAY,
                i, j, 0));
        }
        RemoveACol(i, j);
    }

    /// <summary>
    /// Counts every cell that has an object, static items and collect tiles included. It serves as
    /// the removal estimate for the full-board sweep.
    /// </summary>
    private int GetTotalActiveItems() {
        int cnt = 0;
        for (int i = 0; i < gNumRow; i++) {
            for (int j = 0; j < gNumCol; j++) {
                if (itemInfo[i, j].itemInst != null) {
                    cnt++;
                }
            }
        }
        return cnt;
    }

    /// <summary>
    /// Pops the special item to 2.5x and back to 1.5x. It then records the partner cell in
    /// specialIndex, raises the special item above its neighbours, and removes it with typeOfRev
    /// 10, a type that does not damage neighbouring static items.
    /// </summary>
    private void DoScaleForSpecialItem(GameObject specialItem,
                                        int revI,
                                        int revJ,
                                        int sI,
                                        int sJ) {
        specialItem.transform.DOScale(
            new Vector2(2.5f * item_scale, 2.5f * item_scale),
            Common.TIME_ITEM_SCALE_UP
        ).OnComplete(
            delegate () {
                specialItem.transform.DOScale(
                    new Vector2(1.5f * item_scale, 1.5f * item_scale),
                    Common.TIME_ITEM_SCALE_UP * 0.3f
                ).OnComplete(
                    delegate () {
                        specialIndex.i = sI;
                        specialIndex.j = sJ;
                        specialItem.GetComponent<SpriteRenderer>().sortingOrder = Common.ITEM_ZORDER + 1;
                        StartCoroutine(RemoveItem(Common.TIME_TINY_DELAY, revI, revJ, 10));
                        StartCoroutine(PlayItemBreak(Common.TIME_TINY_DELAY));
                    }
                );
            }
        );
    }

    /// <summary>
    /// Delays the break sound so it lines up with removals started after the same delay.
    /// </summary>
    private IEnumerator PlayItemBreak(float waitTime) {
        yield return new WaitForSeconds(waitTime);
        Common.PlayItemBreak();
    }

    /// <summary>
    /// Handles swaps that set off a combo rather than a normal match, and returns false when no
    /// combo applies. It runs before itemInfo is swapped, so the start and end cells still hold
    /// their pre-swap contents. Each combo branch spends a move, stops the hint, sets currScore and
    /// sets estimatingCount to the number of RemoveItem calls it expects.
    /// </summary>
    private bool SpecialCase(int startI, int startJ, int endI, int endJ) {
        bool finished = true;
        int val_0 = itemInfo[startI, startJ].itemVal;
        int val_1 = itemInfo[endI, endJ].itemVal;
        // Two special items: 4x score and a sweep through the middle row, one column per step,
        // starting when the start item's pop ends. Column k fires at (k + 1) * TIME_LONG_DELAY, so
        // the board clears left to right.
        if (val_0 == Common.ITEM_SPECIAL_VAL && val_1 == Common.ITEM_SPECIAL_VAL) {
            currScore = 4 * Common.START_SCORE;
            int midRow = gNumRow / 2;
            estimatingCount = GetTotalActiveItems();



            itemInfo[startI, startJ].itemInst.GetComponent<SpriteRenderer>().sortingOrder = Common.ITEM_ZORDER + 1;
            itemInfo[endI, endJ].itemInst.GetComponent<SpriteRenderer>().sortingOrder = Common.ITEM_ZORDER + 1;

            itemInfo[endI, endJ].itemInst.transform.DOScale(
                    new Vector2(2f * item_scale, 2f * item_scale),
                    Common.TIME_ITEM_SCALE_UP
                );
            itemInfo[startI, startJ].itemInst.transform.DOScale(
                    new Vector2(2f * item_scale, 2f * item_scale),
                    Common.TIME_ITEM_SCALE_UP
                ).OnComplete(
                    delegate () {
                        for (int k = 0; k < gNumCol; k++) {
                            int tempK = k;
                            StartCoroutine(EveryCol(
                                (tempK + 1) * Common.TIME_LONG_DELAY,
                                midRow,
                                tempK)
                            );
                            StartCoroutine(PlayItemBreak((tempK + 1) * Common.TIME_LONG_DELAY));
                            if (tempK == gNumCol - 1) {

                            }
                        }
                    }
                );
            DecMoveNum();
            ResetSuggestingSwap();
        }
        else if (val_0 == Common.ITEM_SPECIAL_VAL && val_1 >= 0 && val_1 < itemLimit) {
            currScore = 2 * Common.START_SCORE;
            GameObject specialItem = itemInfo[startI, startJ].itemInst;
            DoScaleForSpecialItem(specialItem, startI, startJ, endI, endJ);
            FindSameType(val_1, GetItemType(endI, endJ));
            DecMoveNum();
            ResetSuggestingSwap();
        }
        else if (val_1 == Common.ITEM_SPECIAL_VAL && val_0 >= 0 && val_0 < itemLimit) {
            currScore = 2 * Common.START_SCORE;
            GameObject specialItem = itemInfo[endI, endJ].itemInst;
            DoScaleForSpecialItem(specialItem, endI, endJ, startI, startJ);
            FindSameType(val_0, GetItemType(startI, startJ));
            DecMoveNum();
            ResetSuggestingSwap();
        }
        else {
            int itemType0 = GetItemType(startI, startJ);
            int itemType1 = GetItemType(endI, endJ);
            // Wrapped with a stripe in either order, or two wrapped items: 3x score, then up to
            // three rows around startI and three columns around endJ are fired.
            if ((
                    (itemType0 == Common.TYPE_ITEM_WRAPPED && (itemType1 == Common.TYPE_ITEM_X_STRIPE || itemType1 == Common.TYPE_ITEM_Y_STRIPE)))
                    ||
                    ((itemType0 == Common.TYPE_ITEM_X_STRIPE || itemType0 == Common.TYPE_ITEM_Y_STRIPE) && itemType1 == Common.TYPE_ITEM_WRAPPED || itemType0 == Common.TYPE_ITEM_WRAPPED && itemType1 == Common.TYPE_ITEM_WRAPPED)
            ) {
                currScore = 3 * Common.START_SCORE;
                DecMoveNum();
                ResetSuggestingSwap();
                estimatingCount = GetTotalForTripleLineAndCol(startI, startJ, endI, endJ);



                itemInfo[startI, startJ].itemInst.transform.DOScale(
                    new Vector2(2f * item_scale, 2f * item_scale),
                    Common.TIME_ITEM_SCALE_UP
                ).OnComplete(
                    delegate () {
                        // Clearing the flags makes RemoveItem take its plain branch, so this
                        // item's own stripe or wrap effect does not fire on top of the combo.
                        itemInfo[startI, startJ].pro_wrapped = false;
                        itemInfo[startI, startJ].pro_x = false;
                        itemInfo[startI, startJ].pro_y = false;
                        itemInfo[startI, startJ].itemInst.GetComponent<SpriteRenderer>().sortingOrder = Common.ITEM_ZORDER + 1;
                        StartCoroutine(RemoveItem(Common.TIME_TINY_DELAY, startI, startJ, 0));
                    }
                );
                itemInfo[endI, endJ].itemInst.transform.DOScale(
                    new Vector2(2f * item_scale, 2f * item_scale),
                    Common.TIME_ITEM_SCALE_UP
                ).OnComplete(
                    delegate () {
                        itemInfo[endI, endJ].pro_wrapped = false;
                        itemInfo[endI, endJ].pro_x = false;
                        itemInfo[endI, endJ].pro_y = false;
                        itemInfo[endI, endJ].itemInst.GetComponent<SpriteRenderer>().sortingOrder = Common.ITEM_ZORDER + 1;
                        StartCoroutine(RemoveItem(Common.TIME_TINY_DELAY, endI, endJ, 0));
                        TripleLineAndCol(startI, startJ, endI, endJ);
                    }
                );
            }
            else {
                // Two stripes make a cross: the column of the start cell and the row of the end
                // cell, whatever direction each stripe had.
                if ((itemType0 == Common.TYPE_ITEM_X_STRIPE || itemType0 == Common.TYPE_ITEM_Y_STRIPE) &&
                    (itemType1 == Common.TYPE_ITEM_X_STRIPE || itemType1 == Common.TYPE_ITEM_Y_STRIPE)) {
                    currScore = 2 * Common.START_SCORE;
                    DecMoveNum();
                    ResetSuggestingSwap();
                    // The estimate is the occupied cells on the end row plus those on the start
                    // column.
                    estimatingCount = GetTotalActiveItemOnRow(endI) + GetTotalActiveItemOnCol(startJ);



                    itemInfo[startI, startJ].itemInst.transform.DOScale(
                        new Vector2(2f * item_scale, 2f * item_scale),
                        Common.TIME_ITEM_SCALE_UP
                    ).OnComplete(
                        delegate () {
                            itemInfo[startI, startJ].pro_x = false;
                            itemInfo[startI, startJ].pro_y = false;
                            itemInfo[startI, startJ].itemInst.GetComponent<SpriteRenderer>().sortingOrder = Common.ITEM_ZORDER + 1;
                            StartCoroutine(RemoveItem(Common.TIME_TINY_DELAY, startI, startJ, 0));
                        }
                    );
                    itemInfo[endI, endJ].itemInst.transform.DOScale(
                        new Vector2(2f * item_scale, 2f * item_scale),
                        Common.TIME_ITEM_SCALE_UP
                    ).OnComplete(
                        delegate () {
                            itemInfo[endI, endJ].pro_x = false;
                            itemInfo[endI, endJ].pro_y = false;
                            itemInfo[endI, endJ].itemInst.GetComponent<SpriteRenderer>().sortingOrder = Common.ITEM_ZORDER + 1;
                            StartCoroutine(RemoveItem(Common.TIME_TINY_DELAY, endI, endJ, 0));
                            RemoveACol(startI, startJ);
                            RemoveARow(endI, endJ);
                            StartCoroutine(PlayItemBreak(Common.TIME_TINY_DELAY));
                        }
                    );
                }
                else {
                    finished = false;
                }
            }
        }
        return finished;
    }

    private int GetTotalActiveItemOnRow(int rowIndex) {
        int cnt = 0;
        for (int j = 0; j < gNumCol; j++) {
            if (itemInfo[rowIndex, j].itemInst != null) {
                cnt++;
            }
        }
        return cnt;
    }

    private int GetTotalActiveItemOnCol(int colIndex) {
        int cnt = 0;
        for (int i = 0; i < gNumRow; i++) {
            if (itemInfo[i, colIndex].itemInst != null) {
                cnt++;
            }
        }
        return cnt;
    }

    /// <summary>
    /// Adds up the occupied cells on rows startI - 1 to startI + 1 that exist. For startI = 0 that
    /// is rows 0 and 1.
    /// </summary>
    private int GetTotalForTripleLineAndCol(int startI, int startJ, int endI, int endJ) {
        int sum = 0;
        if (IsIndexInBound(startI - 1, gNumRow)) {
            sum += GetTotalActiveItemOnRow(startI - 1);
        }
        sum += GetTotalActiveItemOnRow(startI);
        if (IsIndexInBound(startI + 1, gNumRow)) {
            sum += GetTotalActiveItemOnRow(startI + 1);
        }
        return sum;
    }

    /// <summary>
    /// For example, startI = 0 and endJ = 8 on a 9-column board fire rows 0 and 1 and columns 8 and
    /// 7. RemoveARow and RemoveACol each skip the cell they are given, so those cells are left to
    /// their other calls.
    /// </summary>
    private void TripleLineAndCol(int startI, int startJ, int endI, int endJ) {
        if (IsIndexInBound(startI - 1, gNumRow)) {
            RemoveARow(startI - 1, startJ);
        }
        RemoveARow(startI, startJ);
        if (IsIndexInBound(startI + 1, gNumRow)) {
            RemoveARow(startI + 1, startJ);
        }

        RemoveACol(endI, endJ);
        if (IsIndexInBound(endJ - 1, gNumCol)) {
            RemoveACol(endI, endJ - 1);
        }
        if (IsIndexInBound(endJ + 1, gNumCol)) {
            RemoveACol(endI, endJ + 1);
        }
        Common.PlayItemBreak();
    }

    private GameObject InstSwapCircle(int i, int j) {
        return InstGO(swapCircleBlurrGO,
                    gPosArr[i, j],
                    1.1f * gDesignWidth,
                    "swap_circle",
                    Common.ITEM_ZORDER - 1);
    }

    /// <summary>
    /// Animates the swap and decides what happens once the end item's tween completes. A combo ends
    /// the handling there. Otherwise the values are swapped on trial. A swap that makes no run is
    /// undone and animated back. A valid one restores the values, lets SwapItem exchange values,
    /// flags and objects together, and then runs CheckMatches, with swapStart and swapEnd still
    /// set.
    /// </summary>
    private void SwapMove(int startI, int startJ, int endI, int endJ, int dir) {
        touchAllowed = false;
        // startI
        itemInfo[startI, startJ].itemInst.transform.DOMove(
                gPosArr[endI, endJ],
                Common.TIME_SWAP_MOVE, false
            ).OnComplete(
                delegate () {
                }
            ).SetEase(Ease.InOutBack);
        itemInfo[endI, endJ].itemInst.transform.DOMove(
                gPosArr[startI, startJ],
                Common.TIME_SWAP_MOVE, false
            ).OnComplete(
                delegate () {
                    bool finished = SpecialCase(startI, startJ, endI, endJ);
                    if (!finished) {


                        // Trial swap of values only, so MatchExist sees the board as it would be
                        // after the swap.
                        SwapVal(startI, startJ, endI, endJ);
                        bool anyMatches = MatchExist(startI, startJ, endI, endJ);
                        if (!anyMatches) {
                            Common.PlayWrongSwap();
                            SwapVal(startI, startJ, endI, endJ);
                            StartCoroutine(MoveBack(Common.TIME_SWAP_DELAY, startI, startJ));
                            StartCoroutine(MoveBack(Common.TIME_SWAP_DELAY, endI, endJ));
                            // Touch comes back at once, and a rejected swap does not cost a move.
                            touchAllowed = true;
                            ResetSwapIndex();

                        }
                        else {
                            Common.PlayRightSwap();
                            ResetSuggestingSwap();
                            DecMoveNum();
                            // Undoes the trial, because SwapItem swaps itemVal itself along with
                            // the flags; without this the values would be swapped twice.
                            SwapVal(startI, startJ, endI, endJ);
                            SwapItem(startI, startJ, endI, endJ);
                            StartCoroutine(CheckMatches(Common.TIME_DELAY));
                        }
                    }
                }
            ).SetEase(Ease.InOutBack);
    }

    /// <summary>
    /// Clears the shared hint list in place, so a hint coroutine still in its wait finds fewer than
    /// three cells and does nothing. It then stops that coroutine.
    /// </summary>
    private void ResetSuggestingSwap() {
        isSuggestingSwap = false;
        currSwapLst.Clear();
        StopCoroutine(swapCor);
    }

    /// <summary>
    /// The counter can go below zero, but the display is not updated below 0.
    /// </summary>
    private void DecMoveNum() {
        totalMove--;
        if (totalMove >= 0) {
            GameFace.Inst.UpdTxtMove(totalMove);
        }
    }

    /// <summary>
    /// Maps a value to its prefab by range: colours, background layers, static items, lock covers,
    /// tile-under cells, tile covers, then collect tiles. Values outside all of these ranges get
    /// null.
    /// </summary>
    private GameObject GetRightGO(int val) {
        GameObject go = null;
        if (val >= 0 && val < itemLimit) {
            go = items[val].normalItem;
        }
        else if (val >= Common.ITEM_BG_BLUR && val < Common.ITEM_BG_BLUR + Common.ITEM_RANGE) {
            go = bgBlurLst[val - Common.ITEM_BG_BLUR];
        }
        else if (val >= Common.ITEM_STATIC && val < Common.ITEM_STATIC + Common.ITEM_RANGE) {
            go = itemStaticLst[val - Common.ITEM_STATIC];
        }
        else if (val >= Common.ITEM_UP_FIX_COVER && val < Common.ITEM_UP_FIX_COVER + Common.ITEM_RANGE) {
            go = itemUpFixCoverLst[val - Common.ITEM_UP_FIX_COVER];
        }
        else if (val >= Common.ITEM_TILE_UNDER && val < Common.ITEM_TILE_UNDER + Common.ITEM_RANGE) {
            go = itemTileUnderLst[val - Common.ITEM_TILE_UNDER];
        }
        else if (val >= Common.ITEM_TILE_ON_TOP && val < Common.ITEM_TILE_ON_TOP + Common.ITEM_RANGE) {
            go = itemOnTopLst[val - Common.ITEM_TILE_ON_TOP];
        }
        else if (val >= Common.ITEM_TILE_COLLECT && val < Common.ITEM_TILE_COLLECT + Common.ITEM_RANGE) {
            go = itemTileCollectLst[val - Common.ITEM_TILE_COLLECT];
        }

        return go;
    }

    /// <summary>
    /// Continues the level after moves ran out: adds moves, re-enables touch, and clears gameEnd
    /// and isGameOver so goal counting and FinishLevel work again.
    /// </summary>
    public void MoreMove(int num_move) {
        totalMove += num_move;
        GameFace.Inst.UpdTxtMove(totalMove);
        touchAllowed = true;
        gameEnd = false;
        isGameOver = false;
    }

    /// <summary>
    /// Plays the fail sound, sets up the out-of-moves frame and requests an ad 0.6 s later.
    /// CheckMatches schedules it 1.65 s plus two TIME_DELAY after the no-moves banner starts.
    /// </summary>
    private IEnumerator GameOver(float waitTime) {
        yield return new WaitForSeconds(waitTime);
        Debug.Log("Game Over");
        Common.PlayGameFail();
        List<Sprite> sprLst = new List<Sprite>();
        for (int i = 0; i < itemCollectLst.Count; i++) {
            int itemIndex = itemCollectLst[i].itemIndex;
            GameObject tempGO = GetRightGO(itemIndex);
            sprLst.Add(tempGO.GetComponent<SpriteRenderer>().sprite);
        }
        FrameOutOfMove.Inst.SetInput();
        StartCoroutine(ShowAds(0.6f));
    }


    /// <summary>
    /// Swipe input. A press stores the pointer position in pixels and, if the object hit is a
    /// swappable cell, the start cell. A release picks the neighbour in the swipe direction and
    /// starts SwapMove, or clears the start cell when the drag or the neighbour is not valid.
    /// </summary>
    void Update() {
        if (touchAllowed) {
            if (Input.GetMouseButtonDown(0)) {
                // A raycast with a zero direction tests only the point under the pointer.
                RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition),
                        Vector2.zero);
                if (hit) {
                    mousePosDown.x = Input.mousePosition.x;
                    mousePosDown.y = Input.mousePosition.y;
                    // GetItemName names item objects val_i_j, so splitting on '_' gives the value
                    // and the cell; names with a different number of parts are ignored.
                    string[] strVal = hit.transform.gameObject.name.Split('_');
                    if (strVal.Length == 3) {
                        int val = int.Parse(strVal[0]);
                        int i = int.Parse(strVal[1]);
                        int j = int.Parse(strVal[2]);
                        if (IsActiveItem(i, j)) {
                            swapStart.i = i;
                            swapStart.j = j;
                        }

                    }
                }
            }

            if (Input.GetMouseButtonUp(0)) {
                mousePosUp.x = Input.mousePosition.x;
                mousePosUp.y = Input.mousePosition.y;
                if (swapStart.i > -1) {
                    int dir = SwipeDir(mousePosDown, mousePosUp);
                    int tempI0 = swapStart.i;
                    int tempJ0 = swapStart.j;

                    if (dir == Common.SWIPE_UP) {
                        if (NextIndexValid(tempI0 - 1, tempJ0)) {
                            swapEnd.i = tempI0 - 1;
                            swapEnd.j = tempJ0;
                        }
                    }
                    else if (dir == Common.SWIPE_DOWN) {
                        if (NextIndexValid(tempI0 + 1, tempJ0)) {
                            swapEnd.i = tempI0 + 1;
                            swapEnd.j = tempJ0;
                        }
                    }
                    else if (dir == Common.SWIPE_LEFT) {
                        if (NextIndexValid(tempI0, tempJ0 - 1)) {
                            swapEnd.i = tempI0;
                            swapEnd.j = tempJ0 - 1;
                        }
                    }
                    else if (dir == Common.SWIPE_RIGHT) {
                        if (NextIndexValid(tempI0, tempJ0 + 1)) {
                            swapEnd.i = tempI0;
                            swapEnd.j = tempJ0 + 1;
                        }
                    }

                    // swapEnd stays -1 when SwipeDir returned -1, because none of the branches
                    // above matched.
                    if (swapEnd.i > -1) {
                        SwapMove(swapStart.i, swapStart.j, swapEnd.i, swapEnd.j, dir);
                    }
                    else {
                        ResetSwapIndex();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Instantiates a sprite prefab scaled by dw over the sprite's pixel width; for example, a
    /// 200-px sprite with dw = 108 gets scale 0.54. It also sets the name that input parses and the
    /// sorting order.
    /// </summary>
    public GameObject InstGO(GameObject _go, Vector2 pos, float dw, string name, int order) {
        GameObject instGo;
        instGo = Instantiate(_go, pos, Quaternion.identity);
        float scale = dw / instGo.GetComponent<SpriteRenderer>().sprite.rect.width;
        instGo.transform.localScale = new Vector2(scale, scale);
        instGo.name = name;
        instGo.GetComponent<SpriteRenderer>().sortingOrder = order;
        return instGo;
    }

    /// <summary>
    /// Counts the CELL_EMPTY cells in a column; layout holes are not counted. It returns -1 for a
    /// column index off the board, which fails every caller's &gt; 0 test.
    /// </summary>
    private int CountColHole(int _colIndex) {
        int countHole = 0;
        if (_colIndex >= 0 && _colIndex < gNumCol) {
            for (int i = gNumRow - 1; i >= 0; i--) {
                if (itemInfo[i, _colIndex].itemVal == Common.CELL_EMPTY) {
                    countHole++;
                }
            }
        }
        else {
            countHole = -1;
        }
        return countHole;
    }

    /// <summary>
    /// Moves a cell's data to another cell: copies the value and every flag, creates the matching
    /// object at the destination centre, and destroys the source object. The source data remains
    /// until ResetItemInfo, which both callers run next.
    /// </summary>
    private void NewItemInfo(int src_i, int src_j, int des_i, int des_j) {
        int val = itemInfo[src_i, src_j].itemVal;
        itemInfo[des_i, des_j].itemVal = val;
        itemInfo[des_i, des_j].byWeapon = itemInfo[src_i, src_j].byWeapon;
        itemInfo[des_i, des_j].pro_x = itemInfo[src_i, src_j].pro_x;
        itemInfo[des_i, des_j].pro_x_ready = itemInfo[src_i, src_j].pro_x_ready;
        itemInfo[des_i, des_j].pro_y = itemInfo[src_i, src_j].pro_y;
        itemInfo[des_i, des_j].pro_y_ready = itemInfo[src_i, src_j].pro_y_ready;
        itemInfo[des_i, des_j].pro_bomb = itemInfo[src_i, src_j].pro_bomb;
        itemInfo[des_i, des_j].pro_wrapped = itemInfo[src_i, src_j].pro_wrapped;
        itemInfo[des_i, des_j].pro_wrapped_ready = itemInfo[src_i, src_j].pro_wrapped_ready;
        itemInfo[des_i, des_j].pro_unWrapped = itemInfo[src_i, src_j].pro_unWrapped;
        itemInfo[des_i, des_j].pro_special5_ready = itemInfo[src_i, src_j].pro_special5_ready;
        itemInfo[des_i, des_j].pro_special5 = itemInfo[src_i, src_j].pro_special5;
        itemInfo[des_i, des_j].itemInst = InstRightItem(val, des_i, des_j);

        Destroy(itemInfo[src_i, src_j].itemInst);

    }

    /// <summary>
    /// The val_i_j format that Update splits on '_'.
    /// </summary>
    private string GetItemName(int val, int i, int j) {
        return val.ToString() + "_" + i.ToString() + "_" + j.ToString();
    }

    /// <summary>
    /// Marks a cell empty and clears its flags. It does not destroy the object, so callers either
    /// destroy it first or keep a reference for a tween.
    /// </summary>
    private void ResetItemInfo(int i, int j) {
        itemInfo[i, j].itemInst = null;
        itemInfo[i, j].itemVal = Common.CELL_EMPTY;
        itemInfo[i, j].byWeapon = 0;
        itemInfo[i, j].pro_x = false;
        itemInfo[i, j].pro_x_ready = false;
        itemInfo[i, j].pro_y = false;
        itemInfo[i, j].pro_y_ready = false;
        itemInfo[i, j].pro_bomb = false;
        itemInfo[i, j].pro_wrapped = false;
        itemInfo[i, j].pro_wrapped_ready = false;
        itemInfo[i, j].pro_unWrapped = false;
        itemInfo[i, j].pro_special5_ready = false;
        itemInfo[i, j].pro_special5 = false;
    }

    /// <summary>
    /// Returns the first block cell strictly between rows sI and eI in column sJ, scanning
    /// downward, or -1 when the path is clear.
    /// </summary>
    private int GetBlockIndex(int sI, int sJ, int eI, int eJ) {
        int blockIndex = -1;
        for (int i = sI + 1; i < eI; i++) {
            if (IsBlockCell(i, sJ)) {
                blockIndex = i;
                break;
            }
        }
        return blockIndex;
    }

    /// <summary>
    /// Cells that can be swapped or can fall: a colour, a special item or a collect tile, provided
    /// no lock sits on top. Static items, tile-under cells, holes and empty cells are not active.
    /// </summary>
    private bool IsActiveItem(int i, int j) {
        bool normalItem = itemInfo[i, j].itemVal >= 0 && itemInfo[i, j].itemVal < itemLimit;
        bool special5Item = itemInfo[i, j].itemVal == Common.ITEM_SPECIAL_VAL;
        bool activeItem = !OnTopLock(i, j);
        bool isCollectTile = (itemInfo[i, j].itemVal >= Common.ITEM_TILE_COLLECT &&
                              itemInfo[i, j].itemVal < Common.ITEM_TILE_COLLECT + Common.ITEM_RANGE);
        return (normalItem || special5Item || isCollectTile) && activeItem;
    }

    /// <summary>
    /// Recursive fall planner for one column, working upward from holeIndex. Each call finds the
    /// lowest empty cell at or above holeIndex and fills it with the nearest movable item above it
    /// or with a new item spawned above the board. It writes the result into itemInfo and adds a
    /// start/end entry for Fall. A moved item empties its old cell, which the next call fills in
    /// turn.
    /// </summary>
    private void FallFilter(List<ITEM_FALL_INFO> lst, int holeIndex, int _colIndex, int count) {
        int tempHoleI = holeIndex;
        for (; tempHoleI >= 0; tempHoleI--) {
            if (itemInfo[tempHoleI, _colIndex].itemVal == Common.CELL_EMPTY) {
                break;
            }
        }

        // If no empty cell is left at or above holeIndex, the recursion stops.
        if (tempHoleI >= 0) {
            holeIndex = tempHoleI - 1;
            int fallFromIndex = tempHoleI - 1;
            ITEM_FALL_INFO iInfo = new ITEM_FALL_INFO();
            INDEXES startIndex, endIndex;
            int possFallItem = FindPossibleFallItem(fallFromIndex, _colIndex);
            // FindPossibleFallItem returns any cell with a value of 0 or more, which includes
            // static and tile-under cells. Those are not active, so they only move the scan past
            // this hole, and the hole stays empty.
            if (possFallItem >= 0) {
                if (IsActiveItem(possFallItem, _colIndex)) {
                    // A block between the item and the hole stops the item on the cell just above
                    // the block. For example, an item at row 1, a block at row 4 and a hole at row
                    // 6 give an end row of 3.
                    int blockIndex = GetBlockIndex(possFallItem, _colIndex, tempHoleI, _colIndex);
                    if (blockIndex == -1) {
                        endIndex = new INDEXES(tempHoleI, _colIndex);
                    }
                    else {
                        tempHoleI = blockIndex - 1;
                        endIndex = new INDEXES(tempHoleI, _colIndex);
                        holeIndex = tempHoleI - 1;
                    }
                    startIndex = new INDEXES(possFallItem, _colIndex);
                    // When the block lies directly below the item, start equals end and nothing is
                    // moved or listed.
                    if (startIndex.i < endIndex.i) {
                        NewItemInfo(possFallItem, _colIndex, tempHoleI, _colIndex);
                        ResetItemInfo(possFallItem, _colIndex);
                        iInfo.startPos = startIndex;
                        iInfo.endPos = endIndex;
                        lst.Add(iInfo);
                    }
                    FallFilter(lst, holeIndex, _colIndex, count);
                }
                else {
                    FallFilter(lst, holeIndex, _colIndex, count);
                }
            }
            else {
                // With nothing above that can fall, a new item is spawned if the column's top cell
                // is a spawn position. Otherwise the hole is left for the diagonal pass to fill.
                int topIndex = TopColIndex(_colIndex);
                if (topIndex > -1 && IsSpawnPos(topIndex, _colIndex)) {
                    int blockIndex = GetBlockIndex(topIndex, _colIndex, tempHoleI, _colIndex);
                    if (blockIndex == -1) {
                        endIndex = new INDEXES(tempHoleI, _colIndex);
                    }
                    else {
                        tempHoleI = blockIndex - 1;
                        endIndex = new INDEXES(tempHoleI, _colIndex);
                        holeIndex = tempHoleI - 1;
                    }
                    count++;
                    // Spawn start rows are -1, -2 and so on, and Fall times a move as (end -
                    // start) * TIME_FALL. A first spawn landing on row 3 therefore takes 4 *
                    // TIME_FALL.
                    startIndex = new INDEXES(-count, _colIndex);
                    // random color
                    bool isNormalItem = true;
                    // Random-collect mode: once bRndCollect is armed, the second item spawned
                    // becomes the next unfinished collect tile. The mode then disarms until
                    // SameTask rearms it after a tile is collected. If every tile goal is done, a
                    // plain item is spawned instead.
                    if (fallOption == Common.ITEM_COLLECT_RND && bRndCollect) {
                        rndCollectCount++;
                        if (rndCollectCount == 2) {
                            bRndCollect = false;
                            int nextVal = FindNextCollectVal();
                            if (nextVal > -1) {
                                isNormalItem = false;
                                GameObject instObj = InstGO(GetRightGO(nextVal),
                                                        UpPos(count, 0, _colIndex),
                                                        gDesignWidth,
                                                        GetItemName(nextVal, tempHoleI, _colIndex),
                                                        Common.ITEM_ZORDER);
                                itemInfo[tempHoleI, _colIndex] = new ITEM_INFO(instObj, tempHoleI, _colIndex, nextVal);
                            }
                            else {
                                isNormalItem = true;
                            }
                        }
                        else {
                            isNormalItem = true;
                        }
                    }

                    if (isNormalItem) {
                        int val = Common.RndInt(0, itemLimit);
                        GameObject instObj = InstGO(items[val].normalItem,
                                                        UpPos(count, 0, _colIndex),
                                                        gDesignWidth,
                                                        GetItemName(val, tempHoleI, _colIndex),
                                                        Common.ITEM_ZORDER);
                        itemInfo[tempHoleI, _colIndex] = new ITEM_INFO(instObj, tempHoleI, _colIndex, val);
                    }

                    iInfo.startPos = startIndex;
                    iInfo.endPos = endIndex;
                    lst.Add(iInfo);
                    FallFilter(lst, holeIndex, _colIndex, count);
                }
            }
        }
    }

    /// <summary>
    /// Returns the first collect-tile goal, in list order, that GameFace has not marked done, or
    /// -1.
    /// </summary>
    private int FindNextCollectVal() {
        int result = -1;
        for (int i = 0; i < itemCollectLst.Count; i++) {
            int val = itemCollectLst[i].itemIndex;
            if (val >= Common.ITEM_TILE_COLLECT && val < Common.ITEM_TILE_COLLECT + Common.ITEM_RANGE) {
                if (!GameFace.Inst.GetItemTaskState(val)) {
                    result = val;
                    break;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Starts FallFilter at the column's lowest playable cell, so holes are filled from the bottom
    /// up.
    /// </summary>
    private List<ITEM_FALL_INFO> GetFallList(int _colIndex) {
        List<ITEM_FALL_INFO> itemFallLst = new List<ITEM_FALL_INFO>();
        int bottomIndex = BottomColIndex(_colIndex);
        FallFilter(itemFallLst, bottomIndex, _colIndex, 0);
        return itemFallLst;
    }

    /// <summary>
    /// Returns the position upVal item widths above the cell, measured in screen pixels. FallFilter
    /// passes row 0, so count 2 places a spawn two item widths above the top row.
    /// </summary>
    private Vector2 UpPos(int upVal, int i, int j) {
        Vector2 pos = Camera.main.WorldToScreenPoint(gPosArr[i, j]);
        pos.y += gDesignWidth * upVal;
        pos = Camera.main.ScreenToWorldPoint(pos);
        return pos;
    }

    /// <summary>
    /// Returns the first row from the top that is not a layout hole, or -1 for a column made only
    /// of holes.
    /// </summary>
    private int TopColIndex(int _colIndex) {
        int topIndex;
        int i = 0;
        while (i < gNumRow) {
            if (itemInfo[i, _colIndex].itemVal == Common.CELL_DEFAULT_HOLE) {
                i++;
            }
            else {
                break;
            }
        }
        if (i >= gNumRow) {
            topIndex = -1;
        }
        else {
            topIndex = i;
        }
        return topIndex;
    }

    /// <summary>
    /// Decides whether new items can enter a column at row i. Row 0 always can. A lower top cell
    /// can spawn only when neither diagonal cell in the row above is on the board; if one is, items
    /// reach the column by sliding in the diagonal pass. For example, a top cell at row 2 of column
    /// 4 cannot spawn when layout cell (1, 3) or (1, 5) is positive.
    /// </summary>
    private bool IsSpawnPos(int i, int j) {
        bool result = false;
        if (i == 0) {
            result = true;
        }
        else {
            // if any active cells or block cell above
            for (; i < gNumRow; i++) {
                // Reads the layout rather than the live state. i is at least 1 here, so i - 1 is a
                // valid row.
                if (gIArr[i, j] > 0) {
                    break;
                }
            }
            if (i == gNumRow) {
                result = false;
            }
            else {
                int leftEdge = j - 1;
                int rightEdge = j + 1;
                bool leftDiagOnBoard = false;
                bool rightDiagOnBoard = false;
                if (leftEdge >= 0) {
                    leftDiagOnBoard = gIArr[i - 1, leftEdge] > 0;
                }
                if (rightEdge < gNumCol) {
                    rightDiagOnBoard = gIArr[i - 1, rightEdge] > 0;
                }
                if (leftDiagOnBoard || rightDiagOnBoard) {
                    result = false;
                }
                else {
                    result = true;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Returns the lowest row that is not a layout hole, or -1. FallFilter started at -1 finds no
    /// empty cell and does nothing.
    /// </summary>
    private int BottomColIndex(int _colIndex) {
        int bottomIndex = gNumRow - 1;
        while (bottomIndex >= 0) {
            if (itemInfo[bottomIndex, _colIndex].itemVal == Common.CELL_DEFAULT_HOLE) {
                bottomIndex--;
            }
            else {
                break;
            }
        }
        return bottomIndex;
    }

    /// <summary>
    /// Scans upward from _indexStart for the first cell with a value of 0 or more. It returns -1
    /// when _indexStart is negative or no such cell exists.
    /// </summary>
    private int FindPossibleFallItem(int _indexStart, int _colIndex) {
        int posItemIndex = -1;

        if (_indexStart >= 0) {
            for (int i = _indexStart; i >= 0; i--) {
                if (itemInfo[i, _colIndex].itemVal >= 0) {
                    posItemIndex = i;
                    break;
                }
            }
        }
        else {
            posItemIndex = -1;
        }
        return posItemIndex;

    }

    /// <summary>
    /// Animates a column's planned moves, each lasting one TIME_FALL per row travelled, so three
    /// rows take 3 * TIME_FALL. For the last column, the tween of the last listed entry starts the
    /// diagonal pass or ends a straight fall. tempI copies the loop index because a C# for variable
    /// is shared by every closure created in the loop.
    /// </summary>
    private void Fall(List<ITEM_FALL_INFO> lst, bool lastCol = false) {
        for (int i = 0; i < lst.Count; i++) {
            float t = (lst[i].endPos.i - lst[i].startPos.i) * (Common.TIME_FALL);
            int movedI = lst[i].endPos.i;
            int movedJ = lst[i].endPos.j;
            int tempI = i;

            itemInfo[movedI, movedJ].itemInst.transform.DOMove(
                    gPosArr[movedI, movedJ],
                    t, false
                ).OnComplete(
                    delegate () {
                        if (!isStraight) {
                            if (lastCol) {
                                if (tempI >= lst.Count - 1) {
                                    StartCoroutine(ZicZacFall(Common.TIME_FALL, 0));
                                }
                            }
                        }
                        else {
                            if (lastCol) {
                                if (tempI >= lst.Count - 1) {
                                    StraightFallDone();
                                }
                            }
                        }

                    }
                ).SetEase(Ease.OutBack);

        }
    }

    /// <summary>
    /// Waits one fall step, then starts the diagonal pass at the given column.
    /// </summary>
    private IEnumerator ZicZacFall(float waitTime, int _colIndex) {
        yield return new WaitForSeconds(waitTime);
        ZicZacCol(_colIndex);
    }

    /// <summary>
    /// Slides one item diagonally. When it lands, the source column has a new hole, so
    /// InstFallDetect refills that column before the pass moves on; if there is no hole, the pass
    /// continues at the next column. zzFall counts slides and is reset in FallDone.
    /// </summary>
    private void ItemMove(int startI, int startJ, int endI, int endJ) {
        int _colIndex = startJ;
        NewItemInfo(startI, startJ, endI, endJ);
        ResetItemInfo(startI, startJ);
        itemInfo[endI, endJ].itemInst.transform.DOMove(
            gPosArr[endI, endJ],
            Common.TIME_FALL, false
        ).OnComplete(
            delegate () {
                zzFall++;
                if (CountColHole(_colIndex) > 0) {
                    StartCoroutine(InstFallDetect(Common.TIME_FALL, _colIndex));
                }
                else {
                    StartCoroutine(NextZicZacCol(Common.TIME_FALL, _colIndex));
                }
            }
        ).SetEase(Ease.OutBack);
    }

    /// <summary>
    /// Plans and animates a refill of the column that just lost an item to a diagonal slide.
    /// </summary>
    private IEnumerator InstFallDetect(float waitTime, int _colIndex) {
        yield return new WaitForSeconds(waitTime);
        List<ITEM_FALL_INFO> itemFallLst = GetFallList(_colIndex);
        InstFall(itemFallLst, _colIndex);
    }

    /// <summary>
    /// Continues the diagonal pass one column to the right, or ends it after the last column.
    /// </summary>
    private IEnumerator NextZicZacCol(float waitTime, int _colIndex) {
        yield return new WaitForSeconds(waitTime);
        if (_colIndex < gNumCol - 1) {
            ZicZacCol(_colIndex + 1);
        }
        else {
            ZicZacDone();
        }
    }

    /// <summary>
    /// Works like Fall, but its completion continues the diagonal pass. An empty plan continues the
    /// pass directly, so it does not wait on a tween that was never started.
    /// </summary>
    private void InstFall(List<ITEM_FALL_INFO> lst, int _colIndex) {
        for (int i = 0; i < lst.Count; i++) {
            float t = (lst[i].endPos.i - lst[i].startPos.i) * (Common.TIME_FALL);
            int movedI = lst[i].endPos.i;
            int movedJ = lst[i].endPos.j;
            int tempI = i;

            itemInfo[movedI, movedJ].itemInst.transform.DOMove(
                    gPosArr[movedI, movedJ],
                    t, false
                ).OnComplete(
                    delegate () {
                        if (tempI >= lst.Count - 1) {
                            StartCoroutine(NextZicZacCol(Common.TIME_FALL, _colIndex));
                        }
                    }
                );
        }
        if (lst.Count == 0) {
            StartCoroutine(NextZicZacCol(Common.TIME_FALL, _colIndex));
        }
    }

    /// <summary>
    /// Diagonal pass over one column, from the bottom up. The lowest active item that has a block
    /// or a colour item below it, and an empty cell down-left or down-right, slides there, left
    /// first. At most one item moves per call. Bottom-row items have no cell below them and do not
    /// slide.
    /// </summary>
    private void ZicZacCol(int _colIndex) {
        bool isAbleToZic = false;
        for (int i = gNumRow - 1; i >= 0; i--) {
            if (IsActiveItem(i, _colIndex)) {
                bool isAble = false;
                int downI = i + 1;
                int leftJ = _colIndex - 1;
                int rightJ = _colIndex + 1;

                if (IsBlockCell(downI, _colIndex) || IsNormalCell(downI, _colIndex)) {
                    if (IsEmptyCell(downI, leftJ)) {
                        lastZZFall = 0;
                        isAble = true;
                        isZicZac = true;
                        isAbleToZic = true;
                        ItemMove(i, _colIndex, downI, leftJ);
                        break;
                    }
                    else if (IsEmptyCell(downI, rightJ)) {
                        lastZZFall = 0;
                        isAble = true;
                        isZicZac = true;
                        isAbleToZic = true;
                        ItemMove(i, _colIndex, downI, rightJ);
                        break;
                    }
                }
            }
        }
        // No slide in this column, so the pass continues to the right or finishes at the last
        // column. A pass that slid anything reruns the full fall. An empty pass runs ScanFallExtra
        // once, and a second empty pass in a row calls FallDone. Trace: ScanFall, empty pass
        // (lastZZFall 0 to 1), ScanFallExtra, another empty pass, FallDone.
        if (!isAbleToZic) {
            if (_colIndex < gNumCol - 1) {
                ZicZacCol(_colIndex + 1);
            }
            else {
                if (isZicZac) {
                    ZicZacDone();
                }
                else {
                    if (lastZZFall == 1) {
                        if (!fallDone) {
                            FallDone();
                        }
                    }
                    else {
                        StartCoroutine(ScanFallExtra(Common.TIME_DELAY));
                        lastZZFall++;
                    }
                }
            }
        }
    }

    private IEnumerator CheckFinish(float waitTime) {
        yield return new WaitForSeconds(waitTime);
        StartCoroutine(CheckFinish2(2f * Common.TIME_DELAY));
    }

    private IEnumerator CheckFinish2(float waitTime) {
        yield return new WaitForSeconds(waitTime);
        if (lastZZFall == zzFall) {
            if (!fallDone) {
                FallDone();
            }
        }
        else {
            checkFinishOnce = false;
            StartCoroutine(CheckFinishLast(3f * Common.TIME_DELAY));
        }
    }

    private IEnumerator CheckFinishLast(float waitTime) {
        yield return new WaitForSeconds(waitTime);
        if (lastZZFall < zzFall && !checkFinishOnce && !fallDone) {
            FallDone();
        }
    }

    /// <summary>
    /// Stripe cells. In the bonus phase, one of them is picked at random and fired per settle.
    /// </summary>
    private List<INDEXES> FindSpecialItems() {
        List<INDEXES> lst = new List<INDEXES>();
        for (int i = 0; i < gNumRow; i++) {
            for (int j = 0; j < gNumCol; j++) {
                if (itemInfo[i, j].pro_x || itemInfo[i, j].pro_y) {
                    lst.Add(new INDEXES(i, j));
                }
            }
        }
        return lst;
    }

    /// <summary>
    /// Takes collect tiles resting on the bottom cell of columns whose bottom row is past the
    /// middle (the cells InstArrowDown marks). It returns whether any were taken, because their
    /// cells must then be refilled.
    /// </summary>
    private bool QueryTileCollect() {
        bool result = false;
        for (int j = 0; j < gNumCol; j++) {
            int i = BottomColIndex(j);
            if (i > gNumRow / 2f) {
                if (itemInfo[i, j].itemVal >= Common.ITEM_TILE_COLLECT && itemInfo[i, j].itemVal < Common.ITEM_TILE_COLLECT + Common.ITEM_RANGE) {
                    result = true;
                    int val = itemInfo[i, j].itemVal;
                    Destroy(itemInfo[i, j].itemInst);
                    ResetItemInfo(i, j);
                    ItemCollect(val, i, j);
                    Common.PlayItemBreak();
                    InstCircleBlur(0, 3f, i, j);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Common step once falling has settled. If RemoveItem has counted removals since CheckForFall
    /// last reset, those still need their fall, so CheckForFall runs again. Otherwise, collected
    /// tiles trigger another fall and rearm random collect, and a quiet board goes on to
    /// CheckMatches.
    /// </summary>
    private void SameTask() {
        if (accumulatingCount > 0) {
            Debug.Log("Still Existed.");
            StartCoroutine(CheckForFall(Common.TIME_TINY_DELAY));
        }
        else {
            if (QueryTileCollect()) {
                if (fallOption == Common.ITEM_COLLECT_RND) {
                    bRndCollect = true;
                }
                StartCoroutine(ScanFall(2f * Common.TIME_DELAY));
                rndCollectCount = 0;
            }
            else {
                StartCoroutine(CheckMatches(3f * Common.TIME_DELAY));
            }
        }
    }

    /// <summary>
    /// End of a straight-mode fall; there are no diagonal counters to reset.
    /// </summary>
    private void StraightFallDone() {
        fallDone = true;
        SameTask();
    }

    /// <summary>
    /// End of a diagonal-mode fall. The slide counters are reset so the next fall starts its
    /// empty-pass count from zero.
    /// </summary>
    private void FallDone() {
        zzFall = 0;
        lastZZFall = 0;
        fallDone = true;
        SameTask();
    }

    private IEnumerator ScanWrongName(float waitTime) {
        yield return new WaitForSeconds(waitTime);
        for (int i = 0; i < gNumRow; i++) {
            for (int j = 0; j < gNumCol; j++) {
                if (itemInfo[i, j].itemInst != null) {
                    string[] strVal = itemInfo[i, j].itemInst.name.Split('_');
                    CheckNameValid(i, j, int.Parse(strVal[1]), int.Parse(strVal[2]));
                }
            }
        }
    }

    private bool RightPos(int i, int j) {
        Vector2 posData = Camera.main.WorldToScreenPoint(gPosArr[i, j]);
        Vector2 posItem = Camera.main.WorldToScreenPoint(itemInfo[i, j].itemInst.transform.position);
        bool xVal = posItem.x > posData.x - (gDesignWidth / 2f) && posItem.x < posData.x + (gDesignWidth / 2f);
        bool yVal = posItem.y > posData.y - (gDesignWidth / 2f) && posItem.y < posData.y + (gDesignWidth / 2f);
        return xVal && yVal;
    }

    private void CheckNameValid(int i, int j, int iItem, int jItem) {
        if (i != iItem || j != jItem) {

            Tweener tempTW = itemInfo[i, j].itemInst.transform.DOScale(
                                new Vector2(1.1f, 1.1f),
                                0.5f
                            );
            tempTW.SetLoops(-1, LoopType.Yoyo);
            Debug.Log(i + "," + j + " - " + iItem + "," + jItem);

            itemInfo[i, j].itemInst.name = GetItemName(itemInfo[i, j].itemVal, i, j);
        }

    }

    /// <summary>
    /// Clears the pass flag and reruns the straight fall, since a slide can open cells that items
    /// above can now drop into.
    /// </summary>
    private void ZicZacDone() {
        isZicZac = false;
        StartCoroutine(ScanFall(Common.TIME_FALL));
    }

    /// <summary>
    /// Returns false off the board, so diagonal targets past an edge are ignored.
    /// </summary>
    private bool IsEmptyCell(int i, int j) {
        bool result = (i >= 0 && i < gNumRow) && (j >= 0 && j < gNumCol);
        if (result) {
            if (itemInfo[i, j].itemVal == Common.CELL_EMPTY) {
                result = true;
            }
            else {
                result = false;
            }
        }
        return result;
    }

    /// <summary>
    /// Tile covers are overlays but not locks; a cell is locked only by an ITEM_LOCK entry.
    /// </summary>
    private bool OnTopLock(int i, int j) {
        bool result = false;
        for (int k = 0; k < extraItemInfo[i, j].itemOnTopLst.Count; k++) {
            GPair gp = extraItemInfo[i, j].itemOnTopLst[k];
            if (gp.val == Common.ITEM_LOCK) {
                result = true;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Cells that stop a straight fall: static items, locked cells, tile-under cells, and layout
    /// holes unless straight mode is on. Cells off the board are not blocks.
    /// </summary>
    private bool IsBlockCell(int i, int j) {
        bool result = (i >= 0 && i < gNumRow) && (j >= 0 && j < gNumCol);
        if (result) {
            bool basicBlock = itemInfo[i, j].itemVal == Common.CELL_DEFAULT_HOLE;
            if (isStraight) {
                basicBlock = false;
            }
            bool blockedByStaticItem = itemInfo[i, j].itemVal >= Common.ITEM_STATIC && itemInfo[i, j].itemVal < Common.ITEM_STATIC + Common.ITEM_RANGE;
            bool blockedByOnTopLock = OnTopLock(i, j);
            bool blockedByTileUnder = itemInfo[i, j].itemVal >= Common.ITEM_TILE_UNDER && itemInfo[i, j].itemVal < Common.ITEM_TILE_UNDER + Common.ITEM_RANGE;
            result = basicBlock || blockedByStaticItem || blockedByOnTopLock || blockedByTileUnder;
        }
        return result;
    }

    /// <summary>
    /// True only for a colour item (0 to itemLimit - 1). A special item does not count, so an item
    /// resting on a special item does not slide diagonally.
    /// </summary>
    private bool IsNormalCell(int i, int j) {

        bool result = (i >= 0 && i < gNumRow) && (j >= 0 && j < gNumCol);
        if (result) {
            bool basicCell = (itemInfo[i, j].itemVal >= 0 && itemInfo[i, j].itemVal < itemLimit);
            if (basicCell) {
                result = true;
            }
            else {
                result = false;
            }
        }
        return result;
    }

    private void AssignCellInfo(ITEM_INFO _itemInfo, int i, int j) {
        itemInfo[i, j].itemInst = _itemInfo.itemInst;
        itemInfo[i, j].itemVal = _itemInfo.itemVal;
        itemInfo[i, j].byWeapon = _itemInfo.byWeapon;
        itemInfo[i, j].pro_x = _itemInfo.pro_x;
        itemInfo[i, j].pro_y = _itemInfo.pro_y;
        itemInfo[i, j].pro_bomb = _itemInfo.pro_bomb;
        itemInfo[i, j].pro_wrapped = _itemInfo.pro_wrapped;
        itemInfo[i, j].pro_unWrapped = _itemInfo.pro_unWrapped;
        itemInfo[i, j].itemInst.name = itemInfo[i, j].itemVal.ToString() + "_" + i.ToString() + "_" + j.ToString();
    }

    /// <summary>
    /// Returns 0 for a horizontal pair, 1 for a vertical pair and -1 otherwise. Runs are classified
    /// by their first two cells.
    /// </summary>
    private int MatchDir(INDEXES index0, INDEXES index1) {
        if (index0.i == index1.i && index0.j != index1.j) {
            return 0;
        }
        else if (index0.i != index1.i && index0.j == index1.j) {
            return 1;
        }
        else {
            return -1;
        }
    }

    private bool IsSameIndex(INDEXES index0, INDEXES index1) {
        if (index0.i == index1.i && index0.j == index1.j) {
            return true;
        }
        else {
            return false;
        }
    }

    /// <summary>
    /// Returns a cell shared by both runs, or (-1, -1) if there is none.
    /// </summary>
    private INDEXES ListIntersection(List<INDEXES> lst0, List<INDEXES> lst1) {
        INDEXES isectIndex = new INDEXES(-1, -1);

        for (int i = 0; i < lst0.Count; i++) {
            for (int j = 0; j < lst1.Count; j++) {
                if (IsSameIndex(lst0[i], lst1[j])) {
                    isectIndex.i = lst0[i].i;
                    isectIndex.j = lst0[i].j;
                    break;
                }
            }
        }
        return isectIndex;
    }

    private void MoveToCenter(List<INDEXES> lst, INDEXES center) {
        int commonDir = MatchDir(lst[0], lst[1]);
        for (int i = 0; i < lst.Count; i++) {
            float tt = Common.TIME_MOVE_TO_CENTER;
            if (commonDir == 0) {
                tt = Common.TIME_MOVE_TO_CENTER * Mathf.Abs(lst[i].i - center.i);
            }
            else {
                tt = Common.TIME_MOVE_TO_CENTER * Mathf.Abs(lst[i].j - center.j);
            }
            itemInfo[lst[i].i, lst[i].j].itemInst.transform.DOMove(
                    gPosArr[center.i, center.j],
                    tt, false
                );
        }
    }

    private bool DoesListContainsIndex(List<INDEXES> lst, INDEXES index) {
        bool isContain = false;
        for (int i = 0; i < lst.Count; i++) {
            if (IsSameIndex(lst[i], index)) {
                isContain = true;
                break;
            }
        }
        return isContain;
    }

    /// <summary>
    /// Removes the first entry equal to index, if there is one.
    /// </summary>
    private void RemoveEleFromList(List<INDEXES> lst, INDEXES index) {
        int removePos = -1;
        for (int i = 0; i < lst.Count; i++) {
            if (IsSameIndex(lst[i], index)) {
                removePos = i;
                break;
            }
        }
        if (removePos > -1) {
            lst.RemoveAt(removePos);
        }
    }

    /// <summary>
    /// Bright (unWrapped) items waiting for their second blast.
    /// </summary>
    private List<INDEXES> CountBomb() {
        List<INDEXES> lst = new List<INDEXES>();
        for (int i = 0; i < gNumRow; i++) {
            for (int j = 0; j < gNumCol; j++) {
                if (itemInfo[i, j].pro_unWrapped) {
                    lst.Add(new INDEXES(i, j));
                }
            }
        }
        return lst;
    }

    /// <summary>
    /// Resolves one cascade step. When there are runs, it scores them, marks where specials are
    /// created and removes every run cell; RemoveItem and CheckForFall then come back here through
    /// the fall. When there are none, it detonates bright items or ends the cascade with bonus
    /// rounds, level end, a hint, a reshuffle or game over.
    /// </summary>
    private IEnumerator CheckMatches(float waitTime) {
        yield return new WaitForSeconds(waitTime);
        List<MATCH_INFO> mLst = GetMatchLst();
        // Adds this step's run count to the cascade total used for the cheer check.
        continuousMatches += mLst.Count;
        if (mLst.Count == 0) {
            ResetSwapIndex();
            List<INDEXES> bombLst = CountBomb();
            // Each bright item blinks through four yoyo loops of TIME_BLINK and is removed when
            // the tween completes. Only the first one plays the sound, and estimatingCount is set
            // to the number of bombs.
            if (bombLst.Count > 0) {
                float val = 1.2f * item_scale;
                for (int i = 0; i < bombLst.Count; i++) {
                    int tempI = bombLst[i].i;
                    int tempJ = bombLst[i].j;
                    int localIndex = i;

                    Tweener tw = itemInfo[tempI, tempJ].itemInst.transform.DOScale(
                                new Vector2(val, val), Common.TIME_BLINK
                            ).OnComplete(
                                delegate () {
                                    if (itemInfo[tempI, tempJ].itemInst != null) {
                                        StartCoroutine(RemoveItem(Common.TIME_TINY_DELAY,
                                                                    tempI, tempJ, 0));
                                    }
                                    if (localIndex == 0) {
                                        StartCoroutine(PlayItemBreak(Common.TIME_TINY_DELAY));
                                    }
                                    if (localIndex >= bombLst.Count - 1) {
                                    }
                                }
                            );
                    tw.SetLoops(4, LoopType.Yoyo);

                }
                estimatingCount = bombLst.Count;
            }
            else {
                if (continuousMatches >= 5 && !gameEnd) {
                    int rndVal = RndInt(0, cheerGOLst.Count);
                    Common.PlayCheer();
                    StartCoroutine(InstAlertText(Common.TIME_TINY_DELAY, cheerGOLst[rndVal]));
                }
                continuousMatches = 0;
                currScore = 0;
                // Bonus phase: each settle fires one random stripe through IgniteEnd. Its removals
                // lead back here, until no stripe is left and FinishLevel runs.
                if (isLast) {

                    List<INDEXES> specialIndexLst = FindSpecialItems();
                    currScore = Common.START_SCORE;
                    if (specialIndexLst.Count > 0) {
                        int rndVal = RndInt(0, specialIndexLst.Count);
                        StartCoroutine(IgniteEnd(2f * Common.TIME_DELAY,
                                    specialIndexLst[rndVal].i,
                                    specialIndexLst[rndVal].j));
                    }
                    else {
                        StartCoroutine(FinishLevel(6f * Common.TIME_DELAY));
                    }
                }
                else {
                    // Goals met with moves left starts the bonus phase; goals met with no moves
                    // left finishes the level.
                    CheckGameDone();
                    if (gameEnd) {
                        if (totalMove > 0) {
                            isLast = true;
                            StartCoroutine(InstAlertText(Common.TIME_DELAY, bonusTimeGO));
                            StartCoroutine(Bonus(1.65f));
                        }
                        else {
                            StartCoroutine(FinishLevel(6f * Common.TIME_DELAY));
                        }
                    }
                    else {
                        if (totalMove > 0) {
                            touchAllowed = true;
                            // A hint is chosen at random among the possible swaps.
                            // isSuggestingSwap keeps a second hint coroutine from starting while
                            // one is running.
                            List<POSSIBLE_SWAP> pwLst = GetPossibleSwapLst();
                            if (pwLst.Count > 0) {
                                int rndVal = RndInt(0, pwLst.Count);
                                currSwapLst = pwLst[rndVal].pwLst;
                                if (!isSuggestingSwap) {
                                    isSuggestingSwap = true;
                                    swapCor = StartCoroutine(
                                        SuggestingSwap(Common.TIME_SUGGESTING_WAIT, currSwapLst)
                                    );
                                }
                            }
                            else {
                                // No swap is left: touch stays off while the banner plays, and
                                // ResetMatrix rerolls the plain items after 1.65 s.
                                touchAllowed = false;
                                Debug.Log("Reset .");
                                Common.PlayAlert();
                                StartCoroutine(InstAlertText(Common.TIME_TINY_DELAY, noMoreSwapGO));
                                StartCoroutine(ResetMatrix(1.65f));
                            }
                        }
                        else {
                            // Out of moves with goals unmet: the game ends, and GameOver opens
                            // after the banner.
                            Common.PlayAlert();
                            StartCoroutine(InstAlertText(Common.TIME_TINY_DELAY, noMoreMoveGO));
                            gameEnd = true;
                            touchAllowed = false;
                            isGameOver = true;
                            StartCoroutine(GameOver(1.65f + 2f * Common.TIME_DELAY));
                        }
                    }
                }
            }
        }
        else {
            // Each cascade step raises the per-item score by START_SCORE. After a plain swap, the
            // first step pays START_SCORE per item and the second pays 2 * START_SCORE.
            currScore += Common.START_SCORE;
            // A row run and a column run that share a cell form an L, T or plus shape. The shared
            // cell becomes wrapped when the two runs hold fewer than 8 cells, and special5 from 8
            // up (for example 5 + 3). The shared cell is dropped from the second run so it is
            // queued once, and both runs are marked done so neither makes another special.
            for (int i = 0; i < mLst.Count; i++) {
                MATCH_INFO mInfo = mLst[i];
                List<INDEXES> listA = mInfo.matchLst;
                int dirA = MatchDir(listA[0], listA[1]);
                for (int j = 0; j < mLst.Count; j++) {
                    if (i != j) {
                        MATCH_INFO intersectInfo = mLst[j];
                        if (!intersectInfo.checkDone && !mInfo.checkDone) {
                            List<INDEXES> listB = intersectInfo.matchLst;
                            int dirB = MatchDir(listB[0], listB[1]);
                            if (dirA != dirB && dirA > -1 && dirB > -1) {
                                INDEXES intersect = ListIntersection(listA, listB);
                                if (intersect.i > -1) {

                                    intersectInfo.checkDone = true;

                                    mInfo.checkDone = true;
                                    int totalCnt = listA.Count + listB.Count;
                                    if (totalCnt >= 8) {
                                        itemInfo[intersect.i, intersect.j].pro_special5_ready = true;
                                    }
                                    else {

                                        itemInfo[intersect.i, intersect.j].pro_wrapped_ready = true;
                                    }
                                    RemoveEleFromList(listB, intersect);
                                }
                            }
                            else if (dirA == -1 || dirB == -1) {
                                Debug.Log("match dir error !");
                            }

                        }
                    }
                }
            }
            // Runs not paired above: ITEM_SPECIAL_5 or more cells make a special5, exactly
            // ITEM_STRIPE cells make a stripe, and other lengths make nothing. The new item goes
            // on a swapped cell if the run contains one, otherwise on the middle cell (index Count
            // / 2, for example 2 of 4).
            for (int i = 0; i < mLst.Count; i++) {
                MATCH_INFO mInfo = mLst[i];
                if (!mInfo.checkDone) {
                    List<INDEXES> lstInfo = mInfo.matchLst;
                    int dir = MatchDir(lstInfo[0], lstInfo[1]);
                    if (lstInfo.Count >= Common.ITEM_SPECIAL_5) {
                        INDEXES swapIndex = new INDEXES(-1, -1);
                        if (DoesListContainsIndex(lstInfo, swapStart)) {
                            swapIndex.i = swapStart.i;
                            swapIndex.j = swapStart.j;
                        }
                        else if (DoesListContainsIndex(lstInfo, swapEnd)) {
                            swapIndex.i = swapEnd.i;
                            swapIndex.j = swapEnd.j;
                        }
                        else {
                            int mIndex = lstInfo.Count / 2;
                            swapIndex.i = lstInfo[mIndex].i;
                            swapIndex.j = lstInfo[mIndex].j;
                        }
                        itemInfo[swapIndex.i, swapIndex.j].pro_special5_ready = true;
                        mInfo.checkDone = true;
                        // RemoveItem's ready branches replace the cell's object. A stripe already
                        // on the chosen cell therefore fires its line here and loses its flag,
                        // instead of disappearing without effect.
                        if (itemInfo[swapIndex.i, swapIndex.j].pro_x) {
                            RemoveARow(swapIndex.i, swapIndex.j);
                            itemInfo[swapIndex.i, swapIndex.j].pro_x = false;
                        }
                        else if (itemInfo[swapIndex.i, swapIndex.j].pro_y) {
                            RemoveACol(swapIndex.i, swapIndex.j);
                            itemInfo[swapIndex.i, swapIndex.j].pro_y = false;
                        }

                    }
                    else if (lstInfo.Count == Common.ITEM_STRIPE) {
                        INDEXES swapIndex = new INDEXES(-1, -1);
                        if (DoesListContainsIndex(lstInfo, swapStart)) {
                            swapIndex.i = swapStart.i;
                            swapIndex.j = swapStart.j;
                        }
                        else if (DoesListContainsIndex(lstInfo, swapEnd)) {
                            swapIndex.i = swapEnd.i;
                            swapIndex.j = swapEnd.j;
                        }
                        else {
                            int mIndex = lstInfo.Count / 2;
                            swapIndex.i = lstInfo[mIndex].i;
                            swapIndex.j = lstInfo[mIndex].j;
                        }

                        // A horizontal run (dir 0) makes a y stripe, and a vertical run makes an x
                        // stripe.
                        if (dir == 0) {
                            itemInfo[swapIndex.i, swapIndex.j].pro_y_ready = true;
                        }
                        else if (dir == 1) {
                            itemInfo[swapIndex.i, swapIndex.j].pro_x_ready = true;
                        }

                        if (itemInfo[swapIndex.i, swapIndex.j].pro_x) {
                            RemoveARow(swapIndex.i, swapIndex.j);
                            itemInfo[swapIndex.i, swapIndex.j].pro_x = false;
                        }
                        else if (itemInfo[swapIndex.i, swapIndex.j].pro_y) {
                            RemoveACol(swapIndex.i, swapIndex.j);
                            itemInfo[swapIndex.i, swapIndex.j].pro_y = false;
                        }


                        mInfo.checkDone = true;
                    }
                }
            }
            ResetSwapIndex();

            int itemCntForEst = 0;
            bool firstHappened = false;
            for (int i = 0; i < mLst.Count; i++) {
                int tempI = i;
                MATCH_INFO mInfo = mLst[i];
                List<INDEXES> lstInfo = mInfo.matchLst;
                for (int j = 0; j < lstInfo.Count; j++) {
                    int tempI0 = lstInfo[j].i;
                    int tempJ0 = lstInfo[j].j;
                    int tempJ = j;
                    if (itemInfo[tempI0, tempJ0].itemInst != null) {

                        StartCoroutine(RemoveItem(Common.TIME_TINY_DELAY,
                                        tempI0, tempJ0, 0));
                    }
                    // One break sound per call, played when a run's third cell is queued.
                    if (j == 2 && !firstHappened) {
                        firstHappened = true;
                        StartCoroutine(PlayItemBreak(Common.TIME_TINY_DELAY));
                    }
                    itemCntForEst++;
                    if (tempI == mLst.Count - 1 && tempJ == lstInfo.Count - 1) {
                    }
                }
            }
            // Set after the loop. Each RemoveItem waits TIME_TINY_DELAY before counting, so the
            // estimate is in place before any comparison. It counts every run cell, including
            // cells with no object.
            estimatingCount = itemCntForEst;
        }
    }

    private void Tut0() {
    }

    /// <summary>
    /// Finds maximal runs of three or more of one colour, rows first and then columns, each as its
    /// own list. Crossing runs share a cell and are paired later in CheckMatches.
    /// </summary>
    private List<MATCH_INFO> GetMatchLst() {
        List<MATCH_INFO> mLst = new List<MATCH_INFO>();
        for (int i = 0; i < gNumRow; i++) {
            int j = 0;
            while (j < gNumCol - 1) {
                int cnt = 0;
                int lastJ = j;
                // j jumps to the first cell that breaks the run, or past the end. For example, row
                // [2, 2, 2, 5] gives cnt 2 with j moving from 0 to 3, run cells 0 to 2, and the
                // scan resumes at 3.
                for (int k = j + 1; k < gNumCol; k++) {
                    if (itemInfo[i, j].itemVal == (itemInfo[i, k].itemVal) && itemInfo[i, j].itemVal >= 0 && itemInfo[i, j].itemVal < itemLimit) {
                        cnt++;
                        j = k;
                        if (k == gNumCol - 1) {
                            j = k + 1;
                        }
                    }
                    else {
                        j = k;
                        break;
                    }
                }
                // cnt counts matches after the first cell, so 2 means three in a row.
                if (cnt >= 2) {
                    List<INDEXES> lst = new List<INDEXES>();
                    for (int m = lastJ; m < j; m++) {
                        lst.Add(new INDEXES(i, m));
                    }
                    MATCH_INFO mInfo = new MATCH_INFO(lst, false);
                    mLst.Add(mInfo);
                }
            }
        }
        // Same scan down each column; here j is the row index and i is the column.
        for (int i = 0; i < gNumCol; i++) {
            int j = 0;
            while (j < gNumRow - 1) {
                int cnt = 0;
                int lastJ = j;
                for (int k = j + 1; k < gNumRow; k++) {
                    if (itemInfo[j, i].itemVal == (itemInfo[k, i].itemVal) && itemInfo[j, i].itemVal >= 0 && itemInfo[k, i].itemVal < itemLimit) {
                        cnt++;
                        j = k;
                        if (k == gNumRow - 1) {
                            j = k + 1;
                        }
                    }
                    else {
                        j = k;
                        break;
                    }
                }
                if (cnt >= 2) {
                    List<INDEXES> lst = new List<INDEXES>();
                    for (int m = lastJ; m < j; m++) {
                        lst.Add(new INDEXES(m, i));
                    }
                    MATCH_INFO mInfo = new MATCH_INFO(lst, false);
                    mLst.Add(mInfo);
                }
            }
        }
        return mLst;
    }

    /// <summary>
    /// Shows the floating score and adds currScore to the total. The text rises gDesignWidth / PPU
    /// world units, which is one item width on screen, because Awake's camera size maps PPU pixels
    /// to one unit.
    /// </summary>
    private void InstScore(int i, int j) {
        GameObject scoreInst = InstGO(scoreGO, gPosArr[i, j], gDesignWidth, "score_" + i.ToString() + "_" + j.ToString(),
                                    Common.ITEM_ZORDER + 2);
        TextMeshPro scoreTxt = scoreInst.GetComponentInChildren<TextMeshPro>();
        scoreTxt.sortingOrder = Common.ITEM_ZORDER + 2;
        scoreTxt.text = currScore.ToString();

        Vector2 desPos = scoreInst.transform.position;
        desPos.y += gDesignWidth / Common.PPU;
        scoreInst.transform.DOMove(
            desPos,
            Common.TIME_SCORE_UP, false
        ).OnComplete(
            delegate () {
                Destroy(scoreInst);
            }
        );

        totalScore += currScore;
        GameFace.Inst.UpdTxtScore(totalScore);

        // GetCurrStarLevel reports the highest level reached, and starLevelReach makes sure each
        // level is announced only once.
        int curLv = GetCurrStarLevel();
        if (curLv >= 0 && !starLevelReach[curLv]) {
            GameFace.Inst.StarLevel(curLv);
            starLevelReach[curLv] = true;
        }
    }

    /// <summary>
    /// Checks thresholds from the top down and returns -1 below the first; starScoreLst needs at
    /// least three entries.
    /// </summary>
    private int GetCurrStarLevel() {
        if (totalScore >= starScoreLst[2]) {
            return 2;
        }
        else if (totalScore >= starScoreLst[1]) {
            return 1;
        }
        else if (totalScore >= starScoreLst[0]) {
            return 0;
        }
        else {
            return -1;
        }
    }



    /// <summary>
    /// Particles for the cover of a tile-under cell, found at the same offset in the
    /// ITEM_TILE_ON_TOP range.
    /// </summary>
    private void BreakTop(int val, int i, int j) {
        RndParticles(Common.ITEM_TILE_ON_TOP + val - Common.ITEM_TILE_UNDER, i, j);
    }

    /// <summary>
    /// Strips the top background layer, the last entry in itemBgLst. It counts the layer toward the
    /// goals unless the game has ended and scatters its particles. A cell with three layers takes
    /// three hits to clear.
    /// </summary>
    private void BreakBkg(int val, int i, int j) {
        int cnt = extraItemInfo[i, j].itemBgLst.Count;
        if (cnt > 0 && extraItemInfo[i, j].itemBgLst[cnt - 1] != null) {
            GPair gp = extraItemInfo[i, j].itemBgLst[cnt - 1];
            extraItemInfo[i, j].itemBgLst.RemoveAt(cnt - 1);
            Destroy(gp._go);
            if (!gameEnd) {
                ItemCollect(gp.val, i, j);
            }
            RndParticles(gp.val, i, j);
        }
    }

    /// <summary>
    /// Picks the particle list for the broken value; a value with no list leaves it empty and
    /// nothing spawns. Each sprite starts 0.02 s after the previous one, with a size factor of 0.4
    /// to 0.7 plus up to 0.09 item widths, and a per-step time of 0.1 to 0.2 s plus the same
    /// offset.
    /// </summary>
    private void RndParticles(int val, int i, int j) {
        List<GameObject> revLst = new List<GameObject>();
        if (val == Common.ITEM_BG_BLUR) {
            revLst = blurParLst;
        }
        else if (val == 40) {
            revLst = par40Lst;
        }
        else if (val == 41) {
            revLst = par41Lst;
        }
        else if (val == 42) {
            revLst = par42Lst;
        }
        else if (val == Common.ITEM_LOCK) {
            revLst = par50Lst;
        }
        else if (val == 60) {
            revLst = par60Lst;
        }
        else if (val == 61) {
            revLst = par61Lst;
        }
        else if (val == 62) {
            revLst = par62Lst;
        }
        else if (val == 70) {
            revLst = par70Lst;
        }
        else if (val == 71) {
            revLst = par71Lst;
        }
        else if (val == 72) {
            revLst = par72Lst;
        }

        if (revLst.Count > 0) {
            float tempTime = 0.02f;
            for (int k = 0; k < revLst.Count; k++) {
                float tempDW = RndInt(4, 8) / 10f;
                float tempTT = RndInt(1, 3) / 10f;
                float tempOffset = RndInt(0, 10) / 100f;
                // Values 70 and 71 use sprites scaled down to 70%.
                if (val == 70 || val == 71) {
                    tempDW = tempDW * 0.7f;
                }
                StartCoroutine(InstParticle(tempTime, revLst[k], gPosArr[i, j],
                        (tempDW + tempOffset) * gDesignWidth, tempTT + tempOffset));
                tempTime += 0.02f;
            }
        }
    }

    /// <summary>
    /// Throws one particle sprite up to four item widths left or right and 2 to 14 item widths down
    /// in a single hop lasting n * time. The shrink to 0.2, four turns and fade to 0.1 are set over
    /// twice that time, so they are cut off part way when the jump ends and the sprite is
    /// destroyed.
    /// </summary>
    private IEnumerator InstParticle(float waitTime, GameObject _go,
                                        Vector2 pos, float _designWidth,
                                        float time) {
        yield return new WaitForSeconds(waitTime);
        GameObject inst = InstGO(_go, pos, _designWidth, "particle",
                                    Common.ITEM_ZORDER + 1);
        float realScale = _designWidth / (_go.GetComponent<SpriteRenderer>().bounds.size.x * Common.PPU);
        float x = RndInt(-4, 5) * gDesignWidth / Common.PPU;
        int n = RndInt(2, 15);
        float y = n * gDesignWidth / Common.PPU;
        float totalTime = n * time;
        Vector2 nPos = new Vector2(pos.x + x, pos.y - y);
        inst.transform.DOJump(nPos, 1f, 1, totalTime).OnComplete(
            delegate () {
                Destroy(inst);
            }
        );
        inst.transform.DOScale(new Vector2(0.2f * realScale, 0.2f * realScale), 2f * totalTime);
        inst.transform.DOLocalRotate(new Vector3(0f, 0f, 360f * 4), 2f * totalTime, RotateMode.LocalAxisAdd);
        inst.transform.GetComponent<SpriteRenderer>().DOFade(
            0.1f,
            2f * totalTime
        );
    }

    /// <summary>
    /// Removes or transforms the item at (i, j) and counts the call. Ready flags turn the item into
    /// its new special and keep it. A stripe clears its line, and special5 disappears. A wrapped
    /// item turns bright and stays; a bright one blasts 3x3. Otherwise an overlay absorbs the hit,
    /// or the item goes unless it is a collect tile. typeOfRev: 0 matches and combos (the only type
    /// that damages adjacent statics), 1 row, 2 column, 3 adjacent, 4 blast, 10 special.
    /// </summary>
    private IEnumerator RemoveItem(float waitTime, int i, int j, int typeOfRev) {
        yield return new WaitForSeconds(waitTime);
        // Counted before anything else, even for an empty cell, so estimates count calls rather
        // than items.
        accumulatingCount++;
        int val = itemInfo[i, j].itemVal;
        if (val >= 0) {
            if (itemInfo[i, j].pro_wrapped_ready) {
                itemInfo[i, j].itemInst.transform.DOScale(0.1f * item_scale, Common.TIME_CIRCLE_SCALE).OnComplete(
                        delegate () {
                            Destroy(itemInfo[i, j].itemInst);
                            itemInfo[i, j].itemInst = InstGO(items[val].wrappedItem,
                                                        gPosArr[i, j],
                                                        gDesignWidth,
                                                        GetItemName(val, i, j),
                                                        Common.ITEM_ZORDER);
                            itemInfo[i, j].pro_wrapped_ready = false;
                            itemInfo[i, j].pro_wrapped = true;
                        }
                    );
                InstCircleBlur(1, 3f, i, j);
            }
            else if (itemInfo[i, j].pro_x_ready) {
                itemInfo[i, j].itemInst.transform.DOScale(0.1f * item_scale, Common.TIME_CIRCLE_SCALE).OnComplete(
                        delegate () {
                            Destroy(itemInfo[i, j].itemInst);
                            itemInfo[i, j].itemInst = InstGO(items[val].xItem,
                                                                gPosArr[i, j],
                                                                gDesignWidth,
                                                                GetItemName(val, i, j),
                                                                Common.ITEM_ZORDER);
                            itemInfo[i, j].pro_x_ready = false;
                            itemInfo[i, j].pro_x = true;
                        }
                    );
                InstCircleBlur(1, 3f, i, j);
            }
            else if (itemInfo[i, j].pro_y_ready) {
                itemInfo[i, j].itemInst.transform.DOScale(0.1f * item_scale, Common.TIME_CIRCLE_SCALE).OnComplete(
                        delegate () {
                            Destroy(itemInfo[i, j].itemInst);
                            itemInfo[i, j].itemInst = InstGO(items[val].yItem,
                                                                gPosArr[i, j],
                                                                gDesignWidth,
                                                                GetItemName(val, i, j),
                                                                Common.ITEM_ZORDER);
                            itemInfo[i, j].pro_y_ready = false;
                            itemInfo[i, j].pro_y = true;
                        }
                    );
                InstCircleBlur(1, 3f, i, j);
            }
            else if (itemInfo[i, j].pro_x) {
                GameObject tempX = itemInfo[i, j].itemInst;
                // The cell is emptied at once and the object kept in tempX. Other code then sees
                // the cell as empty, while the tween can still destroy the object.
                ResetItemInfo(i, j);
                tempX.transform.DOScale(0.1f * item_scale, Common.TIME_CIRCLE_SCALE).OnComplete(
                        delegate () {
                            Destroy(tempX);
                        }
                    );
                RemoveARow(i, j);
                InstCircleBlur(1, 3f, i, j);
                Common.PlayItemBreak();
            }
            else if (itemInfo[i, j].pro_y) {
                GameObject tempY = itemInfo[i, j].itemInst;
                ResetItemInfo(i, j);
                tempY.transform.DOScale(0.1f * item_scale, Common.TIME_CIRCLE_SCALE).OnComplete(
                        delegate () {
                            Destroy(tempY);
                        }
                    );
                RemoveACol(i, j);
                InstCircleBlur(1, 3f, i, j);
                Common.PlayItemBreak();
            }
            else if (itemInfo[i, j].pro_special5_ready) {
                itemInfo[i, j].itemInst.transform.DOScale(0.1f * item_scale, Common.TIME_CIRCLE_SCALE).OnComplete(
                        delegate () {
                            Destroy(itemInfo[i, j].itemInst);
                            itemInfo[i, j].itemInst = InstGO(special5Item,
                                                                gPosArr[i, j],
                                                                gDesignWidth,
                                                                GetItemName(Common.ITEM_SPECIAL_VAL, i, j),
                                                                Common.ITEM_ZORDER);
                            itemInfo[i, j].itemVal = Common.ITEM_SPECIAL_VAL;
                            itemInfo[i, j].pro_special5_ready = false;
                            itemInfo[i, j].pro_special5 = true;
                        }
                    );
                InstCircleBlur(1, 4f, i, j);
            }
            else if (itemInfo[i, j].pro_special5) {
                // The cell is emptied only when the shrink ends. Then the burst appears on the
                // partner cell that DoScaleForSpecialItem recorded.
                itemInfo[i, j].itemInst.transform.DOScale(0.1f * item_scale, Common.TIME_CIRCLE_SCALE).OnComplete(
                        delegate () {
                            Destroy(itemInfo[i, j].itemInst);
                            ResetItemInfo(i, j);
                            if (specialIndex.i > -1) {
                                InstCircleBlur(1, 4f, specialIndex.i, specialIndex.j);
                                specialIndex.i = -1;
                                specialIndex.j = -1;
                            }
                        }
                    );
                InstCircleBlur(0, 1f, i, j);
            }
            else if (itemInfo[i, j].pro_wrapped) {
                // First hit on a wrapped item: it becomes the bright variant and stays on the
                // board. CheckMatches blasts bright items once no runs remain.
                itemInfo[i, j].itemInst.transform.DOScale(0.1f * item_scale, Common.TIME_CIRCLE_SCALE).OnComplete(
                            delegate () {
                                Destroy(itemInfo[i, j].itemInst);
                                itemInfo[i, j].pro_wrapped = false;
                                itemInfo[i, j].itemInst = InstGO(items[val].brightItem,
                                                                    gPosArr[i, j],
                                                                    gDesignWidth,
                                                                    GetItemName(val, i, j),
                                                                    Common.ITEM_ZORDER);
                                itemInfo[i, j].pro_unWrapped = true;
                            }
                        );
                InstCircleBlur(1, 3f, i, j);
            }
            else if (itemInfo[i, j].pro_unWrapped) {
                GameObject temp = itemInfo[i, j].itemInst;
                ResetItemInfo(i, j);
                temp.transform.DOScale(0.1f * item_scale, Common.TIME_CIRCLE_SCALE).OnComplete(
                        delegate () {
                            Destroy(temp);
                        }
                    );
                RemoveNeighbors(i, j);
                InstCircleBlur(1, 4f, i, j);
            }
            else {
                // An overlay absorbs the hit: the top overlay is removed and the item stays. val
                // switches to the overlay's value, so goals and particles count the overlay rather
                // than the item.
                if (extraItemInfo[i, j].itemOnTopLst.Count > 0) {
                    if (typeOfRev == 3) {
                        Debug.Log("remove ontop.");
                    }
                    int cnt = extraItemInfo[i, j].itemOnTopLst.Count - 1;
                    GPair gPair = extraItemInfo[i, j].itemOnTopLst[cnt];
                    extraItemInfo[i, j].itemOnTopLst.RemoveAt(cnt);
                    Destroy(gPair._go);
                    if (val >= Common.ITEM_TILE_UNDER && val < Common.ITEM_TILE_UNDER + Common.ITEM_RANGE) {
                        BreakTop(val, i, j);
                    }
                    val = gPair.val;
                    if (!gameEnd) {
                        ItemCollect(val, i, j);
                    }
                }
                else {
                    // A collect tile is left in place here; QueryTileCollect takes it when it
                    // reaches a bottom exit cell.
                    if (!(val >= Common.ITEM_TILE_COLLECT && val < Common.ITEM_TILE_COLLECT + Common.ITEM_RANGE)) {
                        // Plain item: shrink it, then destroy it, empty the cell, count it for
                        // goals and show the score. The cell stays occupied until the tween ends.
                        itemInfo[i, j].itemInst.transform.DOScale(0.1f * item_scale, Common.TIME_CIRCLE_SCALE).OnComplete(
                                delegate () {
                                    Destroy(itemInfo[i, j].itemInst);
                                    ResetItemInfo(i, j);

                                    if (!gameEnd) {
                                        ItemCollect(val, i, j);
                                    }
                                    InstScore(i, j);
                                }
                            );
                        InstCircleBlur(1, 1.1f, i, j);
                    }
                }

                RndParticles(val, i, j);
            }

            // For colour values the background layer under the item breaks. Direct hits (typeOfRev
            // 0) also damage neighbouring static and tile-under cells.
            if (val >= 0 && val < itemLimit) {
                BreakBkg(val, i, j);
                if (typeOfRev == 0) {
                    RemoveAdjItem(i, j);
                }
            }

            if (val >= Common.ITEM_TILE_COLLECT && val < Common.ITEM_TILE_COLLECT + Common.ITEM_RANGE) {

            }
        }
        // When the count reaches the estimate, the fall check is scheduled after the shrink time
        // plus a spread of half the estimate, capped at MAX_COL. An estimate of 4 waits
        // TIME_CIRCLE_SCALE + 2 * TIME_TINY_DELAY + TIME_DELAY; an estimate of 30 uses 9 instead
        // of 15.
        if (accumulatingCount == estimatingCount) {
            float kFall = estimatingCount * 0.5f;
            if (estimatingCount >= MAX_COL) {
                kFall = MAX_COL;
            }
            float revTime = Common.TIME_CIRCLE_SCALE + kFall * Common.TIME_TINY_DELAY + Common.TIME_DELAY;
            StartCoroutine(CheckForFall(revTime));
        }

    }

    /// <summary>
    /// Starts the fall only if no removal arrived during the wait; otherwise it adopts the new
    /// count and waits again. For example, with an estimate of 6, chain effects add three calls, so
    /// 9 is seen; the estimate becomes 9, and the next check succeeds if nothing else arrives.
    /// </summary>
    private IEnumerator CheckForFall(float waitTime) {
        yield return new WaitForSeconds(waitTime);
        if (accumulatingCount == estimatingCount) {
            accumulatingCount = 0;
            estimatingCount = 0;
            StartCoroutine(ScanFall(Common.TIME_MED_DELAY));
        }
        else {
            estimatingCount = accumulatingCount;
            StartCoroutine(CheckForFall(Common.TIME_CIRCLE_SCALE + Common.TIME_TINY_DELAY));
        }

    }

    /// <summary>
    /// A static or tile-under cell next to a direct hit takes a hit after TIME_DELAY. These extra
    /// calls push the count past the estimate, and CheckForFall absorbs that.
    /// </summary>
    private void RemoveIfStaticItem(int i, int j) {
        bool validI = i >= 0 && i < gNumRow;
        bool validJ = j >= 0 && j < gNumCol;
        if (validI && validJ) {
            bool staticItem = itemInfo[i, j].itemVal >= Common.ITEM_STATIC && itemInfo[i, j].itemVal < Common.ITEM_STATIC + Common.ITEM_RANGE;
            bool tileUnder = itemInfo[i, j].itemVal >= Common.ITEM_TILE_UNDER && itemInfo[i, j].itemVal < Common.ITEM_TILE_UNDER + Common.ITEM_RANGE;
            if (staticItem || tileUnder) {
                StartCoroutine(RemoveItem(Common.TIME_DELAY, i, j, 3));
            }
        }
    }

    private void ReadyCollectItem(int i, int j) {
        int val = itemInfo[i, j].itemVal;
        Destroy(itemInfo[i, j].itemInst);
        ResetItemInfo(i, j);
        ItemCollect(val, i, j);
    }

    /// <summary>
    /// Only the four orthogonal neighbours are damaged, not the diagonals.
    /// </summary>
    private void RemoveAdjItem(int i, int j) {
        RemoveIfStaticItem(i - 1, j);
        RemoveIfStaticItem(i, j - 1);
        RemoveIfStaticItem(i, j + 1);
        RemoveIfStaticItem(i + 1, j);
    }

    /// <summary>
    /// Matches the value against the goals. The goal's list index is passed on as the slot to fly
    /// toward.
    /// </summary>
    private void ItemCollect(int val, int i, int j) {
        for (int k = 0; k < itemCollectLst.Count; k++) {
            if (itemCollectLst[k].itemIndex == val) {
                FlyUp(GetRightGO(val), val, i, j, k);
                break;
            }
        }
    }

    /// <summary>
    /// Counts one unit toward an unfinished goal straight away, which may end the game through
    /// CheckGameDone, then flies a copy to the goal slot. The UI done check and the sound wait for
    /// the landing. Flight time is the world distance times TIME_DELAY, and the negative jump power
    /// makes the arc dip.
    /// </summary>
    private void FlyUp(GameObject _go, int val, int i, int j, int index) {

        if (!GameFace.Inst.GetItemTaskState(val)) {
            GameFace.Inst.SetItemTaskCount(val);
            if (!gameEnd) {
                CheckGameDone();
            }

            GameObject inst = InstGO(_go, gPosArr[i, j], gDesignWidth, "item_collect", Common.ITEM_ZORDER + 1);
            Vector2 desPos = GameFace.Inst.GetItemTaskPos(index);
            float dis = Vector2.Distance(gPosArr[i, j], desPos);
            // A collect tile first drops one item width below its cell, toward the exit the arrow
            // marks, before it flies to its slot.
            if (val >= Common.ITEM_TILE_COLLECT && val < Common.ITEM_TILE_COLLECT + Common.ITEM_RANGE) {
                Vector2 nPos = Camera.main.ScreenToWorldPoint(new Vector2(gScrPosArr[i, j].x,
                                                                            gScrPosArr[i, j].y - gDesignWidth));
                inst.transform.DOMove(
                    nPos,
                    Common.TIME_TINY_DELAY, false
                ).OnComplete(
                    delegate () {
                        inst.transform.DOJump(
                            desPos,
                            -0.05f * gDesignWidth,
                            1,
                            dis * Common.TIME_DELAY,
                            false
                        ).OnComplete(
                                delegate () {
                                    Destroy(inst);
                                    GameFace.Inst.CheckItemTaskDone(val);
                                    Common.PlayItemCollect();
                                }
                            );
                    }
                );
            }
            else {
                inst.transform.DOJump(
                    desPos,
                    -0.05f * gDesignWidth,
                    1,
                    dis * Common.TIME_DELAY,
                    false
                ).OnComplete(
                        delegate () {
                            Destroy(inst);
                            GameFace.Inst.CheckItemTaskDone(val);
                            Common.PlayItemCollect();
                        }
                    );
            }
        }
    }

    /// <summary>
    /// Acts once, because gameEnd guards it; touch is disabled right away so no swap can start
    /// during the finish.
    /// </summary>
    private void CheckGameDone() {
        if (!gameEnd && GameFace.Inst.AllDone(itemCollectLst.Count)) {
            touchAllowed = false;
            gameEnd = true;
            Common.PlayGameSuccess();
        }
    }

    /// <summary>
    /// Turns leftover moves into stripes. Moves are capped at the number of plain items, and
    /// distinct cells are drawn at random. Each cell turns 1.2 * TIME_DELAY after the previous one
    /// and uses a move, and one of them is fired TIME_DELAY after the last. With 3 moves, the turns
    /// happen at 1.2, 2.4 and 3.6 TIME_DELAY and the ignition at 4.6.
    /// </summary>
    private IEnumerator Bonus(float waitTime) {
        yield return new WaitForSeconds(waitTime);
        List<INDEXES> lst = FindPossibleTurnItems();

        List<INDEXES> filterLst = new List<INDEXES>();
        if (totalMove > lst.Count) {
            totalMove = lst.Count;
        }
        for (int i = 0; i < totalMove; i++) {
            int rndVal = RndInt(0, lst.Count);
            filterLst.Add(new INDEXES(lst[rndVal].i, lst[rndVal].j));
            // Removing each drawn cell keeps the draws distinct.
            lst.RemoveAt(rndVal);
        }

        float time = 0f;
        for (int i = 0; i < filterLst.Count; i++) {
            time += 1.2f * Common.TIME_DELAY;
            StartCoroutine(Turn(time, filterLst[i].i, filterLst[i].j));
            if (i == filterLst.Count - 1) {
                int rndVal = RndInt(0, filterLst.Count);
                currScore = Common.START_SCORE;
                isLast = true;
                StartCoroutine(IgniteEnd(time + Common.TIME_DELAY,
                                            filterLst[rndVal].i,
                                            filterLst[rndVal].j));
            }
        }
    }

    /// <summary>
    /// Estimate for firing one stripe: the occupied cells of its row or column. That count includes
    /// the stripe itself, matching one RemoveItem for it plus one for each other cell that
    /// RemoveARow or RemoveACol queues. Anything that is not a stripe counts as 1.
    /// </summary>
    private IEnumerator IgniteEnd(float waitTime, int i, int j) {
        yield return new WaitForSeconds(waitTime);
        if (itemInfo[i, j].pro_x) {
            estimatingCount = GetTotalActiveItemOnRow(i);
        }
        else if (itemInfo[i, j].pro_y) {
            estimatingCount = GetTotalActiveItemOnCol(j);
        }
        else {
            estimatingCount = 1;
        }

        if (itemInfo[i, j].itemInst != null) {
            StartCoroutine(RemoveItem(Common.TIME_TINY_DELAY, i, j, 0));
        }
    }

    /// <summary>
    /// Opens the win frame once and saves the star level, at least 0, under the level index read
    /// from storage again. It unlocks the next level when this one was the latest reached and is
    /// below MAX_LEVEL - 1.
    /// </summary>
    private IEnumerator FinishLevel(float waitTime) {
        yield return new WaitForSeconds(waitTime);
        if (!gameWinOpen && !isGameOver) {
            Debug.Log("Level finished.");
            int curSLv = GetCurrStarLevel();
            if (curSLv < 0) {
                curSLv = 0;
            }
            FrameGameWin.Inst.FrameSetup(totalScore, curSLv);
            gameWinOpen = true;

            int curLv = Common.GetIntVal(Common.KEY_CURR_LEVEL);
            Common.SetIntVal(Common.KEY_STAR_LEVEL + curLv.ToString(), curSLv);

            int latestLv = Common.GetIntVal(Common.KEY_LATEST_LEVEL);
            if (curLv == latestLv && latestLv < Common.MAX_LEVEL - 1) {
                Common.SetIntVal(Common.KEY_LATEST_LEVEL, latestLv +1);
            }

            StartCoroutine(ShowAds(0.6f));
        }
    }

    /// <summary>
    /// The upper bound is excluded, so RndInt(0, itemLimit) always gives a valid colour index.
    /// </summary>
    private int RndInt(int start, int end) {
        return Random.Range(start, end);
    }

    /// <summary>
    /// One bonus step: spends a move and replaces a plain item with an x or y stripe of the same
    /// colour, chosen at random. A cell emptied in the meantime still costs the move.
    /// </summary>
    private IEnumerator Turn(float waitTime, int i, int j, int type = 0) {
        yield return new WaitForSeconds(waitTime);
        Common.PlayItemTurn();
        totalMove--;
        if (totalMove >= 0) {
            GameFace.Inst.UpdTxtMove(totalMove);
        }
        if (itemInfo[i, j].itemInst != null) {
            int val = itemInfo[i, j].itemVal;
            Destroy(itemInfo[i, j].itemInst);
            if (type == 0) // special item
            {
                int decisionVal = RndInt(0, 2);
                if (decisionVal == 0) {
                    itemInfo[i, j].itemInst = InstGO(items[val].xItem, gPosArr[i, j],
                                        gDesignWidth, GetItemName(val, i, j), Common.ITEM_ZORDER);
                    itemInfo[i, j].pro_x = true;
                    InstCircleBlur(0, 2f, i, j);
                }
                else {
                    itemInfo[i, j].itemInst = InstGO(items[val].yItem, gPosArr[i, j],
                                gDesignWidth, GetItemName(val, i, j), Common.ITEM_ZORDER);
                    itemInfo[i, j].pro_y = true;
                    InstCircleBlur(0, 2f, i, j);
                }
                Tweener tw = itemInfo[i, j].itemInst.transform.DOScale(
                                new Vector2(1.5f * item_scale, 1.5f * item_scale),
                                2f * Common.TIME_DELAY
                            );
                tw.SetLoops(2, LoopType.Yoyo);
            }
        }
    }

    /// <summary>
    /// Plain colour items with no stripe, wrapped or special5 flag, which are the candidates for
    /// bonus stripes.
    /// </summary>
    private List<INDEXES> FindPossibleTurnItems() {
        List<INDEXES> lst = new List<INDEXES>();
        for (int i = 0; i < gNumRow; i++) {
            for (int j = 0; j < gNumCol; j++) {
                bool notSpecial = !itemInfo[i, j].pro_wrapped &&
                            !itemInfo[i, j].pro_special5 && !itemInfo[i, j].pro_x
                            && !itemInfo[i, j].pro_y;
                if (itemInfo[i, j].itemVal >= 0 && itemInfo[i, j].itemVal < itemLimit && notSpecial) {
                    lst.Add(new INDEXES(i, j));
                }
            }
        }
        return lst;
    }

    /// <summary>
    /// The burst starts at 0.2 item widths and grows to sc_up times the item scale over
    /// TIME_CIRCLE_SCALE, then is destroyed.
    /// </summary>
    private void InstCircleBlur(int cI, float sc_up, int i, int j) {
        float scaleUp = sc_up * item_scale;
        GameObject circleInst = InstGO(circleBlurArr[cI], gPosArr[i, j],
                                            0.2f * gDesignWidth,
                                            "circle_blur_" + cI.ToString(),
                                            Common.ITEM_ZORDER + 1);
        circleInst.transform.DOScale(
            new Vector2(scaleUp, scaleUp),
            Common.TIME_CIRCLE_SCALE
        ).OnComplete(
            delegate () {
                Destroy(circleInst);
            }
        );
    }

    /// <summary>
    /// Blasts the 3x3 area around (i, j), skipping cells off the board and empty cells. RemoveItem
    /// empties the centre before calling this, so the centre is not hit a second time.
    /// </summary>
    private void RemoveNeighbors(int i, int j) {
        for (int k = i - 1; k < i + 2; k++) {
            for (int m = j - 1; m < j + 2; m++) {
                if (IsIndexInBound(k, gNumRow) && IsIndexInBound(m, gNumCol)) {
                    if (itemInfo[k, m].itemInst != null) {
                        StartCoroutine(RemoveItem(Common.TIME_TINY_DELAY, k, m, 4));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows a beam centred on the middle column, one item high and stretched by 1.2 screen widths,
    /// for TIME_DELAY. Every other occupied cell in the row gets RemoveItem with typeOfRev 1. Cell
    /// (i, j) itself is skipped, so the caller handles it.
    /// </summary>
    private void RemoveARow(int i, int j) {
        GameObject xStripeInst = Instantiate(xStripeGO, gPosArr[i, gNumCol / 2], Quaternion.identity);
        xStripeInst.GetComponent<SpriteRenderer>().sortingOrder = Common.ITEM_ZORDER + 2;
        float scale = gDesignWidth / xStripeInst.GetComponent<SpriteRenderer>().sprite.rect.height;
        float scaleX = (1.2f * Screen.width) / xStripeInst.GetComponent<SpriteRenderer>().sprite.rect.width;
        xStripeInst.transform.localScale = new Vector2(scaleX, scale);
        StartCoroutine(RemoveAfterSesc(Common.TIME_DELAY, xStripeInst));
        int revVal = RndInt(0, itemLimit);

        for (int k = 0; k < gNumCol; k++) {
            if (k != j && itemInfo[i, k].itemInst != null) {
                StartCoroutine(RemoveItem(Common.TIME_TINY_DELAY, i, k, 1));
            }
        }
    }

    private IEnumerator SpecialCombine(float waitTime, int val, int specialI, int specialJ) {
        yield return new WaitForSeconds(waitTime);
        List<INDEXES> lst = SameValItems(val);
        if (itemInfo[specialI, specialJ].itemInst != null) {
            scanFallExtraTime = Common.TIME_ITEM_SCALE_UP + Common.TIME_TINY_DELAY;
            ScaleUpRevCombine(specialI, specialJ, Common.TIME_ITEM_SCALE_UP);
            for (int i = 0; i < lst.Count; i++) {
                int tempI = lst[i].i;
                int tempJ = lst[i].j;
                if (itemInfo[tempI, tempJ].itemInst != null) {
                    ScaleUpRevCombine(tempI, tempJ, Common.TIME_ITEM_SCALE_UP);
                }
            }
        }
    }

    private void ScaleUpRevCombine(int i, int j, float timeScaleUp) {
        itemInfo[i, j].itemInst.transform.DOScale(1.4f * item_scale, timeScaleUp).OnComplete(
                delegate () {
                    if (itemInfo[i, j].itemInst != null) {
                        StartCoroutine(RemoveItem(Common.TIME_TINY_DELAY, i, j, 0));
                    }
                }
            );
    }

    private List<INDEXES> SameValItems(int val) {
        List<INDEXES> lst = new List<INDEXES>();
        for (int i = 0; i < gNumRow; i++) {
            for (int j = 0; j < gNumCol; j++) {
                if (itemInfo[i, j].itemVal == val) {
                    lst.Add(new INDEXES(i, j));
                }
            }
        }
        return lst;
    }

    private void MoveThenRel(GameObject _go, Vector2 nextPos, float time) {
        _go.transform.DOMove(
            nextPos,
            time, false
        ).OnComplete(
            delegate () {

            }
        );
    }

    /// <summary>
    /// Destroys a temporary effect object after a delay.
    /// </summary>
    private IEnumerator RemoveAfterSesc(float waitTime, GameObject _go) {
        yield return new WaitForSeconds(waitTime);
        Destroy(_go);
    }

    /// <summary>
    /// Column version of RemoveARow. The beam is centred on the middle row, and every other
    /// occupied cell in column j gets typeOfRev 2; row i is skipped.
    /// </summary>
    private void RemoveACol(int i, int j) {
        GameObject yStripeInst = Instantiate(yStripeGO, gPosArr[gNumRow / 2, j], Quaternion.identity);
        yStripeInst.GetComponent<SpriteRenderer>().sortingOrder = Common.ITEM_ZORDER + 2;
        float scaleX = gDesignWidth / yStripeInst.GetComponent<SpriteRenderer>().sprite.rect.width;
        float scaleY = (1.6f * Screen.width) / yStripeInst.GetComponent<SpriteRenderer>().sprite.rect.height;
        yStripeInst.transform.localScale = new Vector2(scaleX, scaleY);
        StartCoroutine(RemoveAfterSesc(Common.TIME_DELAY, yStripeInst));
        int revVal = RndInt(0, itemLimit);
        for (int k = 0; k < gNumRow; k++) {
            if (k != i && itemInfo[k, j].itemInst != null) {
                StartCoroutine(RemoveItem(Common.TIME_TINY_DELAY, k, j, 2));
            }
        }
    }

    private void ResetItem(int i, int j) {

    }

    private void Test0() {
        InstForTest(0, 1, 3);
        InstForTest(0, 2, 3);
        InstForTest(0, 3, 4);
        InstForTest(0, 4, 3);
        InstForTest(0, 5, 3);
    }

    private void Test1() {
        InstForTest(0, 0, 0);
        InstForTest(0, 0, 1);
        InstForTest(0, 1, 2);
        InstForTest(0, 2, 2);
        InstForTest(0, 0, 3);
        InstForTest(1, 0, 2);
    }

    private void Test2() {
        InstForTest(0, 0, 2);
        InstForTest(0, 1, 2);
        InstForTest(0, 2, 0);
        InstForTest(0, 2, 1);
        InstForTest(0, 2, 3);
        InstForTest(1, 2, 2);
    }

    private void Test3() {
        int i = 1, j = 1, val = 0;
        Destroy(itemInfo[i, j].itemInst);
        itemInfo[i, j].itemInst = InstGO(items[val].brightItem, gPosArr[i, j], gDesignWidth, GetItemName(val, i, j), Common.ITEM_ZORDER);
        itemInfo[i, j].itemVal = val;
        itemInfo[i, j].pro_unWrapped = true;

        val = 1;
        i = 2; j = 2;
        Destroy(itemInfo[i, j].itemInst);
        itemInfo[i, j].itemInst = InstGO(items[val].brightItem, gPosArr[i, j], gDesignWidth, GetItemName(val, i, j), Common.ITEM_ZORDER);
        itemInfo[i, j].itemVal = val;
        itemInfo[i, j].pro_unWrapped = true;
    }

    private void Test4() {
        int i = 5, j = 2, val = Common.ITEM_SPECIAL_VAL;
        Destroy(itemInfo[i, j].itemInst);
        itemInfo[i, j].itemInst = InstGO(special5Item, gPosArr[i, j], gDesignWidth, GetItemName(val, i, j), Common.ITEM_ZORDER);
        itemInfo[i, j].itemVal = val;
        itemInfo[i, j].pro_special5 = true;
    }

    private void Test5() {
        int i = 4, j = 1, val = 0;
        Destroy(itemInfo[i, j].itemInst);
        itemInfo[i, j].itemInst = InstGO(items[val].xItem, gPosArr[i, j], gDesignWidth, GetItemName(val, i, j), Common.ITEM_ZORDER);
        itemInfo[i, j].itemVal = val;
        itemInfo[i, j].pro_x = true;

        i = 5;
        j = 1;
        val = 1;
        Destroy(itemInfo[i, j].itemInst);
        itemInfo[i, j].itemInst = InstGO(items[val].wrappedItem, gPosArr[i, j], gDesignWidth, GetItemName(val, i, j), Common.ITEM_ZORDER);
        itemInfo[i, j].itemVal = val;
        itemInfo[i, j].pro_wrapped = true;
    }

    private void Test6() {
        int i = 2, j = 2, val = Common.ITEM_SPECIAL_VAL;
        Destroy(itemInfo[i, j].itemInst);
        itemInfo[i, j].itemInst = InstGO(special5Item, gPosArr[i, j], gDesignWidth, GetItemName(val, i, j), Common.ITEM_ZORDER);
        itemInfo[i, j].itemVal = val;
        itemInfo[i, j].pro_special5 = true;

        i = 2;
        j = 3;
        val = Common.ITEM_SPECIAL_VAL;
        Destroy(itemInfo[i, j].itemInst);
        itemInfo[i, j].itemInst = InstGO(special5Item, gPosArr[i, j], gDesignWidth, GetItemName(val, i, j), Common.ITEM_ZORDER);
        itemInfo[i, j].itemVal = val;
        itemInfo[i, j].pro_special5 = true;
    }

    private void Test7() {
        int i = 2, j = 2, val = Common.ITEM_SPECIAL_VAL;
        Destroy(itemInfo[i, j].itemInst);
        itemInfo[i, j].itemInst = InstGO(special5Item, gPosArr[i, j], gDesignWidth, GetItemName(val, i, j), Common.ITEM_ZORDER);
        itemInfo[i, j].itemVal = val;
        itemInfo[i, j].pro_special5 = true;

        i = 2;
        j = 3;
        val = 1;
        InstForTest(val, i, j);
        itemInfo[i, j].pro_x = true;
        itemInfo[i, j].itemInst.GetComponent<SpriteRenderer>().sprite = items[val].xItem.GetComponent<SpriteRenderer>().sprite;

        i = 2;
        j = 4;
        InstForTest(val, i, j);

        i = 3;
        j = 5;
        InstForTest(val, i, j);
    }

    private void Test8() {
        int i = 2, j = 1, val = 1;
        InstForTest(val, i, j);
        InstForTest(val, i, 3);
        InstForTest(val, i, 4);
        InstForTest(3, i, 2);
        InstForTest(val, i, 0);
        InstForTest(2, i, 5);

        i = 3;
        j = 2;
        val = 1;
        InstForTest(val, i, j);
        itemInfo[i, j].pro_x = true;
        itemInfo[i, j].itemInst.GetComponent<SpriteRenderer>().sprite = items[val].xItem.GetComponent<SpriteRenderer>().sprite;


    }

    private void InstForTest(int val, int i, int j) {
        Destroy(itemInfo[i, j].itemInst);
        itemInfo[i, j].itemInst = InstGO(items[val].normalItem, gPosArr[i, j], gDesignWidth, GetItemName(val, i, j), Common.ITEM_ZORDER);
        itemInfo[i, j].itemVal = val;
    }

    /// <summary>
    /// True when three on-board cells hold the same colour value. Special items and other values do
    /// not count.
    /// </summary>
    private bool IsPossibleSwap(int i0, int j0, int i1, int j1, int i2, int j2) {
        bool suitableIndex2 = (i2 >= 0 && i2 < gNumRow) && (j2 >= 0 && j2 < gNumCol);
        bool suitableIndex1 = (i1 >= 0 && i1 < gNumRow) && (j1 >= 0 && j1 < gNumCol);
        bool suitableIndex0 = (i0 >= 0 && i0 < gNumRow) && (j0 >= 0 && j0 < gNumCol);
        bool suitableIndex = suitableIndex0 && suitableIndex1 && suitableIndex2;

        if (suitableIndex) {
            if (itemInfo[i0, j0].itemVal == itemInfo[i1, j1].itemVal && itemInfo[i1, j1].itemVal == itemInfo[i2, j2].itemVal && itemInfo[i0, j0].itemVal >= 0 && itemInfo[i0, j0].itemVal < itemLimit) {
                suitableIndex = true;
            }
            else {
                suitableIndex = false;
            }
        }
        return suitableIndex;
    }

    /// <summary>
    /// Stores the pair first and the cell that would move third; SuggestingSwap pulses all three.
    /// </summary>
    private void MakeSwapLst(List<POSSIBLE_SWAP> _pwLst, int i0, int j0, int i1, int j1, int i2, int j2) {
        List<INDEXES> lst = new List<INDEXES>();
        lst.Add(new INDEXES(i0, j0));
        lst.Add(new INDEXES(i1, j1));
        lst.Add(new INDEXES(i2, j2));
        POSSIBLE_SWAP pw = new POSSIBLE_SWAP();
        pw.pwLst = lst;
        _pwLst.Add(pw);
    }

    /// <summary>
    /// Looks for swaps that would complete a run of three. Row patterns: a pair at j and j + 1 with
    /// a third cell that can move into j + 2 (from j + 3 or diagonally) or into j - 1 (from j - 2
    /// or diagonally), or a gap pattern at j and j + 2 with the third cell above or below j + 1.
    /// The cells on both sides of the swap must be active.
    /// </summary>
    private List<POSSIBLE_SWAP> GetPossibleSwapLst() {
        bool found = false;
        List<POSSIBLE_SWAP> pwLst = new List<POSSIBLE_SWAP>();
        for (int i = 0; i < gNumRow; i++) {
            for (int j = 0; j < gNumCol; j++) {
                // right
                bool swap2AdjRight0_0 = IsPossibleSwap(i, j,
                                                        i, j + 1,
                                                        i, j + 3)
                                        &&
                                        IsActiveItem(i, j + 2) &&
                                        IsActiveItem(i, j + 3);
                if (swap2AdjRight0_0) {
                    MakeSwapLst(pwLst,
                                i, j,
                                i, j + 1,
                                i, j + 3);
                }


                bool swap2AdjRight0_1 = IsPossibleSwap(i, j,
                                                        i, j + 1,
                                                        i - 1, j + 2)
                                        &&
                                        IsActiveItem(i, j + 2) &&
                                        IsActiveItem(i - 1, j + 2);

                if (swap2AdjRight0_1) {
                    MakeSwapLst(pwLst,
                                i, j,
                                i, j + 1,
                                i - 1, j + 2);
                }

                bool swap2AdjRight0_2 = IsPossibleSwap(i, j,
                                                        i, j + 1,
                                                        i + 1, j + 2)
                                        &&
                                        IsActiveItem(i, j + 2) &&
                                        IsActiveItem(i + 1, j + 2);

                if (swap2AdjRight0_2) {
                    MakeSwapLst(pwLst,
                                i, j,
                                i, j + 1,
                                i + 1, j + 2);
                }
                // left
                bool swap2AdjLeft0_0 = IsPossibleSwap(i, j,
                                                        i, j + 1,
                                                        i, j - 2)
                                        &&
                                        IsActiveItem(i, j - 1) &&
                                        IsActiveItem(i, j - 2);

                if (swap2AdjLeft0_0) {
                    MakeSwapLst(pwLst,
                                i, j,
                                i, j + 1,
                                i, j - 2);
                }

                bool swap2AdjLeft0_1 = IsPossibleSwap(i, j,
                                                        i, j + 1,
                                                        i - 1, j - 1)
                                        &&
                                        IsActiveItem(i, j - 1) &&
                                        IsActiveItem(i - 1, j - 1);

                if (swap2AdjLeft0_1) {
                    MakeSwapLst(pwLst,
                                i, j,
                                i, j + 1,
                                i - 1, j - 1);
                }

                bool swap2AdjLeft0_2 = IsPossibleSwap(i, j,
                                                        i, j + 1,
                                                        i + 1, j - 1)
                                        &&
                                        IsActiveItem(i, j - 1) &&
                                        IsActiveItem(i + 1, j - 1);

                if (swap2AdjLeft0_2) {
                    MakeSwapLst(pwLst,
                                i, j,
                                i, j + 1,
                                i + 1, j - 1);
                }

                bool swap2NearRight0_0 = IsPossibleSwap(i, j,
                                                        i, j + 2,
                                                        i - 1, j + 1)
                                        &&
                                        IsActiveItem(i, j + 1) &&
                                        IsActiveItem(i - 1, j + 1);

                if (swap2NearRight0_0) {
                    MakeSwapLst(pwLst,
                                i, j,
                                i, j + 2,
                                i - 1, j + 1);
                }

                bool swap2NearRight0_1 = IsPossibleSwap(i, j,
                                                        i, j + 2,
                                                        i + 1, j + 1)
                                        &&
                                        IsActiveItem(i, j + 1) &&
                                        IsActiveItem(i + 1, j + 1);

                if (swap2NearRight0_1) {
                    MakeSwapLst(pwLst,
                                i, j,
                                i, j + 2,
                                i + 1, j + 1);
                }



                found = swap2AdjRight0_0 ||
                        swap2AdjRight0_1 ||
                        swap2AdjRight0_2 ||
                        swap2AdjLeft0_0 ||
                        swap2AdjLeft0_1 ||
                        swap2AdjLeft0_2 ||
                        swap2NearRight0_0 ||
                        swap2NearRight0_1;
                // The break ends the current row at the first cell with a pattern, so each row
                // contributes the patterns of at most one cell.
                if (found) {
                    break;
                }
            }
        }
        // Columns are searched only when found is false after the row search. The column patterns
        // repeat the row ones along i.
        if (!found) {
            for (int j = 0; j < gNumCol; j++) {
                for (int i = 0; i < gNumRow; i++) {


                    //top
                    bool swap2AdjDown0_0 = IsPossibleSwap(i, j,
                                                                i + 1, j,
                                                                i + 3, j)
                                                &&
                                                IsActiveItem(i + 2, j) &&
                                                IsActiveItem(i + 3, j);
                    if (swap2AdjDown0_0) {
                        MakeSwapLst(pwLst,
                                        i, j,
                                        i + 1, j,
                                        i + 3, j);
                    }


                    bool swap2AdjDown0_1 = IsPossibleSwap(i, j,
                                                            i + 1, j,
                                                            i + 2, j - 1)
                                            &&
                                            IsActiveItem(i + 2, j) &&
                                            IsActiveItem(i + 2, j - 1);

                    if (swap2AdjDown0_1) {
                        MakeSwapLst(pwLst,
                                    i, j,
                                    i + 1, j,
                                    i + 2, j - 1);
                    }

                    bool swap2AdjDown0_2 = IsPossibleSwap(i, j,
                                                            i + 1, j,
                                                            i + 2, j + 1)
                                            &&
                                            IsActiveItem(i + 2, j) &&
                                            IsActiveItem(i + 2, j + 1);

                    if (swap2AdjDown0_2) {
                        MakeSwapLst(pwLst,
                                    i, j,
                                    i + 1, j,
                                    i + 2, j + 1);
                    }
                    // down
                    bool swap2AdjUp0_0 = IsPossibleSwap(i, j,
                                                            i + 1, j,
                                                            i - 2, j)
                                            &&
                                            IsActiveItem(i - 1, j) &&
                                            IsActiveItem(i - 2, j);

                    if (swap2AdjUp0_0) {
                        MakeSwapLst(pwLst,
                                    i, j,
                                    i + 1, j,
                                    i - 2, j);
                    }

                    bool swap2AdjUp0_1 = IsPossibleSwap(i, j,
                                                            i + 1, j,
                                                            i - 1, j - 1)
                                            &&
                                            IsActiveItem(i - 1, j) &&
                                            IsActiveItem(i - 1, j - 1);

                    if (swap2AdjUp0_1) {
                        MakeSwapLst(pwLst,
                                    i, j,
                                    i + 1, j,
                                    i - 1, j - 1);
                    }

                    bool swap2AdjUp0_2 = IsPossibleSwap(i, j,
                                                            i + 1, j,
                                                            i - 1, j + 1)
                                            &&
                                            IsActiveItem(i - 1, j) &&
                                            IsActiveItem(i - 1, j + 1);

                    if (swap2AdjUp0_2) {
                        MakeSwapLst(pwLst,
                                    i, j,
                                    i + 1, j,
                                    i - 1, j + 1);
                    }
                    // right
                    bool swap2NearDown0_0 = IsPossibleSwap(i, j,
                                                            i + 2, j,
                                                            i + 1, j - 1)
                                            &&
                                            IsActiveItem(i + 1, j) &&
                                            IsActiveItem(i + 1, j - 1);

                    if (swap2NearDown0_0) {
                        MakeSwapLst(pwLst,
                                    i, j,
                                    i + 2, j,
                                    i + 1, j - 1);
                    }

                    bool swap2NearDown0_1 = IsPossibleSwap(i, j,
                                                            i + 2, j,
                                                            i + 1, j + 1)
                                            &&
                                            IsActiveItem(i + 1, j) &&
                                            IsActiveItem(i + 1, j + 1);

                    if (swap2NearDown0_1) {
                        MakeSwapLst(pwLst,
                                    i, j,
                                    i + 2, j,
                                    i + 1, j + 1);
                    }



                    found = swap2AdjDown0_0 ||
                            swap2AdjDown0_1 ||
                            swap2AdjDown0_2 ||
                            swap2AdjUp0_0 ||
                            swap2AdjUp0_1 ||
                            swap2AdjUp0_2 ||
                            swap2NearDown0_0 ||
                            swap2NearDown0_1;

                    if (found) {
                        break;
                    }
                }
            }
        }

        return pwLst;
    }

    /// <summary>
    /// Repeats while the hint is active. After waitTime it pulses the three cells to 1.2x and back,
    /// but only while they still hold the same colour and the list has not been cleared.
    /// </summary>
    private IEnumerator SuggestingSwap(float waitTime, List<INDEXES> lst) {
        while (isSuggestingSwap) {
            yield return new WaitForSeconds(waitTime);
            List<INDEXES> tempLst = new List<INDEXES>();
            for (int i = 0; i < lst.Count; i++) {
                tempLst.Add(new INDEXES(lst[i].i, lst[i].j));
            }
            if (tempLst.Count >= 3
                && IsSameVal(tempLst[0].i, tempLst[0].j, tempLst[1].i, tempLst[1].j)
                && IsSameVal(tempLst[1].i, tempLst[1].j, tempLst[2].i, tempLst[2].j)) {

                for (int k = 0; k < tempLst.Count; k++) {
                    if (lst[k] != null) {
                        Tweener tw = itemInfo[tempLst[k].i, tempLst[k].j].itemInst.transform.DOScale(
                                new Vector2(1.2f * item_scale, 1.2f * item_scale),
                                3f * Common.TIME_DELAY
                            );
                        tw.SetLoops(2, LoopType.Yoyo);
                    }
                }

            }
        }
    }

    /// <summary>
    /// Gives every plain item a new random colour in place, leaving specials, static items,
    /// overlays and backgrounds as they are. It then checks matches again: runs the reroll created
    /// are cleared first, and the board either gets a hint or is rerolled again.
    /// </summary>
    private IEnumerator ResetMatrix(float waitTime) {
        yield return new WaitForSeconds(waitTime);
        for (int i = 0; i < gNumRow; i++) {
            for (int j = 0; j < gNumCol; j++) {
                bool notSpecial = !itemInfo[i, j].pro_special5 && !itemInfo[i, j].pro_x
                                            && !itemInfo[i, j].pro_wrapped && !itemInfo[i, j].pro_y;
                bool normalItems = itemInfo[i, j].itemVal >= 0 && itemInfo[i, j].itemVal < itemLimit;
                if (notSpecial && normalItems) {


                    Destroy(itemInfo[i, j].itemInst);
                    ResetItemInfo(i, j);
                    int rndVal = RndInt(0, itemLimit);
                    GameObject go = InstGO(items[rndVal].normalItem,
                                            gPosArr[i, j],
                                            gDesignWidth,
                                            GetItemName(rndVal, i, j),
                                            Common.ITEM_ZORDER);
                    itemInfo[i, j] = new ITEM_INFO(go, i, j, rndVal);


                    Tweener tw = itemInfo[i, j].itemInst.transform.DOScale(
                                new Vector2(1.2f * item_scale, 1.2f * item_scale),
                                Common.TIME_DELAY
                            );
                    tw.SetLoops(2, LoopType.Yoyo);
                }
            }
        }
        StartCoroutine(CheckMatches(3f * Common.TIME_DELAY));
    }

    /// <summary>
    /// Pops a banner at the screen centre, growing from 0.1 to Screen.width / SCR_DESIGN_WIDTH in
    /// 0.2 s, then lifts it to 60% of the screen height in 1 s. RelInst shrinks it away 0.2 s later
    /// over 0.15 s. That is about 1.55 s in all, against the 1.65 s the callers wait before acting.
    /// </summary>
    private IEnumerator InstAlertText(float waitTime, GameObject _go) {
        yield return new WaitForSeconds(waitTime);
        Vector2 centerPos = Camera.main.ScreenToWorldPoint(
            new Vector2(Screen.width / 2f, Screen.height / 2f)
        );
        Vector2 upPos = Camera.main.ScreenToWorldPoint(
            new Vector2(Screen.width * 0.5f, Screen.height * 0.6f)
        );
        GameObject alertInst = Instantiate(_go, centerPos, Quaternion.identity);
        alertInst.GetComponent<SpriteRenderer>().sortingOrder = Common.TOP_ZORDER;
        alertInst.transform.localScale = new Vector2(0.1f, 0.1f);
        float scUp = Screen.width / Common.SCR_DESIGN_WIDTH;
        alertInst.transform.DOScale(new Vector2(scUp, scUp), 0.2f).OnComplete(
                delegate () {
                    alertInst.transform.DOMove(upPos, 1f, false).OnComplete(
                            delegate () {
                                StartCoroutine(RelInst(0.2f, alertInst));
                            }
                        ).SetEase(Ease.OutBack);
                }
            );
    }

    /// <summary>
    /// Waits, then shrinks the object to 0.1 over 0.15 s and destroys it.
    /// </summary>
    private IEnumerator RelInst(float waitTime, GameObject _inst) {
        yield return new WaitForSeconds(waitTime);
        _inst.transform.DOScale(new Vector2(0.1f, 0.1f), 0.15f).OnComplete(
                delegate () {
                    Destroy(_inst);
                }
            );
    }

    /// <summary>
    /// Used after the win frame or out-of-moves frame is set up, so the ad is requested 0.6 s
    /// later.
    /// </summary>
    public IEnumerator ShowAds(float waitTime) {
        yield return new WaitForSeconds(waitTime);
        Common.ShowAds();
    }
}
