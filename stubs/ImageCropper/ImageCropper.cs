// Stand-in for the image cropper plug-in: no cropping UI; it cuts the largest centred selection
// the settings allow and answers on the next frame, as a user confirming the first selection.
using UnityEngine;

public class ImageCropper : MonoBehaviour
{
    public delegate void OnCropFinished(bool result, Texture originalImage, Texture2D croppedImage);
    /// <summary>Would resize the cropped image; the callers pass null and it is not applied.</summary>
    public delegate void ImageResizePolicy(ref int width, ref int height);

    public class Settings
    {
        public bool ovalSelection;
        public bool autoZoomEnabled;
        public Color imageBackground;
        /// <summary>Width / height bounds of the selection; 0 or less leaves that side free.</summary>
        public float selectionMinAspectRatio;
        public float selectionMaxAspectRatio;
        public bool markTextureNonReadable;
    }

    static ImageCropper s_Instance;

    /// <summary>The one in the scene, or a new one when there is none.</summary>
    public static ImageCropper Instance
    {
        get
        {
            if (s_Instance == null) s_Instance = FindFirstObjectByType<ImageCropper>();
            if (s_Instance == null) s_Instance = new GameObject("ImageCropper").AddComponent<ImageCropper>();
            return s_Instance;
        }
    }

    public void Show(Texture2D image, OnCropFinished onCropFinished, Settings settings = null, ImageResizePolicy croppedImageResizePolicy = null)
    {
        settings = settings ?? new Settings();
        float min = settings.selectionMinAspectRatio, max = settings.selectionMaxAspectRatio;
        int w = image.width, h = image.height;
        if (max > 0 && w > h * max) w = Mathf.Max(1, Mathf.RoundToInt(h * max));
        else if (min > 0 && w < h * min) h = Mathf.Max(1, Mathf.RoundToInt(w / min));

        var cropped = new Texture2D(w, h);
        cropped.SetPixels(image.GetPixels((image.width - w) / 2, (image.height - h) / 2, w, h));
        cropped.Apply();
        FrameLoop.Post(() => onCropFinished?.Invoke(true, image, cropped));
    }
}
