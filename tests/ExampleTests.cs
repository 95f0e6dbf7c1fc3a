using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.UI.Extensions.Examples;
using Xunit;

public class ExampleTests
{
    // An example scene as the inspector wires it: scene → scroll view → position controller and a
    // cell template (message text, button) inside the view.
    static Component LoadScrollScene(Type sceneType, Type viewType, Type cellType)
    {
        Engine.Reset();
        Component view = null;
        Engine.RegisterScene("Ex", () =>
        {
            GameObject viewGo = new GameObject("ScrollView", typeof(ScrollPositionController), viewType);
            view = viewGo.GetComponent(viewType);
            Scenes.Set(view, "scrollPositionController", viewGo.GetComponent<ScrollPositionController>());
            if (cellType != null)
            {
                GameObject cell = new GameObject("Cell", cellType);
                Component cellScript = cell.GetComponent(cellType);
                Scenes.Set(cellScript, "message", cell.AddComponent<Text>());
                Scenes.Set(cellScript, "button", cell.AddComponent<Button>());
                cell.transform.SetParent(viewGo.transform);
                Scenes.Set(view, "cellBase", cell);
                Scenes.Set(view, "cellContainer", viewGo.transform);
            }
            Scenes.Set(new GameObject("Scene", sceneType).GetComponent(sceneType), "scrollView", view);
        });
        Engine.LoadScene("Ex");
        Engine.Step(3);
        Assert.Empty(Engine.errors);
        return view;
    }

    static GameObject[] Cells(Type cellType) => Engine.Objects.Where(o => o.activeInHierarchy && o.GetComponent(cellType) != null).ToArray();

    [Theory]
    [InlineData(typeof(Example01Scene), typeof(Example01ScrollView), null)]
    [InlineData(typeof(Example02Scene), typeof(Example02ScrollView), typeof(Example02ScrollViewCell))]
    [InlineData(typeof(Example03Scene), typeof(Example03ScrollView), typeof(Example03ScrollViewCell))]
    public void ExampleSceneShowsTwentyCells(Type sceneType, Type viewType, Type cellType)
    {
        Component view = LoadScrollScene(sceneType, viewType, cellType);
        Assert.Equal(20, view.GetComponent<ScrollPositionController>().DataCount);
        var messages = Enumerable.Range(0, 20).Select(i => "Cell " + i);
        Assert.Equal(messages, Play.Get<IList>(view, "cellData").Cast<object>().Select(d => Play.Get<string>(d, "Message")));
        if (cellType != null) Assert.Equal(messages, Cells(cellType).Select(c => c.GetComponent<Text>().text));
    }

    [Theory]
    [InlineData(typeof(Example02Scene), typeof(Example02ScrollView), typeof(Example02ScrollViewCell))]
    [InlineData(typeof(Example03Scene), typeof(Example03ScrollView), typeof(Example03ScrollViewCell))]
    public void PressingACellSelectsIt(Type sceneType, Type viewType, Type cellType)
    {
        Component view = LoadScrollScene(sceneType, viewType, cellType);
        GameObject cell = Cells(cellType).Single(c => c.GetComponent<Text>().text == "Cell 7");
        cell.GetComponent<Button>().onClick.Invoke();
        Assert.Equal(7, Play.Get<int>(Play.Get<object>(view, "context"), "SelectedIndex"));
    }

    [Fact]
    public void CooldownEffectCutsOffByElapsedOverTimeout()
    {
        Engine.Reset();
        CooldownButton button = null;
        SoftMaskScript mask = null;
        Engine.RegisterScene("Ex", () =>
        {
            button = new GameObject("Cooldown").AddComponent<CooldownButton>();
            button.CooldownTimeout = 2f;
            GameObject effect = new GameObject("Effect", typeof(SoftMaskScript));
            effect.AddComponent<CooldownEffect_SAUIM>().cooldown = button;
            mask = effect.GetComponent<SoftMaskScript>();
        });
        Engine.LoadScene("Ex");
        Engine.Step(2);
        Assert.Equal(0f, mask.CutOff);

        button.OnPointerClick(new PointerEventData(null));
        Engine.Run(0.5f);
        Assert.InRange(mask.CutOff, 0.2f, 0.3f);
        Assert.Equal(button.CooldownTimeElapsed / button.CooldownTimeout, mask.CutOff, 4);
    }
}
