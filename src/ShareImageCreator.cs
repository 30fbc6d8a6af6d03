/*
 * Lays out a question card and an answer card on a random background and captures them into a
 * texture. Setting snap makes the next post-render of this object's camera call Snap, which reads
 * the pixels and sets didLoad.
 */
using UnityEngine;

/// <summary>
/// Creates and uploads share image.
/// </summary>
/// 
public class ShareImageCreator : MonoBehaviour
{

    public Card questionCard;
    public Card answerCard;
	public SpriteRenderer background;
    public Camera shareCamera;
    public float imageRatio = 0.6f;
    public Texture2D uploadTexture;
    public bool snap;

    static ScreenshotTakenDelegate gd;

	public void Init(long questionId, long answerId, string player)
	{
		int backIndex = BackgroundManager.GetRandomBackgroundIndex();
		background.sprite = BackgroundManager.GetBackground (backIndex);
		background.transform.localPosition = new Vector3 (0, BackgroundManager.GetOffset(backIndex), -0.5f);

        questionCard.Init(CardType.Question, questionId, questionId, player);
        answerCard.Init(CardType.Answer, answerId, questionId, player);
        didLoad = false;
    }

    public bool didLoad
    {
        get;
        protected set;
    }

    public void Snap()
    {
        // Height follows imageRatio: a target 1000 pixels wide gives 600 rows read from y 200, a
        // band that is centred when the source is as tall as it is wide.
        int width = shareCamera.targetTexture.width;
        int height = (int)(width * imageRatio);

        if (uploadTexture != null)
        {
            Destroy(uploadTexture);
        }
        uploadTexture = new Texture2D(width, height);
        uploadTexture.ReadPixels(new Rect(0, (width - height) / 2f, width, height), 0, 0);
        uploadTexture.Apply();
        didLoad = true;
        // In the editor the image is passed to ImageManager.UploadImage, and the returned path is
        // logged.
        if (Application.isEditor)
        {
        ImageManager.UploadImage(uploadTexture, 1024, (path) => 
            {
                Logger.Log(path);
            });
        
        }
    }

    void OnPostRender()
    {
        if (snap)
        {
            snap = false;
            Snap();
        }
    }
}
