/*
 * Takes a square photo from the device camera and shows it in a RawImage. ToggleCapture alternates
 * on isCapturing: one press starts the camera, and the next takes a snap. The coroutine crops the
 * webcam frame to a centred square and rotates and flips the pixels based on the webcam's
 * orientation flags. It stores the result in snap and calls StopCamera, which swaps the preview to
 * the still. It then writes a PNG to the persistent data path and passes that path to
 * takePictureCallback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class ScreenCapturer : MonoBehaviour
{
    public RawImage cameraTarget;
    public RectTransform cameraParent;
    public AspectRatioFitter aspectFitter;
    public Texture2D snap;
    public DeviceCameraController cameraController;
    public ScreenshotTakenDelegate takePictureCallback;

    protected Vector2 defaultSize = new Vector2(300, 300);

    public string imagePath
    {
        get;
        protected set;
    }

    public void StartCamera()
    {
        cameraController.StartCamera();
        isCapturing = true;
    }

    public void SetPreview(Sprite image, string previewPath)
    {
        imagePath = previewPath;
        // A null image keeps the current texture; only the path is updated.
        cameraTarget.texture = image == null ? cameraTarget.texture : image.texture;
    }

    public void StopCamera()
    {
        cameraController.StopCamera();

        // With a snap present, the preview shows the still and resets rotation, scale and UV rect
        // to identity, with a 1:1 aspect that matches the square snap.
        if (snap != null)
        {
            Sprite sprite = Sprite.Create(snap, new Rect(0f, 0f, snap.width, snap.height), Vector3.one * 0.5f);
            cameraTarget.texture = sprite.texture;
            aspectFitter.aspectRatio = 1f;
            cameraTarget.transform.localEulerAngles = Vector3.zero;
            cameraTarget.transform.localScale = Vector3.one;
            cameraParent.transform.localScale = Vector3.one;
            cameraTarget.uvRect = new Rect(0f, 0f, 1f, 1f);
        }
    }

    public bool isCapturing
    {
        get;
        protected set;
    }

    public void ToggleCapture()
    {
        if (isCapturing)
        {
            Snap();
        }
        else
        {
            StartCamera();
        }
    }

    public void Snap()
    {
        TakeScreenshot("MYSCREENSHOTISAMAZING");
    }

    public void TakeScreenshot(string name)
    {
        StartCoroutine(TakeScreenshotCoroutine(name, takePictureCallback));
    }

    protected IEnumerator TakeScreenshotCoroutine(string name, ScreenshotTakenDelegate callback)
    {
        Logger.LogWarning("taking screenshor");
        WebCamTexture webcam = cameraController.activeCameraTexture;
        bool rotate = webcam.videoRotationAngle != 0;
        bool cw = webcam.videoRotationAngle == 90;
        bool flip = !webcam.videoVerticallyMirrored;
        Rect square;

        if (webcam.width > webcam.height)
        {
            // Centred square crop. Example: 640x480 gives x=80, y=0 and a 480x480 size.
            square = new Rect((webcam.width - webcam.height) / 2, 0, webcam.height, webcam.height);
        }
        else
        {
            square = new Rect(0, (webcam.height - webcam.width) / 2, webcam.width, webcam.width);
        }


        Logger.Log("SHOULD ROTATE " + rotate + " " + webcam.videoRotationAngle + " " + cw);
        Logger.Log("SHOULD FLIP " + flip);

        // Destroys the previous texture before replacing it so it is released.
        if (snap != null)
        {
            Destroy(snap);
        }
        snap = new Texture2D((int)square.width, (int)square.height, TextureFormat.RGB24, false);
        Color[] matrix = webcam.GetPixels((int)square.x, (int)square.y, (int)square.width, (int)square.height);
        // Direction depends on videoRotationAngle: 90 takes one branch, and any other non-zero
        // angle takes the other. The square's side is passed as the row width.
        if (rotate)
        {
            if (!cw)
            {
                matrix = ImageManager.RotateMatrixCW(matrix, (int)square.width);
            }
            else
            {
                matrix = ImageManager.RotateMatrixCCW(matrix, (int)square.width);
            }
        }
        if (flip)
        {
            matrix = ImageManager.FlipMatrix(matrix, (int)square.width);
        }
        snap.SetPixels(matrix);
        snap.Apply();
        StopCamera();

        yield return new WaitForSeconds(0.2f);



        string path = Application.persistentDataPath + "/" + name + ".png";
        Logger.Log(path);
        System.IO.File.WriteAllBytes(path, snap.EncodeToPNG());
        // Waits frame by frame until the file exists before calling back.
        while (!System.IO.File.Exists(path))
        {
            yield return new WaitForEndOfFrame();
        }

        if (callback != null)
        {
            callback(path);

        }

        // Cleared only after the callback, so the next ToggleCapture restarts the camera.
        isCapturing = false;
    }
}
