/*
 * Static image helpers: uploading a texture as a PNG, rotating or flipping square pixel arrays,
 * and downloading an image into a sprite. UploadImage encodes the texture and starts the upload
 * coroutine on DelayManager's instance. The coroutine rearranges the multipart body by hand, posts
 * it, reads the image URL and width from the JSON reply, and restarts itself when that fails. The
 * matrix helpers treat a Color array as n×n rows laid out one after another.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WyrmTale;

public class ImageManager {
	public static string uploadUrl = "http://uploads.ru/api?resize_width={0}&upload";
	/// <summary>
	/// Total tries including the first one.
	/// </summary>
	protected const int uploadAttempts = 3;

	public static void UploadImage(Texture2D texture, float width, ScreenshotTakenDelegate callback = null) {
		DelayManager.instance.StartCoroutine(UploadImageCoroutine(texture.EncodeToPNG(), width, callback));
	}
	
	protected static IEnumerator UploadImageCoroutine(byte[] payload, float width, ScreenshotTakenDelegate callback, int attempt = 1) {
		Logger.Log("UPLOADING STARTED");
		// width fills the {0} slot of uploadUrl.
		string url = string.Format(uploadUrl, width);
		WWWForm form = new WWWForm();
		form.AddBinaryData("upload", payload, "MYSCREENSHOTISAMAZING.png", "image/png");

		// A copy of the form body without its first two bytes, which the steps below edit in place
		// and then post.
		byte[] body = new byte[form.data.Length - 2];
		Array.Copy(form.data, 2, body, 0, body.Length);

		bool found = false;
		int i = 0;
		// Uppercases the 'd' of the first "-d" pair; the loop has no bound, so the body must
		// contain that pair.
		while(!found) {
			if(body[i] == '-' && body[i+1] == 'd') {
				found = true;
				body[i+1] = (byte)'D';
			}
			i++;
		}








		found = false;
		i = 0;
		int first = 0;
		int second = 0;
		int last = 0;



		// Finds the starts of the first two "Content" runs and the point four bytes past the first
		// "png" after the second; the loop ends only once all three are found.
		while(first == 0 || second == 0 || last == 0) {
			if(first == 0) {
				if(body[i] == 'C' && body[i+1] == 'o' && body[i+2] == 'n' && body[i+3] == 't' && body[i+4] == 'e' && body[i+5] == 'n' && body[i+6] == 't') {
					first = i;
				}
			} else if(second == 0) {
				if(body[i] == 'C' && body[i+1] == 'o' && body[i+2] == 'n' && body[i+3] == 't' && body[i+4] == 'e' && body[i+5] == 'n' && body[i+6] == 't') {
					second = i;
				}
			} else if(body[i] == 'p' && body[i+1] == 'n' && body[i+2] == 'g') {
				last = i + 4;
			}

			i++;
		}

		// Swaps the two header blocks around their two separator bytes within the same span. E.g.
		// first=10, second=40, last=80: a 28-byte first block, separator at 38..39 and a 40-byte
		// second block become the second block at 10..49, the separator at 50..51 and the first
		// block at 52..79.
		byte[] firstHeader = new byte[second - 2 - first];
		Array.Copy(body, first, firstHeader, 0, firstHeader.Length);
		byte[] separator = new byte[2];
		Array.Copy(body, second - 2, separator, 0, separator.Length);
		byte[] secondHeader = new byte[last - second];
		Array.Copy(body, second, secondHeader, 0, secondHeader.Length);

		Array.Copy(secondHeader, 0, body, first, secondHeader.Length);
		Array.Copy(separator, 0, body, first + secondHeader.Length, 2);
		Array.Copy(firstHeader, 0, body, first + secondHeader.Length + 2, firstHeader.Length);

		Dictionary<string, string> headers = new Dictionary<string, string>();
		foreach(KeyValuePair<string, string> entry in form.headers) {
			// Header values are copied with every double quote removed.
			headers.Add(entry.Key, entry.Value.Replace("\"", string.Empty));
		}
		headers.Add("DNT", "1");
		headers.Add("Accept-Language", "en-US,en;q=0.8,ru;q=0.6");
		headers.Add("Connection", "keep-alive");
		headers.Add("Accept-Encoding", "gzip, deflate");

		WWW www = new WWW(url, body, headers);
		yield return www;
		Logger.Log("UPLOADING FINISHED");

		float size = 0f;
		string imageUrl = string.Empty;
		// On an error size stays 0, which fails the width check below.
		if(www.error == null) {
			JSON reply = new JSON();
			reply.serialized = www.text;
			imageUrl = reply.ToJSON("data").ToString("img_url");
			size = reply.ToJSON("data").ToFloat("img_width");
		}

		// Any failure or width mismatch restarts the upload with the same payload a second later, up
		// to uploadAttempts tries in all; callback fires only on a matching width.
		if(size != width) {
			Logger.Log("Invalid image size");
			if(attempt < uploadAttempts) {
				yield return new WaitForSeconds(1f);
				DelayManager
						.instance.StartCoroutine(UploadImageCoroutine(payload, width,
								callback, attempt + 1));
			}
			yield break;
		}

		if(callback != null) {
			callback(imageUrl);
		}
	}

	public static Color[] RotateMatrixCW(Color[] matrix, int n) {
		Color[] result = new Color[n * n];

		for (int x = 0; x < n; x++) {
			for (int y = 0; y < n; y++) {
				// Rotate 90 degrees on center point
				//
				// 00 01 02 03	  12 08 04 00
				// 04 05 06 07	  13 09 05 01
				// 08 09 10 11	  14 10 06 02
				// 12 13 14 15	  15 11 07 03

				result[(x*n) + y] = matrix[((n-y-1) * n) + x];
			}
		}

		return result;
	}
	
	/// <summary>
	/// Turns the other way: target (x,y) takes source row y, column n-1-x, so for n=4 slot 0
	/// receives source 3.
	/// </summary>
	public static Color[] RotateMatrixCCW(Color[] matrix, int n) {
		Color[] result = new Color[n * n];

		for(int x = 0; x < n; x++) {
			for(int y = 0; y < n; y++) {
				result[(x*n) + y] = matrix[(y*n)+(n-1-x)];
			}
		}

		return result;
	}

	/// <summary>
	/// Mirrors each row: target (x,y) reads (x,n-1-y), so for n=4 slot 0 gets 3 and slot 3 gets 0.
	/// </summary>
	public static Color[] FlipMatrix(Color[] matrix, int n) {
		Color[] result = new Color[n * n];

		for(int x = 0; x < n; x++) {
			for(int y = 0; y < n; y++) {
				result[(x*n) + y] = matrix[(x*n)+(n-1-y)];
			}
		}

		return result;
	}

	/// <summary>
	/// The caller runs this as a coroutine; on an error it only logs, and callback is not invoked.
	/// The sprite covers the whole texture with a centred pivot.
	/// </summary>
	public static IEnumerator DownloadImageCoroutine(string url, SpriteDownloadedCallback callback) {
		WWW www = new WWW(url);
		yield return www;

		if(www.error == null) {
			// Each read of www.texture makes a new texture, so it is read once.
			Texture2D texture = www.texture;
			callback(Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * 0.5f));
		} else {
			Logger.LogError(www.error);
		}
	}
}
