/*
 * Builds in code what a Unity scene would hold. That means a camera, touch input, time sync and a
 * canvas with the main menu, language choice and a hidden popup. It also builds a SceneContext
 * whose PhotoEditorInstaller is handed references to all of these. The editor screens and the
 * sticker element are built as separate root trees and passed through Engine.MakePrefab, so the
 * installer can create them later. Small helpers make UI objects with a RectTransform, buttons
 * with click listeners and text labels. Another helper writes private fields by reflection where a
 * component keeps its inspector values private.
 */
using System;
using System.Linq;
using System.Reflection;
using Dordevel.UI;
using Lean.Touch;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;

/// <summary>
/// What the Unity scene and its prefabs hold: objects, components and inspector values.
/// </summary>
public static class SceneBuilder
{
    public static void Build(string timeServer)
    {
        var camera = Add<Camera>(new GameObject("Main Camera"));
        camera.gameObject.tag = "MainCamera";
        // An orthographic size is half the view height in world units, so half the screen height
        // in pixels makes one world unit one pixel.
        camera.orthographicSize = UnityEngine.Screen.height / 2f;
        var leanTouch = Add<LeanTouch>(new GameObject("LeanTouch"));
        Add<LeanTapSelect>(leanTouch.gameObject);
        var rootView = new GameObject("RootView").transform;
        var timeSync = Add<TimeSync>(new GameObject("TimeSync"));
        // The time sync gets the server address Build was given.
        timeSync.ServerAddress = timeServer;

        var canvas = UI("Canvas", null).transform;
        var screens = UI("Screens", canvas).transform;
        var menu = Add<MainMenuScreen>(UI("MainMenuScreen", screens));
        // Btn hooks the menu's own method up as the button's click listener.
        Btn("ButtonStart", menu, menu.ButtonStart);
        Btn("ButtonMoreGames", menu, menu.ButtonMoreGames);
        var language = Add<ChooseLanguage>(UI("Language", menu.transform));
        language.Eng = Label("Eng", language, "English").gameObject;
        language.Rus = Label("Rus", language, "Русский").gameObject;
        Add<PhotoEditorScreenController>(UI("ScreenController", canvas));
        // A screen left in the scene while laying it out; the screen controller removes it.
        Add<StickerScreen>(UI("StickerScreen", screens));

        // The popup's text and buttons all sit under PopupPanel, so hiding the panel hides all of
        // them at once.
        var popup = Add<PopupController>(UI("Popup", canvas));
        popup.Panel = UI("PopupPanel", popup.transform);
        popup.Message = Label("PopupText", popup.Panel.transform, "");
        Btn("PopupYes", popup.Panel.transform, popup.ButtonYes);
        Btn("PopupNo", popup.Panel.transform, popup.ButtonNo);
        // The panel is deactivated only after its children are in place, so the popup starts
        // hidden.
        popup.Panel.SetActive(false);

        var context = new GameObject("SceneContext");
        var installer = Add<PhotoEditorInstaller>(context);
        // Adding the installer to the context's Installers list is how the SceneContext finds the
        // MonoInstaller whose bindings it runs.
        Add<SceneContext>(context).Installers.Add(installer);
        installer.Camera = camera;
        installer.LeanTouch = leanTouch;
        installer.RootView = rootView;
        installer.ScreensRoot = screens;
        installer.FirstScreen = menu;
        installer.FramesRenderer = Add<FramesRenderer>(new GameObject("FramesRenderer"));
        installer.ScreenshotsCapturer = Add<ScreenshotsCapturer>(new GameObject("ScreenshotsCapturer"));
        installer.AndroidChooser = Add<AndroidChooser>(new GameObject("AndroidChooser"));
        installer.PopupController = popup;
        installer.FramesGenerator = Add<FramesGenerator>(new GameObject("FramesGenerator"));

        // Prefab returns the same component it was given, so the installer field points at the
        // prefab's component. The container later makes copies from it.
        installer.ElementPrefab = Prefab(ElementPrefab());
        installer.BackgroundImageScreenPrefab = Prefab(BackgroundScreen());
        installer.StickersScreenPrefab = Prefab(StickersScreen());
        // This StickerScreen is a separate root object used as the prefab, apart from the one
        // placed under Screens above.
        installer.StickerScreenPrefab = Prefab(Add<StickerScreen>(UI("StickerScreen", null)));
        // Set is called with T as StickerScreen, so _chooserZone must be declared on StickerScreen
        // itself.
        Set(installer.StickerScreenPrefab, "_chooserZone", UI("ChooserZone", installer.StickerScreenPrefab.transform).transform);
        installer.ShareScreenPrefab = Prefab(ShareScreen());
    }

