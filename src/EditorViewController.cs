/*
 * Keeps the children of an injected root transform in step with editor image models. Each model is
 * shown by one PhotoEditorElement child whose GameObject name is the model's hashCode, and every
 * lookup walks the children to match that name. New elements come from the DI container and become
 * the current LeanTapSelect selection, so Init must run before the first one is created. Sibling
 * order matters: the first child counts as the background image, and GetImage counts children in
 * that order.
 */
using UnityEngine;
using Zenject;
using System;
using System.Collections.Generic;
using Lean.Touch;

public class EditorViewController
{
    [Inject(Id = "RootView")]
    private Transform _rootView;
    [Inject]
    private DiContainer _container;
    [Inject]
    private LeanTouch _leanTouch;

    private LeanTapSelect _leanTapSelect;

    public EditorViewController()
    {

    }

    public void Init()
    {
        _leanTapSelect = _leanTouch.GetComponent<LeanTapSelect>();
    }

    public void Clear()
    {
        // Destroy is deferred to the end of the frame, so until then these children stay under
        // _rootView and FindElement can still match them.
        var list = new List<GameObject>();
        foreach (Transform child in _rootView)
        {
            list.Add(child.gameObject);
        }

        list.ForEach(child => GameObject.Destroy(child));
    }

    public void SyncImage(EditorImageModel model)
    {
        var element = FindElement(model);
        SyncImage(model, element);
    }

    private PhotoEditorElement SyncImage(EditorImageModel model, PhotoEditorElement element)
    {
        if (element == null)
        {
            element = _container.Resolve<PhotoEditorElement>();
            element.transform.SetParent(_rootView);
            element.name = model.hashCode;

            //deselect prev objects
            foreach (Transform t in _rootView)
            {
                // After this loop element holds the last child, which is the one just parented
                // because SetParent appends it; all the others are deselected first.
                element = t.GetComponent<PhotoEditorElement>();
                element.Deselect();
            }

            element.Select();

            _leanTapSelect.CurrentSelectable = element.GetComponent<LeanSelectable>();
        }
        // For an existing element with the same hashCode, Init returns at once, so a repeat sync
        // costs only the lookup.
        element.Init(model);

        return element;
    }

    public void FullScreenImage(EditorImageModel model)
    {
        var element = FindElement(model);

        if (element == null)
        {
            element = SyncImage(model, null);
        }

        element.SetFullScreen();
    }

    public void SetPosition(EditorImageModel model, Vector2 position)
    {
        var element = FindElement(model);

        if (element == null)
        {
            element = SyncImage(model, null);
        }

        element.SetPosition(position);
    }

    public void SetStickersEnabled(bool enabled)
    {
        // The first child in sibling order is passed over, which leaves the background image's
        // movable state untouched.
        bool skipImage = true;
        foreach (Transform t in _rootView)
        {
            if (skipImage)
            {
                skipImage = false;
                continue;
            }

            PhotoEditorElement element = t.GetComponent<PhotoEditorElement>();
            element.SetMovable(enabled);
        }
    }

    private PhotoEditorElement FindElement(EditorImageModel model)
    {
        PhotoEditorElement element = null;
        foreach (Transform t in _rootView)
        {
            if (t.name.Equals(model.hashCode))
            {
                element = t.GetComponent<PhotoEditorElement>();
                break;
            }
        }

        return element;
    }

    public PhotoEditorElement GetImage(int index)
    {
        // A negative index, or one past the last child, returns null.
        int i = 0;
        foreach (Transform t in _rootView)
        {
            if (i == index)
            {
                return t.GetComponent<PhotoEditorElement>();
            }
            i++;
        }
        return null;
    }

    public EditorImageModel RemoveSticker(PhotoEditorElement element)
    {
        var model = element.GetModel();
        // Only the view object goes; the model stays registered in EditorModel.
        GameObject.Destroy(element.gameObject);
        return model;
    }

    public EditorImageModel GetModel(PhotoEditorElement element)
    {
        return element.GetModel();
    }

    //ANIMATION
    public void Pause()
    {
        foreach(Transform t in _rootView)
        {
            PhotoEditorElement e = t.GetComponent<PhotoEditorElement>();
            e.Pause();
        }
    }

    public void Resume()
    {
        foreach (Transform t in _rootView)
        {
            PhotoEditorElement e = t.GetComponent<PhotoEditorElement>();
            e.Resume();
        }
    }

    public void GoToTime(float time)
    {
        foreach (Transform t in _rootView)
        {
            PhotoEditorElement e = t.GetComponent<PhotoEditorElement>();
            e.GoToTime(time);
        }
    }
}
