/*
 * Drives one card's look and motion: its caption and colours come from its type and id, and its
 * move, rotate and flip animations run as DOTween tweens held in three fields. Starting a tween of
 * one kind kills the running tween of that kind, and each tween's kill handler clears its field,
 * which is what isMoving, isRotating and isFlipping read. The state goes from Disabled through
 * Dealing and InHand to Dragged and Played as Deal, Return, Grab and StickToTarget are called.
 * overrideEase shapes only the next tween started, because every tween method resets it to
 * defaultEase.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Card : MonoBehaviour
{
    public Transform flipOrigin; // pivot of the flip rotation
    public Canvas textCanvas;
    public Text caption;
    public SpriteRenderer front;
    public SpriteRenderer back;
    public CardTransform transformManager;
    public DraggableCard draggableCard;
    public Text playerName;

    public Vector3 handPosition { get { return _handPosition; } set { _handPosition = value; } }
    /// <summary>
    /// Sprites get twice the value and the text canvas one more, so the text draws above both
    /// sprites of the same card, and the getter halves the sprite order to read it back: zOrder 5
    /// gives sprites 10 and text 11, and 10 / 2 reads 5. The value is also copied to an attached
    /// DraggableCard's priority.
    /// </summary>
    public int zOrder
    {
        get { return front.sortingOrder / 2; }
        set
        {
            DraggableCard drag = GetComponent<DraggableCard>();
            if (drag != null)
            {
                drag.priority = value;
            }
            front.sortingOrder = value * 2;
            back.sortingOrder = value * 2;
            textCanvas.sortingOrder = value * 2 + 1;
        }
    }

    public string zLayer
    {
        get { return front.sortingLayerName; }
        set
        {
            front.sortingLayerName = value;
            back.sortingLayerName = value;
            textCanvas.sortingLayerName = value;
        }
    }

    public Color answerBackgroundColor = Color.white;
    public Color questionBackgroundColor = new Color32(146, 0, 191, 255);
    public Color answerTextColor = new Color32(141, 34, 174, 255);
    public Color questionTextColor = Color.white;
    public Color answerPlayerTextColor = new Color32(50, 50, 50, 255);
    public Color questionPlayerTextColor = Color.white;

    /// <summary>
    /// Leaves the card Disabled so Grab refuses it, clears the flipped flag, hides the player name
    /// and places the card at handPosition, which must already be set.
    /// </summary>
    public void Init(CardType type, long cardId, long questionId, string playerName)
    {
        cardState = CardState.Disabled;
        SetData(type, cardId, questionId, playerName);
        isFlipped = false;
        if (this.playerName != null)
        {
            this.playerName.enabled = false;
        }
        ResetPosition();

        if (likePanel != null)
        {
            likePanel.Init(new FavoritesEntry(questionId, cardId));
            likePanel.shareCallback = delegate ()
            {
                ShareController.Share(questionId, cardId, "player");
            };
        }
    }

    /// <summary>
    /// Question cards get the question colours and a size 21 caption, and answer cards size 24. The
    /// player name colour changes only when that text exists.
    /// </summary>
    protected void SetColors(CardType type)
    {
        if (type == CardType.Question)
        {
            front.color = questionBackgroundColor;
            caption.color = questionTextColor;
            if (playerName != null)
            {
                playerName.color = questionPlayerTextColor;
            }
            caption.alignment = TextAnchor.UpperCenter;
            caption.fontSize = 21;
        }
        else
        {
            front.color = answerBackgroundColor;
            caption.color = answerTextColor;
            if (playerName != null)
            {
                playerName.color = answerPlayerTextColor;
            }
            caption.alignment = TextAnchor.UpperCenter;
            caption.fontSize = 24;
        }
    }

    public long id { get; protected set; }

    public CardState cardState { get; protected set; }

    /// <summary>
    /// Sets the pivot at once with no tween: 180 degrees on Y shows the back, and 0 shows the
    /// front.
    /// </summary>
    public void SetFlipped(bool flipped)
    {
        isFlipped = flipped;
        flipOrigin.localEulerAngles = new Vector3(0, isFlipped ? 180 : 0, 0);
    }

    public void ResetPosition()
    {
        transform.localPosition = handPosition;
    }

    protected Vector3 _handPosition;

    protected CardType type;

    /// <summary>
    /// The caption comes from the question or answer table by type, keyed by cardId in both cases.
    /// questionId is used only for the like panel's favourites entry and share call.
    /// </summary>
    public void SetData(CardType type, long cardId, long questionId, string playerName)
    {
        id = cardId;
        this.type = type;
        string text = type == CardType.Question ? TextsDatabase.GetQuestion(cardId) : TextsDatabase.GetAnswer(cardId);
        caption.text = text;
        if (this.playerName != null)
        {
            this.playerName.text = playerName;
        }
        if (likePanel != null)
        {
            likePanel.Init(new FavoritesEntry(questionId, cardId));
            likePanel.shareCallback = delegate ()
            {
                ShareController.Share(questionId, cardId, "player");
            };
        }
        SetColors(type);
    }

    /// <summary>
    /// Kill(false) stops the three tweens without running their completion callbacks, so a pending
    /// Return or Deal callback never fires. The card then goes back under its CardTransform with
    /// zero local position and rotation.
    /// </summary>
    public void Reset()
    {
        cardState = CardState.Disabled;
        moveTween.Kill(false);
        rotateTween.Kill(false);
        flipTween.Kill(false);
        transform.SetParent(transformManager.transform);
        transform.localPosition = Vector3.zero;
        transform.localEulerAngles = Vector3.zero;
        isFlipped = false;
        flipOrigin.localEulerAngles = Vector3.zero;
    }

    /// <summary>
    /// Returns false and keeps the state when a move or flip still runs or the card is Disabled or
    /// Played. A running rotation does not block it, because the new RotateTo kills that rotation.
    /// </summary>
    public bool Grab()
    {
        if (isMoving || isFlipping || cardState == CardState.Disabled || cardState == CardState.Played)
        {
            return false;
        }
        RotateTo(AnimationManager.CardRotateSpeed, 0f);
        cardState = CardState.Dragged;
        return true;
    }

    /// <summary>
    /// The state becomes InHand as soon as the tweens start, not when they finish. The callback
    /// runs only when the move completes.
    /// </summary>
    public void Return(TweenCallback callback = null)
    {
        LocalMoveTo(AnimationManager.CardMoveSpeed, handPosition, callback);
        LocalRotateTo(AnimationManager.CardRotateSpeed, 0f);
        cardState = CardState.InHand;
    }

    /// <summary>
    /// Each index lifts the target 0.05 units along local Y, so index 2 lands 0.1 above
    /// handPosition. The rotation uses half the usual rotate speed.
    /// </summary>
    public void Deal(int index, TweenCallback callback)
    {
        LocalMoveTo(AnimationManager.CardDealSpeed, handPosition + new Vector3(0, index * 0.05f, 0), callback);
        LocalRotateTo(AnimationManager.CardRotateSpeed * 0.5f, 0f);
        cardState = CardState.Dealing;
    }

    public void StartDealing()
    {
        cardState = CardState.Dealing;
    }

    public void EndDealing()
    {
        cardState = CardState.InHand;
    }

    /// <summary>
    /// Reparents first, then leaves the hand, then moves and turns in world space onto the target.
    /// The Played state makes every later Grab fail.
    /// </summary>
    public void StickToTarget(Transform target)
    {
        transform.SetParent(target);
        transformManager.RemoveFromHand();
        MoveTo(AnimationManager.CardMoveSpeed, target.transform.position);
        RotateTo(AnimationManager.CardRotateSpeed, target.transform.eulerAngles.z);
        cardState = CardState.Played;
    }

    protected bool isMoving { get { return moveTween != null && moveTween.IsComplete() == false; } }
    protected bool isRotating { get { return rotateTween != null && rotateTween.IsComplete() == false; } }
    protected bool isFlipping { get { return flipTween != null && flipTween.IsComplete() == false; } }

    public void MoveTo(float speed, Vector3 position, TweenCallback callback = null)
    {
        if (isMoving)
        {
            moveTween.Kill(false);
        }
        moveTween = transform
            .DOMove(position, Util.GetMovementTime(speed, transform.position, position))
            .SetEase(overrideEase);
        overrideEase = defaultEase;
        if (callback != null)
        {
            moveTween.OnComplete(callback);
        }
        moveTween.OnKill(delegate ()
        {
            moveTween = null;
        });
    }

    public void LocalMoveTo(float speed, Vector3 position, TweenCallback callback = null)
    {
        if (isMoving)
        {
            moveTween.Kill(false);
        }
        moveTween = transform
            .DOLocalMove(position, Util.GetMovementTime(speed, transform.localPosition, position))
            .SetEase(overrideEase);
        overrideEase = defaultEase;
        if (callback != null)
        {
            moveTween.OnComplete(callback);
        }
        moveTween.OnKill(delegate ()
        {
            moveTween = null;
        });
    }

    public void RotateTo(float speed, float angle, TweenCallback callback = null)
    {
        if (isRotating)
        {
            rotateTween.Kill(false);
        }
        rotateTween = transform
            .DORotate(new Vector3(0, 0, angle), Util.GetRotateTime(speed, transform.eulerAngles.z, angle))
            .SetEase(overrideEase);
        overrideEase = defaultEase;
        if (callback != null)
        {
            rotateTween.OnComplete(callback);
        }
        rotateTween.OnKill(delegate ()
        {
            rotateTween = null;
        });
    }

    public void LocalRotateTo(float speed, float angle, TweenCallback callback = null)
    {
        if (isRotating)
        {
            rotateTween.Kill(false);
        }
        rotateTween = transform
            .DOLocalRotate(new Vector3(0, 0, angle), Util.GetRotateTime(speed, transform.localEulerAngles.z, angle))
            .SetEase(overrideEase);
        overrideEase = defaultEase;
        if (callback != null)
        {
            rotateTween.OnComplete(callback);
        }
        rotateTween.OnKill(delegate ()
        {
            rotateTween = null;
        });
    }

    /// <summary>
    /// FastBeyond360 makes the pivot travel the full difference instead of the shortest way. This
    /// lets targets past 360 or below 0, as FlipRight and FlipLeft produce, still give a half turn.
    /// </summary>
    public void FlipTo(float speed, float angle, TweenCallback callback = null)
    {
        if (isFlipping)
        {
            flipTween.Kill(false);
        }
        flipTween = flipOrigin
            .DOLocalRotate(new Vector3(0, angle, 0), Util.GetRotateTime(speed, flipOrigin.localEulerAngles.y, angle), RotateMode.FastBeyond360)
            .SetEase(overrideEase);
        overrideEase = defaultEase;
        if (callback != null)
        {
            flipTween.OnComplete(callback);
        }
        flipTween.OnKill(delegate ()
        {
            flipTween = null;
        });
    }

    public void ToggleFlip()
    {
        if (isFlipped)
        {
            isFlipped = false;
            FlipFaceUp();
        }
        else
        {
            isFlipped = true;
            FlipFaceDown();
        }
    }

    public void SetPlayerNameVisible(bool visible)
    {
        if (playerName != null)
        {
            playerName.enabled = visible;
        }
    }

    public void ShowPlayerNameAnimated()
    {
        StartCoroutine(ShowPlayerNameCoroutine());
    }

    /// <summary>
    /// Flips to 180 at double flip speed and waits the time Util.GetRotateTime gives for that turn.
    /// It then shows the player name and flips back to 0.
    /// </summary>
    protected IEnumerator ShowPlayerNameCoroutine()
    {
        FlipTo(AnimationManager.CardFlipSpeed * 2f, 180f);
        yield return new WaitForSeconds(Util.GetRotateTime(AnimationManager.CardFlipSpeed * 2f,
                            flipOrigin.localEulerAngles.y, 180f));
        SetPlayerNameVisible(true);
        FlipTo(AnimationManager.CardFlipSpeed * 2f, 0f);
    }

    protected Tween moveTween;
    protected Tween rotateTween;
    protected Tween flipTween;
    [SerializeField] protected Ease defaultEase;
    public Ease overrideEase;

    protected bool isFlipped = false;

    public void FlipFaceUp()
    {
        FlipTo(AnimationManager.CardFlipSpeed, 0);
    }

    public void FlipFaceDown()
    {
        FlipTo(AnimationManager.CardFlipSpeed, 180);
    }

    /// <summary>
    /// While a flip runs, this retries after 0.25 seconds through Invoke by method name, so
    /// renaming the method means changing the string too. Otherwise it adds 180 to the current Y
    /// angle, so 180 becomes 360.
    /// </summary>
    public void FlipRight()
    {
        if (isFlipping)
        {
            Invoke("FlipRight", 0.25f);
            return;
        }
        FlipTo(AnimationManager.CardFlipSpeed, flipOrigin.localEulerAngles.y + 180);
    }

    public void FlipLeft()
    {
        if (isFlipping)
        {
            Invoke("FlipLeft", 0.25f);
            return;
        }
        FlipTo(AnimationManager.CardFlipSpeed, flipOrigin.localEulerAngles.y - 180);
    }

    public Transform fallTarget;
    public float fallTime = 2;
    public float dispersion = 5;

    public void Fall()
    {
        FallAway(fallTarget.localPosition);
    }

    protected void FallStart()
    {
    }

    /// <summary>
    /// Draws at zOrder 20 and snaps the card and pivot to zero at local origin. It then starts five
    /// separate tweens: X, Y and Z toward position with different eases, a full backward tumble of
    /// the pivot around X, and a random turn around Y. These tweens are not kept in the move,
    /// rotate or flip fields, so Grab and Reset do not see them.
    /// </summary>
    public void FallAway(Vector3 position)
    {
        zOrder = 20;
        transform.localPosition = Vector3.zero;
        transform.localEulerAngles = Vector3.zero;
        flipOrigin.localEulerAngles = Vector3.zero;

        // The offset is drawn between -dispersion and dispersion, and its sign also sets the turn
        // direction. With dispersion 5 and an offset of -2.3, the card lands 2.3 left of
        // position.x and turns by a negative 35 to 74 degrees. Mathf.Sign gives 1 for an offset of
        // exactly 0.
        float offset = Random.Range(-dispersion, dispersion);
        transform.DOLocalMoveX(position.x + offset, fallTime).SetEase(Ease.Linear);
        transform.DOLocalMoveY(position.y, fallTime).SetEase(Ease.InBack);
        transform.DOLocalMoveZ(position.z, fallTime).SetEase(Ease.OutSine);
        flipOrigin.DOLocalRotate(new Vector3(-360f, 0, 0), fallTime, RotateMode.FastBeyond360).SetEase(Ease.Linear);
        transform.DOLocalRotate(new Vector3(0, Random.Range(35, 75) * Mathf.Sign(offset), 0), fallTime, RotateMode.FastBeyond360).SetEase(Ease.Linear);
    }

    public Color effectInvisible;
    public Color effectVisible;

    public Image effectUnderline;
    public Image effectBackground;
    public Text effectText;

    public CardLikePanel likePanel;

    /// <summary>
    /// Only sets whether the panel's alphaGroup takes input; visibility is handled separately. Both
    /// methods do nothing when no panel is assigned.
    /// </summary>
    public void SetLikePanelEnabled(bool enabled)
    {
        if (likePanel != null)
        {
            likePanel.alphaGroup.interactable = enabled;
        }
    }

    public void SetLikePanelVisible(bool visible)
    {
        if (likePanel != null)
        {
            likePanel.SetVisible(visible);
        }
    }
}
