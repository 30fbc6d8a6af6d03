/*
 * Seats a card in a Hand by parenting its root to the hand and offsetting the card along local Y
 * by the hand's radius, so turning the root around Z swings the card around the hand's centre.
 * angle only stores the target, which MoveToAngle and MoveBackAround tween the root toward.
 */
using UnityEngine;
using DG.Tweening;

public class CardTransform : MonoBehaviour
{
    /// <summary>
    /// Linked card
    /// </summary>
    public Card card;
    /// <summary>
    /// Root object of this card
    /// </summary>
    public Transform root;

    /// <summary>
    /// Reparents the root, zeroes it, copies the radius and registers with the hand; null only
    /// clears the field.
    /// </summary>
    protected Hand _hand;
    public Hand hand
    {
        get
        {
            return _hand;
        }
        set
        {
            _hand = value;
            if (_hand != null)
            {
                root.SetParent(hand.transform);
                root.localPosition = Vector3.zero;
                radius = hand.radius;
                hand.AddCard(this);
            }
        }
    }

    protected Vector3 _angle;
    public float angle
    {
        get
        {
            return _angle.z;
        }
        set
        {
            _angle.z = value;
        }
    }

    public void ForceAngle(Vector3 angle)
    {
        _angle = angle;
        transform.localEulerAngles = _angle;
    }

    public void MoveToAngle(float speedMultiplier = 1f)
    {
        float time = AnimationManager.HandRotateTime * speedMultiplier;
        root.DOKill();
        root.DOLocalRotate(_angle, time).SetEase(Ease.Linear);
    }

    /// <summary>
    /// A radius of 3 puts the card's hand position at (0, 3, 0).
    /// </summary>
    public float radius
    {
        set
        {
            card.handPosition = new Vector3(0, value, 0);
        }
    }

    public void RemoveFromHand()
    {
        if (hand != null)
        {
            hand.RemoveCard(this);
        }
        hand = null;
    }

    public void MoveAround(float speedFactor = 1f, TweenCallback callback = null)
    {
        root.DOKill();
        Tweener tween = root.DOLocalRotate(new Vector3(0, 0, hand.invisibelAngle), AnimationManager.CardHideTime).SetEase(Ease.InBack);
        if (callback != null)
        {
            tween.OnComplete(callback);
        }
    }

    /// <summary>
    /// Overshoots slightly, then marks the card InHand through EndDealing on arrival.
    /// </summary>
    public void MoveBackAround(float speedFactor = 1f)
    {
        Tweener tween = root.DOLocalRotate(_angle, AnimationManager.CardShowTime).SetEase(Ease.OutBack);
        tween.easeOvershootOrAmplitude = 1f;
        tween.OnComplete(card.EndDealing);
    }

}
