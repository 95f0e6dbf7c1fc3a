using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Drives the host's scenes as a player does; the engine is static, so each test starts afresh.
public static class Play
{
    public static void Boot(int seed = 1, int latestLevel = 0)
    {
        Engine.Reset();
        PlayerPrefs.DeleteAll();
        Common.SetIntVal(Common.KEY_LATEST_LEVEL, latestLevel);
        Random.InitState(seed);
        Scenes.Register();
        Engine.LoadScene("StartScene");
        Engine.Step(Program.SettleFrames);
    }

    // From the start screen through the level list into a level, past its intro and first board.
    public static void Level(int level, int seed = 1)
    {
        Boot(seed, level - 1);
        Program.Run("click Play");
        Program.Run("click Level" + level);
        Engine.Run(6.5f);
    }

    public static string Text(string name)
    {
        foreach (GameObject go in Engine.Objects)
        {
            if (go.name == name && go.activeInHierarchy)
                return go.GetComponent<UnityEngine.UI.Text>()?.text ?? go.GetComponent<TMPro.TextMeshPro>()?.text;
        }
        return null;
    }

    public static int Moves => int.Parse(Text("Moves"));

    public static int Score => int.Parse(Text("Score"));

    public static GameObject Find(string name)
    {
        foreach (GameObject go in Engine.Objects)
        {
            if (go.name == name && go.activeInHierarchy) return go;
        }
        return null;
    }

    public static T Get<T>(object target, string field) =>
        (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);

    public static void Set(object target, string field, object value) => Scenes.Set(target, field, value);

    public static object Call(object target, string method, params object[] args) =>
        target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);

    // Opens a level file that ships with the tests (under tests/Data) as the current level.
    public static void TestLevel(int k, int seed = 1)
    {
        Boot(seed);
        Common.SetIntVal(Common.KEY_CURR_LEVEL, k);
        Engine.LoadScene("GameScene");
        Engine.Run(6.5f);
    }

    public static void Swipe(int i, int j, string dir) => Program.Run("swipe " + i + " " + j + " " + dir);

    // Runs until the board has settled and takes touches again (ten seconds at most).
    public static void Settle()
    {
        for (int f = 0; f < 600 && !GameController.inst.touchAllowed; f++) Engine.Step();
    }

    public static ITEM_INFO Info(int i, int j) => Get<ITEM_INFO[,]>(GameController.inst, "itemInfo")[i, j];

    // What the player sees at a cell: the name of its piece's sprite (Normal4, YStripe4, Wrapped4 …).
    public static string Kind(int i, int j) => Program.Piece(i, j)?.GetComponent<SpriteRenderer>().sprite.name;

    // A goal slot's count in the header, or "done" once it is ticked.
    public static string Goal(int k)
    {
        Transform slot = Find("Goal" + k).transform;
        return slot.GetChild(0).gameObject.activeSelf ? "done" : slot.GetChild(1).GetComponent<UnityEngine.UI.Text>().text;
    }

    // Lays a 2x2 tiling of colours 0-3 over the plain pieces: no runs and no swap that makes one.
    public static void Checker()
    {
        int?[,] b = Program.Board();
        for (int i = 0; i < b.GetLength(0); i++)
        {
            for (int j = 0; j < b.GetLength(1); j++)
            {
                if (Plain(b[i, j])) Put(i % 2 * 2 + j % 2, i, j);
            }
        }
        Engine.Step();
    }

    public static int Played(string clip) => AudioPlay.instance.audio.oneShots.Count(c => c.name == clip);

    public static int Count(int value)
    {
        int n = 0;
        foreach (int? v in Program.Board()) n += v == value ? 1 : 0;
        return n;
    }

    // Puts a plain piece of colour val at row i, column j through the game's own InstForTest.
    public static void Put(int val, int i, int j) => Call(GameController.inst, "InstForTest", val, i, j);

    // A swipe of plain colours that lines up three, read off the board as a player would.
    public static (int, int, string) FindSwap()
    {
        int?[,] b = Program.Board();
        int rows = b.GetLength(0), cols = b.GetLength(1);
        for (int i = 0; i < rows; i++)
        {
            for (int j = 0; j < cols; j++)
            {
                foreach ((int di, int dj, string dir) in new[] { (0, 1, "right"), (1, 0, "down") })
                {
                    int i2 = i + di, j2 = j + dj;
                    if (i2 >= rows || j2 >= cols || !Plain(b[i, j]) || !Plain(b[i2, j2]) || b[i, j] == b[i2, j2]) continue;
                    (b[i, j], b[i2, j2]) = (b[i2, j2], b[i, j]);
                    bool run = RunAt(b, i, j) || RunAt(b, i2, j2);
                    (b[i, j], b[i2, j2]) = (b[i2, j2], b[i, j]);
                    if (run) return (i, j, dir);
                }
            }
        }
        return (-1, -1, null);
    }

    static bool Plain(int? v) => v >= 0 && v < 6;

    static bool RunAt(int?[,] b, int i, int j)
    {
        int h = 1, v = 1;
        for (int k = j - 1; k >= 0 && b[i, k] == b[i, j]; k--) h++;
        for (int k = j + 1; k < b.GetLength(1) && b[i, k] == b[i, j]; k++) h++;
        for (int k = i - 1; k >= 0 && b[k, j] == b[i, j]; k--) v++;
        for (int k = i + 1; k < b.GetLength(0) && b[k, j] == b[i, j]; k++) v++;
        return h >= 3 || v >= 3;
    }
}
