/*
 * Builds one button per sticker category, showing the first sprite of the category's first
 * sticker. It reports each choice through OnCategoryChosen and keeps it in Current.
 */
using System;
using UnityEngine;

namespace Dordevel.UI
{
    /// <summary>
    /// The category tabs of the stickers step; the first category is chosen at the start.
    /// </summary>
    public class EditorCategoriesPicker : MonoBehaviour
    {
        public Action<StickerCollection.Category> OnCategoryChosen;

        public StickerCollection.Category Current { get; private set; }

        public void Init()
        {
            // A set Current means Init already ran, so a second call adds no duplicate buttons.
            if (Current != null)
            {
                return;
            }
            foreach (var category in StickerCollection.Instance.Categories)
            {
                var chosen = category;
                // Every category needs a sticker with at least one sprite, or indexing here
                // throws.
                CategoriesListController.CreateButton(transform, "Category_" + category.Name, category.Stickers[0].Sprites[0], () => Choose(chosen));
            }
            // The first category is reported during Init, so OnCategoryChosen must be set before
            // Init to hear it. An empty catalog throws here.
            Choose(StickerCollection.Instance.Categories[0]);
        }

        public void Choose(StickerCollection.Category category)
        {
            Current = category;
            if (OnCategoryChosen != null)
            {
                OnCategoryChosen(category);
            }
        }
    }
}
