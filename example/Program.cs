// The host: starts the game at StartScene, or at the scene named on the command line, runs frames
// on the engine clock and takes typed commands as the player's input, one a line, until `quit` or
// the end of input.
using System;
using System.Collections.Generic;
using System.Linq;
using GoogleMobileAds.Api;
using TMPro;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// Every lookup here filters Engine.Objects, and Click and Show walk that list in the same order,
/// which is what lets a click index match show's listing.
/// </summary>
public static class Program
{
    /// <summary>
    /// Frames stepped after the first scene loads and after each command except show and unknown
    /// ones, so that work a command starts, such as a scene load, has run before its reply is
    /// printed.
    /// </summary>
    public const int SettleFrames = 5;
    /// <summary>
    /// Name prefixes that show reports under open; any active object whose name starts with one
    /// counts, so a name such as cheerGOLst3 matches too.
    /// </summary>
    static readonly string[] Panels = { "IntroCanvas", "WinCanvas", "OutOfMoveCanvas", "OutOfMovePopup", "GameWinPopup", "StartInputPopup", "noMoreSwapGO", "noMoreMoveGO", "bonusTimeGO", "cheerGOLst" };

    public static void Main(string[] args)
    {
        Scenes.Register();
        // The first command-line argument, if given, names the scene and must be one of the names
        // Scenes.Register adds.
        Engine.LoadScene(args.Length > 0 ? args[0] : "StartScene");
        Engine.Step(SettleFrames);
        Console.WriteLine("Commands: show | click NAME [N] | swipe ROW COL up|down|left|right | tap X Y | wait SECONDS | quit");
        string line;
        // The loop ends on a trimmed quit or when ReadLine returns null at the end of input.
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            // Blank lines are skipped here because Run reads words[0], and an empty command would
            // leave no words.
            if (line.Trim().Length == 0) continue;
            Console.WriteLine(Run(line.Trim()));
        }
    }

    // Runs one command, then a few frames so that a click's scene load takes place.
    public static string Run(string command)
    {
        // RemoveEmptyEntries lets words be separated by several spaces; callers must pass at least
        // one word.
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string result = "";
        switch (words[0])
        {
            case "show":
                return Show();
            // A click with any other word count, like any command with the wrong count, falls
            // through to the unknown-command reply.
            case "click" when words.Length == 2 || words.Length == 3:
                // The reply names the button and the index if one was given, e.g. click Level5 2
                // gives clicked Level5 2 or no active button Level5 2.
                string target = string.Join(" ", words.Skip(1));
                // Without an index the first match is pressed; a non-numeric index makes int.Parse
                // throw.
                result = Click(words[1], words.Length == 3 ? int.Parse(words[2]) : 0) ? "clicked " + target : "no active button " + target;
                break;
            case "swipe" when words.Length == 4:
                result = Swipe(int.Parse(words[1]), int.Parse(words[2]), words[3]) ? "swiped" : "no piece at " + words[1] + " " + words[2];
                break;
            case "tap" when words.Length == 3:
                Tap(new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0f));
                result = "tapped";
                break;
            case "wait" when words.Length == 2:
                Engine.Run(float.Parse(words[1]));
                result = "waited " + words[1] + " s";
                break;
            default:
                // Unknown commands return before the settle step, so they leave the scene as it
                // was.
                return "unknown command: " + command;
        }
        // show returns before this step, so looking at the scene never advances it.
        Engine.Step(SettleFrames);
        return result;
    }

    // Presses the index-th active button named name, counted from 0 in the order that show lists them.
    public static bool Click(string name, int index = 0)
    {
        // Only objects active in the hierarchy with a Button or a pointer click handler count;
        // ElementAtOrDefault gives null when fewer than index + 1 match, so click Close 1 needs
        // two active Close buttons.
        GameObject go = Engine.Objects.Where(o => o.name == name && o.activeInHierarchy && (o.GetComponent<Button>() != null || o.GetComponent<IPointerClickHandler>() != null)).ElementAtOrDefault(index);
        if (go == null) return false;
        Button button = go.GetComponent<Button>();
        // A Button's onClick listeners are invoked directly, with no pointer event.
        if (button != null) button.onClick.Invoke();
        else go.GetComponent<IPointerClickHandler>().OnPointerClick(new PointerEventData(null));
        return true;
    }

    public static void Tap(Vector3 screen)
    {
        // Press and release are a frame apart, each followed by a step.
        Input.PressMouse(screen);
        Engine.Step();
        Input.ReleaseMouse(screen);
        Engine.Step();
    }

    // Mouse down on the piece at ROW COL, mouse up one cell away.
    public static bool Swipe(int row, int col, string dir)
    {
        GameObject piece = Piece(row, col);
        if (piece == null) return false;
        // The press starts at the piece's centre in screen pixels.
        Vector3 start = Camera.main.WorldToScreenPoint(piece.transform.position);
        // One cell in screen pixels: the sprite's world width divided by 0.94, turned into a
        // screen x and measured from where the world origin lands. With the camera Scenes builds
        // (orthographic size 6.67 for a 1334-pixel screen, so 100 pixels per world unit), a width
        // of 0.94 gives 100 pixels.
        float cell = Camera.main.WorldToScreenPoint(new Vector3(piece.GetComponent<SpriteRenderer>().bounds.size.x / 0.94f, 0f, 0f)).x - Camera.main.WorldToScreenPoint(new Vector3(0f, 0f, 0f)).x;
        Vector3 end = start;
        // Screen y grows upward, so up adds to y.
        if (dir == "up") end.y += cell;
        else if (dir == "down") end.y -= cell;
        else if (dir == "left") end.x -= cell;
        else if (dir == "right") end.x += cell;
        else return false;
        // Only a press at the start and a release at the end are sent, with no moves between them.
        Input.PressMouse(start);
        Engine.Step();
        Input.ReleaseMouse(end);
        Engine.Step();
        return true;
    }

    // The touchable piece named value_row_col, as GameController reads it.
    public static GameObject Piece(int row, int col) =>
        Engine.Objects.FirstOrDefault(o => o.activeInHierarchy && o.GetComponent<Collider2D>() != null && Cell(o.name) is int[] c && c[1] == row && c[2] == col);

    /// <summary>
    /// Parses a name of three underscore-separated integers, read as value, row and column: 3_4_5
    /// gives [3, 4, 5], while bg_blur_1 or a name with two parts gives null.
    /// </summary>
    static int[] Cell(string name)
    {
        string[] parts = name.Split('_');
        int[] cell = new int[3];
        if (parts.Length != 3) return null;
        for (int k = 0; k < 3; k++)
        {
            // TryParse writes each part straight into the array, and one bad part rejects the
            // whole name.
            if (!int.TryParse(parts[k], out cell[k])) return null;
        }
        return cell;
    }

    // The board as rows of piece values read from the pieces' names; "." where no piece stands.
    public static int?[,] Board()
    {
        // Pieces are active objects with a Collider2D whose names parse; other colliders, such as
        // the popup buttons named Close or Play, drop out here.
        List<int[]> cells = Engine.Objects.Where(o => o.activeInHierarchy && o.GetComponent<Collider2D>() != null).Select(o => Cell(o.name)).Where(c => c != null).ToList();
        // With no pieces the result is null, and show then leaves out its covers and board lines.
        if (cells.Count == 0) return null;
        // The size comes from the largest row and column seen: pieces at 0,0 and 2,3 give a 3 by 4
        // board with null where no piece stands; two pieces in one cell leave the later one.
        int?[,] board = new int?[cells.Max(c => c[1]) + 1, cells.Max(c => c[2]) + 1];
        foreach (int[] c in cells) board[c[1], c[2]] = c[0];
        return board;
    }

    public static string Show()
    {
        List<string> lines = new List<string> { "scene: " + SceneManager.GetActiveScene().name };
        List<GameObject> active = Engine.Objects.Where(o => o.activeInHierarchy).ToList();
        foreach (GameObject go in active)
        {
            // Text is read from a UI Text, else from a TextMeshPro.
            string text = go.GetComponent<Text>()?.text ?? go.GetComponent<TextMeshPro>()?.text;
            // Generic child names get their parent's name in front, e.g. Level5/Text or
            // Goal0/Count, so rows with the same child name stay apart.
            string label = go.name == "Text" || go.name == "Count" || go.name == "Mark" || go.name == "Star" || go.name == "Check" ? go.transform.parent.name + "/" + go.name : go.name;
            Image image = go.GetComponent<Image>();
            // Any Image colour other than white counts as a selection mark, such as the one
            // Example02ScrollViewCell sets.
            bool highlighted = image != null && !image.color.Equals(Color.white);
            if (!string.IsNullOrEmpty(text)) lines.Add("  " + label + ": " + text + (highlighted ? " (selected)" : ""));
            Sprite picture = image?.sprite;
            if (picture != null) lines.Add("  " + label + ": [" + picture.name + "]");
            SoftMaskScript mask = go.GetComponent<SoftMaskScript>();
            // The soft mask's CutOff with at most three decimals, e.g. 0.25 or 1.
            if (mask != null) lines.Add("  " + go.name + ": CutOff " + mask.CutOff.ToString("0.###"));
        }
        // Active objects with an Image named ...Off, such as the MusicOff and SoundOff images
        // MainButton makes.
        string off = string.Join(" ", active.Where(o => o.name.EndsWith("Off") && o.GetComponent<Image>() != null).Select(o => o.name));
        if (off.Length > 0) lines.Add("off icons: " + off);
        List<string> locked = active.Where(o => o.name == "Lock").Select(o => o.transform.parent.name).ToList();
        // Only the first and last locked level and the count are shown, e.g. locked: Level2 ...
        // Level90 (89).
        if (locked.Count > 0) lines.Add("locked: " + locked.First() + " ... " + locked.Last() + " (" + locked.Count + ")");
        string open = string.Join(" ", active.Where(o => Panels.Any(p => o.name.StartsWith(p))).Select(o => o.name));
        lines.Add("open: " + (open.Length > 0 ? open : "none"));
        if (AudioPlay.instance != null)
        {
            List<AudioClip> shots = AudioPlay.instance.audio.oneShots;
            // Since gives how many clips were added after the previous show, and Skip keeps just
            // those last ones, grouped by name with a count, e.g. clickClip x2 breakClip; a list
            // that shrank is listed whole.
            string effects = string.Join(" ", shots.Skip(shots.Count - Since("effects", shots.Count)).GroupBy(c => c.name).Select(g => g.Key + (g.Count() > 1 ? " x" + g.Count() : "")));
            lines.Add("sound: music " + (AudioPlay.instance.audio.isPlaying ? "playing" : "stopped") + "; effects: " + (effects.Length > 0 ? effects : "none"));
        }
        // Each counter has its own key in seen, so both report growth since the previous show.
        lines.Add("ads: " + Since("interstitials", InterstitialAd.showCount) + " interstitials, " + Since("videos", Advertisement.showCount) + " rewarded videos");
        int?[,] board = Board();
        if (board != null)
        {
            // Counts active objects whose names start with a prefix; cover objects are only
            // counted, not placed on the board.
            int Covers(string prefix) => active.Count(o => o.name.StartsWith(prefix));
            lines.Add("covers: " + Covers("bg_blur_") + " background layers, " + (Covers("lock_") + Covers("top_lock_")) + " locks, " + Covers("OnTop_") + " on-top pieces");
            lines.Add("board:");
            for (int i = 0; i < board.GetLength(0); i++)
            {
                string row = "";
                // Each cell is padded to five characters: the value plus a kind letter from its
                // sprite, e.g. 3x, or . for an empty cell.
                for (int j = 0; j < board.GetLength(1); j++) row += (board[i, j] == null ? "." : board[i, j] + Kind(Piece(i, j))).PadLeft(5);
                lines.Add(row);
            }
        }
        return string.Join(Environment.NewLine, lines);
    }

    // A special piece's kind, as its sprite shows it: x or y (striped), w (wrapped) or b (bright, a
    // wrapped piece that has gone off once).
    static string Kind(GameObject piece)
    {
        // A missing piece or sprite gives an empty name and so no letter.
        string sprite = piece?.GetComponent<SpriteRenderer>().sprite?.name ?? "";
        // Only these four prefixes give a letter, the first one lowercased: Wrapped2 gives w,
        // while any other sprite gives none.
        return new[] { "XStripe", "YStripe", "Wrapped", "Bright" }.Any(sprite.StartsWith) ? sprite.Substring(0, 1).ToLower() : "";
    }

    /// <summary>
    /// The last value reported for each counter key, kept across show calls.
    /// </summary>
    static readonly Dictionary<string, int> seen = new Dictionary<string, int>();

    // How much a count has grown since the last show; a count that the engine restarted counts from 0.
    static int Since(string key, int count)
    {
        // TryGetValue leaves last at 0 for a key not yet seen, so the first show reports the whole
        // count.
        seen.TryGetValue(key, out int last);
        seen[key] = count;
        // E.g. last 4 and now 6 gives 2; last 6 and now 2 gives 2, read as a restart.
        return count >= last ? count - last : count;
    }
}
