/*
 * Tests of the frame credits at the share step, and of TimeSync, the language switch and the
 * loader animation. Credits sit in PlayerPrefs as Frames, with FramesTime in Unix seconds. Each
 * credit test writes both, opens the stickers step and clicks Next. It then checks the stored
 * count, the active step and the timer text.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Dordevel;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CreditsTests : SceneTest
{
    private static int Now => (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    private void OpenShareStepWith(int frames, int secondsAgo)
    {
        PlayerPrefs.SetInt("Frames", frames);
        // Placing FramesTime secondsAgo in the past lets a test choose how long the app seems to
        // have been closed.
        PlayerPrefs.SetInt("FramesTime", Now - secondsAgo);
        OpenStickersStep();
        Host.Click("ButtonNext");
    }

    private static string Text(string name) => GameObject.Find(name).GetComponent<Text>().text;

    [Fact]
    public void WithoutCreditsTheTimerCountsToTheNextOne()
    {
        OpenShareStepWith(0, 590);
        Host.Click("ButtonSave");
        Assert.True(Active("StepNoFrames"));
        // With 590 seconds already gone, the timer shows 5 to 9 seconds left. 12 more seconds of
        // frames bring the credit, shown as 1 in FramesCount.
        Assert.Matches("^0:0[5-9]$", Text("Timer"));
        Engine.Run(12f);
        Assert.True(Active("StepSave"));
        Assert.Equal("1", Text("FramesCount"));

        var timer = Find<Dordevel.UI.EditorShareScreen>().Timer;
        timer.gameObject.SetActive(true);
        timer.StartTimer(3725, null);
        Engine.Frame();
        // 3725 seconds is 1 hour, 2 minutes and 5 seconds; one frame runs before the text is read.
        Assert.Equal("1:02:05", Text("Timer"));
        int finished = 0;
        timer.StartTimer(1, () => finished++);
        Engine.Run(3f);
        // A one-second timer run for three seconds calls its callback once and stays at 0:00.
        Assert.Equal((1, "0:00"), (finished, Text("Timer")));
    }

    [Fact]
    public void CreditsGrowWhileClosedUpToTheMaximum()
    {
        OpenShareStepWith(1, 700);
        Assert.Equal(2, PlayerPrefs.GetInt("Frames"));
        OpenShareStepWith(1, 1900);
        // 700 seconds closed raise 1 credit to 2. 1900 seconds raise 1 only to 3, the maximum the
        // test name refers to.
        Assert.Equal(3, PlayerPrefs.GetInt("Frames"));
    }

    [Fact]
    public void FinishedRewardedVideoGivesOneCredit()
    {
        var ads = DordevelLocator.getPlugin();
        try
        {
            ads.IsRewardedVideoLoaded = true;
            OpenShareStepWith(0, 0);
            Host.Click("ButtonSave");
            Host.Click("ButtonVideo");
            // A loaded video that does not finish gives nothing. Only with RewardedVideoFinishes
            // set does the second try add a credit and return to StepSave.
            Assert.Equal(0, PlayerPrefs.GetInt("Frames"));
            ads.RewardedVideoFinishes = true;
            Host.Click("ButtonSave");
            Host.Click("ButtonVideo");
            Assert.Equal(1, PlayerPrefs.GetInt("Frames"));
            Assert.True(Active("StepSave"));
        }
        finally
        {
            // The flags are reset even when an assertion fails, so they do not stay set for later
            // tests.
            ads.IsRewardedVideoLoaded = ads.RewardedVideoFinishes = false;
        }
    }

    [Fact]
    public void TimeSyncRetriesUntilTheServerAnswers()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        // Stopping the probe leaves a free port with nothing listening, so TimeSync's requests
        // fail until TimeServer starts on it.
        probe.Stop();
        var go = new GameObject("TimeSync");
        // The object stays inactive while ServerAddress is set, so TimeSync starts with the test's
        // address.
        go.SetActive(false);
        var sync = go.AddComponent<TimeSync>();
        sync.ServerAddress = "http://127.0.0.1:" + port + "/";
        go.SetActive(true);
        Engine.Run(4f);
        Assert.False(sync.IsTimeSynced);
        TimeServer.Start(port);
        Engine.Run(3.1f);
        Assert.True(sync.IsTimeSynced);
        Assert.InRange(sync.Time, Now - 2, Now + 5);

        var offline = new GameObject("Offline");
        offline.SetActive(false);
        // With AllowOfflineWork and no server, TimeSync counts as synced right after activation,
        // with a time no later than the test's clock.
        offline.AddComponent<TimeSync>().AllowOfflineWork = true;
        offline.SetActive(true);
        Assert.True(offline.GetComponent<TimeSync>().IsTimeSynced);
        Assert.InRange(offline.GetComponent<TimeSync>().Time, Now - 2, Now);
    }

    [Fact]
    public void RussianSystemShowsRussian()
    {
        var language = Environment.GetEnvironmentVariable("LC_ALL");
        try
        {
            // Application.systemLanguage reads LC_ALL before LANG, so setting it and restarting
            // the scene switches the language. The finally block puts the old value back.
            Environment.SetEnvironmentVariable("LC_ALL", "ru_RU.UTF-8");
            Host.Start(Server);
            Assert.True(Active("Rus") && !Active("Eng"));
            Assert.Equal("Не удалось сохранить видео.", Localizator.s("unable_to_save"));
            Environment.SetEnvironmentVariable("LC_ALL", "en_US.UTF-8");
            Host.Start(Server);
            Assert.True(Active("Eng") && !Active("Rus"));
        }
        finally
        {
            Environment.SetEnvironmentVariable("LC_ALL", language);
        }
    }

    [Fact]
    public void LoadersAnimateUntilDisabled()
    {
        Host.Start(Server);
        var loader = UnityEngine.Object.Instantiate(Find<PhotoEditorInstaller>().BackgroundImageScreenPrefab.transform.Find("SceneLoader").gameObject);
        var sunglasses = loader.transform.Find("AnimatingLoaders").Find("Sunglasses").GetComponent<RectTransform>();
        Engine.Run(0.25f);
        // The ranges allow for frame timing. After AnimatingLoaders is disabled, the sunglasses
        // must not move at all.
        Assert.InRange(sunglasses.anchoredPosition.y, 5f, 15f);
        Assert.InRange(loader.GetComponent<Image>().color.a, 0.1f, 0.3f);
        Engine.Run(0.3f);
        Assert.InRange(loader.transform.Find("LoaderIcon").Find("Dot0").GetComponent<Image>().color.a, 0.2f, 0.9f);
        loader.GetComponentInChildren<AnimatingLoaders>().enabled = false;
        var stopped = sunglasses.anchoredPosition;
        Engine.Run(0.3f);
        Assert.Equal(stopped, sunglasses.anchoredPosition);
    }
}
