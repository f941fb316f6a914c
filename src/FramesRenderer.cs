/*
 * Turns an array of textures into a video through static calls on an Android Java class. A
 * coroutine sends each frame as JPG bytes and repeats the whole sequence a configured number of
 * times while reporting progress. It then asks the Java side to finish the file. The finished path
 * comes back later through OnFFmpegComplete, which hands it to the callback stored when sending
 * ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

public class FramesRenderer : MonoBehaviour
{
    private Coroutine _saveCoroutine;
    private Action<string> _onVideoReadyCallback;

    [Inject] private IStaticDataManager _constData;

    private Coroutine _permissionCheckCoroutine;

    private AndroidJavaClass _codecWrapper;

    #region CALLED BY MAIN CODE
    public void SaveVideoFile(Texture2D[] frames, Action<string> callback, Action<float> callbackProgress)
    {
        if (_saveCoroutine != null)
        {
            // Starting again stops the running save, so only the latest request's callbacks are
            // driven.
            StopCoroutine(_saveCoroutine);
        }
        _saveCoroutine = StartCoroutine(SaveVideoFileCoroutine(frames, callback, callbackProgress));
    }
    private IEnumerator SaveVideoFileCoroutine(Texture2D[] frames, Action<string> callback, Action<float> callbackProgress)
    {
        yield return 0;
        // frames[0] sets the width and height sent with every frame.
        int width = frames[0].width;
        int height = frames[0].height;

        yield return EncodeToVideo(frames, width, height, callback, callbackProgress);
    }
    private IEnumerator EncodeToVideo(Texture2D[] frames, int width, int height, Action<string> callback, Action<float> callbackProgress)
    {
        if(_codecWrapper == null)
            _codecWrapper = new AndroidJavaClass("com.dordevel.wrapper.ffmpeg.FFmpegWrapper");
        _codecWrapper.CallStatic("initVideoFile");
        int repeatsCount = (int)_constData.Get("RepeatsAtVideo");
        for(int repeat = 0; repeat < repeatsCount; repeat++)
        {
            for(int i = 0; i < frames.Length; i++)
            {
                var framesData = frames[i].EncodeToJPG();
                _codecWrapper.CallStatic("addFrame", framesData, width, height);
                // Reports the frames sent before this one over the total: with 10 frames and 3
                // repeats, repeat 1 frame 4 gives 14/30, about 0.47; the last report is 29/30.
                callbackProgress((float)(i + repeat * frames.Length) / (frames.Length * repeatsCount));
                yield return 0;
            }
        }
        _codecWrapper.CallStatic("finishVideoFile", gameObject.name);
        // The callback is kept without being cleared, so any later completion goes to the same
        // callback.
        _onVideoReadyCallback = callback;
        Debug.Log("Start encoding FFmpeg");
    }
    public void OnFFmpegComplete(string filepath)
    {
        if (_onVideoReadyCallback != null)
        {
            _onVideoReadyCallback(filepath);
        }
    }
    public void AddPathToGallery(string path, string message)
    {
        if(_codecWrapper == null)
            _codecWrapper = new AndroidJavaClass("com.dordevel.wrapper.ffmpeg.FFmpegWrapper");
        _codecWrapper.CallStatic("AddFileToGallery", path, message);
    }
    public string GetPublicDirectory()
    {
        if(_codecWrapper == null)
            _codecWrapper = new AndroidJavaClass("com.dordevel.wrapper.ffmpeg.FFmpegWrapper");
        return _codecWrapper.CallStatic<string>("GetPublicPicturesDirectory");
    }

    #endregion
}
