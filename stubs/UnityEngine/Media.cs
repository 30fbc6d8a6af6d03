// Stand-in for the Unity engine (UI/media): textures, sprites, sprite renderers and particles; pixels are kept in memory,
// nothing is drawn.
using System;

namespace UnityEngine
{
	public enum TextureFormat
	{
		RGB24 = 3,
		RGBA32 = 4
	}

	public class Texture : Object
	{
		protected int w, h;

		public int width { get { return w; } }
		public int height { get { return h; } }
	}

	// Pixels are stored row by row from the bottom-left corner, as colours whatever the format; PNGs come out RGBA.
	public class Texture2D : Texture
	{
		Color[] pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			w = width;
			h = height;
			pixels = new Color[w * h];
		}

		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
		public void SetPixels(Color[] colors) { Array.Copy(colors, pixels, pixels.Length); }

		// Copies a block of the active render target to (destX, destY). Nothing is rendered, so the block comes out black.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int y = 0; y < (int)source.height && destY + y < h; y++)
				for (int x = 0; x < (int)source.width && destX + x < w; x++)
					pixels[(destY + y) * w + destX + x] = new Color(0f, 0f, 0f, 1f);
		}

		// Pixels are used straight from memory; there is no GPU copy to upload.
		public void Apply() { }

		public byte[] EncodeToPNG()
		{
			return MediaPng.Encode(w, h, pixels);
		}

		// Takes the size and pixels of a PNG image; false (texture unchanged) when the data is not a PNG it can read.
		public bool LoadImage(byte[] data)
		{
			int width, height;
			Color[] decoded;
			if (!MediaPng.Decode(data, out width, out height, out decoded))
				return false;
			w = width;
			h = height;
			pixels = decoded;
			return true;
		}
	}

	public class RenderTexture : Texture
	{
		// The render target ReadPixels reads from (null: the screen).
		public static RenderTexture active { get; set; }

		public RenderTexture(int width, int height, int depth)
		{
			w = width;
			h = height;
		}

	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		// Area of the texture the sprite shows, in pixels.
		public Rect rect { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect };
		}
	}

	public class SpriteRenderer : Component
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
	}

	public class ParticleSystem : Component
	{
		// No particles are simulated or drawn.
		public void Play() { }
	}
}
