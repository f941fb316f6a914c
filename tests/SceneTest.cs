/*
 * Base for xUnit scene tests. The constructor points the gallery folder and the PlayerPrefs file
 * into a new temporary directory and captures console output. Dispose resets the engine, restores
 * the console and deletes that directory. Parallel runs are off because these are static settings
 * shared by every test.
 */
using System;
using System.IO;
using System.Linq;
using com.dordevel.wrapper.gallery;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets a fresh player, an empty gallery folder, its own PlayerPrefs and the printed output.
/// </summary>
public abstract class SceneTest : IDisposable
{
    /// <summary>
    /// Static, so one time server on a free port is started once and serves all tests.
    /// </summary>
    protected static readonly string Server = TimeServer.Start();
    protected readonly string Pictures = Directory.CreateTempSubdirectory().FullName;
    protected readonly StringWriter Output = new StringWriter();
    private readonly TextWriter _console = Console.Out;

    protected SceneTest()
    {
        GalleryWrapper.PicturesFolder = Pictures;
        // The prefs file sits inside the temporary folder, so deleting that folder in Dispose also
        // removes the saved values.
        PlayerPrefs.FilePath = Path.Combine(Pictures, "prefs", "PlayerPrefs.json");
        Console.SetOut(Output);
    }

    public void Dispose()
    {
        Engine.Reset();
        Console.SetOut(_console);
        Directory.Delete(Pictures, true);
    }

    protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    protected static bool Active(string name) => GameObject.Find(name) != null;

    protected static PhotoEditorElement[] Elements =>
        GameObject.Find("RootView").transform.Cast<Transform>().Select(t => t.GetComponent<PhotoEditorElement>()).ToArray();

    /// <summary>A flat picture in the gallery, newer than those written before it.</summary>
    protected void Picture(string name, int width, int height, Color color)
    {
        var texture = new Texture2D(width, height);
        for (int i = 0; i < width * height; i++)
        {
            texture.SetPixel(i % width, i / width, color);
        }
        var path = Path.Combine(Pictures, name + ".jpg");
        File.WriteAllBytes(path, texture.EncodeToJPG(100));
        // Directory.GetFiles already counts the new file, so the first picture is stamped +1
        // minute and the second +2. The prefs subfolder is not counted. This ordering matters
        // because the gallery lists newest first by write time.
        File.SetLastWriteTimeUtc(path, DateTime.UtcNow.AddMinutes(Directory.GetFiles(Pictures).Length));
    }

    /// <summary>Starts and opens step 1 with the pictures in the gallery.</summary>
    protected void OpenBackgroundStep()
    {
        Host.Start(Server);
        Host.Click("ButtonStart");
        Engine.Run(1f);
    }

    protected void OpenStickersStep()
    {
        // This is the only picture, so it is both the newest and the one the gallery picker
        // returns.
        Picture("red", 80, 60, new Color(1f, 0f, 0f));
        OpenBackgroundStep();
        Host.Click("ButtonNext");
    }
}
