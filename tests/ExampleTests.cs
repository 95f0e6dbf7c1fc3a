/*
 * Loads the host's example scroll-view and cooldown scenes and checks what they show and how they
 * answer clicks. Load resets Engine, registers the scenes, loads one by name and steps three
 * frames, failing the test if any error was recorded. With then selects the active objects that
 * carry a given component.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.UI.Extensions.Examples;
using Xunit;

public class ExampleTests
{
    // The host's example scene, started by name as `dotnet run --project example -- SCENE` does.
    static void Load(string scene)
    {
        Engine.Reset();
        Scenes.Register();
        Engine.LoadScene(scene);
        Engine.Step(3);
        Assert.Empty(Engine.errors);
    }

    /// <summary>
    /// Objects that are not active in the hierarchy are left out, so a cell under an inactive
    /// parent is not counted.
    /// </summary>
    static GameObject[] With(Type type) => Engine.Objects.Where(o => o.activeInHierarchy && o.GetComponent(type) != null).ToArray();

    [Theory]
    [InlineData("Example01Scene", typeof(Example01ScrollView), typeof(Example01ScrollViewCell))]
    [InlineData("Example02Scene", typeof(Example02ScrollView), typeof(Example02ScrollViewCell))]
    [InlineData("Example03Scene", typeof(Example03ScrollView), typeof(Example03ScrollViewCell))]
    public void ExampleSceneShowsTwentyCells(string scene, Type viewType, Type cellType)
    {
        Load(scene);
        // Single throws if there is no active view or more than one, so this line also checks that
        // the scene has exactly one view.
        Assert.Equal(20, With(viewType).Single().GetComponent<ScrollPositionController>().DataCount);
        // The texts must match Cell 0 to Cell 19 in the order With returns the cells, so both
        // count and order are checked.
        Assert.Equal(Enumerable.Range(0, 20).Select(i => "Cell " + i), With(cellType).Select(c => c.GetComponent<Text>().text));
    }

    [Theory]
    [InlineData("Example02Scene", typeof(Example02ScrollViewCell))]
    [InlineData("Example03Scene", typeof(Example03ScrollViewCell))]
    public void PressingACellSelectsIt(string scene, Type cellType)
    {
        Load(scene);
        Image[] images = With(cellType).Select(c => c.GetComponent<Image>()).ToArray();
        // Cell 0 starts selected, so its colour is used as the highlight; the last assertion
        // checks that this colour is not plain white.
        Color highlight = images[0].color;
        Program.Run("click Cell(Clone) 7");
        // This checks that index 7 in images and the seventh clone clicked by the command are the
        // same cell.
        Assert.Equal("Cell 7", images[7].GetComponent<Text>().text);
        Assert.Equal(highlight, images[7].color);
        Assert.Equal(Color.white, images[0].color);
        Assert.NotEqual(Color.white, highlight);
    }

    [Fact]
    public void CooldownEffectCutsOffByElapsedOverTimeout()
    {
        Load("CooldownScene");
        CooldownButton button = Play.Find("Cooldown").GetComponent<CooldownButton>();
        SoftMaskScript mask = Play.Find("Effect").GetComponent<SoftMaskScript>();
        Assert.Equal(0f, mask.CutOff);

        Program.Run("click Cooldown");
        Engine.Run(0.5f);
        Assert.InRange(mask.CutOff, 0.2f, 0.4f);
        // The last argument is the number of decimal places compared. If about 0.5 s has elapsed,
        // a cut-off between 0.2 and 0.4 means a timeout between 1.25 and 2.5 s.
        Assert.Equal(button.CooldownTimeElapsed / button.CooldownTimeout, mask.CutOff, 4);
    }
}
