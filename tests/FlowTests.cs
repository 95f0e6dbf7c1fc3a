/*
 * Plays level 1, and in one test level 120, through the Play and Program helpers to check hints,
 * the star bar, winning, running out of moves, restart, the popups and sound. Run0 lays the
 * checker tiling and makes one run of 0s. Win and OutOfMoves write the controller's private
 * totalMove so that this run is the last move, then step frames until the matching canvas exists.
 * Assertions read the UI by object name, stored progress through Common, and the counters on the
 * ad and audio stubs.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Hints, stars, winning, running out of moves, restart, popups, sound.
public class FlowTests
{
    static GameController Game => GameController.inst;

    // Three 0s in row 4 by a swipe up from row 5 (level 1's first goal is colour 0).
    static void Run0()
    {
        Play.Checker();
        Play.Put(0, 5, 1);
        Play.Swipe(5, 1, "up");
        Play.Settle();
    }

    static void RunFor(float seconds, System.Func<bool> until)
    {
        // Each Engine.Step counts as a sixtieth of a second; for example, 3.5 s allows 210 frames.
        // The loop stops early once until() holds, and the caller asserts the outcome.
        for (int f = 0; f < seconds * 60 && !until(); f++) Engine.Step();
    }

    // Every goal met but for what one more run brings; the run is the last of movesLeft.
    static void Win(int movesLeft)
    {
        Play.Set(Game, "totalMove", movesLeft);
        // SetItemTaskState(k, true) marks each goal k as met.
        for (int k = 0; k < GameFace.Inst.itemTaskLst.Count; k++) GameFace.Inst.SetItemTaskState(k, true);
        Run0();
        // The wait allows up to 1200 frames for WinCanvas to appear, then runs one more second of
        // engine time.
        RunFor(20f, () => Play.Find("WinCanvas") != null);
        Engine.Run(1f);
    }

    static void OutOfMoves()
    {
        Play.Level(1);
        // With one move left, Run0 spends the last move without meeting level 1's goals.
        Play.Set(Game, "totalMove", 1);
        Run0();
        RunFor(5f, () => Play.Find("OutOfMoveCanvas") != null);
        Engine.Run(1f);
    }

    /// <summary>
    /// Program.Show returns a text dump of the scene. A panel counts as open when a line starting
    /// with open: contains its name.
    /// </summary>
    static bool Open(string panel) => Program.Show().Split('\n').Any(l => l.StartsWith("open:") && l.Contains(panel));

    /// <summary>
    /// Only the x scale is read. The hint test treats a piece as pulsing once this value is above
    /// 0.8.
    /// </summary>
    static float Scale(int i, int j) => Program.Piece(i, j).transform.localScale.x;

    [Fact]
    public void IdleBoardPulsesAPossibleSwapAfterFourSeconds()
    {
        Play.Level(1);
        var (i, j, dir) = Play.FindSwap();
        Play.Swipe(i, j, dir);
        Play.Settle();
        int?[,] board = Program.Board();
        // k runs over a 9 by 9 board, with row k / 9 and column k % 9; for example, k = 40 is (4,
        // 4).
        List<int> Pulsing() => Enumerable.Range(0, 81).Where(k => Scale(k / 9, k % 9) > 0.8f).ToList();
        RunFor(3.5f, () => Pulsing().Count > 0);
        // No piece may pulse during the first 3.5 idle seconds.
        Assert.Empty(Pulsing());
        RunFor(1.5f, () => Pulsing().Count >= 3);
        Assert.Equal(3, Pulsing().Count);
        // The board is read before the wait. A single distinct value among the three pulsing cells
        // shows that the hint shows pieces of one kind.
        Assert.Single(Pulsing().Select(k => board[k / 9, k % 9]).Distinct());
    }

    [Fact]
    public void BoardWithNoSwapSaysSoAndReshuffles()
    {
        Play.Level(1);
        Play.Checker();
        int?[,] board = Program.Board();
        // The test shows that the checker tiling offers no swap, so starting the private
        // CheckMatches coroutine through Play.Call leads the controller to the no-swap alert.
        Game.StartCoroutine((IEnumerator)Play.Call(Game, "CheckMatches", 0.1f));
        RunFor(1f, () => Open("noMoreSwapGO"));
        Assert.True(Open("noMoreSwapGO"));
        Assert.Equal(1, Play.Played("alertClip"));
        Engine.Run(2f);
        Play.Settle();
        // xUnit compares the two int?[,] arrays element by element, so any moved piece after the
        // reshuffle passes.
        Assert.NotEqual(board, Program.Board());
        Assert.True(Game.touchAllowed);
    }

    [Fact]
    public void PassingEachStarScoreFillsTheBarAndLightsItsStar()
    {
        Play.Level(1);
        Slider bar = Play.Find("Slider").GetComponent<Slider>();
        float[] fill = { 50f, 75f, 100f };
        // Each value is ten under a star score of 300, 800 or 1500. The run's points must cross
        // that score, moving the bar to 50, 75 and then 100.
        int[] below = { 290, 790, 1490 };
        for (int k = 0; k < 3; k++)
        {
            // The null-conditional allows an Image that has no sprite before its star is lit.
            Assert.NotEqual("YellowStar", Play.Find("Star" + k).GetComponent<Image>().sprite?.name);
            Play.Set(Game, "totalScore", below[k]);
            Run0();
            Assert.Equal(fill[k], bar.value);
            Assert.Equal("YellowStar", Play.Find("Star" + k).GetComponent<Image>().sprite.name);
        }
    }

    [Fact]
    public void WinningTurnsLeftoverMovesIntoStripesOpensThePanelStoresStarsAndUnlocks()
    {
        Play.Level(1);
        Win(3);
        // Three moves are left: the winning run spends one, and each of the remaining two plays
        // turnClip once, giving 2.
        Assert.Equal(2, Play.Played("turnClip"));
        Assert.Equal(1, Play.Played("successClip"));
        Assert.Equal("0", Play.Text("Moves"));
        Assert.True(Open("WinCanvas"));
        Assert.Equal(Play.Text("Score"), Play.Text("WinScore"));
        // Stars are stored as 2 at 1500 points or more, 1 at 800 or more and 0 below. Levels are
        // 0-based, so KEY_STAR_LEVEL + 0 is level 1's key.
        int stars = Play.Score >= 1500 ? 2 : Play.Score >= 800 ? 1 : 0;
        Assert.Equal(stars, Common.GetIntVal(Common.KEY_STAR_LEVEL + 0));
        Assert.Equal(1, Common.GetIntVal(Common.KEY_LATEST_LEVEL));
        // The InterstitialAd stub counts the ads shown; one is expected after a win.
        Assert.Equal(1, InterstitialAd.showCount);
    }

    [Fact]
    public void AWinUnderTheFirstStarScoreShowsAndStoresOneStar()
    {
        Play.Level(1);
        Play.Set(Game, "totalScore", 0);
        Win(1);
        Assert.True(Play.Score < 300);
        Assert.Equal(new[] { "StarLit", "StarDisabled1", "StarDisabled2" }, Enumerable.Range(0, 3).Select(k => Play.Find("WinStar" + k).GetComponent<Image>().sprite.name));
        Assert.Equal(0, Common.GetIntVal(Common.KEY_STAR_LEVEL + 0));
    }

    // Replaying an earlier level unlocks nothing, and the last level unlocks nothing past it.
    [Fact]
    public void OnlyTheLatestLevelUnlocksTheNextAndNotPastTheLast()
    {
        Play.Level(1);
        // Index 5 is already unlocked while level 1 (index 0) is won, so the stored value stays 5.
        Common.SetIntVal(Common.KEY_LATEST_LEVEL, 5);
        Win(1);
        Assert.Equal(5, Common.GetIntVal(Common.KEY_LATEST_LEVEL));

        Play.Level(120);
        Win(1);
        Assert.True(Open("WinCanvas"));
        // Level 120 is index 119, the last, and winning it leaves KEY_LATEST_LEVEL at 119.
        Assert.Equal(119, Common.GetIntVal(Common.KEY_LATEST_LEVEL));
    }

    [Fact]
    public void WinPanelClosesToTheListReplaysOrGoesOn()
    {
        // Close leads to LevelScene, where the Level text is absent (null), while Replay and Next
        // reload GameScene with level 1 or 2.
        foreach ((string button, string scene, string level) in new[] { ("Close", "LevelScene", null), ("Replay", "GameScene", "1"), ("Next", "GameScene", "2") })
        {
            Play.Level(1);
            Win(1);
            Program.Run("click " + button);
            Engine.Run(0.5f);
            Assert.Equal(scene, SceneManager.GetActiveScene().name);
            Assert.Equal(level, Play.Text("Level"));
            // After every pass exactly one interstitial ad is live, however many scenes were
            // loaded.
            Assert.Equal(1, InterstitialAd.liveCount);
        }
    }

    [Fact]
    public void OutOfMovesShowsThePanelWhoseVideoGivesFiveMoves()
    {
        OutOfMoves();
        Assert.True(Open("OutOfMoveCanvas"));
        Assert.Equal(1, Play.Played("alertClip"));
        Assert.Equal(1, Play.Played("failClip"));
        Program.Run("click Close");
        Engine.Run(0.5f);
        Assert.Equal("LevelScene", SceneManager.GetActiveScene().name);

        OutOfMoves();
        // With its default result the video stub adds 5 moves to the 0 left and closes the panel;
        // one swap then brings the count to 4.
        Program.Run("click MoreMoves");
        Engine.Run(0.5f);
        Assert.Equal(1, Advertisement.showCount);
        Assert.Equal(5, Play.Moves);
        Assert.False(Open("OutOfMoveCanvas"));
        var (i, j, dir) = Play.FindSwap();
        Play.Swipe(i, j, dir);
        Play.Settle();
        Assert.Equal(4, Play.Moves);
    }

    [Fact]
    public void ASkippedOrFailedVideoGivesNothing()
    {
        foreach (ShowResult result in new[] { ShowResult.Skipped, ShowResult.Failed })
        {
            OutOfMoves();
            // The result is set after OutOfMoves so that the next show answers Skipped or Failed;
            // moves stay 0, the panel stays open and touch stays off.
            Advertisement.nextResult = result;
            Program.Run("click MoreMoves");
            Engine.Run(1f);
            Assert.Equal(0, Play.Moves);
            Assert.True(Open("OutOfMoveCanvas"));
            Assert.False(Game.touchAllowed);
        }
    }

    [Fact]
    public void RestartOpensTheLevelAgain()
    {
        Play.Level(1);
        var (i, j, dir) = Play.FindSwap();
        Play.Swipe(i, j, dir);
        Play.Settle();
        // Level 1 starts with 25 moves, so one swap leaves 24, and restart brings back 25 and a
        // score of 0.
        Assert.Equal(24, Play.Moves);
        Program.Run("click Restart");
        Engine.Run(0.5f);
        Assert.Equal("GameScene", SceneManager.GetActiveScene().name);
        Assert.Equal(25, Play.Moves);
        Assert.Equal(0, Play.Score);
    }

    [Fact]
    public void MusicPlaysWithTheGameAndEachEffectPlaysWhileSoundIsOn()
    {
        Play.Level(1);
        Assert.True(AudioPlay.instance.audio.isPlaying);
        Assert.Equal(2, Play.Played("clickClip"));
        // continuousMatches is preset to 4 before the run, and cheerClip is expected among the
        // clips that play.
        Play.Set(Game, "continuousMatches", 4);
        Run0();
        Engine.Run(1f);
        foreach (string clip in new[] { "swapRightClip", "breakClip", "collectedClip", "cheerClip" }) Assert.True(Play.Played(clip) > 0, clip);

        int played = AudioPlay.instance.audio.oneShots.Count;
        // Setting KEY_AUDIO_ON to 1 silences effects: the run and swipe that follow add no
        // one-shots to the count taken above.
        Common.SetIntVal(Common.KEY_AUDIO_ON, 1);
        Run0();
        Engine.Run(1f);
        Play.Swipe(8, 0, "right");
        Engine.Run(1f);
        Assert.Equal(played, AudioPlay.instance.audio.oneShots.Count);
    }

    /// <summary>
    /// This takes the first object in Engine.Objects that carries T, active or not; First throws if
    /// there is none.
    /// </summary>
    static GameObject Popup<T>() => Engine.Objects.First(o => o.GetComponent<T>() != null);

    static void Tap(string name)
    {
        // The tap goes through the main camera and a screen point rather than a click by name, so
        // the popup's own hit handling is used.
        Program.Tap(Camera.main.WorldToScreenPoint(Play.Find(name).transform.position));
        Engine.Step(Program.SettleFrames);
    }

    [Fact]
    public void GameFacePopupsShowTheirContentAndAnswerTaps()
    {
        foreach ((string button, string scene, int level) in new[] { ("Close", "LevelScene", 0), ("Replay", "GameScene", 0), ("Next", "GameScene", 1) })
        {
            Play.Level(1);
            // The popup is opened with score 1234 and a second argument of 1; the checks expect
            // one lit star, with starGO1 on and starGO2 off.
            GameFace.Inst.GameWinOpen(1234, 1);
            Engine.Run(1f);
            GameWin win = Popup<GameWin>().GetComponent<GameWin>();
            Assert.Equal("1234", win.scoreGO.GetComponentInChildren<TMPro.TextMeshPro>().text);
            Assert.True(win.starGO1.activeSelf && !win.starGO2.activeSelf);
            Tap(button);
            Engine.Run(0.5f);
            // Levels are stored 0-based, so Close and Replay keep 0 and Next moves to 1.
            Assert.Equal((scene, level), (SceneManager.GetActiveScene().name, Common.GetIntVal(Common.KEY_CURR_LEVEL)));
        }

        List<Sprite> goals = new List<Sprite> { Scenes.NewSprite("goal0"), Scenes.NewSprite("goal1") };
        Play.Level(1);
        // Goal 0 is met and goal 1 is not, so the items must show Check and then XMark.
        GameFace.Inst.SetItemTaskState(0, true);
        GameFace.Inst.OutOfMove(goals);
        Engine.Run(1f);
        OutOfMove outOfMove = Popup<OutOfMove>().GetComponent<OutOfMove>();
        Assert.Equal(new[] { "goal0", "goal1" }, outOfMove.itemLst.Take(2).Select(g => g.GetComponent<SpriteRenderer>().sprite.name));
        Assert.Equal(new[] { "Check", "XMark" }, outOfMove.itemLst.Take(2).Select(g => g.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite.name));
        Tap("MoreMoves");
        Engine.Run(0.5f);
        // Level 1 still holds its 25 moves, and MoreMoves adds 5, giving 30. The cover and popup
        // clones must both be gone afterwards.
        Assert.Equal(30, Play.Moves);
        Assert.Null(Play.Find("Cover(Clone)"));
        Assert.Null(Play.Find("OutOfMovePopup(Clone)"));
        GameFace.Inst.OutOfMove(goals);
        Engine.Run(1f);
        Tap("Close");
        Assert.Equal("LevelScene", SceneManager.GetActiveScene().name);

        Play.Level(1);
        GameFace.Inst.StartInputOpen(goals, new List<int> { 10, 12 });
        Engine.Run(1f);
        StartInput start = Popup<StartInput>().GetComponent<StartInput>();
        // The goal counts 10 and 12 appear as text on the first two items.
        Assert.Equal(new[] { "10", "12" }, start.itemLst.Take(2).Select(g => g.GetComponentInChildren<TMPro.TextMeshPro>().text));
        Tap("btn_start_play");
        // The start button's pressOnce flag reads false after the tap, and RelCoverInst removes
        // the cover within one frame.
        Assert.False(Play.Get<bool>(start, "pressOnce"));
        GameFace.Inst.RelCoverInst();
        Engine.Step();
        Assert.Null(Play.Find("Cover(Clone)"));
    }
}
