using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs the device camera (the front one when there is one) and shows its feed in cameraTarget.
/// </summary>
public class DeviceCameraController : MonoBehaviour
{
	public RawImage cameraTarget;
	public AspectRatioFitter aspectFitter;

	public WebCamTexture activeCameraTexture { get; protected set; }

	public void StartCamera()
	{
		if (activeCameraTexture == null)
		{
			WebCamDevice[] devices = WebCamTexture.devices;
			string deviceName = devices[devices.Length - 1].name;
			for (int i = 0; i < devices.Length; i++)
			{
				if (devices[i].isFrontFacing)
				{
					deviceName = devices[i].name;
				}
			}
			activeCameraTexture = new WebCamTexture(deviceName);
		}

		cameraTarget.texture = activeCameraTexture;
		activeCameraTexture.Play();
	}

	public void StopCamera()
	{
		activeCameraTexture.Stop();
	}

	void Update()
	{
		// Fits the preview to each new frame: its aspect, the device's rotation and mirroring.
		// ScreenCapturer puts these back when it shows the snapshot.
		if (activeCameraTexture == null || !activeCameraTexture.didUpdateThisFrame)
		{
			return;
		}

		aspectFitter.aspectRatio = (float)activeCameraTexture.width / activeCameraTexture.height;
		cameraTarget.transform.localEulerAngles = new Vector3(0f, 0f, -activeCameraTexture.videoRotationAngle);
		cameraTarget.uvRect = activeCameraTexture.videoVerticallyMirrored ? new Rect(0f, 1f, 1f, -1f) : new Rect(0f, 0f, 1f, 1f);
	}
}
