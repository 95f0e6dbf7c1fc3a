/*
 * Checks the level list: star sprites, numbers and locks on the level buttons, the page and dot
 * that open first, page turning, and what a click on an unlocked or a locked level does. Helpers
 * find a level button by name and look up its children, then read the scroll snap's current page
 * and the dots' sprites. The focused dot is recognised by sharing the controller's focus sprite.
 * Each test boots afresh with a chosen latest level, which decides the locks and the opening page.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;

public class LevelSceneTests
{
    /// <summary>
    /// Searches direct children only, by exact name; it returns null when there is no match, so
    /// Number and Shows would throw then.
    /// </summary>
    static GameObject Part(int level, string child)
    {
        Transform button = Play.Find("Level" + level).transform;
        for (int k = 0; k < button.childCount; k++)
        {
            if (button.GetChild(k).name == child) return button.GetChild(k).gameObject;
        }
        return null;
    }

    static string Number(int level) => Part(level, "Text").GetComponent<Text>().text;

    static bool Shows(int level, string child) => Part(level, child).activeInHierarchy;

    static int Page => Play.Find("HorizontalScrollSnap").GetComponent<HorizontalScrollSnap>().CurrentPage;

    static LevelController Controller => Play.Find("LevelController").GetComponent<LevelController>();

    static Sprite Focus => Controller.dotFocusGO.GetComponent<SpriteRenderer>().sprite;

    static Sprite Dot(int n) => Play.Find("Dot" + n).GetComponent<Image>().sprite;

    /// <summary>
    /// Reference sprite for a star count, taken from Page1's PanelArrange list; buttons are
    /// compared with it by reference.
    /// </summary>
    static Sprite StarSprite(int stars) => Play.Find("Page1").GetComponent<PanelArrange>().starLst[stars].GetComponent<SpriteRenderer>().sprite;

    static void OpenList(int latestLevel)
    {
        Play.Boot(latestLevel: latestLevel);
        Program.Run("click Play");
    }

    [Fact]
    public void LevelListShowsStarsNumbersAndLocks()
    {
        Play.Boot(latestLevel: 33);
        // Stars are stored per level index from 0, so key +0 belongs to button Level1 and +31 to
        // Level32.
        Common.SetIntVal(Common.KEY_STAR_LEVEL + 0, 2);
        Common.SetIntVal(Common.KEY_STAR_LEVEL + 31, 1);
        Program.Run("click Play");

        Assert.Equal("1", Number(1));
        Assert.Same(StarSprite(2), Part(1, "Star").GetComponent<Image>().sprite);
        Assert.Same(StarSprite(0), Part(2, "Star").GetComponent<Image>().sprite);
        Assert.Equal("32", Number(32));
        Assert.Same(StarSprite(1), Part(32, "Star").GetComponent<Image>().sprite);
        // With latest level 33, buttons up to 34 are open and 34 has no stars yet; from 35 up to
        // the last button, 120, they are locked.
        Assert.False(Shows(33, "Lock"));
        Assert.Equal("34", Number(34));
        Assert.False(Shows(34, "Star"));
        Assert.False(Shows(34, "Lock"));
        Assert.True(Shows(35, "Lock"));
        Assert.True(Shows(120, "Lock"));
        // Pages count from 0, so page 1 is marked by the second dot.
        Assert.Equal(1, Page);
        Assert.Same(Focus, Dot(2));
        Assert.NotSame(Focus, Dot(1));
    }

    // Latest level 29 is the last of page 1 and 30 the first of page 2; 119 is the last level.
    [Fact]
    public void ListOpensOnTheLatestLevelsPageAtPageEdges()
    {
        // The cases fit pages of 30 levels: 29 opens page 0, 30 page 1 and 119 page 3.
        foreach ((int latest, int page) in new[] { (29, 0), (30, 1), (119, 3) })
        {
            OpenList(latest);
            Assert.Equal(page, Page);
            Assert.Same(Focus, Dot(page + 1));
            // The button after the latest level is the playable one: unlocked and showing no
            // stars, while the latest level shows its star slot.
            Assert.Equal((latest + 1).ToString(), Number(latest + 1));
            Assert.False(Shows(latest + 1, "Lock"));
            Assert.False(Shows(latest + 1, "Star"));
            Assert.True(Shows(latest, "Star"));
        }
    }

    [Fact]
    public void DotOrStartPageTurnsThePage()
    {
        OpenList(33);
        // Dot3 turns to page index 2, and the dot shown before goes back to the background sprite.
        Program.Run("click Dot3");
        Assert.Equal(2, Page);
        Assert.Same(Focus, Dot(3));
        Assert.Same(Controller.dotBgGO.GetComponent<SpriteRenderer>().sprite, Dot(2));

        // StartPage sets the page from code and updates the dots the same way.
        Controller.StartPage(0);
        Assert.Equal(0, Page);
        Assert.Same(Focus, Dot(1));
        Assert.Same(Controller.dotBgGO.GetComponent<SpriteRenderer>().sprite, Dot(3));
    }

    [Fact]
    public void UnlockedLevelOpensLockedLevelDoesNothing()
    {
        OpenList(33);
        // Setting the current level to 5 beforehand shows that a locked click leaves it untouched.
        Common.SetIntVal(Common.KEY_CURR_LEVEL, 5);
        Program.Run("click Level35");
        Assert.Equal("LevelScene", SceneManager.GetActiveScene().name);
        Assert.Equal(5, Common.GetIntVal(Common.KEY_CURR_LEVEL));

        // Level34 stores its index, 33, as the current level and passes through MedScene, which
        // gives way to GameScene between 0.1 and 0.25 s.
        Program.Run("click Level34");
        Assert.Equal(33, Common.GetIntVal(Common.KEY_CURR_LEVEL));
        Assert.Equal("MedScene", SceneManager.GetActiveScene().name);
        Engine.Run(0.1f);
        Assert.Equal("MedScene", SceneManager.GetActiveScene().name);
        Engine.Run(0.15f);
        Assert.Equal("GameScene", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void HomeGoesBackToTheStartScreen()
    {
        OpenList(0);
        Program.Run("click Home");
        Assert.Equal("StartScene", SceneManager.GetActiveScene().name);
        Assert.NotNull(Play.Find("Play"));
    }
}
