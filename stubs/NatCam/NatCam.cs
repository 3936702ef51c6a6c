// Stand-in for the NatCam camera plug-in: the device camera's pictures are a file that the host names.
using System;
using System.IO;
using UnityEngine;

namespace NatCamU.Core
{
    public enum ResolutionPreset { HD, Photo }
    public enum Orientation { Rotation_0 }

    public class DeviceCamera
    {
        public static readonly DeviceCamera RearCamera = new DeviceCamera();
        public ResolutionPreset PreviewResolution, PhotoResolution;
        public float Framerate;
        public Vector2 Focus;
        /// <summary>
        /// Only stores the value here; no camera is configured.
        /// </summary>
        public void SetPreviewResolution(ResolutionPreset preset) { PreviewResolution = preset; }
        public void SetPhotoResolution(ResolutionPreset preset) { PhotoResolution = preset; }
        public void SetFramerate(float framerate) { Framerate = framerate; }
        public void SetFocus(Vector2 point) { Focus = point; }
    }

    public static class NatCam
    {
        public static string PictureFile;
        public static DeviceCamera Camera;
        public static Texture Preview { get; private set; }
        public static event Action OnStart, OnFrame;
        static bool started;

        public static void Play() { Host.BeforeFrame -= Frame; Host.BeforeFrame += Frame; started = false; }
        public static void Release() { Host.BeforeFrame -= Frame; Preview = null; OnStart = OnFrame = null; }

        static void Frame()
        {
            // Preview is PictureFile's picture, read once on the first frame and never refreshed,
            // unlike the plug-in's live camera feed.
            if (!started) { started = true; Preview = Picture(); OnStart?.Invoke(); }
            OnFrame?.Invoke();
        }

        static Texture2D Picture()
        {
            var t = new Texture2D(2, 2);
            t.LoadImage(File.ReadAllBytes(PictureFile));
            return t;
        }

        public static void CapturePhoto(Action<Texture2D, Orientation> callback) { callback(Picture(), Orientation.Rotation_0); }
    }
}

namespace NatCamU.Core.UI
{
    public class NatCamPreview : MonoBehaviour { }
}
