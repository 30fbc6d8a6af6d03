/*
 * Like panel for a favorites card that fades in and out through a CanvasGroup and keeps its
 * buttons disabled while hidden. A double tap on the card's shadow shows it and tells the Hand.
 * The like button adds or removes the card's entry in FavoritesDatabase, then hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Like panel for the favorites blocks.
/// </summary>
public class CardLikePanel : LikePanel
{

    public CanvasGroup alphaGroup;
    public Button shadowButton;
    public Sprite likeSprite;
    public Sprite dislikeSprite;
    public Sprite shareIosSprite;
    public Sprite shareAndroidSprite;
    public static float doubleTapInterval = 0.5f;
    public float lastTapTime = -1;

    public Hand hand;

    protected override void InitVisibility()
    {
        alphaGroup.alpha = 0;
        UpdateSprite();
    }

    /// <summary>
    /// The like button shows the dislike sprite when the entry is already a favorite, and the share
    /// sprite follows the platform.
    /// </summary>
    protected void UpdateSprite()
    {
        (likeButton.targetGraphic as Image).sprite = FavoritesDatabase.ContainsEntry(entry) ? dislikeSprite : likeSprite;
        (shareButton.targetGraphic as Image).sprite = Application.platform == RuntimePlatform.IPhonePlayer ? shareIosSprite : shareAndroidSprite;
    }

    public override void SetVisible(bool visible)
    {
        isShown = visible;
        if (visible)
        {
            UpdateSprite();
        }
        else
        {
            SetButtonsEnabled(false);
        }
        // An earlier fade is stopped, so its completion can't re-enable the buttons.
        this.transform.DOKill();
        alphaGroup.DOKill();
        // Buttons are enabled only when a show fade ends, so a panel that is still fading in takes
        // no presses.
        alphaGroup.DOFade(visible ? 1 : 0, showTime).OnComplete(() =>
        {
            SetButtonsEnabled(visible);
        });

    }

    public override void OnLikePressed()
    {
        Logger.Log("I LIKE " + entry);
        if (!FavoritesDatabase.ContainsEntry(entry))
        {
            if (entry != null)
            {
                FavoritesDatabase.AddEntry(entry);
            }
        }
        else
        {
            if (entry != null)
            {
                FavoritesDatabase.RemoveEntry(entry);
            }
        }
        SetVisible(false);
    }

    /// <summary>
    /// Taps at 10.0 and 10.3 seconds are 0.3 apart, within the 0.5 interval, so the second tap
    /// shows the panel. A shown panel hides on a single tap, and every tap updates lastTapTime.
    /// </summary>
    public void OnShadowPressed()
    {
        float diff = Time.realtimeSinceStartup - lastTapTime;
        if (!isShown)
        {
            if (diff <= doubleTapInterval)
            {
                ToggleShow();
                if (hand == null)
                {
                    hand = GameObject.FindObjectOfType<Hand>();
                }
                hand.OnLikePanelShown(this);
            }
        }
        else
        {
            ToggleShow();
        }
        lastTapTime = Time.realtimeSinceStartup;
    }
}
