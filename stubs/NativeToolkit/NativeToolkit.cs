// Stand-in for the NativeToolkit phone plug-in: gallery pick and save, and alerts, on files and folders that the host names.
using System;
using System.IO;
using UnityEngine;

public static class NativeToolkit
{
    public static string PickFile, LastAlert;
    public static string GalleryFolder = Path.Combine(Path.GetTempPath(), "gallery");
    public static event Action<Texture2D, string> OnImagePicked;
    public static event Action<string> OnImageSaved;

    public static void PickImage()
    {
        if (PickFile == null) { OnImagePicked?.Invoke(null, "Cancelled"); return; }
        var t = new Texture2D(2, 2);
        t.LoadImage(File.ReadAllBytes(PickFile));
        OnImagePicked?.Invoke(t, PickFile);
    }

    public static bool SaveImage(Texture2D texture, string fileName, string fileType = "jpg")
    {
        string path = Path.Combine(GalleryFolder, fileName + "." + fileType);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, texture.EncodeToPNG());
        OnImageSaved?.Invoke(path);
        return true;
    }

    public static void ShowAlert(string title, string message, Action<bool> callback = null, string btnText = "OK")
    {
        // The alert is only recorded and printed here; callback is never invoked, whereas the
        // plug-in reports the button press through it.
        LastAlert = title + ": " + message;
        Console.WriteLine("[alert] " + LastAlert);
    }
}
