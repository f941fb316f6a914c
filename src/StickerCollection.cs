/*
 * Builds the sticker catalog on the first access to Instance and keeps it in a static field. Every
 * later access returns that same object without reading the resources again.
 */
using System;
using UnityEngine;

/// <summary>
/// The sticker catalog, read once from Resources/Stickers: categories of stickers, each sticker's
/// frames are the sprites under its Path.
/// </summary>
[Serializable]
public class StickerCollection
{
    [Serializable]
    public class Category
    {
        public string Name;
        public Sticker[] Stickers;
    }

    [Serializable]
    public class Sticker
    {
        public string Name;
        public string Path;
        public int FramesPerSecond;
        /// <summary>
        /// NonSerialized keeps JsonUtility from reading or writing Sprites. They are filled from
        /// Resources after parsing.
        /// </summary>
        [NonSerialized]
        public Sprite[] Sprites;
    }

    public Category[] Categories;

    private static StickerCollection _instance;

    public static StickerCollection Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = JsonUtility.FromJson<StickerCollection>(Resources.Load<TextAsset>("Stickers").text);
                foreach (var category in _instance.Categories)
                {
                    foreach (var sticker in category.Stickers)
                    {
                        // LoadAll gives every sprite under the Path folder of Resources, and the
                        // frames keep the order it returns. An empty or wrong folder gives an
                        // empty array, which EditorCategoriesPicker cannot use for a category's
                        // first sticker.
                        sticker.Sprites = Resources.LoadAll<Sprite>(sticker.Path);
                    }
                }
            }
            return _instance;
        }
    }
}
