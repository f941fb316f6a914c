using System;
using System.Collections;
using UnityEngine;
using Zenject;

/// <summary>
/// Renders the picture area (the square one when IsSquareImage) into textures: one picture, or one
/// loop of the animation at FramesPerSecond for a video.
/// </summary>
public class ScreenshotsCapturer : MonoBehaviour
{
    public int FramesPerSecond = 25;

    [Inject]
    private Camera _camera;
    [Inject]
    private IStaticDataManager _staticData;
    [Inject]
    private EditorController _editorController;

    public void GetScreenshot(Action<Texture2D[]> callback)
    {
        callback(new[] { Capture() });
    }

    public void GetScreenshots(Action<Texture2D[]> callback)
    {
        StartCoroutine(CaptureLoop(callback));
    }

    private IEnumerator CaptureLoop(Action<Texture2D[]> callback)
    {
        _editorController.Pause();
        int count = Mathf.Max(1, Mathf.RoundToInt(_editorController.GetLoopDuration() * FramesPerSecond));
        var frames = new Texture2D[count];
        for (int i = 0; i < count; i++)
        {
            _editorController.GoToTime(i / (float)FramesPerSecond);
            yield return null;
            frames[i] = Capture();
        }
        _editorController.Resume();
        callback(frames);
    }

    private Texture2D Capture()
    {
        int width = UnityEngine.Screen.width;
        int height = UnityEngine.Screen.height;
        // The square area is as wide as the screen and centred, as ImageFitterHelper has it.
        int size = (bool)_staticData.Get("IsSquareImage") ? width : height;

        var renderTexture = new RenderTexture(width, height, 24);
        _camera.targetTexture = renderTexture;
        _camera.Render();
        RenderTexture.active = renderTexture;

        var texture = new Texture2D(width, size, TextureFormat.RGB24, false);
        texture.ReadPixels(new Rect(0f, (height - size) / 2, width, size), 0, 0);
        texture.Apply();

        _camera.targetTexture = null;
        RenderTexture.active = null;
        return texture;
    }
}
