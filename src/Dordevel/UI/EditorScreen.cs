/*
 * Base for the editor screens. On Show it turns touch off, initialises the shared editor
 * controller with the screen args, reads the square-image flag and sizes the top and bottom masks.
 * The mask heights come from the static TopPanelHeight value measured against a 1280-unit
 * reference height, converted to canvas units. In square mode the two masks leave a square as wide
 * as the screen just below the top panel. Subclasses use GetBottomMaskHeight to place controls
 * above the bottom mask.
 */
using UnityEngine;
using Dordevel;
using Lean.Touch;
using Zenject;

namespace Dordevel.UI
{
    public abstract class EditorScreen : AbstractScreen
    {
        protected bool _isSquareImage;

        [SerializeField]
        protected RectTransform _topMask;
        [SerializeField]
        protected RectTransform _bottomMask;

        [Inject]
        protected EditorController _editorController;

        [Inject]
        protected LeanTouch _leanTouch;

        [Inject]
        protected IStaticDataManager _staticData;

        [Inject]
        protected IDataManager _playerData;

        public override void Show(params object[] args)
        {
            base.Show(args);

            // Touch stays off until a subclass turns it on, as EditorBackgroundImageScreen does in
            // SetupImages.
            _leanTouch.enabled = false;
            _editorController.Init(args);
            _isSquareImage = (bool)_staticData.Get("IsSquareImage");
            SetupMaskSize();
        }

        public void AddImage(Texture2D image, bool fitToFullscreen = false)
        {
            _editorController.AddImage(image, fitToFullscreen);
        }

        public void AddImage(StickerCollection.Sticker sticker, bool fitToFullscreen, Vector2 position)
        {
            _editorController.AddImage(sticker, fitToFullscreen, position);
        }

        /// <summary>
        /// This takes the top panel's share of 1280 from the screen height, which reduces to height
        /// * TopPanelHeight / 1280. For example, 1920 units with a panel of 128 gives 1920 - 0.9 *
        /// 1920 = 192.
        /// </summary>
        protected float GetTopMaskHeight()
        {
            int topPanelHeight = (int)_staticData.Get("TopPanelHeight");
            var hundredPercentBorder = UnityEngine.Screen.height / transform.lossyScale.x;
            return hundredPercentBorder - ((1280f - topPanelHeight) / 1280f) * hundredPercentBorder;
        }

        /// <summary>
        /// Subtracts a width-sized square from the height below the top panel. With 1920 by 1080
        /// units and a panel of 128, that is 1728 - 1080 = 648. The result is negative when the
        /// space below the panel is narrower than the screen is wide.
        /// </summary>
        protected float GetBottomMaskHeight()
        {
            int topPanelHeight = (int)_staticData.Get("TopPanelHeight");
            float hi = UnityEngine.Screen.height / transform.lossyScale.x;
            float wi = UnityEngine.Screen.width / transform.lossyScale.x;

            return (((1280f - topPanelHeight) / 1280f) * hi) - wi;
        }

        /// <summary>
        /// Masks are only shown in square-image mode, and a mask that is not assigned is skipped.
        /// </summary>
        private void SetupMaskSize()
        {
            if (_isSquareImage)
            {
                var wi = UnityEngine.Screen.width / transform.lossyScale.x;
                var hi = UnityEngine.Screen.height / transform.lossyScale.x;

                if (_topMask != null)
                {
                    _topMask.gameObject.SetActive(true);

                    _topMask.anchorMin = Vector2.zero;
                    _topMask.anchorMax = Vector2.zero;
                    _topMask.pivot = Vector2.zero;

                    var topMaskSize = GetTopMaskHeight();
                    
                    // With a bottom-left pivot, y = hi - topMaskSize makes the top mask end
                    // exactly at the screen's top edge.
                    _topMask.anchoredPosition = new Vector2(0, hi - topMaskSize);
                    _topMask.sizeDelta = new Vector2(wi, topMaskSize);
                }

                if (_bottomMask != null)
                {
                    _bottomMask.gameObject.SetActive(true);

                    _bottomMask.anchorMin = Vector2.zero;
                    _bottomMask.anchorMax = Vector2.zero;
                    _bottomMask.pivot = Vector2.zero;

                    var bottomMaskSize = GetBottomMaskHeight();

                    _bottomMask.anchoredPosition = new Vector2(0, 0);
                    _bottomMask.sizeDelta = new Vector2(wi, bottomMaskSize);
                }
            }
            else
            {
                if (_topMask != null)
                {
                    _topMask.gameObject.SetActive(false);
                }

                if (_bottomMask != null)
                {
                    _bottomMask.gameObject.SetActive(false);
                }
            }
        }
    }
}