    private static PhotoEditorElement ElementPrefab()
    {
        var go = new GameObject("PhotoEditorElement");
        var selectable = Add<LeanSelectable>(go);
        Add<LeanRotate>(go);
        Add<LeanTranslateUI>(go).RequiredSelectable = selectable;
        return Add<PhotoEditorElement>(go);
    }

    private static EditorBackgroundImageScreen BackgroundScreen()
    {
        var screen = Add<EditorBackgroundImageScreen>(UI("EditorBackgroundImageScreen", null));
        Masks(screen);
        screen.GalleryGrid = Add<ChooserGalleryGrid>(UI("GalleryGrid", screen.transform));
        // Each icon gets both an Image and a Button but no listener here. ChooserGalleryGrid.Awake
        // looks up the Button on every icon and adds its own Select call.
        screen.GalleryGrid.Icons = Enumerable.Range(0, 4).Select(i => Btn("Icon" + i, screen.GalleryGrid, null).GetComponent<Image>()).ToArray();
        screen.GalleryGrid.MoreButton = Btn("GalleryMore", screen.GalleryGrid, null);
        screen.BigCameraButton = Btn("BigCameraButton", screen, screen.OnCameraClick).GetComponent<RectTransform>();
        screen.CameraButton = Btn("CameraButton", screen, screen.OnCameraClick).GetComponent<RectTransform>();
        screen.FitSizeButton = Btn("FitSizeButton", screen, screen.OnScaleClick).GetComponent<RectTransform>();
        Btn("ButtonNext", screen, screen.GoNextScreen);

        // The extra types are added when the object is created, so the loader holds an Image, a
        // SceneLoader and a Fader from the start.
        var loader = UI("SceneLoader", screen.transform, typeof(Image), typeof(SceneLoader), typeof(Fader));
        var loaders = Add<AnimatingLoaders>(UI("AnimatingLoaders", loader.transform));
        loaders.Sunglasses = UI("Sunglasses", loaders.transform).GetComponent<RectTransform>();
        loaders.Crown = UI("Crown", loaders.transform).GetComponent<RectTransform>();
        loaders.Month = UI("Month", loaders.transform).GetComponent<RectTransform>();
        var icon = Add<LoaderIcon>(UI("LoaderIcon", loader.transform));
        icon.Images = Enumerable.Range(0, 3).Select(i => UI("Dot" + i, icon.transform, typeof(Image)).GetComponent<Image>()).ToArray();
        return screen;
    }

    private static EditorStickersScreen StickersScreen()
    {
        var screen = Add<EditorStickersScreen>(UI("EditorStickersScreen", null));
        Masks(screen);
        screen.Picker = Add<EditorCategoriesPicker>(UI("CategoriesPicker", screen.transform));
        screen.StickersPicker = Add<EditorStickersPicker>(UI("StickersPicker", screen.transform));
        var menu = screen.ContextMenuController = Add<EditorContextMenuController>(UI("ContextMenu", screen.transform));
        screen.ContextMenuPanel = menu.GetComponent<RectTransform>();
        Btn("ButtonForward", menu, menu.ButtonForward);
        Btn("ButtonBackward", menu, menu.ButtonBackward);
        Btn("ButtonDelete", menu, menu.ButtonDelete);
        screen.Trash = UI("Trash", screen.transform);
        // 80 is assigned to TrashSize.
        screen.TrashSize = 80f;
        Btn("ButtonChooseSticker", screen, screen.ButtonChooseSticker);
        Btn("ButtonNext", screen, screen.GoNextScreen);
        Btn("ButtonBack", screen, screen.GoPrevScreen);
        return screen;
    }

