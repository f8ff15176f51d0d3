using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class J43_SafeAreaTests : GameTest
{
    // A panel of the menu canvas from x = left, width wide (pivot on its left edge).
    static RectTransform Panel(string name, float left, float width)
    {
        RectTransform r = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
        r.SetParent(GameObject.Find("Canvas").transform, false);
        r.pivot = new Vector2(0f, 0.5f);
        r.sizeDelta = new Vector2(width, 80f);
        r.anchoredPosition = new Vector2(left, 0f);
        return r;
    }

    static float Left(RectTransform r) { return r.position.x - r.rect.width * r.pivot.x; }
    static float Right(RectTransform r) { return Left(r) + r.rect.width; }

    [Fact]
    public void J43_SafeArea_PanelsFollowTheScreensSafeAreaAndComeBack()
    {
        StartGame();
        // A full-width bar that shrinks, a back button that moves, a header whose layout grows.
        RectTransform bar = Panel("Bar", 0f, 1136f);
        bar.gameObject.AddComponent<GameEngineSafeAreaInset>();
        RectTransform button = Panel("ButtonBack", 0f, 200f);
        button.gameObject.AddComponent<GameEngineSafeAreaInset>().insetLeft = GameEngineSafeAreaInset.InsetMode.Move;
        RectTransform header = Panel("Header", 0f, 300f);
        LayoutElement layout = header.gameObject.AddComponent<LayoutElement>();
        layout.minWidth = 100f;
        header.gameObject.AddComponent<GameEngineSafeAreaAdjustLayoutElement>().insetLeft = GameEngineSafeAreaAdjustLayoutElement.InsetMode.Enlarge;
        EngineHost.RunFrame();
        Assert.Equal(new[] { 0f, 1136f, 0f, 200f, 100f }, new[] { Left(bar), Right(bar), Left(button), Right(button), layout.minWidth });

        // A phone with a 60 pixel notch on each side.
        Screen.safeArea = new Rect(60f, 0f, 1016f, 640f);
        EngineHost.RunFrame();
        Assert.Equal(new[] { 60f, 1076f, 60f, 260f, 160f }, new[] { Left(bar), Right(bar), Left(button), Right(button), layout.minWidth });
        EngineHost.RunFrame();
        Assert.Equal(new[] { 60f, 1076f, 60f, 260f }, new[] { Left(bar), Right(bar), Left(button), Right(button) });

        // Turned to a side without notch: back to where they were, not past it.
        Screen.safeArea = new Rect(0f, 0f, 1136f, 640f);
        EngineHost.RunFrames(2);
        Assert.Equal(new[] { 0f, 1136f, 0f, 200f, 100f }, new[] { Left(bar), Right(bar), Left(button), Right(button), layout.minWidth });
        Assert.Empty(errors);
    }
}
