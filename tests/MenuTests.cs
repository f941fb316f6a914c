/*
 * Drives the scene through its menu screens and checks what becomes visible, what gets logged and
 * how screen history behaves. Each test first calls Host.Start(Server), so it begins on the main
 * menu. Some tests then replace private state through reflection or a stub to force a branch.
 */
using System.Linq;
using Dordevel.UI;
using UnityEngine;
using Xunit;

public class MenuTests : SceneTest
{
    [Fact]
    public void StartShowsOnlyTheMainMenu()
    {
        Host.Start(Server);
        // Only one AbstractScreen may exist at start, and it must be named MainMenuScreen.
        Assert.Equal(new[] { "MainMenuScreen" }, Object.FindObjectsOfType<AbstractScreen>().Select(s => s.name));
        Assert.True(Active("ButtonStart"));
    }

    [Fact]
    public void MoreGamesOpensTheLinkOnlyWhenItIsSet()
    {
        Host.Start(Server);
        Host.Click("ButtonMoreGames");
        Assert.Contains("OpenURL: https://", Output.ToString());

        Host.Start(Server);
        var menu = Find<MainMenuScreen>();
        // Replaces the menu's private static data with NoKeys so the link lookup finds nothing.
        typeof(MainMenuScreen).GetField("_staticData", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .SetValue(menu, new NoKeys());
        Host.Click("ButtonMoreGames");
        // Splitting on "OpenURL" and skipping the first piece leaves one piece per occurrence in
        // the accumulated output. Exactly one means the first click logged a link and the second
        // click logged none.
        Assert.Single(Output.ToString().Split("OpenURL").Skip(1));
    }

    [Fact]
    public void BackOnTheMainMenuQuits()
    {
        Host.Start(Server);
        Host.Back();
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void NavigationKeepsHistoryUntilReset()
    {
        Host.Start(Server);
        var controller = Find<PhotoEditorScreenController>();
        var menu = Find<MainMenuScreen>();
        controller.GoToScreen<StickerScreen>(menu);
        var catalog = Find<StickerScreen>();
        // Going back from the catalog returns to the menu that GoToScreen left behind.
        controller.GoBackScreen(catalog);
        Assert.True(menu.gameObject.activeSelf);
        Assert.False(catalog.gameObject.activeSelf);

        controller.GoToScreen<StickerScreen>(menu);
        // The second GoToScreen reuses the same catalog instance instead of creating another.
        Assert.Same(catalog, Find<StickerScreen>());
        // GoFirstScreen keeps the history, so the back call that follows returns to the catalog.
        controller.GoFirstScreen(catalog);
        controller.GoBackScreen(menu);
        Assert.True(catalog.gameObject.activeSelf);

        controller.GoBackScreen(catalog);
        // The reset clears the history, so the back call from the catalog has nowhere to go and
        // the catalog stays active.
        controller.GoToScreenAndReset<StickerScreen>(menu);
        controller.GoBackScreen(catalog);
        Assert.True(catalog.gameObject.activeSelf);
        // After GoFirstScreenAndReset, going back from the menu leaves the menu shown.
        controller.GoFirstScreenAndReset(catalog);
        controller.GoBackScreen(menu);
        Assert.True(menu.gameObject.activeSelf);
        Assert.False(catalog.gameObject.activeSelf);
    }

    /// <summary>
    /// Stub that reports every key as absent and returns null for any lookup.
    /// </summary>
    private class NoKeys : IStaticDataManager
    {
        public bool HasKey(string key) => false;
        public object Get(string key) => null;
    }
}
