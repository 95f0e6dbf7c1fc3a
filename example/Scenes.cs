// The host's part of Unity: the four scenes of the game and the UI Extensions example scenes built
// in code from blank placeholder sprites, holding the objects, components, references, tags and
// colliders that the scripts read.
using System;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.UI.Extensions.Examples;

/// <summary>
/// Each builder makes its own camera first, since NewCanvas scales canvases by Camera.main.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// The level scene makes MAX_LEVEL / 30 pages with integer division, so levels past the last
    /// full page get no button.
    /// </summary>
    public const int LevelsPerPage = 30;

    public static void Register()
    {
        // The screen size is set before any scene is built because NewCamera and NewCanvas size
        // themselves from it; the camera's orthographic size becomes 1334 / 200 = 6.67.
        Screen.width = 750;
        Screen.height = 1334;
        // These names are the ones Engine.LoadScene, and so the command line, can be given.
        Engine.RegisterScene("StartScene", BuildStartScene);
        Engine.RegisterScene("LevelScene", BuildLevelScene);
        Engine.RegisterScene("MedScene", BuildMedScene);
        Engine.RegisterScene("GameScene", BuildGameScene);
        // The three example scenes share one builder; the flag gives the 02 and 03 cells a button
        // and an image.
        Engine.RegisterScene("Example01Scene", () => BuildScrollScene(typeof(Example01Scene), typeof(Example01ScrollView), typeof(Example01ScrollViewCell), false));
        Engine.RegisterScene("Example02Scene", () => BuildScrollScene(typeof(Example02Scene), typeof(Example02ScrollView), typeof(Example02ScrollViewCell), true));
        Engine.RegisterScene("Example03Scene", () => BuildScrollScene(typeof(Example03Scene), typeof(Example03ScrollView), typeof(Example03ScrollViewCell), true));
        Engine.RegisterScene("CooldownScene", BuildCooldownScene);
    }

    public static void BuildStartScene()
    {
        NewCamera();
        // The audio object carries the music clip on its AudioSource and a blank clip for each
        // sound field.
        GameObject audioGo = new GameObject("AudioPlay", typeof(AudioSource));
        audioGo.GetComponent<AudioSource>().clip = Clip("music");
        AudioPlay audioPlay = audioGo.AddComponent<AudioPlay>();
        foreach (string clip in new[] { "clickClip", "swapRightClip", "swapWrongClip", "collectedClip", "turnClip", "breakClip", "successClip", "failClip", "alertClip", "cheerClip" })
        {
            // Each name must be a field of AudioPlay, since Set looks fields up by name.
            Set(audioPlay, clip, Clip(clip));
        }
        new GameObject("Ads", typeof(Ads));
        new GameObject("RewardAds", typeof(RewardAds));

        Transform canvas = NewCanvas("Canvas");
        // StartScene is created before the buttons because their click handlers are its methods,
        // and MainButton returns the off images it keeps.
        StartScene startScene = new GameObject("StartScene").AddComponent<StartScene>();
        startScene.imgMusicOff = MainButton("Music", canvas, startScene.MusicBtnOnClick);
        startScene.imgAudioOff = MainButton("Sound", canvas, startScene.AudioBtnOnClick);
        NewButton("Play", canvas, startScene.PlayBtnOnClick);
    }

    public static void BuildLevelScene()
    {
        NewCamera();
        Transform canvas = NewCanvas("Canvas");
        // The scroll snap's Content child holds one page per 30 levels, while the page dots sit on
        // the canvas itself.
        GameObject hss = UiObject("HorizontalScrollSnap", canvas);
        HorizontalScrollSnap scrollSnap = hss.AddComponent<HorizontalScrollSnap>();
        Transform content = UiObject("Content", hss.transform).transform;
        // The three star prefabs are shared by every page.
        List<GameObject> stars = new List<GameObject> { Prefab("Star0"), Prefab("Star1"), Prefab("Star2") };

        LevelController controller = new GameObject("LevelController").AddComponent<LevelController>();
        controller.hss = hss;
        controller.dotBgGO = Prefab("DotBg");
        controller.dotFocusGO = Prefab("DotFocus");
        controller.dotLst = new List<GameObject>();
        for (int p = 0; p < Common.MAX_LEVEL / LevelsPerPage; p++)
        {
            GameObject page = UiObject("Page" + (p + 1), content);
            GridLayoutGroup grid = page.AddComponent<GridLayoutGroup>();
            // Grid cells are 110 pixels square with a constraint count of five.
            grid.cellSize = new Vector2(110f, 110f);
            grid.constraintCount = 5;
            PanelArrange panel = page.AddComponent<PanelArrange>();
            // Pages are counted from 0 here and in PaginationScript.Page, but their names and dots
            // from 1.
            panel.currPage = p;
            panel.canvas = canvas.gameObject;
            panel.starLst = stars;
            for (int k = 1; k <= LevelsPerPage; k++)
            {
                // Level numbers run on across pages from 1: page index 1 with k 1 gives Level31.
                GameObject button = UiObject("Level" + (p * LevelsPerPage + k), page.transform);
                button.AddComponent<Button>();
                Btn btn = button.AddComponent<Btn>();
                // The children are named Text, Star and Lock, names show prefixes with the
                // button's name, and active Lock objects are what show counts as locked; each lock
                // starts hidden.
                btn.textLevel = UiObject("Text", button.transform).AddComponent<Text>();
                btn.imgStar = UiObject("Star", button.transform).AddComponent<Image>();
                btn.imgLock = UiObject("Lock", button.transform).AddComponent<Image>();
                btn.imgLock.gameObject.SetActive(false);
            }

            GameObject dot = UiObject("Dot" + (p + 1), canvas);
            dot.AddComponent<Image>();
            PaginationScript pagination = dot.AddComponent<PaginationScript>();
            pagination.hss = scrollSnap;
            pagination.Page = p;
            controller.dotLst.Add(dot);
        }
        // The page-change listener is added once every page and dot exists.
        scrollSnap.OnSelectionPageChangedEvent.AddListener(controller.PageChange);
        NewButton("Home", canvas, controller.HomeBtnClick);
    }

    public static void BuildMedScene()
    {
        NewCamera();
        new GameObject("MedScene", typeof(MedScene));
    }

    public static void BuildGameScene()
    {
        NewCamera();
        Transform canvas = NewCanvas("Canvas");
        // The controller and face are built before the Restart button, whose handler is the face's
        // ResetPlay.
        BuildGameController();
        GameFace face = BuildGameFace(canvas);
        NewButton("Restart", canvas, face.ResetPlay);

        // Overlay canvases take screen pixel positions, and each popup frame starts off-screen to
        // the left.
        Transform introCanvas = NewCanvas("IntroCanvas", true);
        PrevGameController intro = new GameObject("PrevGameController").AddComponent<PrevGameController>();
        intro.myCanvas = introCanvas.gameObject;
        intro.frameIntroGO = Frame("IntroFrame", introCanvas, 600f, 400f);
        intro.taskItemLst = new List<TaskItem>();
        // Three intro goal slots, each image and count hidden.
        for (int k = 0; k < 3; k++)
        {
            TaskItem item = new TaskItem();
            item.img = UiObject("IntroGoal" + k, intro.frameIntroGO.transform).AddComponent<Image>();
            item.txtCount = UiObject("IntroCount" + k, intro.frameIntroGO.transform).AddComponent<Text>();
            item.img.gameObject.SetActive(false);
            item.txtCount.gameObject.SetActive(false);
            intro.taskItemLst.Add(item);
        }

        Transform winCanvas = NewCanvas("WinCanvas", true);
        FrameGameWin win = new GameObject("FrameGameWin").AddComponent<FrameGameWin>();
        win.myCanvas = winCanvas.gameObject;
        win.frameGWGO = Frame("WinFrame", winCanvas, 600f, 500f);
        win.txtScore = UiObject("WinScore", win.frameGWGO.transform).AddComponent<Text>();
        win.starLst = new List<Image>();
        for (int k = 0; k < 3; k++)
        {
            Image star = UiObject("WinStar" + k, win.frameGWGO.transform).AddComponent<Image>();
            // Every win star gets the StarLit sprite.
            star.sprite = NewSprite("StarLit");
            win.starLst.Add(star);
        }
        win.starDisableLst = new List<GameObject> { Prefab("StarDisabled1"), Prefab("StarDisabled2") };
        NewButton("Close", win.frameGWGO.transform, win.Close);
        NewButton("Next", win.frameGWGO.transform, win.Next);
        NewButton("Replay", win.frameGWGO.transform, win.Replay);
        // The win canvas is hidden only after its frame, stars and buttons are in place.
        winCanvas.gameObject.SetActive(false);

        Transform outCanvas = NewCanvas("OutOfMoveCanvas", true);
        FrameOutOfMove outOfMove = new GameObject("FrameOutOfMove").AddComponent<FrameOutOfMove>();
        outOfMove.myCanvas = outCanvas.gameObject;
        outOfMove.frameOOfMGO = Frame("OutOfMoveFrame", outCanvas, 600f, 500f);
        NewButton("Close", outOfMove.frameOOfMGO.transform, outOfMove.Close);
        NewButton("MoreMoves", outOfMove.frameOOfMGO.transform, outOfMove.PlayVieoOn);
        outCanvas.gameObject.SetActive(false);
    }

    // A UI Extensions example as the inspector wires it: the scene, its scroll view with a position
    // controller, and in the view a cell template (message text, and a button where the cell has
    // one) and the container that the cells are made in.
    static void BuildScrollScene(Type sceneType, Type viewType, Type cellType, bool button)
    {
        NewCamera();
        GameObject viewGo = UiObject("ScrollView", NewCanvas("Canvas"));
        // Components are added by type and their serialized fields filled by name through Set, so
        // the field names must match the example classes.
        Component view = viewGo.AddComponent(viewType);
        Set(view, "scrollPositionController", viewGo.AddComponent<ScrollPositionController>());
        GameObject cell = UiObject("Cell", viewGo.transform);
        Component cellScript = cell.AddComponent(cellType);
        // Every cell gets a message Text; flagged cells also get the button and image
        // Example02ScrollViewCell reads.
        Set(cellScript, "message", cell.AddComponent<Text>());
        if (button)
        {
            Set(cellScript, "button", cell.AddComponent<Button>());
            Set(cellScript, "image", cell.AddComponent<Image>());
        }
        // The template cell and the container go to the view only after the cell is complete.
        Set(view, "cellBase", cell);
        Set(view, "cellContainer", UiObject("Container", viewGo.transform).transform);
        // The scene script is made last and given the finished view.
        Set(new GameObject("Scene").AddComponent(sceneType), "scrollView", view);
    }

    // A cooldown button and the soft mask that its effect cuts off as the cooldown runs.
    static void BuildCooldownScene()
    {
        NewCamera();
        Transform canvas = NewCanvas("Canvas");
        CooldownButton cooldown = UiObject("Cooldown", canvas).AddComponent<CooldownButton>();
        cooldown.CooldownTimeout = 2f;
        // The effect is given the cooldown button it follows.
        UiObject("Effect", canvas).AddComponent<CooldownEffect_SAUIM>().cooldown = cooldown;
    }

    static void BuildGameController()
    {
        GameController game = new GameObject("GameController").AddComponent<GameController>();
        // The score prefab has a Text child holding a TextMeshPro.
        game.scoreGO = Prefab("scoreGO", false, prefab => Child(prefab, "Text").AddComponent<TextMeshPro>());
        // Fields whose prefabs get a BoxCollider2D, which is what lets Program find them as
        // pieces.
        string[] pieces = { "items", "special5Item", "itemStaticLst", "itemTileUnderLst", "itemTileCollectLst" };
        // Each public instance field still null gets placeholder prefabs by its type: one named
        // for the field for a GameObject, ten named field0 to field9 for a List<GameObject>, and
        // two without colliders for a GameObject[].
        foreach (FieldInfo f in typeof(GameController).GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            bool collider = Array.IndexOf(pieces, f.Name) >= 0;
            // scoreGO was set above, so it keeps its own prefab.
            if (f.GetValue(game) != null) continue;
            if (f.FieldType == typeof(GameObject))
            {
                f.SetValue(game, Prefab(f.Name, collider));
            }
            else if (f.FieldType == typeof(List<GameObject>))
            {
                List<GameObject> list = new List<GameObject>();
                // E.g. itemStaticLst gets itemStaticLst0 to itemStaticLst9, each with a collider.
                for (int k = 0; k < 10; k++) list.Add(Prefab(f.Name + k, collider));
                f.SetValue(game, list);
            }
            else if (f.FieldType == typeof(GameObject[]))
            {
                f.SetValue(game, new[] { Prefab(f.Name + 0), Prefab(f.Name + 1) });
            }
        }
        // items is a List<ITEMS>, which no branch above fills, so it is set here: six colours,
        // each with six variants named kind plus colour, all with colliders; the XStripe, YStripe,
        // Wrapped and Bright names are what Program.Kind reads from a sprite.
        game.items = new List<ITEMS>();
        for (int c = 0; c < 6; c++)
        {
            game.items.Add(new ITEMS
            {
                normalItem = Prefab("Normal" + c, true),
                brightItem = Prefab("Bright" + c, true),
                xItem = Prefab("XStripe" + c, true),
                yItem = Prefab("YStripe" + c, true),
                bombItem = Prefab("Bomb" + c, true),
                wrappedItem = Prefab("Wrapped" + c, true),
            });
        }
    }

    static GameFace BuildGameFace(Transform canvas)
    {
        GameFace face = new GameObject("GameFace").AddComponent<GameFace>();
        face.frameLevelGO = UiObject("FrameLevel", canvas);
        face.frameScoreGO = UiObject("FrameScore", canvas);
        face.frameMoveGO = UiObject("FrameMove", canvas);
        // The task frame is 500 by 120; the other frames keep the 100 by 100 default.
        face.frameTaskGO = UiObject("FrameTask", canvas, 500f, 120f);
        face.txtLevel = UiObject("Level", face.frameLevelGO.transform).AddComponent<Text>();
        face.txtScore = UiObject("Score", face.frameScoreGO.transform).AddComponent<Text>();
        face.txtMove = UiObject("Moves", face.frameMoveGO.transform).AddComponent<Text>();
        face.itemTaskLst = new List<ITEM_TASK>();
        for (int k = 0; k < 3; k++)
        {
            ITEM_TASK task = new ITEM_TASK();
            task.itemGO = UiObject("Goal" + k, face.frameTaskGO.transform);
            task.itemGO.AddComponent<Image>();
            // The Check and Count children are named so show labels them Goal0/Check and
            // Goal0/Count; the check and the whole slot start hidden.
            task.imgCheck = UiObject("Check", task.itemGO.transform).AddComponent<Image>();
            task.imgCheck.sprite = NewSprite("Check");
            task.txtCount = UiObject("Count", task.itemGO.transform).AddComponent<Text>();
            task.imgCheck.gameObject.SetActive(false);
            task.itemGO.SetActive(false);
            face.itemTaskLst.Add(task);
        }

        face.sliderGO = UiObject("Slider", canvas);
        face.sliderGO.AddComponent<Slider>().maxValue = 100f;
        // The Star script sits on the slider, with three star images under it and a yellow star
        // sprite.
        Star star = face.sliderGO.AddComponent<Star>();
        star.yellowStarSprite = NewSprite("YellowStar");
        star.starLst = new List<GameObject>();
        for (int k = 0; k < 3; k++)
        {
            GameObject s = UiObject("Star" + k, face.sliderGO.transform);
            s.AddComponent<Image>();
            star.starLst.Add(s);
        }

        // The popups below are prefabs: each build callback adds children before the prefab is
        // made, so the children belong to it.
        face.coverGO = Prefab("Cover");
        face.frameOutOfMoveGO = Prefab("OutOfMovePopup", false, popup =>
        {
            OutOfMove o = popup.AddComponent<OutOfMove>();
            // Child positions are in the popup's local units, e.g. 0, -0.35 puts MoreMoves below
            // the centre.
            o.textFrameGO = Child(popup, "TextFrame", 0f, 0.2f);
            o.textOutOfMoveGO = Child(popup, "OutOfMoveLabel", 0f, 0.3f);
            Child(o.textOutOfMoveGO, "Text").AddComponent<TextMeshPro>().text = "Out of moves";
            // Popup buttons each carry a tag and a BoxCollider2D.
            o.closeBtnGO = Button(popup, "Close", "OUTOFMOVE_CLOSE", 0.4f, 0.4f);
            o.moreMoveGO = Button(popup, "MoreMoves", "BTN_5MOVES", 0f, -0.35f);
            // The goal marks get the Check sprite.
            o.itemLst = Items(popup, "Goal", child => child.AddComponent<SpriteRenderer>().sprite = NewSprite("Check"));
            o.checkGO = Child(popup, "CheckMark");
            o.xGO = Child(popup, "XMark");
            o.frameMoreMoveGO = Child(popup, "MoreMoveFrame", 0f, -0.35f);
        });
        face.frameGameWinGO = Prefab("GameWinPopup", false, popup =>
        {
            GameWin w = popup.AddComponent<GameWin>();
            w.light0 = Child(popup, "Light0", -0.25f, 0.2f);
            w.light1 = Child(popup, "Light1", 0f, 0.25f);
            // Only Light1 and Light2 get a Glow child.
            Child(w.light1, "Glow");
            w.light2 = Child(popup, "Light2", 0.25f, 0.2f);
            Child(w.light2, "Glow");
            w.textFrameGO = Child(popup, "TextFrame");
            w.lblLCGO = Child(popup, "LevelLabel", 0f, 0.35f);
            w.scoreLblGO = Child(popup, "ScoreLabel", -0.1f, 0f);
            Child(w.scoreLblGO, "Text").AddComponent<TextMeshPro>().text = "Score";
            w.scoreGO = Child(popup, "Score", 0.1f, 0f);
            Child(w.scoreGO, "Text").AddComponent<TextMeshPro>();
            w.starGO0 = Child(popup, "Star0", -0.25f, 0.2f);
            w.starGO1 = Child(popup, "Star1", 0f, 0.25f);
            w.starGO2 = Child(popup, "Star2", 0.25f, 0.2f);
            // Star0 starts visible and the other two start hidden.
            w.starGO1.SetActive(false);
            w.starGO2.SetActive(false);
            w.replayBtnGO = Button(popup, "Replay", "BTN_REPLAY", -0.25f, -0.35f);
            w.nextBtnGO = Button(popup, "Next", "BTN_NEXT", 0.25f, -0.35f);
            w.closeBtnGO = Button(popup, "Close", "GAME_WIN_CLOSE", 0.4f, 0.4f);
        });
        face.frameStartInputGO = Prefab("StartInputPopup", false, popup =>
        {
            StartInput s = popup.AddComponent<StartInput>();
            s.lblStartGO = Child(popup, "StartLabel", 0f, 0.4f);
            Child(s.lblStartGO, "Text").AddComponent<TextMeshPro>().text = "Goals";
            s.lblLevelGO = Child(popup, "LevelLabel", 0f, 0.3f);
            Child(s.lblLevelGO, "Text").AddComponent<TextMeshPro>();
            s.textFrameGO = Child(popup, "TextFrame");
            s.btnPlayGO = Button(popup, "Play", "BTN_START_PLAY", 0f, -0.35f);
            // Start input goals hold a TextMeshPro instead of a sprite.
            s.itemLst = Items(popup, "Goal", child => child.AddComponent<TextMeshPro>());
        });
        return face;
    }

    // Three goal icons in a row, hidden until a popup fills them; each child holds the mark or count.
    static List<GameObject> Items(GameObject popup, string name, Action<GameObject> fill)
    {
        List<GameObject> items = new List<GameObject>();
        for (int k = 0; k < 3; k++)
        {
            // For k = 0, 1 and 2 the goals sit at x -0.2, 0 and 0.2, all at y 0.05.
            GameObject item = Child(popup, name + k, -0.2f + 0.2f * k, 0.05f);
            // The Mark has no renderer of its own until fill adds one, and show labels it with the
            // goal's name, e.g. Goal1/Mark.
            GameObject mark = new GameObject("Mark");
            mark.transform.SetParent(item.transform, false);
            fill(mark);
            item.SetActive(false);
            items.Add(item);
        }
        return items;
    }

    static GameObject Button(GameObject popup, string name, string tag, float x, float y)
    {
        GameObject button = Child(popup, name, x, y);
        button.tag = tag;
        button.AddComponent<BoxCollider2D>();
        return button;
    }

    // A sprite child at a local position, a tenth of its parent's size.
    static GameObject Child(GameObject parent, string name, float x = 0f, float y = 0f)
    {
        // Each child's sprite is named after the child.
        GameObject child = new GameObject(name, typeof(SpriteRenderer));
        child.GetComponent<SpriteRenderer>().sprite = NewSprite(name);
        child.transform.SetParent(parent.transform, false);
        child.transform.localPosition = new Vector3(x, y, 0f);
        child.transform.localScale = new Vector3(0.1f, 0.1f, 1f);
        return child;
    }

    // A prefab: an object named for its role with a blank sprite, kept out of the scene.
    public static GameObject Prefab(string name, bool collider = false, Action<GameObject> build = null)
    {
        // The sprite carries the prefab's name, which Kind and show read.
        GameObject go = new GameObject(name, typeof(SpriteRenderer));
        go.GetComponent<SpriteRenderer>().sprite = NewSprite(name);
        if (collider) go.AddComponent<BoxCollider2D>();
        // build runs before MakePrefab so that what it adds is part of the prefab.
        build?.Invoke(go);
        Engine.MakePrefab(go);
        return go;
    }

    public static Sprite NewSprite(string name)
    {
        // Every sprite is the same blank rectangle; only the name tells them apart.
        Sprite sprite = Sprite.Create(new Rect(0f, 0f, 100f, 100f), 100f);
        sprite.name = name;
        return sprite;
    }

    /// <summary>
    /// One second of mono sound: 44100 samples at 44100 Hz.
    /// </summary>
    static AudioClip Clip(string name) => AudioClip.Create(name, 44100, 1, 44100, false);

    static void NewCamera()
    {
        GameObject go = new GameObject("Main Camera", typeof(Camera));
        // The MainCamera tag is what lets Camera.main find it, which NewCanvas and Program.Swipe
        // need.
        go.tag = "MainCamera";
        go.transform.position = new Vector3(0f, 0f, -10f);
        // 1334 / 200 = 6.67, so the view is 13.34 world units high and one world unit is 100
        // screen pixels.
        go.GetComponent<Camera>().orthographicSize = Screen.height / 200f;
    }

    // A screen-space camera canvas maps its pixels onto world units; an overlay canvas (the
    // popup frames, which move to screen pixel positions) takes screen pixels as world positions.
    static Transform NewCanvas(string name, bool overlay = false)
    {
        // A root object sized to the whole screen, 750 by 1334.
        Transform canvas = UiObject(name, null, Screen.width, Screen.height).transform;
        // An overlay canvas is centred at screen pixel 375, 667.
        if (overlay) canvas.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        else canvas.localScale = new Vector3(2f * Camera.main.orthographicSize / Screen.height, 2f * Camera.main.orthographicSize / Screen.height, 1f);
        return canvas;
    }

    // A popup frame waits off the left edge until its script moves it in.
    static GameObject Frame(string name, Transform canvas, float width, float height)
    {
        GameObject frame = UiObject(name, canvas, width, height);
        // -750, one screen width left of the canvas centre.
        frame.transform.localPosition = new Vector3(-Screen.width, 0f, 0f);
        return frame;
    }

    public static GameObject UiObject(string name, Transform parent, float width = 100f, float height = 100f)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        ((RectTransform)go.transform).sizeDelta = new Vector2(width, height);
        // false keeps the local size and position; a null parent leaves the object at the root.
        go.transform.SetParent(parent, false);
        return go;
    }

    public static Button NewButton(string name, Transform parent, UnityAction onClick)
    {
        Button button = UiObject(name, parent).AddComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }

    // A start screen button with a BtnMain holding its hidden "off" image.
    static Image MainButton(string name, Transform parent, UnityAction onClick)
    {
        Button button = NewButton(name, parent, onClick);
        BtnMain main = button.gameObject.AddComponent<BtnMain>();
        // The off image is named after its button, e.g. MusicOff, and starts hidden; show lists it
        // under off icons once it is active.
        main.imgOff = UiObject(name + "Off", button.transform).AddComponent<Image>();
        main.imgOff.gameObject.SetActive(false);
        return main.imgOff;
    }

    // Fills a serialized private field, as the inspector does.
    public static void Set(object target, string field, object value)
    {
        // For a misspelled name GetField returns null and SetValue throws, so a wrong name fails
        // while the scene is built.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }
}
