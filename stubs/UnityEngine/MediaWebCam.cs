// Stand-in for the Unity engine (UI/media): the device camera. Two devices are listed; a playing camera gives a new
// frame every engine frame after Play, each frame one solid colour that changes from frame to frame.
namespace UnityEngine
{
	public struct WebCamDevice
	{
		internal WebCamDevice(string name, bool isFrontFacing)
		{
			this.name = name;
			this.isFrontFacing = isFrontFacing;
		}

		public string name { get; }
		public bool isFrontFacing { get; }
	}

	public class WebCamTexture : Texture
	{
		int playFrame, stopFrame;

		public static WebCamDevice[] devices
		{
			get { return new[] { new WebCamDevice("Back Camera", false), new WebCamDevice("Front Camera", true) }; }
		}

		public string deviceName { get; set; }
		public int requestedWidth { get; set; }
		public int requestedHeight { get; set; }
		public bool isPlaying { get; private set; }
		public int videoRotationAngle { get { return 0; } }
		public bool videoVerticallyMirrored { get { return false; } }
		public bool didUpdateThisFrame { get { return isPlaying && Time.frameCount > playFrame; } }

		public WebCamTexture(string deviceName)
		{
			this.deviceName = deviceName;
			requestedWidth = 640;
			requestedHeight = 480;
			// Until the first frame the size is a placeholder, as on devices.
			w = h = 16;
		}

		public void Play()
		{
			if (isPlaying)
				return;
			isPlaying = true;
			playFrame = Time.frameCount;
			w = requestedWidth;
			h = requestedHeight;
		}

		public void Pause() { Stop(); }

		public void Stop()
		{
			if (isPlaying)
				stopFrame = Time.frameCount;
			isPlaying = false;
		}

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			int f = isPlaying ? Time.frameCount : stopFrame;
			var c = new Color(f * 37 % 256 / 255f, f * 91 % 256 / 255f, f * 53 % 256 / 255f, 1f);
			var block = new Color[blockWidth * blockHeight];
			for (int i = 0; i < block.Length; i++)
				block[i] = c;
			return block;
		}
	}
}
