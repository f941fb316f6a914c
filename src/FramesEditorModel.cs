/*
 * Holds the editor's data: each EditorImageModel wraps either a texture or a sticker together with
 * a sorting order, and EditorModel registers them under unique keys and reorders them. A counter
 * supplies both the key suffix and the initial order. The first item added after Clear therefore
 * gets order 0, which the reordering code treats as the background and never picks as a swap
 * partner. Orders change only through SetSortingOrder, which raises OnChanged for listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EditorImageModel
{
    public string hashCode { get; private set; }
    public Texture2D image { get; private set; }
    public StickerCollection.Sticker sticker { get; private set; }
    public string imagePath { get; private set; }
    public int sortingOrder { get; private set; }

    /// <summary>
    /// Raised on every SetSortingOrder call, even when the order is unchanged.
    /// </summary>
    public System.Action OnChanged;

    private Sprite[] _sprites;

    public EditorImageModel(string hashCode, Texture2D image, int sortingOrder)
    {
        this.hashCode = hashCode;
        this.image = image;
        this.sortingOrder = sortingOrder;
    }

    public EditorImageModel(string hashCode, StickerCollection.Sticker sticker, int sortingOrder)
    {
        this.hashCode = hashCode;
        this.sticker = sticker;
        this.sortingOrder = sortingOrder;
    }

    public Sprite[] GetSprites()
    {
        // Built once and cached. A texture becomes one sprite covering the whole image with a
        // centered pivot. A sticker uses its Sprites array, or else every sprite loaded from its
        // Resources path. With neither, an empty array is cached.
        if (_sprites == null)
        {
            if (image != null)
            {
                _sprites = new Sprite[]
                {
                    Sprite.Create(
                        image,
                        new Rect(0f, 0f, image.width, image.height),
                        new Vector2(0.5f, 0.5f)
                        )
                };
            }
            else if (sticker != null)
            {
                if (sticker.Sprites != null)
                {
                    _sprites = sticker.Sprites;
                }
                else
                {
                    _sprites = Resources.LoadAll<Sprite>(sticker.Path);
                }
            }
            else
            {
                _sprites = new Sprite[0];
            }
        }
        return _sprites;
    }

    public bool IsAnimated()
    {
        // A texture always yields exactly one sprite, so only sticker models can count as
        // animated.
        return GetSprites().Length > 1;
    }

    public void SetSortingOrder(int order)
    {
        sortingOrder = order;
        if (OnChanged != null)
        {
            OnChanged();
        }
    }
}

public class EditorModel
{
    private Dictionary<string, EditorImageModel> _images = new Dictionary<string, EditorImageModel>();
    private int _counter = 0;

    public EditorModel()
    {

    }

    public void Clear()
    {
        _images.Clear();
        // Restarting at 0 lets the next item added become the background again.
        _counter = 0;
    }

    public EditorImageModel AddImage(Texture2D image)
    {
        // Adding the same texture twice gives keys like H_0 and H_1, so Dictionary.Add never meets
        // a duplicate key from this counter; the counter also becomes the sorting order.
        string hashCode = string.Format("{0}_{1}", image.GetHashCode(), _counter);
        EditorImageModel newModel = new EditorImageModel(hashCode, image, _counter);
        _images.Add(hashCode, newModel);
        _counter++;

        return newModel;
    }

    public EditorImageModel AddImage(StickerCollection.Sticker sticker)
    {
        string hashCode = string.Format("{0}_{1}", sticker.GetHashCode(), _counter);
        EditorImageModel newModel = new EditorImageModel(hashCode, sticker, _counter);
        _images.Add(hashCode, newModel);
        _counter++;

        return newModel;
    }

    public bool HasAnimatedElements()
    {
        foreach (KeyValuePair<string, EditorImageModel> pair in _images)
        {
            if (pair.Value.IsAnimated())
            {
                return true;
            }
        }
        return false;
    }

    public void RemoveSticker(EditorImageModel model)
    {
        string key = null;
        foreach (KeyValuePair<string, EditorImageModel> pair in _images)
        {
            // EditorImageModel does not override Equals, so this matches by reference; an unknown
            // model leaves the dictionary as it is.
            if (pair.Value.Equals(model))
            {
                key = pair.Key;
                break;
            }
        }

        if (key != null)
        {
            _images.Remove(key);
        }
    }

    /// <summary>
    /// Each branch swaps sortingOrder with one partner rather than shifting the others: 2 swaps
    /// with the highest order, 1 with the next higher order, and any other value with the next
    /// lower one.
    /// </summary>
    public void MoveSticker(EditorImageModel model, int order)
    {
        // bring to front
        if (order == 2)
        {
            EditorImageModel model2 = null;
            foreach (KeyValuePair<string, EditorImageModel> pair in _images)
            {
                if (pair.Value.sortingOrder > 0) // skip background
                {
                    if (model2 == null || pair.Value.sortingOrder > model2.sortingOrder)
                    {
                        model2 = pair.Value;
                    }
                }
            }

            if (model2 != null)
            {
                // E.g. orders 0..3 with model at 1: the partner holds 3, so model gets 3 and the
                // partner gets 1; a model already on top swaps with itself.
                int tempOrder = model2.sortingOrder;
                model2.SetSortingOrder(model.sortingOrder);
                model.SetSortingOrder(tempOrder);
            }
        }
        else if (order == 1)
        {
            EditorImageModel model2 = null;
            foreach (KeyValuePair<string, EditorImageModel> pair in _images)
            {
                if (pair.Value.sortingOrder > 0 &&
                    pair.Value.sortingOrder > model.sortingOrder)
                {
                    // Takes the smallest order above model's: from 1 among 0..3 the partner holds
                    // 2, and at the top no partner is found.
                    if (model2 == null || pair.Value.sortingOrder < model2.sortingOrder)
                    {
                        model2 = pair.Value;
                    }
                }
            }

            if (model2 != null)
            {
                int tempOrder = model2.sortingOrder;
                model2.SetSortingOrder(model.sortingOrder);
                model.SetSortingOrder(tempOrder);
            }
        }
        else // send backward
        {
            EditorImageModel model2 = null;
            foreach (KeyValuePair<string, EditorImageModel> pair in _images)
            {
                if (pair.Value.sortingOrder > 0 &&
                    pair.Value.sortingOrder < model.sortingOrder)
                {
                    // Takes the largest order below model's but above 0, so a model at 1 finds no
                    // partner and never moves behind the background.
                    if (model2 == null || pair.Value.sortingOrder > model2.sortingOrder)
                    {
                        model2 = pair.Value;
                    }
                }
            }

            if (model2 != null)
            {
                int tempOrder = model2.sortingOrder;
                model2.SetSortingOrder(model.sortingOrder);
                model.SetSortingOrder(tempOrder);
            }
        }
    }
}
