/*
 * Shows the last listed webcam in a RawImage and, once a frame arrives, resizes the image to the
 * camera's native size.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class CameraTest : MonoBehaviour {
    public RawImage cameraTarget;

    protected WebCamTexture w;

    // Use this for initialization
    void Start() {
        // Takes the last entry of WebCamTexture.devices; with no camera the index is -1 and this
        // throws.
        w = new WebCamTexture(WebCamTexture.devices[WebCamTexture.devices.Length - 1].name);
        StartCamera();
    }

    public void StartCamera() {
        cameraTarget.texture = w;
        w.Play();
        StartCoroutine(WaitForCameraToPlay());
    }

    /// <summary>
    /// Stops the camera when the component is destroyed.
    /// </summary>
    void OnDestroy() {
        if (w != null) {
            w.Stop();
        }
    }

    protected IEnumerator WaitForCameraToPlay() {
        // Waits for the first real frame so that SetNativeSize uses the camera's actual
        // dimensions.
        while (!w.didUpdateThisFrame) {
            yield return new WaitForEndOfFrame();
        }

        Logger.Log("Started " + w.videoRotationAngle + " " + w.requestedHeight + " " + w.requestedWidth + " " +
                   w.videoVerticallyMirrored, LoggingType.Regular);
        cameraTarget.SetNativeSize();
        Logger.Log("Started " + w.videoRotationAngle + " " + w.requestedHeight + " " + w.requestedWidth + " " +
                   w.videoVerticallyMirrored, LoggingType.Regular);
    }
}
