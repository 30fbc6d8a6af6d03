// Stand-in for the Unity engine (UI/media): the PNG codec behind Texture2D.EncodeToPNG and LoadImage
// (writes 8-bit RGBA; reads non-interlaced 8-bit grey, RGB, palette, grey+alpha and RGBA).
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	static class MediaPng
	{
		static readonly byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
		static readonly uint[] crcTable = MakeCrcTable();

		static uint[] MakeCrcTable()
		{
			var table = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++)
					c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				table[n] = c;
			}
			return table;
		}

		static uint Crc(byte[] data, int start, int count)
		{
			uint c = 0xFFFFFFFFu;
			for (int i = start; i < start + count; i++)
				c = crcTable[(c ^ data[i]) & 0xFF] ^ (c >> 8);
			return c ^ 0xFFFFFFFFu;
		}

		static void WriteChunk(Stream s, string type, byte[] data)
		{
			var chunk = new byte[data.Length + 12];
			BinaryPrimitives.WriteInt32BigEndian(chunk, data.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
			Array.Copy(data, 0, chunk, 8, data.Length);
			BinaryPrimitives.WriteUInt32BigEndian(chunk.AsSpan(data.Length + 8), Crc(chunk, 4, data.Length + 4));
			s.Write(chunk, 0, chunk.Length);
		}

		static byte ToByte(float v)
		{
			return (byte)(Math.Clamp(v, 0f, 1f) * 255f + 0.5f);
		}

		// Texture rows run bottom-up, PNG rows top-down.
		public static byte[] Encode(int width, int height, Color[] pixels)
		{
			int stride = width * 4 + 1;
			var raw = new byte[stride * height];
			for (int y = 0; y < height; y++)
			{
				int o = y * stride + 1;
				int row = (height - 1 - y) * width;
				for (int x = 0; x < width; x++)
				{
					Color c = pixels[row + x];
					raw[o++] = ToByte(c.r);
					raw[o++] = ToByte(c.g);
					raw[o++] = ToByte(c.b);
					raw[o++] = ToByte(c.a);
				}
			}

			var header = new byte[13];
			BinaryPrimitives.WriteInt32BigEndian(header, width);
			BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
			header[8] = 8;
			header[9] = 6;

			var packed = new MemoryStream();
			using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true))
				z.Write(raw, 0, raw.Length);

			var png = new MemoryStream();
			png.Write(signature, 0, signature.Length);
			WriteChunk(png, "IHDR", header);
			WriteChunk(png, "IDAT", packed.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		public static bool Decode(byte[] data, out int width, out int height, out Color[] pixels)
		{
			width = height = 0;
			pixels = null;
			try
			{
				// Unity's LoadImage also reads JPG data; here anything that does not begin with
				// the PNG signature, JPG included, gives false.
				for (int i = 0; i < signature.Length; i++)
					if (data[i] != signature[i])
						return false;

				int depth = 0, colorType = 0, interlace = 0;
				byte[] palette = null, alphas = null;
				var idat = new MemoryStream();
				int pos = 8;
				while (pos + 8 <= data.Length)
				{
					int length = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(pos));
					string type = Encoding.ASCII.GetString(data, pos + 4, 4);
					int start = pos + 8;
					if (type == "IHDR")
					{
						width = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(start));
						height = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(start + 4));
						depth = data[start + 8];
						colorType = data[start + 9];
						interlace = data[start + 12];
					}
					else if (type == "PLTE")
						palette = data.AsSpan(start, length).ToArray();
					else if (type == "tRNS")
						alphas = data.AsSpan(start, length).ToArray();
					else if (type == "IDAT")
						idat.Write(data, start, length);
					else if (type == "IEND")
						break;
					pos = start + length + 4;
				}

				int channels = colorType switch { 0 => 1, 2 => 3, 3 => 1, 4 => 2, 6 => 4, _ => 0 };
				if (depth != 8 || interlace != 0 || channels == 0 || width <= 0 || height <= 0)
					return false;

				int stride = width * channels;
				var raw = new byte[(stride + 1) * height];
				idat.Position = 0;
				using (var z = new ZLibStream(idat, CompressionMode.Decompress))
					z.ReadExactly(raw, 0, raw.Length);

				var cur = new byte[stride];
				var prev = new byte[stride];
				pixels = new Color[width * height];
				for (int y = 0; y < height; y++)
				{
					int o = y * (stride + 1);
					byte filter = raw[o];
					for (int i = 0; i < stride; i++)
					{
						int a = i >= channels ? cur[i - channels] : 0;
						int b = prev[i];
						int c = i >= channels ? prev[i - channels] : 0;
						int v = raw[o + 1 + i];
						switch (filter)
						{
							case 1: v += a; break;
							case 2: v += b; break;
							case 3: v += (a + b) / 2; break;
							case 4: v += Paeth(a, b, c); break;
						}
						cur[i] = (byte)v;
					}

					int row = (height - 1 - y) * width;
					for (int x = 0; x < width; x++)
					{
						int p = x * channels;
						byte r, g, bl, al = 255;
						switch (colorType)
						{
							case 0: r = g = bl = cur[p]; break;
							case 4: r = g = bl = cur[p]; al = cur[p + 1]; break;
							case 3:
								int k = cur[p];
								r = palette[k * 3]; g = palette[k * 3 + 1]; bl = palette[k * 3 + 2];
								if (alphas != null && k < alphas.Length) al = alphas[k];
								break;
							default:
								r = cur[p]; g = cur[p + 1]; bl = cur[p + 2];
								if (colorType == 6) al = cur[p + 3];
								break;
						}
						pixels[row + x] = new Color(r / 255f, g / 255f, bl / 255f, al / 255f);
					}
					var t = prev; prev = cur; cur = t;
				}
				return true;
			}
			catch (Exception)
			{
				pixels = null;
				return false;
			}
		}

		static int Paeth(int a, int b, int c)
		{
			int p = a + b - c;
			int pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
			return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
		}
	}
}
