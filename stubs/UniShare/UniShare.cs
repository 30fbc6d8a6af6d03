// Stand-in for the UniShare share-sheet plug-in: a scene component that keeps what it was given in
// its public fields (shareTexture, ShareText, which holds the link too) and, when asked to share,
// counts the share in sharedCount and logs one line instead of opening a share sheet.
using UnityEngine;

public class UniShare : MonoBehaviour
{
	public Texture2D shareTexture;
	public string ShareText;
	public int sharedCount;

	public void ShareScreenshot()
	{
		sharedCount++;
		Debug.Log("[share stand-in] shared " + (shareTexture == null ? "no image" : shareTexture.width + "x" + shareTexture.height + " image")
			+ " with text: " + ShareText);
	}
}
