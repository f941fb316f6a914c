// Stand-ins for the device's Java side, reached through AndroidJavaClass: the FFmpeg wrapper (frames to
// a video with Debian's ffmpeg, the result path, or "" on failure, sent back as a message) and the
// gallery (a pictures folder on this machine, PICTURES_DIR or ~/Pictures/PhotoEditor: listing newest
// first, a picker and a camera that returns a blank shot).
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace com.dordevel.wrapper.gallery
{
    public static class GalleryWrapper
    {
        public static string PicturesFolder = Environment.GetEnvironmentVariable("PICTURES_DIR")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Pictures", "PhotoEditor");

        private static string[] Pictures()
        {
            Directory.CreateDirectory(PicturesFolder);
            return new DirectoryInfo(PicturesFolder).GetFiles()
                .Where(f => new[] { ".jpg", ".jpeg", ".png" }.Contains(f.Extension.ToLowerInvariant()))
                .OrderByDescending(f => f.LastWriteTimeUtc).ThenByDescending(f => f.Name).Select(f => f.FullName).ToArray();
        }

        /// <summary>The newest pictures, at most count, as base64 text.</summary>
        public static string[] GetLastImages(int count)
        {
            return Pictures().Take(count).Select(f => Convert.ToBase64String(File.ReadAllBytes(f))).ToArray();
        }

        /// <summary>The picker: the oldest picture comes back to the object's method ("" when there is none).</summary>
        public static void OpenGallery(string objectName, string method)
        {
            var picked = Pictures().LastOrDefault();
            Console.WriteLine("Gallery picker: " + (picked ?? "nothing to pick"));
            Engine.SendMessage(objectName, method, picked == null ? "" : Convert.ToBase64String(File.ReadAllBytes(picked)));
        }

        public static void OpenCamera(string objectName, string method)
        {
            Console.WriteLine("Camera: blank shot");
            Engine.SendMessage(objectName, method, Convert.ToBase64String(new Texture2D(720, 1280).EncodeToJPG()));
        }
    }
}

namespace com.dordevel.wrapper.ffmpeg
{
    public static class FFmpegWrapper
    {
        public static string Executable = Environment.GetEnvironmentVariable("FFMPEG") ?? "ffmpeg";
        private static string _frames;
        private static int _count;

        public static void initVideoFile()
        {
            _frames = Directory.CreateTempSubdirectory("frames").FullName;
            _count = 0;
        }

        public static void addFrame(byte[] jpg, int width, int height)
        {
            File.WriteAllBytes(Path.Combine(_frames, string.Format("frame_{0:00000}.jpg", _count++)), jpg);
        }

        public static void finishVideoFile(string objectName)
        {
            var output = Path.Combine(GetPublicPicturesDirectory(), DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".mp4");
            var frames = _frames;
            var task = Task.Run(() =>
            {
                var info = new ProcessStartInfo(Executable, new[] { "-y", "-loglevel", "error", "-framerate", "25", "-i",
                    Path.Combine(frames, "frame_%05d.jpg"), "-vf", "scale=trunc(iw/2)*2:trunc(ih/2)*2", "-pix_fmt", "yuv420p", output });
                bool ok = false;
                try
                {
                    using (var process = Process.Start(info))
                    {
                        process.WaitForExit();
                        ok = process.ExitCode == 0 && File.Exists(output);
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("FFmpeg: " + e.Message);
                }
                Directory.Delete(frames, true);
                Engine.SendMessage(objectName, "OnFFmpegComplete", ok ? output : "");
            });
            Engine.AddPending(task);
        }

        public static void AddFileToGallery(string path, string message)
        {
            Console.WriteLine("Gallery: added " + path + " (" + message + ")");
        }

        public static string GetPublicPicturesDirectory()
        {
            Directory.CreateDirectory(gallery.GalleryWrapper.PicturesFolder);
            return gallery.GalleryWrapper.PicturesFolder;
        }
    }
}
