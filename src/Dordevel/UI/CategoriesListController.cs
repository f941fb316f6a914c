using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Dordevel.UI
{
    /// <summary>
    /// Fills the sticker catalog: under the zone, each category's title followed by a button per
    /// sticker.
    /// </summary>
    public class CategoriesListController
    {
        public void Generate(Transform zone, Action<StickerCollection.Sticker> onChoose)
        {
            Clear(zone);
            foreach (var category in StickerCollection.Instance.Categories)
            {
                var title = new GameObject("Title_" + category.Name, typeof(RectTransform), typeof(Text));
                title.GetComponent<Text>().text = category.Name;
                title.transform.SetParent(zone, false);
                foreach (var sticker in category.Stickers)
                {
                    var chosen = sticker;
                    CreateButton(zone, "Sticker_" + sticker.Name, sticker.Sprites[0], () => onChoose(chosen));
                }
            }
        }

        /// <summary>
        /// Old children go inactive at once, since Destroy waits for the end of the frame.
        /// </summary>
        public static void Clear(Transform parent)
        {
            foreach (Transform child in parent)
            {
                child.gameObject.SetActive(false);
                UnityEngine.Object.Destroy(child.gameObject);
            }
        }

        public static Button CreateButton(Transform parent, string name, Sprite icon, UnityAction onClick)
        {
            var go = new GameObject(name, typeof(RectTransform), typeof(Image), typeof(Button));
            go.GetComponent<Image>().sprite = icon;
            go.transform.SetParent(parent, false);
            var button = go.GetComponent<Button>();
            button.onClick.AddListener(onClick);
            return button;
        }
    }
}
