/*
 * Passes editor actions to an injected model and view. Additions go to the model first, and the
 * entry it returns is then synced into the view and either filled to the screen or placed at a
 * position. Reordering looks up the model entry through the view, and removal takes the entry the
 * view returns. Pausing, resuming, seeking and sticker toggling go only to the view.
 * GetLoopDuration walks the view's elements by index until GetImage returns null.
 */
using UnityEngine;
using Zenject;

/// <summary>
/// Joins the editor's model and view: every change goes to the model, then to the view.
/// </summary>
public class EditorController
{
    [Inject]
    private EditorModel _model;
    [Inject]
    private EditorViewController _view;

    /// <summary>
    /// A sticker in args[1] (chosen in the sticker catalog) is added to the picture.
    /// </summary>
    public void Init(object[] args)
    {
        _view.Init();
        // args[0] is not read here, and a null or one-item array adds nothing.
        if (args != null && args.Length > 1 && args[1] is StickerCollection.Sticker)
        {
            AddImage((StickerCollection.Sticker)args[1], false, Vector2.zero);
        }
    }

    public void AddImage(Texture2D image, bool fitToFullscreen)
    {
        var model = _model.AddImage(image);
        _view.SyncImage(model);
        if (fitToFullscreen)
        {
            _view.FullScreenImage(model);
        }
    }

    public void AddImage(StickerCollection.Sticker sticker, bool fitToFullscreen, Vector2 position)
    {
        var model = _model.AddImage(sticker);
        _view.SyncImage(model);
        if (fitToFullscreen)
        {
            _view.FullScreenImage(model);
        }
        else
        {
            // Stickers not filled to the screen are placed at the given position; Init passes
            // Vector2.zero.
            _view.SetPosition(model, position);
        }
    }

    public PhotoEditorElement GetImage(int index)
    {
        return _view.GetImage(index);
    }

    public void SetStickersEnabled(bool enabled)
    {
        _view.SetStickersEnabled(enabled);
    }

    public void Reset()
    {
        _model.Clear();
        _view.Clear();
    }

    public void MoveSticker(PhotoEditorElement element, int order)
    {
        _model.MoveSticker(_view.GetModel(element), order);
    }

    public void RemoveSticker(PhotoEditorElement element)
    {
        // The view drops the element first and hands back its model entry, which the model then
        // removes.
        _model.RemoveSticker(_view.RemoveSticker(element));
    }

    public bool HasAnimatedElements()
    {
        return _model.HasAnimatedElements();
    }

    /// <summary>
    /// The longest animation loop among the elements, in seconds; 0 when nothing is animated.
    /// </summary>
    public float GetLoopDuration()
    {
        float duration = 0f;
        PhotoEditorElement element;
        // The walk stops at the first null from GetImage, so the view must return null past its
        // last element.
        for (int i = 0; (element = _view.GetImage(i)) != null; i++)
        {
            var model = _view.GetModel(element);
            if (model.IsAnimated() && model.sticker != null)
            {
                // Animated elements without a sticker are skipped. For example, 12 sprites at 8
                // frames per second gives 12 / 8f = 1.5 seconds; without the cast, integer
                // division would give 1.
                duration = Mathf.Max(duration, model.GetSprites().Length / (float)model.sticker.FramesPerSecond);
            }
        }
        return duration;
    }

    public void Pause()
    {
        _view.Pause();
    }

    public void Resume()
    {
        _view.Resume();
    }

    public void GoToTime(float time)
    {
        _view.GoToTime(time);
    }
}
