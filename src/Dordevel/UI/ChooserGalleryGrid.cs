/*
 * Shows up to Icons.Length recent gallery pictures as icons and reports through callbacks the
 * owner sets. Init fetches the newest pictures as base64 strings from a Java class, fills the
 * icons, reports the count and selects the first. Selecting dims every other icon, calls the begin
 * callback and passes a freshly decoded texture to the chosen callback. Callbacks must be set
 * before Init, or its results go unheard. The strings stay in _images and are decoded again on
 * each selection.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Dordevel.UI
{
    /// <summary>
    /// The strip of the newest gallery pictures under the picture area; choosing an icon hands its
    /// picture on, and the "more" cell asks for the gallery picker.
    /// </summary>
    public class ChooserGalleryGrid : MonoBehaviour, IGalleryChooser
    {
        public Image[] Icons;
        public Button MoreButton;

        private string[] _images;
        private Action<Texture2D> _onChoosed;
        private Action _onBeginChoosed;
        private Action _onNeedChoosedFromGallery;
        private Action<int> _onIconsDataLoaded;

        private void Awake()
        {
            // _images gets one slot per icon, so SetImage and Select take indices from 0 to
            // Icons.Length - 1.
            _images = new string[Icons.Length];
            for (int i = 0; i < Icons.Length; i++)
            {
                // The loop variable of a for loop is shared by all lambdas, so it is copied.
                // Without the copy every icon would select index Icons.Length.
                int index = i;
                Icons[i].GetComponent<Button>().onClick.AddListener(() => Select(index));
            }
            MoreButton.onClick.AddListener(() =>
            {
                if (_onNeedChoosedFromGallery != null)
                {
                    _onNeedChoosedFromGallery();
                }
            });
        }

        public void SetOnChoosedCallback(Action<Texture2D> callback)
        {
            _onChoosed = callback;
        }

        public void SetOnBeginChoosedCallback(Action callback)
        {
            _onBeginChoosed = callback;
        }

        public void SetOnNeedChoosedFromGalleryDelegateCallback(Action callback)
        {
            _onNeedChoosedFromGallery = callback;
        }

        public void SetOnIconsDataLoaded(Action<int> callback)
        {
            _onIconsDataLoaded = callback;
        }

        /// <summary>
        /// Loads the newest pictures into the icons, reports their count and chooses the first.
        /// </summary>
        public void Init()
        {
            // As many pictures are asked for as there are icons, and fewer may come back.
            var pictures = new AndroidJavaClass("com.dordevel.wrapper.gallery.GalleryWrapper").CallStatic<string[]>("GetLastImages", Icons.Length);
            for (int i = 0; i < Icons.Length; i++)
            {
                // Icons past the returned count get null, which hides them and clears their slot.
                SetImage(i, i < pictures.Length ? pictures[i] : null);
            }

            if (_onIconsDataLoaded != null)
            {
                _onIconsDataLoaded(pictures.Length);
            }

            // With no pictures nothing is selected, and only the count callback fires, with 0.
            if (pictures.Length > 0)
            {
                Select(0);
            }
        }

        public void SetImage(int index, string base64)
        {
            _images[index] = base64;
            Icons[index].gameObject.SetActive(base64 != null);
            if (base64 != null)
            {
                var texture = Decode(base64);
                // The sprite covers the whole texture, with its pivot in the center.
                Icons[index].sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
        }

        /// <summary>
        /// Marks the icon as chosen and hands its picture on; -1 only clears the mark.
        /// </summary>
        public void Select(int index)
        {
            for (int i = 0; i < Icons.Length; i++)
            {
                // The chosen icon is opaque and the rest are at half alpha. -1 matches no icon, so
                // it dims them all.
                Icons[i].color = i == index ? Color.white : new Color(1f, 1f, 1f, 0.5f);
            }

            // A hidden icon, with a null slot, still updates the marks but hands nothing on.
            if (index < 0 || _images[index] == null)
            {
                return;
            }

            if (_onBeginChoosed != null)
            {
                _onBeginChoosed();
            }

            if (_onChoosed != null)
            {
                _onChoosed(Decode(_images[index]));
            }
        }

        private static Texture2D Decode(string base64)
        {
            // The 2 by 2 size is only a start, since LoadImage resizes the texture to the decoded
            // picture.
            var texture = new Texture2D(2, 2);
            texture.LoadImage(Convert.FromBase64String(base64));
            return texture;
        }
    }
}
