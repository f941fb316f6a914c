/*
 * Final screen that saves the edited picture to a file, adds it to the gallery and shares it. Each
 * new save spends one unit of the player's Frames value. With none left, the screen shows a
 * watch-video step when a rewarded ad is loaded, or a no-frames step otherwise, and a finished ad
 * adds one unit. Animated content is captured as several screenshots and rendered to a video with
 * progress shown on the loader; static content is written as a single JPG. The resulting path is
 * kept in _savedPath, so later presses reuse it without spending another frame. SetState shows the
 * Steps entry matching the state and refreshes the counter and timer, while _isSaving blocks Save,
 * Share and Back during processing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Dordevel.UI
{
    public class EditorShareScreen : EditorScreen
    {
        /// <summary>
        /// The enum's order matters: SetState shows Steps[i] where i is the state's integer value.
        /// </summary>
        [Serializable]
        public enum State { Save, Saving, Share, WatchVideo, NoFrames}

        public Text FramesCountText;
        
        /// <summary>
        /// Must be ordered like State: Save, Saving, Share, WatchVideo, NoFrames.
        /// </summary>
        public GameObject[] Steps;
        public GameObject ButtonNext;
        public GameObject ButtonBack;
        public GameObject Label;
        public TimerController Timer;
        public Transform MinusOneText;
        public Transform FramesIcon;
        public Transform LoadingText;

        [Inject]
        private PopupController _popup;

        [Inject]
        private ScreenshotsCapturer _screenshotsCapturer;

        [Inject]
        private FramesRenderer _frameRenderer;

        [Inject]
        private ShareController _sharer;

        [Inject]
        private FramesGenerator _framesGenerator;

        [SerializeField]
        private Image _loader;

        /// <summary>
        /// True from the start of processing until a result or failure, so repeated presses and
        /// Back are ignored meanwhile.
        /// </summary>
        private bool _isSaving;
        private bool _needAddToGallery;
        private bool _needShare;
        private bool _isSavedIsVideo;
        private State _state;
        /// <summary>
        /// Ensures OnPermissionGranted is added to PermissionsChecker only once per instance,
        /// however often permission is requested.
        /// </summary>
        private bool _isPermissionDelegateSet;
        /// <summary>
        /// Cleared on every Show; once set, later saves skip capture and charging.
        /// </summary>
        private string _savedPath;
        private bool _isTipShowed;
        /// <summary>
        /// Static, so the count survives across screen instances. The first Show makes it 1 with no
        /// ad, the second makes it 2 and shows an interstitial.
        /// </summary>
        private static int _adCounter;

        public override void Show(params object[] args)
        {
            base.Show(args);

            _savedPath = null;
            _leanTouch.enabled = false;
            _loader.gameObject.SetActive(false);
            SetInProgress(false);

            _adCounter++;
            if (_adCounter % 2 == 0)
                DordevelLocator.getPlugin().ShowInterstitial();
               
            SetState(State.Save);
            MinusOneText.gameObject.SetActive(false);
        }

        public void ButtonVideo()
        {
            CloseNoFramesHints();

            // Only a finished ad grants a frame; an unfinished one leaves the count and state
            // unchanged.
            DordevelLocator.getPlugin().ShowRewardedVideoAd((bool finished)=> {
                if (finished)
                {
                    _playerData.SetInt(Data.Params.Frames, _playerData.GetInt(Data.Params.Frames) + 1);
                    SetState(State.Save);
                }
            });            
        }

        public void CloseNoFramesHints()
        {
            SetState(State.Save);
        }
        

        /// <summary>
        /// No frame is checked or spent here; if nothing has been saved yet, ProcessSavedObject
        /// returns early and no sharing happens.
        /// </summary>
        public void ButtonShare()
        {
            if (_isSaving)
            {
                return;
            }

            _needAddToGallery = false;
            _needShare = true;
            ProcessSavedObject();
        }

        public void ButtonSave()
        {
            if (_isSaving)
            {
                return;
            }

            // With frames left, the save starts. Otherwise the screen offers an ad when one is
            // loaded, and falls back to the no-frames step when none is.
            int count = _playerData.GetInt(Data.Params.Frames);
            if (count > 0)
            {
                _needShare = false;
                _needAddToGallery = true;
                SaveAndShare();
            }
            else if (DordevelLocator.getPlugin().IsRewardedVideoLoaded)
            {
                SetState(State.WatchVideo);
            }
            else
            {
                SetState(State.NoFrames);
            }
        }

        private void SaveAndShare()
        {
            // Without write permission the request is made, and the work resumes in
            // OnPermissionGranted.
            if (PermissionsChecker.Instance.CheckPermission("android.permission.WRITE_EXTERNAL_STORAGE"))
            {
                ProcessScreenshotsAndSaveVideo();
            }
            else
            {
                if (!_isPermissionDelegateSet)
                {
                    PermissionsChecker.Instance.OnPermissionGranted += OnPermissionGranted;
                    _isPermissionDelegateSet = true;
                }
                PermissionsChecker.Instance.AskForPermission("android.permission.WRITE_EXTERNAL_STORAGE");
            }
        }

        private void OnPermissionGranted(string permission)
        {
            // Grants that arrive while the screen is inactive, or that are for another permission,
            // are ignored.
            if (gameObject.activeInHierarchy && permission == "android.permission.WRITE_EXTERNAL_STORAGE")
            {
                ProcessScreenshotsAndSaveVideo();
            }
        }

        public void GoPrevScreen()
        {
            OnBackPressed();
        }

        public void Repeat()
        {
            _popup.Show(Localizator.s("reset"), () =>
            {
                // The single true argument makes EditorBackgroundImageScreen take its
                // GalleryGrid.Init branch.
                _controller.GoToScreen<EditorBackgroundImageScreen>(this, new object[] {true});
            }, () => { });
        }

        private void ProcessScreenshotsAndSaveVideo()
        {
            SetInProgress(true);

            int count = _playerData.GetInt(Data.Params.Frames);
            Amplitude.Instance.logEvent("ShareStart", new Dictionary<string, object> { { "Frames", count } });

            // if screenshot already saved
            if (_savedPath != null)
            {
                // A file saved earlier on this visit goes straight to Share, without charging a
                // frame or re-adding it to the gallery.
                SetInProgress(false);
                SetState(State.Share);
                return;
            }
            // The frame is spent before capture starts; the video failure branch below refunds it.
            _playerData.SetInt(Data.Params.Frames, count - 1);
            MoveMinusOneText();

            SetState(State.Saving);

            Amplitude.Instance.logEvent("ShareStartProcessing");

            _leanTouch.enabled = false;
            _loader.gameObject.SetActive(true);
            _loader.fillAmount = 0;

            if (_editorController.HasAnimatedElements())
            {
                // Animated elements need a frame sequence. The renderer reports a file name when
                // done, and progress values that drive the loader fill.
                _screenshotsCapturer.GetScreenshots(
                    frames =>
                    {
                        _frameRenderer.SaveVideoFile(
                            frames,
                            fileName =>
                            {
                                _leanTouch.enabled = true;
                                // An empty file name means failure: the frame is refunded, the
                                // state returns to Save and an error popup is shown.
                                if (string.IsNullOrEmpty(fileName))
                                {
                                    _loader.fillAmount = 0;
                                    SetInProgress(false);
                                    int fr = _playerData.GetInt(Data.Params.Frames);
                                    _playerData.SetInt(Data.Params.Frames, fr + 1);
                                    SetState(State.Save);
                                    _popup.Show(Localizator.s("unable_to_save"), null, null);
                                    Amplitude.Instance.logEvent("ShareError");
                                }
                                else
                                {
                                    _loader.fillAmount = 1f;
                                    _savedPath = fileName;
                                    _isSavedIsVideo = true;
                                    ProcessSavedObject();
                                }
                            },
                            progress =>
                            {
                                _loader.fillAmount = progress;
                            }
                        );
                    }
                );
            }
            else
            {
                _screenshotsCapturer.GetScreenshot(
                    frames =>
                    {
                        _loader.fillAmount = 1f;
                        var bytes = frames[0].EncodeToJPG();
                        // The file name comes from the current time, with ':', ' ' and '/'
                        // replaced by '.', so the name contains no separators or colons.
                        string fullPath = _frameRenderer.GetPublicDirectory() + "/" + DateTime.Now.ToString().Replace(":", ".").Replace(" ", ".").Replace("/", ".") + ".jpg";
                        // FileMode.Create overwrites an existing file of the same name.
                        FileStream fs = File.Open(fullPath, FileMode.Create);
                        BinaryWriter binWriter = new BinaryWriter(fs);
                        binWriter.Write(bytes);
                        fs.Close();

                        _savedPath = fullPath;
                        _isSavedIsVideo = false;
                        ProcessSavedObject();
                        _leanTouch.enabled = false;
                    }
                );
            }
        }

        protected override void OnBackPressed()
        {
            // Leaving is blocked while a save is in progress.
            if (_isSaving)
            {
                return;
            }

            _controller.GoToScreen<EditorStickersScreen>(this);
        }

        private void SetInProgress(bool inProgress)
        {
            _isSaving = inProgress;
        }

        private void ProcessSavedObject()
        {
            // The in-progress flag is cleared first, so the early return with no path also
            // unblocks the buttons.
            SetInProgress(false);

            if (_savedPath == null)
            {
                return;
            }

            SetState(State.Share);
            Amplitude.Instance.logEvent("ShareComplete");

            if (_isSavedIsVideo)
            {
                if (_needAddToGallery)
                {
                    _frameRenderer.AddPathToGallery(_savedPath, Localizator.s("video_added_to_gallery"));
                }

                if (_needShare)
                {
                    _sharer.ShareWithPath(Localizator.s("share_text"), _savedPath, "video/*");
                }
            }
            else
            {
                if (_needAddToGallery)
                {
                    _frameRenderer.AddPathToGallery(_savedPath, Localizator.s("image_added_to_gallery"));
                }

                if (_needShare)
                {
                    _sharer.ShareWithPath(Localizator.s("share_text"), _savedPath, "image/*");
                }
            }
        }

        private void SetState(State state)
        {
            _state = state;
            // Defaults for every state are set first, and the switch below overrides them.
            ButtonNext.SetActive(false);
            ButtonBack.SetActive(true);

            for(int i = 0; i< Steps.Length; i++)
            {
                // Exactly one step object is active, the one whose index equals the state.
                Steps[i].SetActive(((int)_state) == i);
            }
            
            int count = _playerData.GetInt(Data.Params.Frames);
            FramesCountText.text = count.ToString();

            FramesCountText.transform.parent.gameObject.SetActive(true);

            Timer.gameObject.SetActive(count<=0);
            Label.SetActive(count > 0);

            int timerValue = _framesGenerator.GetTimerValue();
            if (count <= 0)
            {
                // When the timer ends, SetState(Save) runs again, and that restarts the timer if
                // the count is still zero or less.
                Timer.StartTimer(timerValue, () => { SetState(State.Save); });
            }
            else
            {
                Timer.Cancel();
            }

            switch (_state)
            {
                case State.Save:
                    break;
                case State.Saving:
                    // During saving the timer, label and back button are hidden, so the user
                    // cannot leave mid-render.
                    Timer.gameObject.SetActive(false);
                    Label.SetActive(false);
                    ButtonBack.SetActive(false);
                    break;
                case State.Share:
                    Timer.gameObject.SetActive(false);
                    Label.SetActive(true);
                    ButtonNext.SetActive(true);
                    // Once the file is ready, the frame counter is hidden and only Next and Back
                    // remain as navigation.
                    FramesCountText.transform.parent.gameObject.SetActive(false);
                    break;

                case State.WatchVideo:
                    break;
                case State.NoFrames:
                    break;
            }
        }

        /// <summary>
        /// This animates a green marker from the frames icon to the loading text over 2 s.
        /// Meanwhile the counter flashes green at double scale and returns to white at normal size
        /// within 1 s, and the marker fades to transparent between 1.5 s and 2 s.
        /// </summary>
        private void MoveMinusOneText()
        {
            MinusOneText.gameObject.SetActive(true);
            MinusOneText.position = FramesIcon.position;
            MinusOneText.eulerAngles = Vector3.zero;
            MinusOneText.GetComponent<Image>().color = new Color(0, 1, 0, 1);

            FramesCountText.color = Color.green;
            FramesCountText.transform.localScale = Vector3.one * 2;

            var seq = DOTween.Sequence();

            seq.Append(MinusOneText.DOMove(LoadingText.position, 2f));
            seq.Join(FramesCountText.DOColor(Color.white, 1f));
            seq.Join(FramesCountText.transform.DOScale(Vector3.one, 1f));
            seq.Join(MinusOneText.GetComponent<Image>().DOColor(new Color(0, 1, 0, 0), 0.5f).SetDelay(1.5f));
            seq.Play();
        }
    }
}
