/*
 * Scene tests of the background step. They add coloured pictures through the SceneTest helpers,
 * open the step, and drive it with clicks, finger moves, Back and Engine.Run. They then check
 * which objects are active and what the first element shows. Colours come from pixel (0, 0) of
 * that element's sprite texture and sizes from its bounds, measured against the 720 by 1280
 * screen.
 */
using System.Reflection;
using Dordevel.UI;
using Lean.Touch;
using UnityEngine;
using Xunit;

public class BackgroundTests : SceneTest
{
    /// <summary>
    /// Checks compare one channel of this pixel with 0.9 or 0.1 rather than exact values.
    /// </summary>
    private static Color BackgroundColor => Elements[0].GetComponent<SpriteRenderer>().sprite.texture.GetPixel(0, 0);

    private static Bounds BackgroundBounds => Elements[0].GetBounds();

    [Fact]
    public void OpensWithTheNewestPictureFillingTheArea()
    {
        OpenBackgroundStep();
        Assert.True(Active("BigCameraButton"));
        Assert.False(Active("SceneLoader"));

        Picture("red", 80, 60, new Color(1f, 0f, 0f));
        Picture("blue", 60, 80, new Color(0f, 0f, 1f));
        OpenBackgroundStep();
        Assert.True(Active("Icon1") && !Active("Icon2") && !Active("BigCameraButton") && !Active("SceneLoader"));
        Assert.Single(Elements);
        Assert.True(BackgroundColor.b > 0.9f);
        // 720 is the whole screen width, so the 60 by 80 picture spans it.
        Assert.Equal(720f, BackgroundBounds.size.x, 1);
    }

    [Fact]
    public void ClickedIconsFadeOutAndTheLastReplacesTheBackground()
    {
        Picture("red", 80, 60, new Color(1f, 0f, 0f));
        Picture("green", 80, 60, new Color(0f, 1f, 0f));
        Picture("blue", 80, 60, new Color(0f, 0f, 1f));
        OpenBackgroundStep();
        Host.Click("Icon1");
        Assert.True(Elements[0].GetComponent<SpriteRenderer>().color.a < 1f);
        Host.Click("Icon2");
        Engine.Run(1f);
        Assert.Single(Elements);
        // After Icon2 and one second of frames, one element remains and it is red, the first
        // picture added.
        Assert.True(BackgroundColor.r > 0.9f);
    }

    [Fact]
    public void PickerAndCameraBringTheBackground()
    {
        Picture("red", 80, 60, new Color(1f, 0f, 0f));
        Picture("blue", 80, 60, new Color(0f, 0f, 1f));
        OpenBackgroundStep();
        Host.Click("GalleryMore");
        Engine.Run(1f);
        Assert.True(BackgroundColor.r > 0.9f && BackgroundColor.b < 0.1f);
        Host.Click("CameraButton");
        Engine.Run(1f);
        Assert.True(BackgroundColor.b > 0.9f && BackgroundColor.r > 0.9f);
        Assert.Single(Elements);
    }

    [Fact]
    public void DragSnapsBackAndFitToggles()
    {
        Picture("blue", 60, 80, new Color(0f, 0f, 1f));
        OpenBackgroundStep();
        Host.Finger(true, 360, 640);
        Host.Finger(true, 560, 600);
        // The finger moved 200 right and 40 down in screen pixels, and the element moved by the
        // same amount in world units.
        Assert.Equal(new Vector2(200f, -40f), (Vector2)Elements[0].transform.position);
        Host.Finger(false, 560, 600);
        Engine.Run(1f);
        // On release only x returns to 0 over the second of frames; y keeps its -40.
        Assert.Equal(new Vector2(0f, -40f), (Vector2)Elements[0].transform.position);

        Host.Click("FitSizeButton");
        // 540 is 720 × 60 / 80. The fit button switches the 60 by 80 picture between 720 and 540
        // wide.
        Assert.Equal(540f, BackgroundBounds.size.x, 1);
        Host.Click("FitSizeButton");
        Assert.Equal(720f, BackgroundBounds.size.x, 1);
    }

    [Fact]
    public void MasksFrameTheSquareOnlyWhenSquare()
    {
        OpenStickersStep();
        var top = GameObject.Find("TopMask").GetComponent<RectTransform>();
        var bottom = GameObject.Find("BottomMask").GetComponent<RectTransform>();
        // The masks cover the 280 pixels above and below a 720 square centred on the 1280-high
        // screen: (1280 − 720) / 2 = 280. The top mask sits at 640 + 360 = 1000 and the bottom
        // mask ends at 640 − 360.
        Assert.Equal(1000f, top.anchoredPosition.y);
        Assert.Equal(280f, top.sizeDelta.y);
        Assert.Equal(280f, bottom.sizeDelta.y);
        Assert.Equal(640f - 360f, bottom.anchoredPosition.y + bottom.sizeDelta.y);

        var screen = Find<EditorStickersScreen>();
        // Setting EditorScreen's private _staticData by reflection makes IsSquareImage read false.
        // The masks are checked after going to the sticker chooser and Back.
        typeof(EditorScreen).GetField("_staticData", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(screen, new NotSquare());
        Host.Click("ButtonChooseSticker");
        Host.Back();
        Assert.False(top.gameObject.activeSelf || bottom.gameObject.activeSelf);
    }

    [Fact]
    public void NextFixesTheBackgroundAndBackQuits()
    {
        OpenStickersStep();
        Assert.False(Elements[0].IsMovable());
        Assert.False(Elements[0].GetComponent<LeanSelectable>().IsSelected);
        Host.Click("ButtonBack");
        Assert.True(Elements[0].IsMovable());
        Host.Back();
        // Application.Quit is what sets Engine.QuitRequested, so this checks that Back from the
        // background step quits.
        Assert.True(Engine.QuitRequested);
    }

    /// <summary>
    /// Passes every key but IsSquareImage on to a StaticDataManager; IsSquareImage always reads
    /// false.
    /// </summary>
    private class NotSquare : IStaticDataManager
    {
        private readonly StaticDataManager _data = new StaticDataManager();

        public bool HasKey(string key) => _data.HasKey(key);
        public object Get(string key) => key == "IsSquareImage" ? false : _data.Get(key);
    }
}
