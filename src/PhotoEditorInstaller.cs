/*
 * Tells the Zenject container how to supply each type the editor needs. Scene objects are bound as
 * the given instances, editor screens are made from prefabs, and plain classes are created by the
 * container. InstallBindings only records these rules, and objects are made when they are first
 * resolved. The public fields are filled from outside, as SceneBuilder does, before the bindings
 * are read.
 */
using Dordevel.UI;
using Lean.Touch;
using UnityEngine;
using Zenject;

/// <summary>
/// The scene's bindings; the public fields are its references in the scene and to the prefabs.
/// </summary>
public class PhotoEditorInstaller : MonoInstaller
{
    public Camera Camera;
    public LeanTouch LeanTouch;
    public Transform RootView;
    public Transform ScreensRoot;
    public MainMenuScreen FirstScreen;

    public EditorBackgroundImageScreen BackgroundImageScreenPrefab;
    public EditorStickersScreen StickersScreenPrefab;
    public StickerScreen StickerScreenPrefab;
    public EditorShareScreen ShareScreenPrefab;
    public PhotoEditorElement ElementPrefab;

    public FramesRenderer FramesRenderer;
    public ScreenshotsCapturer ScreenshotsCapturer;
    public AndroidChooser AndroidChooser;
    public PopupController PopupController;
    public FramesGenerator FramesGenerator;

    public override void InstallBindings()
    {
        Container.Bind<Camera>().FromInstance(Camera);
        Container.Bind<LeanTouch>().FromInstance(LeanTouch);
        Container.Bind<Transform>().WithId("RootView").FromInstance(RootView);
        // The main menu is bound under the Screen base type with the id "FirstScreen", so it is
        // injected only where a Screen with that id is asked for.
        Container.Bind<Dordevel.UI.Screen>().WithId("FirstScreen").FromInstance(FirstScreen);

        // Each screen is instantiated from its prefab under ScreensRoot on first resolve, and that
        // one instance is shared afterwards.
        Container.Bind<EditorBackgroundImageScreen>().FromComponentInNewPrefab(BackgroundImageScreenPrefab).UnderTransform(ScreensRoot).AsSingle();
        Container.Bind<EditorStickersScreen>().FromComponentInNewPrefab(StickersScreenPrefab).UnderTransform(ScreensRoot).AsSingle();
        Container.Bind<StickerScreen>().FromComponentInNewPrefab(StickerScreenPrefab).UnderTransform(ScreensRoot).AsSingle();
        Container.Bind<EditorShareScreen>().FromComponentInNewPrefab(ShareScreenPrefab).UnderTransform(ScreensRoot).AsSingle();
        // Without AsSingle, every resolve of PhotoEditorElement makes a new copy of the element
        // prefab.
        Container.Bind<PhotoEditorElement>().FromComponentInNewPrefab(ElementPrefab);

        Container.Bind<EditorModel>().AsSingle();
        Container.Bind<EditorViewController>().AsSingle();
        Container.Bind<EditorController>().AsSingle();
        Container.Bind<ImageFitterHelper>().AsSingle();
        Container.Bind<CategoriesListController>().AsSingle();
        // Asking for the interface yields the one shared concrete class. StaticDataManager reads
        // its resource when it is first resolved.
        Container.Bind<IStaticDataManager>().To<StaticDataManager>().AsSingle();
        Container.Bind<IDataManager>().To<DataManager>().AsSingle();
        Container.Bind<ShareController>().AsSingle();

        Container.Bind<FramesRenderer>().FromInstance(FramesRenderer);
        Container.Bind<ScreenshotsCapturer>().FromInstance(ScreenshotsCapturer);
        Container.Bind<AndroidChooser>().FromInstance(AndroidChooser);
        Container.Bind<PopupController>().FromInstance(PopupController);
        Container.Bind<FramesGenerator>().FromInstance(FramesGenerator);
    }
}
