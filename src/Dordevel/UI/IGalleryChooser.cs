/*
 * Contract for a gallery image chooser: callers register three callbacks, one of them receiving
 * the chosen Texture2D, and set or select images by integer index.
 */
using System;
using UnityEngine;
using Dordevel;

namespace Dordevel.UI
{
    public interface IGalleryChooser
    {
        void SetOnChoosedCallback(Action<Texture2D> callback);
        void SetOnBeginChoosedCallback(Action callback);
        void SetOnNeedChoosedFromGalleryDelegateCallback(Action callback);
        void Init();
        void SetImage(int index, string base64);
        void Select(int index);
    }
}
