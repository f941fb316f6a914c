/*
 * Lets the user pick, place and replace the editor's background image. Show lays out the gallery
 * strip and two round buttons along the bottom mask, then either sets up the existing image or
 * starts the gallery. Gallery callbacks are hooked in OnEnable and cleared in OnDisable. Starting
 * a pick fades the current image out; finishing one waits for that fade, resets the editor
 * controller, adds the new texture and reruns SetupImages. Touch down and up are forwarded to the
 * image fitter, whose end-drag result becomes the image's state. _bgImage is the state shared by
 * all handlers, and each of them checks it for null.
 */
using System.Collections;
using DG.Tweening;
using Lean.Touch;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Dordevel.UI
{
    public class EditorBackgroundImageScreen : EditorScreen
    {
        public ChooserGalleryGrid GalleryGrid;
        public RectTransform BigCameraButton;
        public RectTransform CameraButton;
        public RectTransform FitSizeButton;

        [Inject]
        private ImageFitterHelper _imageFitter;

        [Inject]
        private AndroidChooser _chooser;

        /// <summary>
        /// Element at index 0 of the editor controller. It is null from AddImageIfNeeded until
        /// SetupImages has waited its frame, so every handler that touches it checks for null
        /// first.
        /// </summary>
        private PhotoEditorElement _bgImage;
        /// <summary>
        /// Holds the single pending fade-out wait, so a second pick made during a fade stops the
        /// first wait before starting its own.
        /// </summary>
        private Coroutine _fadeCoroutine;

        public override void Show(params object[] args)
        {
            // base.Show runs first so the editor controller is initialised with args and
            // _isSquareImage is read before InitScreen and SetupImages use them.
            base.Show(args);

            BigCameraButton.gameObject.SetActive(false);
            CameraButton.gameObject.SetActive(true);

            InitScreen(args);
        }

        public override void Hide()
        {
            base.Hide();
            // Stickers are re-enabled here because SetupImages turns them off while a background
            // image is being edited.
            _editorController.SetStickersEnabled(true);

            if (_bgImage != null)
            {
                // Locks the image and clears both its own selection and LeanTapSelect's current
                // selectable, so touches on other screens do not move it.
                _bgImage.SetMovable(false);
                _bgImage.GetComponent<LeanSelectable>().Deselect();
                _leanTouch.GetComponent<LeanTapSelect>().CurrentSelectable = null;
            }
        }

        private void InitScreen(params object[] args)
        {
            //calc gallery mask size
            var rectTransform = GalleryGrid.GetComponent<RectTransform>();
            // With all anchors and the pivot at zero, positions are measured from the bottom-left
            // corner in canvas units.
            rectTransform.anchorMax = Vector2.zero;
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchoredPosition = Vector2.zero;
            rectTransform.pivot = Vector2.zero;

            // Dividing the pixel width by lossyScale.x converts it to local units. For example,
            // 1080 px at a scale of 1.5 gives a 720-unit-wide strip, as tall as the bottom mask.
            rectTransform.sizeDelta = new Vector2(UnityEngine.Screen.width / transform.lossyScale.x, GetBottomMaskHeight());

            //calc scale button pos
            var screenSideSize = 10;

            // The button's current width is reused as its height, so both buttons end up square.
            var buttonSize = CameraButton.sizeDelta.x;
            CameraButton.anchorMax = Vector2.zero;
            CameraButton.anchorMin = Vector2.zero;
            CameraButton.pivot = Vector2.one * 0.5f;
            CameraButton.sizeDelta = new Vector2(buttonSize, buttonSize);
            // Centres the camera button 10 units in from the right edge and 10 units above the
            // bottom mask. With a width of 720, a button size of 100 and a mask of 648, the centre
            // is (720-10-50, 648+10+50) = (660, 708).
            CameraButton.anchoredPosition =
                new Vector3(UnityEngine.Screen.width / transform.lossyScale.x - screenSideSize - buttonSize / 2, GetBottomMaskHeight() + screenSideSize + buttonSize / 2);

            FitSizeButton.anchorMax = Vector2.zero;
            FitSizeButton.anchorMin = Vector2.zero;
            FitSizeButton.pivot = Vector2.one * 0.5f;
            FitSizeButton.sizeDelta = new Vector2(buttonSize, buttonSize);
            // This mirrors the camera button on the left side: its centre x is 10 + 100/2 = 60 for
            // a 100-unit button.
            FitSizeButton.anchoredPosition =
                new Vector3(screenSideSize + buttonSize / 2, GetBottomMaskHeight() + screenSideSize + buttonSize / 2);

            _leanTouch.GetComponent<LeanTapSelect>().CurrentSelectable = null;

            AddImageIfNeeded(args);
        }

        private void AddImageIfNeeded(params object[] args)
        {
            _bgImage = null;
            // Branches on the args. With no args, or a first arg that is not true, the existing
            // image is set up. A single true starts the gallery with GalleryGrid.Init. True
            // followed by any second argument sets up the existing image and calls
            // GalleryGrid.Select(-1).
            bool isNeedDefaultImage = args != null && args.Length > 0 && args[0] is bool && (bool) args[0];
            if (isNeedDefaultImage)
            {
                bool isLanguageSelection = args.Length > 1;
                if (isLanguageSelection)
                {
                    StartCoroutine(SetupImages());
                    GalleryGrid.Select(-1);
                }
                else
                {
                    GalleryGrid.Init();
                }
            }
            else
            {
                StartCoroutine(SetupImages());
            }
        }

        private void OnEnable()
        {
            // LeanTouch events are static, so they are unsubscribed in OnDisable. Without that, a
            // hidden screen would keep stopping tweens and feeding drags to the fitter.
            LeanTouch.OnFingerDown += OnFingerDown;
            LeanTouch.OnFingerUp += OnFingerUp;

            GalleryGrid.SetOnChoosedCallback(OnBackgroundChanged);
            GalleryGrid.SetOnBeginChoosedCallback(OnBackgroundStartChanged);
            GalleryGrid.SetOnNeedChoosedFromGalleryDelegateCallback(OnNeedChoosedFromGallery);
            GalleryGrid.SetOnIconsDataLoaded(OnIconsDataLoaded);
        }

        private void OnDisable()
        {
            LeanTouch.OnFingerDown -= OnFingerDown;
            LeanTouch.OnFingerUp -= OnFingerUp;

            GalleryGrid.SetOnChoosedCallback(null);
            GalleryGrid.SetOnBeginChoosedCallback(null);
            GalleryGrid.SetOnNeedChoosedFromGalleryDelegateCallback(null);
            GalleryGrid.SetOnIconsDataLoaded(null);
        }


        public void GoNextScreen()
        {
            if (_bgImage != null)
            {
                // Movement is locked before the stickers screen is opened, so later touches there
                // cannot drag the background.
                _bgImage.SetMovable(false);
            }

            _controller.GoToScreen<EditorStickersScreen>(this);
        }

        public void OnNeedChoosedFromGallery()
        {
            // Passes true for the gallery route; OnCameraClick passes false for the same chooser.
            _chooser.Show(this, true);
        }

        public void OnCameraClick()
        {
            _chooser.Show(this, false);
        }

        public void OnScaleClick()
        {
            if (_bgImage != null)
            {
                // Toggling does nothing until SetupImages has handed an image to the fitter.
                _imageFitter.ToggleCenterMode();
            }
        }

        protected override void OnBackPressed()
        {
            // Back on this screen quits the application instead of going to a previous screen.
            Application.Quit();
        }

        #region Callbacks

        /// <summary>
        /// Waits one frame, then takes image 0. If it exists, touch is enabled, the image can move
        /// but not rotate, stickers are disabled and the fitter gets the image and the square flag.
        /// The callback and hiding the scene loader happen whether or not an image was found.
        /// </summary>
        private IEnumerator SetupImages(System.Action callback = null)
        {
            yield return null; // wait a frame

            _bgImage = _editorController.GetImage(0);
            if (_bgImage != null)
            {
                _leanTouch.enabled = true;
                _bgImage.SetRotateable(false);
                _bgImage.SetMovable(true);
                _editorController.SetStickersEnabled(false);
                _imageFitter.Init(_bgImage, _isSquareImage);
            }

            callback?.Invoke();

            if (SceneLoader.Instance != null)
                SceneLoader.Instance.Hide();
        }

        private void OnFingerDown(LeanFinger finger)
        {
            if (_bgImage != null)
            {
                _bgImage.StopTweening();
            }

            // The fitter is told a drag began even when no image exists, which matches OnFingerUp
            // only when _bgImage is set.
            _imageFitter.OnBeginDrag();
        }

        private void OnFingerUp(LeanFinger finger)
        {
            if (_bgImage != null)
            {
                // The fitter's end-drag result is applied to the element, with true as the second
                // argument.
                _bgImage.SetState(_imageFitter.OnEndDrag(), true);
            }
        }

        private void OnBackgroundStartChanged()
        {
            if (_bgImage != null)
            {
                _bgImage.FadeOut();
            }
        }

        /// <summary>
        /// With an image present, the swap is deferred until its fade-out finishes. With none, the
        /// texture is added at once and set up.
        /// </summary>
        private void OnBackgroundChanged(Texture2D texture)
        {
            if (_bgImage != null)
            {
                if (_fadeCoroutine != null)
                {
                    StopCoroutine(_fadeCoroutine);
                    _fadeCoroutine = null;
                }

                _fadeCoroutine = StartCoroutine(WaitUntilFadeComplete(texture));
            }
            else
            {
                _editorController.Reset();
                _editorController.AddImage(texture, true);
                StartCoroutine(SetupImages());
            }

            BigCameraButton.gameObject.SetActive(false);
            CameraButton.gameObject.SetActive(true);
        }

        private void OnIconsDataLoaded(int count)
        {
            // The camera buttons are only switched while no background exists. With zero icons the
            // big button replaces the small one.
            if (_bgImage == null)
            {
                BigCameraButton.gameObject.SetActive(count <= 0);
                CameraButton.gameObject.SetActive(count > 0);
            }

            // With zero icons no pick can trigger SetupImages, so the loader is hidden here
            // instead.
            if (count == 0)
            {
                if (SceneLoader.Instance != null)
                    SceneLoader.Instance.Hide();
            }
        }

        private IEnumerator WaitUntilFadeComplete(Texture2D texture)
        {
            // The wait also ends if _bgImage becomes null, so the swap still happens if the
            // element reference is cleared during the fade.
            yield return new WaitUntil(() => _bgImage == null || _bgImage.IsFadedOut());
            _editorController.Reset();
            _editorController.AddImage(texture, true);
            StartCoroutine(SetupImages());
        }

        #endregion
    }
}
