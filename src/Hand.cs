/*
 * Lays out and animates a fan of cards around this transform, which acts as a pivot placed radius
 * below cardsPosition. Card i gets the angle -i·angleStep, and the pivot's z rotation scrolls the
 * fan; that rotation is driven by a decaying speed and clamped between limits derived from the
 * card count. DealCards, ChangeCardsAnimated and SetWinnerCard run coroutine and tween sequences
 * that set isTransitionInProgress, and the dealing and changing sequences also lock dragging. The
 * last animation's callback releases them. flippedCards holds ids that stay face down until the
 * next drag of the hand.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Hand : MonoBehaviour
{
    public GameplayManager gameplayManager;
    
    public float radius;
    public float angleStep;
    
    /// <summary>
    /// Stored half-width of the visible arc; the halfScreenAngle getter narrows it for short hands.
    /// </summary>
    protected float _halfScreenAngle;
    /// <summary>
    /// Tweened toward the angle just past the last card; read through limit and used by rightLimit.
    /// </summary>
    protected float _limit;

    public float acceleration = 0.25f;
    public List<CardTransform> cards;
    public float rotateSpeed;

    public Transform cardsPosition;
    public DraggableHand draggableHand;

    public bool shouldClamp;

    protected float previousRadius;
    protected float previousStep;

    public Transform dealOrigin;
    public int dealingCards;
    public float dealDelay = 0.1f;

    public AnswersBlock answersBlock;
    public QuestionBlock questionsBlock;

    /// <summary>
    /// Ids kept face down after a change; an id is removed when Update flips its card face up or
    /// the card reports OnCardUnflipped.
    /// </summary>
    protected List<long> flippedCards = new List<long>();

    public void Init()
    {
        cards = new List<CardTransform>();
        shouldClamp = true;
        
        canDrag = false;
        InitPosition();
    }

    public void InitPosition()
    {
        // Keeps the pivot radius units below cardsPosition; Update repeats this every frame, so
        // moving cardsPosition or changing radius moves the pivot.
        transform.position = cardsPosition.position - new Vector3(0, radius, 0);
    }

    void Awake()
    {
        Init();
    }

    public void ClearCards()
    {
        // Passes true for canDrag, so the return phase, which has no cards, re-enables dragging
        // after CardHideTime.
        UpdateCards(new long[0], new string[0], true);
        answersBlock.ClearAnswerImmediately();
    }

    /// <summary>
    /// Uses the stored half-width only when the fan is wider than the full visible arc; otherwise
    /// it returns half the fan plus 0.2 of a step. Example: with angleStep 10, 3 cards and a stored
    /// 40, 80 is not below 30, so the result is 15 + 2 = 17.
    /// </summary>
    public float halfScreenAngle
    {
        get
        {
            return _halfScreenAngle * 2 < cards.Count * angleStep ? _halfScreenAngle : cards.Count * angleStep * 0.5f + angleStep * 0.2f;
        }
        
        set
        {
            _halfScreenAngle = value;
        }
    }

    public float startAngle
    {
        get { return 0; }
    }

    /// <summary>
    /// The setter does not store value. It tweens _limit linearly to -(count-1)·angleStep -
    /// 0.7·angleStep, which is -47 for 5 cards at step 10, using value as both the duration and the
    /// start delay. So 0 reaches the target without easing, while HandRotateTime waits that long
    /// and then eases over the same time.
    /// </summary>
    public float limit
    {
        get { return _limit; }
        set
        {
            DOTween.To(
                () => _limit, 
                x => _limit = x,
                    startAngle - (cards.Count - 1) * angleStep - angleStep * 0.7f, 
                    value)
                .SetEase(Ease.Linear)
                .SetDelay(value);
        }
    }


    /// <summary>
    /// Angle beyond the visible arc relative to the current rotation; UpdateCards places new cards
    /// at its negation before they move in.
    /// </summary>
    public float invisibelAngle
    {
        get { return -(transform.localEulerAngles.z + (_halfScreenAngle+angleStep)); }
    }

    public float leftLimit
    {
        get { return halfScreenAngle - angleStep * 0.7f; }
    }

    /// <summary>
    /// Mirror of leftLimit, offset by the tweened limit; ClampRotation orders the two with Min and
    /// Max, so either one may be the larger.
    /// </summary>
    public float rightLimit
    {
        get
        {
            return -(leftLimit + limit + angleStep * 0.7f); 
        }
    }

    public float centerAngle
    {
        get { return (rightLimit+leftLimit) / 2; }
    }
    
    /// <summary>
    /// Example: with angleStep 10, indexes 0, 1 and 2 get 0, -10 and -20 degrees.
    /// </summary>
    public float GetCardAngle(int index)
    {
        return -(startAngle + angleStep * index);
    }

    public void AddCard(CardTransform cardTransform)
    {
        cards.Add(cardTransform);
        // 0 retargets the limit to the new count without animation.
        limit = 0;
    }

    /// <summary>
    /// Ignores cards that are not in the list; otherwise it re-lays out the rest, animates them to
    /// their new angles and re-tweens the limit over HandRotateTime.
    /// </summary>
    public void RemoveCard(CardTransform cardTransform)
    {
        if (cards.Contains(cardTransform))
        {
            cards.Remove(cardTransform);
            InitCards();
            MoveCards();
            limit = AnimationManager.HandRotateTime;
        }
    }

    public void InitCards()
    {
        for (int i = 0; i < cards.Count; i++)
        {
            cards[i].angle = GetCardAngle(i);
            cards[i].card.zOrder = i;
            cards[i].radius = radius;
        }
    }

    public void MoveCards(float timeMultiplier = 1)
    {
        for (int i = 0; i < cards.Count; i++)
        {
            cards[i].MoveToAngle(timeMultiplier);
        }
    }

    public bool canDrag
    {
        set { draggableHand.isActive = value; }
    }

    public bool canDragCards
    {
        set
        {
            for (int i = 0; i < cards.Count; i++)
            {
                cards[i].card.draggableCard.isActive = value;
            }
        }
    }

    /// <summary>
    /// Disabling also hides any open panel, both on the cards in the hand and on the card in the
    /// answer area.
    /// </summary>
    public bool canShowLikePanel
    {
        set
        {
            for (int i = 0; i < cards.Count; i++)
            {
                cards[i].card.SetLikePanelEnabled(value);
                if (!value)
                {
                    cards[i].card.SetLikePanelVisible(false);
                }
            }

            if (answersBlock.area.card != null)
            {
                answersBlock.area.card.card.SetLikePanelEnabled(value);
                if (!value)
                {
                    answersBlock.area.card.card.SetLikePanelVisible(false);
                }
            }
        }
    }

    public void MoveToStart()
    {
        transform.localEulerAngles = new Vector3(0, 0, startAngle);
        ClampRotation();
        for (int i = 0; i < cards.Count; i++)
        {
            // Every card is snapped to the angle of index 0, stacked, so the cards can spread to
            // their own targets later.
            cards[i].ForceAngle(new Vector3(0, 0, GetCardAngle(0)));
            cards[i].card.zOrder = i;
            cards[i].radius = radius;
        }
    }

    void Update()
    {
        InitPosition();
        // Cards are re-laid out only when radius or angleStep has changed, which is how the radius
        // tweens in FoldCardsCoroutine move the cards frame by frame.
        if (previousRadius != radius || previousStep != angleStep)
        {
            InitCards();
            previousRadius = radius;
            previousStep = angleStep;
        }
        Rotate();

        // Right Alt with F turns every card in the hand face down.
        if (Input.GetKey(KeyCode.RightAlt) && Input.GetKeyDown(KeyCode.F))
        {
            for (int i = 0; i < cards.Count; i++)
            {
                cards[i].card.FlipFaceDown();
            }
        }

        // Cards listed in flippedCards turn face up on the first frame the hand is being dragged,
        // and their ids are dropped.
        if (flippedCards.Count > 0 && draggableHand.IsDraggingNow())
        {
            for (int i = 0; i < cards.Count; i++)
            {
                if (flippedCards.Contains(cards[i].card.id))
                {
                    flippedCards.Remove(cards[i].card.id);
                    cards[i].card.FlipFaceUp();
                }
            }
        }
    }

    /// <summary>
    /// Rotates by rotateSpeed degrees per second, then reduces its magnitude by acceleration per
    /// second and sets it to zero once it would cross zero. Example: speed 0.1, acceleration 0.25
    /// and a 0.5 s frame give -0.025, a sign change, so 0. Mathf.Sign(0) is 1, so a zero speed also
    /// dips below zero and is reset to 0.
    /// </summary>
    protected void Rotate()
    {
        if (rotateSpeed != 0)
        {
            transform.Rotate(new Vector3(0, 0, rotateSpeed * Time.deltaTime));
        }

        float sign = Mathf.Sign(rotateSpeed);
        rotateSpeed = sign * (Mathf.Abs(rotateSpeed) - acceleration * Time.deltaTime);
        if (Mathf.Sign(rotateSpeed) != sign)
        {
            rotateSpeed = 0;
        }

        ClampRotation();
    }

    /// <summary>
    /// The z angle goes through Util.ClampAngle and is then clamped between the smaller and the
    /// larger limit, while x and y are kept.
    /// </summary>
    protected void ClampRotation()
    {
        if (!shouldClamp)
            return;
        
        float localZAngle = Util.ClampAngle(transform.localEulerAngles.z);

        float limL = Mathf.Min(leftLimit, rightLimit);
        float limR = Mathf.Max(leftLimit, rightLimit);
        localZAngle = Mathf.Clamp(localZAngle, limL, limR);
        transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, localZAngle);
    }

    public void SetAngularSpeed(float value)
    {
        rotateSpeed = value;
    }

    /// <summary>
    /// Converts a linear speed at startPoint into degrees: atan(value / distance from the pivot in
    /// this z plane). Example: value 1 at distance 1 gives 45, set as -45, so positive values
    /// rotate toward negative z.
    /// </summary>
    public void SetLinearSpeed(float value, Vector3 startPoint)
    {
        startPoint.z = transform.position.z;
        float dist = Vector3.Distance(startPoint, transform.position);
        float angle = Mathf.Atan(value / dist) * Mathf.Rad2Deg;
        SetAngularSpeed(-angle);
    }

    public bool isTransitionInProgress
    {
        get; protected set;
    }

    /// <summary>
    /// Spawns one card per id at dealOrigin, face down, typed Question in reverse mode and Answer
    /// otherwise, with the front question's id passed to each. names needs at least ids.Length
    /// entries.
    /// </summary>
    public void DealCards(long[] ids, string[] names)
    {
        isTransitionInProgress = true;
        int buffer = 0;
        cards = new List<CardTransform>();
        for (int i = 0; i < ids.Length; i++)
        {
            CardTransform t = CardPool.SpawnCard().transformManager;
            buffer += UnityEngine.Random.Range(1, 20);
            t.hand = this;
            t.card.Init(gameplayManager.isReverseMode ? CardType.Question : CardType.Answer, ids[i], questionsBlock.frontCard.id, names[i]);
            t.card.SetFlipped(true);
            t.card.transform.position = dealOrigin.position;
            t.card.transform.rotation = dealOrigin.rotation;
        }
        MoveToStart();
        for (int i = 0; i < cards.Count; i++)
        {
            // Each coroutine raises dealingCards before its first wait, so the counter holds the
            // full count before any OnCardDealt call can lower it.
            StartCoroutine(DealCardCoroutine(cards[i], i));
        }
        SoundManager.PlaySound("DealCards");
    }

    /// <summary>
    /// Card i waits i·dealDelay seconds, for example 0.3 s for index 3 at the default 0.1.
    /// </summary>
    protected IEnumerator DealCardCoroutine(CardTransform card, int index)
    {
        dealingCards++;
        yield return new WaitForSeconds(index * dealDelay);
        card.card.Deal(index, OnCardDealt);
    }

    /// <summary>
    /// Runs once per finished deal, and only the call that brings the counter to zero lays the
    /// cards out. Each card moves to its angle with its index as the MoveToAngle argument, returns,
    /// and turns face up after i·HandRotateTime. The last card's Return callback unlocks dragging
    /// and like panels and ends the transition.
    /// </summary>
    public void OnCardDealt()
    {
        if (dealingCards > 0)
        {
            dealingCards--;
            if (dealingCards == 0)
            {
                for (int i = 0; i < cards.Count; i++)
                {
                    cards[i].angle = GetCardAngle(i);
                    cards[i].MoveToAngle(i);
                    TweenCallback action = null;
                    if (i == cards.Count - 1)
                    {
                        action = () =>
                        {
                            canDrag = true;
                            canDragCards = true;
                            canShowLikePanel = true;
                            isTransitionInProgress = false;
                        };
                    }
                    cards[i].card.Return(action);
                    cards[i].card.Invoke("FlipFaceUp", i * AnimationManager.HandRotateTime);
                    limit = 0;
                }
            }
        }
    }

    /// <summary>
    /// Locks input, records each newCards id once in flippedCards so those cards arrive face down,
    /// and starts the exit phase; isMovable later decides whether single cards can be dragged.
    /// </summary>
    public void ChangeCardsAnimated(long[] ids, string[] names, bool isMovable = false, long[] newCards = null)
    {
        this.canDrag = false;
        canDragCards = false;
        canShowLikePanel = false;
        isTransitionInProgress = true;
        
        for (int i = 0; newCards != null && i < newCards.Length; i++)
        {
            if(!flippedCards.Contains(newCards[i]))
                flippedCards.Add(newCards[i]);
        }
        StartCoroutine(ChangeCardsCoroutine(ids, names, false, isMovable));
        SoundManager.PlaySound("ChangeCards");
    }

    /// <summary>
    /// Runs twice per change. With back false, every card moves around, and card 0, iterated last,
    /// calls UpdateCards when its move finishes. With back true, the new cards move back in and
    /// input is restored after CardHideTime. The canDrag parameter hides the property of the same
    /// name, hence this.canDrag.
    /// </summary>
    protected IEnumerator ChangeCardsCoroutine(long[] ids, string[] names, bool back, bool canDrag)
    {
        for (int i = cards.Count - 1; i >= 0; i--)
        {
            if (back)
            {
                cards[i].MoveBackAround(cards.Count);
            }
            else
            {
                TweenCallback callback = null;
                if (i == 0 && !back)
                {
                    callback = () =>
                    {
                        UpdateCards(ids, names, canDrag);
                    };
                }
                cards[i].MoveAround(cards.Count, callback);
            }
        }

        yield return new WaitForSeconds(AnimationManager.CardHideTime);

        // With no cards there is no callback to trigger UpdateCards, so it is called here after
        // the wait.
        if (cards.Count == 0 && !back)
        {
            UpdateCards(ids, names, canDrag);
        }

        if (back)
        {
            this.canDrag = true;
            this.canDragCards = canDrag;
            canShowLikePanel = true;
            isTransitionInProgress = false;
        }

        yield return null;
    }

    /// <summary>
    /// Returns the old cards to the pool and spawns new ones, resets the rotation and re-tweens the
    /// limit. It then fills in each card's data with the player name hidden, parks the card at
    /// -invisibelAngle and keeps recorded ids face down. Finally it assigns target angles and
    /// starts the return phase; names needs at least ids.Length entries.
    /// </summary>
    protected void UpdateCards(long[] ids, string[] names, bool canDrag)
    {
        for (int i = 0; i < cards.Count; i++)
        {
            CardPool.DespawnCard(cards[i].card);
        }

        cards.Clear();

        for (int i = 0; i < ids.Length; i++)
        {
            CardTransform t = CardPool.SpawnCard().transformManager;
            t.hand = this;
        }

        transform.localEulerAngles = new Vector3(0, 0, startAngle);
        limit = AnimationManager.HandRotateTime;
        ClampRotation();
        for (int i = 0; i < ids.Length; i++)
        {
            cards[i].card.SetData(gameplayManager.isReverseMode ? CardType.Question : CardType.Answer, ids[i], questionsBlock.frontCard.id, names[i]);
            cards[i].card.SetPlayerNameVisible(false);
            cards[i].card.ResetPosition();
            cards[i].ForceAngle(new Vector3(0, 0, -invisibelAngle));
            if (flippedCards.Contains(ids[i]))
            {
                cards[i].card.SetFlipped(true);
            }
        }
        InitCards();
        StartCoroutine(ChangeCardsCoroutine(null, names, true, canDrag));
    }

    /// <summary>
    /// Linear search by id; an unknown id only logs an error and leaves the hand unchanged.
    /// </summary>
    public void SetWinnerCard(long cardId)
    {
        int cardIndex = -1;
        for (int i = 0; i < cards.Count; i++)
        {
            if (cards[i].card.id == cardId)
            {
                cardIndex = i;
                break;
            }
        }

        if (cardIndex == -1)
        {
            Logger.LogError("No such card " + cardId);
            return;
        }

        isTransitionInProgress = true;
        StartCoroutine(FoldCardsCoroutine(cardIndex));
    }

    protected IEnumerator FoldCardsCoroutine(int winnerCardIndex)
    {
        // Vector3.Angle is unsigned, so this value lies between -180 and 0; subtracting the hand's
        // own z gives every card the same angle toward the answer area.
        float holderFinalRotation = -Vector3.Angle(answersBlock.area.transform.position - transform.position, new Vector3(0, radius * 2, 0));
        for (int i = 0; i < cards.Count; i++)
        {
            cards[i].angle = holderFinalRotation - transform.localEulerAngles.z;
            cards[i].MoveToAngle(2);
        }
        // The radius grows by 2 while the cards gather and shrinks by 2 at the end; Update re-lays
        // out the cards on each change.
        DOTween.To(() => radius, x => radius = x, radius + 2, AnimationManager.CardShowTime / 2);
        yield return new WaitForSeconds(AnimationManager.CardShowTime / 2);
        for (int i = 0; i < cards.Count; i++)
        {
            cards[i].card.SetPlayerNameVisible(true);
        }
        Card winnerCard = cards[winnerCardIndex].card;
        winnerCard.RotateTo(8, 0);
        winnerCard.overrideEase = Ease.OutBack;
        // The completion callback assigns the card to the answer area and ends the transition; the
        // card leaves the hand list earlier, below.
        winnerCard.MoveTo(AnimationManager.CardMoveSpeed, answersBlock.area.transform.position, () =>
        {
            answersBlock.area.card = winnerCard.GetComponent<DraggableCard>();
            isTransitionInProgress = false;
            canShowLikePanel = true;
        });
        // The winner is reparented and unlinked before RemoveCard re-lays out the remaining cards
        // and re-tweens the limit.
        cards[winnerCardIndex].transform.SetParent(answersBlock.area.transform);
        cards[winnerCardIndex].hand = null;
        RemoveCard(cards[winnerCardIndex]);
        DOTween.To(() => radius, x => radius = x, radius - 2, AnimationManager.CardShowTime / 4).SetEase(Ease.OutBack);
    }

    public void ShowPlayerNames()
    {
        for (int i = 0; i < cards.Count; i++)
        {
            cards[i].card.ShowPlayerNameAnimated();
        }
        answersBlock.area.card.card.ShowPlayerNameAnimated();
    }

    /// <summary>
    /// Leaves only the given panel visible: every other panel in the hand, and the one in the
    /// answer area, is hidden.
    /// </summary>
    public void OnLikePanelShown(CardLikePanel panel)
    {
        for (int i = 0; i < cards.Count; i++)
        {
            if (cards[i].card.likePanel != panel)
            {
                cards[i].card.SetLikePanelVisible(false);
            }
        }

        if (answersBlock.area.card != null && answersBlock.area.card.card.likePanel != panel)
        {
            answersBlock.area.card.card.SetLikePanelVisible(false);
        }
    }

    /// <summary>
    /// Drops the id so the next drag of the hand does not flip this card again.
    /// </summary>
    public void OnCardUnflipped(Card card)
    {
        flippedCards.Remove(card.id);
    }
}
