/*
 * Covers the share step after a sticker is placed. It checks saving a still picture or an
 * FFmpeg-encoded video into Pictures, sharing the result, starting over and interstitials.
 * OpenShareStep reaches the step through the stickers step and waits half a second. Assertions
 * read the accumulated Output log, files under Pictures, active objects and the FramesCount label.
 * Two tests change static state: the FFmpeg executable, which is restored afterwards, and the ad
 * counter, which is reset first.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using com.dordevel.wrapper.ffmpeg;
using Dordevel.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShareTests : SceneTest
{
    private void OpenShareStep(string category, string sticker)
    {
        OpenStickersStep();
        Host.Click(category);
        Host.Click(sticker);
        Host.Click("ButtonNext");
        Engine.Run(0.5f);
    }

    /// <summary>
    /// Label showing the remaining frame credits, compared as text.
    /// </summary>
    private static string Count => GameObject.Find("FramesCount").GetComponent<Text>().text;

    [Fact]
    public void SaveWritesThePictureIntoTheGallery()
    {
        OpenShareStep("Category_Faces", "Sticker_Crown");
        Host.Click("ButtonSave");
        Assert.Contains("Permission asked", Output.ToString());
        Assert.True(Active("MinusOne") && Active("StepShare"));
        // Skips any file ending in red.jpg so that Single finds only the newly saved picture.
        var saved = Directory.GetFiles(Pictures, "*.jpg").Single(f => !f.EndsWith("red.jpg"));
        // The 2x2 size is only a starting size, because LoadImage resizes the texture to the
        // decoded image.
        var picture = new Texture2D(2, 2);
        picture.LoadImage(File.ReadAllBytes(saved));
        Assert.Equal((720, 720), (picture.width, picture.height));
        var middle = picture.GetPixel(360, 360);
        var corner = picture.GetPixel(5, 5);
        // The centre must be near yellow and the corner near red, so the sticker is drawn over the
        // background.
        Assert.True(middle.r > 0.9f && middle.g > 0.7f && middle.b < 0.2f);
        Assert.True(corner.r > 0.9f && corner.g < 0.1f);
        Assert.Contains("Gallery: added " + saved + " (The picture is added to the gallery.)", Output.ToString());
        // The \s+ gaps allow line breaks, so these three log lines must appear together and in
        // this order.
        Assert.Matches("ShareStart Frames=3\\s+Amplitude: ShareStartProcessing\\s+Amplitude: ShareComplete", Output.ToString());

        // A second save followed by Share still refers to the path from the first save.
        Host.Click("ButtonSave");
        Host.Click("ButtonShare");
        Assert.Contains("Share: image/* " + saved + " \"Look at my picture!\"", Output.ToString());
        Host.Click("ButtonBack");
        Assert.True(Active("ButtonChooseSticker"));
        Host.Click("ButtonNext");
        // The count reads 2 after two Save clicks, so only the first save spent a credit.
        Assert.Equal("2", Count);
    }

    [Fact]
    public void SaveWithAnAnimatedStickerWritesAVideo()
    {
        OpenShareStep("Category_Animated", "Sticker_RainbowEyes");
        var loader = Find<EditorShareScreen>().transform.Find("StepSaving").Find("Loader");
        Host.Click("ButtonSave");
        // The loader fill goes from 0 at the click, to a partial value after 2 s, to 1 after 5 s.
        Assert.Equal(0f, loader.GetComponent<Image>().fillAmount);
        Engine.Run(2f);
        Assert.InRange(loader.GetComponent<Image>().fillAmount, 0.1f, 0.9f);
        Engine.Run(3f);
        Assert.Equal(1f, loader.GetComponent<Image>().fillAmount);
        Assert.Matches("Start encoding FFmpeg\\s+Amplitude: ShareComplete\\s+Gallery: added .*\\.mp4 \\(The video is added to the gallery.\\)", Output.ToString());
        Assert.Single(Directory.GetFiles(Pictures, "*.mp4"));
        Host.Click("ButtonShare");
        Assert.Contains("Share: video/* ", Output.ToString());
    }

    [Fact]
    public void FailedVideoGivesTheCreditBackAndBackWaitsForIt()
    {
        // The "false" command exits with failure, so every encode fails.
        FFmpegWrapper.Executable = "false";
        try
        {
            OpenShareStep("Category_Animated", "Sticker_RainbowEyes");
            Host.Click("ButtonSave");
            // The credit is spent as soon as Save is clicked, dropping the count from 3 to 2.
            Assert.Equal("2", Count);
            // Back is ignored while saving is in progress, so the saving step stays shown.
            Host.Back();
            Assert.True(Active("StepSaving"));
            Engine.Run(5f);
            Assert.Equal("Unable to save the video.", GameObject.Find("PopupText").GetComponent<Text>().text);
            // The failure returns the credit, so the stored Frames value is 3 again.
            Assert.Equal(3, PlayerPrefs.GetInt("Frames"));
            Assert.True(Active("StepSave"));
            Assert.Contains("Amplitude: ShareError", Output.ToString());
            Host.Back();
            Assert.True(Active("ButtonChooseSticker"));
        }
        finally
        {
            // Restores the real encoder so later tests can produce videos.
            FFmpegWrapper.Executable = "ffmpeg";
        }
    }

    [Fact]
    public void RepeatAsksThenStartsOver()
    {
        OpenShareStep("Category_Faces", "Sticker_Crown");
        Host.Click("ButtonSave");
        Host.Click("ButtonRepeat");
        Assert.Equal("Start over? The picture will be lost.", GameObject.Find("PopupText").GetComponent<Text>().text);
        Host.Click("PopupNo");
        Assert.False(Active("PopupPanel"));
        Assert.True(Active("StepShare"));
        Host.Click("ButtonRepeat");
        Host.Click("PopupYes");
        Engine.Run(1f);
        Assert.True(Active("FitSizeButton"));
        // The single element left after starting over must be 720 units tall, compared to one
        // decimal place.
        Assert.Equal(720f, Elements.Single().GetBounds().size.y, 1);
    }

    [Fact]
    public void EverySecondVisitShowsAnInterstitial()
    {
        // The static counter survives between tests, so it is zeroed to make the first visit show
        // no interstitial and the second visit show exactly one.
        typeof(EditorShareScreen).GetField("_adCounter", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
        OpenShareStep("Category_Faces", "Sticker_Crown");
        Assert.DoesNotContain("interstitial", Output.ToString());
        Host.Click("ButtonBack");
        Host.Click("ButtonNext");
        Assert.Single(Regex.Matches(Output.ToString(), "interstitial"));
    }
}
