using UnityEngine;

namespace Dordevel.UI
{
    /// <summary>
    /// The chosen category's stickers; a click adds the sticker to the middle of the picture area.
    /// </summary>
    public class EditorStickersPicker : MonoBehaviour
    {
        private EditorScreen _screen;

        public void Init(EditorScreen screen, bool isSquareImage, EditorCategoriesPicker picker)
        {
            _screen = screen;
            picker.OnCategoryChosen = Fill;
            Fill(picker.Current);
        }

        private void Fill(StickerCollection.Category category)
        {
            CategoriesListController.Clear(transform);
            foreach (var sticker in category.Stickers)
            {
                var chosen = sticker;
                CategoriesListController.CreateButton(transform, "Sticker_" + sticker.Name, sticker.Sprites[0], () => _screen.AddImage(chosen, false, Vector2.zero));
            }
        }
    }
}
