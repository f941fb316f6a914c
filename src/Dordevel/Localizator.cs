/*
 * Looks texts up by key in a fixed table that holds an English and a Russian entry per key. The
 * entry is chosen by the device's system language each time a text is asked for.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dordevel
{
    /// <summary>
    /// The app's texts in English, or in Russian when the system language is Russian.
    /// </summary>
    public static class Localizator
    {
        private static readonly Dictionary<string, string[]> Texts = new Dictionary<string, string[]>
        {
            { "reset", new[] { "Start over? The picture will be lost.", "Начать заново? Картинка будет потеряна." } },
            { "unable_to_save", new[] { "Unable to save the video.", "Не удалось сохранить видео." } },
            { "video_added_to_gallery", new[] { "The video is added to the gallery.", "Видео добавлено в галерею." } },
            { "image_added_to_gallery", new[] { "The picture is added to the gallery.", "Картинка добавлена в галерею." } },
            { "share_text", new[] { "Look at my picture!", "Посмотри на мою картинку!" } },
        };

        public static SystemLanguage GetLanguage()
        {
            return Application.systemLanguage;
        }

        public static string s(string key)
        {
            string[] texts;
            if (!Texts.TryGetValue(key, out texts))
            {
                // An unknown key comes back as it is, so a missing entry shows the key rather than
                // failing.
                return key;
            }
            // Index 1 is Russian and 0 is English, so every other language, German for example,
            // gets English. Each array must hold both entries.
            return texts[GetLanguage() == SystemLanguage.Russian ? 1 : 0];
        }
    }
}