    private static EditorShareScreen ShareScreen()
    {
        var screen = Add<EditorShareScreen>(UI("EditorShareScreen", null));
        Masks(screen);
        var counter = UI("FramesCounter", screen.transform).transform;
        screen.FramesIcon = UI("FramesIcon", counter).transform;
        screen.FramesCountText = Label("FramesCount", counter, "0");
        screen.Label = Label("Label", screen, "Free pictures").gameObject;
        screen.Timer = Add<TimerController>(Label("Timer", screen, "").gameObject);
        screen.MinusOneText = UI("MinusOne", screen.transform, typeof(Image)).transform;
        // The order of these names sets the step indices: 0 save, 1 saving, 2 share, 3 watch
        // video, 4 no frames. The lines below attach buttons by index, so reordering the names
        // moves the buttons to other steps.
        screen.Steps = new[] { "StepSave", "StepSaving", "StepShare", "StepWatchVideo", "StepNoFrames" }.Select(n => UI(n, screen.transform)).ToArray();
        // ButtonSave appears under both step 0 and step 2, and both call the same ButtonSave
        // method.
        Btn("ButtonSave", screen.Steps[0].transform, screen.ButtonSave);
        screen.LoadingText = Label("LoadingText", screen.Steps[1].transform, "Saving...").transform;
        // The screen's declared type is EditorShareScreen, so _loader must be a private field
        // declared on that class.
        Set(screen, "_loader", UI("Loader", screen.Steps[1].transform, typeof(Image)).GetComponent<Image>());
        Btn("ButtonSave", screen.Steps[2].transform, screen.ButtonSave);
        Btn("ButtonShare", screen.Steps[2].transform, screen.ButtonShare);
        Btn("ButtonVideo", screen.Steps[3].transform, screen.ButtonVideo);
        Btn("ButtonCloseHints", screen.Steps[3].transform, screen.CloseNoFramesHints);
        Btn("ButtonCloseNoFrames", screen.Steps[4].transform, screen.CloseNoFramesHints);
        // The ButtonNext field holds the button that calls Repeat.
        screen.ButtonNext = Btn("ButtonRepeat", screen, screen.Repeat).gameObject;
        screen.ButtonBack = Btn("ButtonBack", screen, screen.GoPrevScreen).gameObject;
        return screen;
    }

    /// <summary>
    /// Here T is inferred as EditorScreen, the parameter's type. So _topMask and _bottomMask must
    /// be private fields of EditorScreen, whichever subclass is passed in.
    /// </summary>
    private static void Masks(EditorScreen screen)
    {
        Set(screen, "_topMask", UI("TopMask", screen.transform).GetComponent<RectTransform>());
        Set(screen, "_bottomMask", UI("BottomMask", screen.transform).GetComponent<RectTransform>());
    }

    private static T Add<T>(GameObject go) where T : Component
    {
        return go.AddComponent<T>();
    }

    private static GameObject UI(string name, Transform parent, params Type[] components)
    {
        // RectTransform is always put first, so every UI object gets one even when no other types
        // are given. SetParent with false keeps the new object's local position and scale. A null
        // parent leaves the object at the root.
        var go = new GameObject(name, new[] { typeof(RectTransform) }.Concat(components).ToArray());
        go.transform.SetParent(parent, false);
        return go;
    }

    private static Button Btn(string name, Component parent, UnityAction onClick)
    {
        var button = UI(name, parent.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
        // A null action gives a button with no listener, as for the gallery icons and the more
        // cell, which get theirs from ChooserGalleryGrid.
        if (onClick != null)
        {
            button.onClick.AddPersistentListener(onClick);
        }
        return button;
    }

    private static Text Label(string name, Component parent, string text)
    {
        var label = UI(name, parent.transform, typeof(Text)).GetComponent<Text>();
        label.text = text;
        return label;
    }

    private static T Prefab<T>(T component) where T : Component
    {
        Engine.MakePrefab(component.gameObject);
        return component;
    }

    private static void Set<T>(T target, string field, object value)
    {
        // GetField with Instance and NonPublic finds fields declared on T only, not private fields
        // of base classes. A name it cannot find gives null, so SetValue then throws a
        // NullReferenceException.
        typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
