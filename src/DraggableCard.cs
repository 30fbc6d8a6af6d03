/*
 * Lets a card be pulled from the hand. A mostly vertical move past the threshold grabs it if
 * Card.Grab agrees; the card then rises to zOrder 100, turns face up, hides its like panel and
 * follows the drag point. On release it sticks to the nearest free area seen under the ray, or
 * returns to the hand with its old zOrder.
 */
using UnityEngine;

public class DraggableCard : DraggableObject
{
    public Card card;

    protected int cardOrder;
    protected Vector3 cardAngle;

    protected DraggableArea _currentArea;
    /// <summary>
    /// Keeps the closer area, using a distance of 100 when none is set. If the current area is 3
    /// units away, a new one at 2 replaces it and one at 4 does not. Null always clears it.
    /// </summary>
    protected DraggableArea currentArea
    {
        get
        {
            return _currentArea;
        }
        set
        {
            if (value == null)
            {
                _currentArea = null;
            }
            else
            if (currentArea != value)
            {
                float currentDistance = 100;
                if (currentArea != null)
                {
                    currentDistance = Vector3.Distance(transform.position, currentArea.transform.position);
                }
                float newDistance = Vector3.Distance(transform.position, value.transform.position);
                if (newDistance <= currentDistance)
                {
                    _currentArea = value;
                }
            }
        }
    }

    /// <summary>
    /// Returning true once dragging starts makes DragController drop every other dragged object.
    /// </summary>
    public override bool Drag(Vector3 position)
    {
        if (!isActive)
        {
            return false;
        }
        base.Drag(position);
        if (!isDragging && ShouldStartDrag(position))
        {
            if (card.Grab())
            {
                isDragging = true;
                card.FlipFaceUp();
                card.transformManager.hand.OnCardUnflipped(card);
                cardOrder = card.zOrder;
                card.zOrder = 100;
                SetLikePanelEnabled(false);
                SetLikePanelVisible(false);
            }
        }
        if (isDragging)
        {
            transform.position = dragPoint;
        }
        return isDragging;
    }

    protected override bool ShouldStartDrag(Vector3 currentPosition)
    {
        Vector3 delta = currentPosition - startPoint;
        return IsVertical(delta) && delta.magnitude > moveTreshold;
    }

    /// <summary>
    /// Always returns true. On release the card sticks to a free area, or it returns to the hand
    /// with its old zOrder; a release without a drag is a tap.
    /// </summary>
    public override bool StopDrag(Vector3 position)
    {
        if (isDragging)
        {
            isDragging = false;
            if (currentArea == null)
            {
                ReturnCard();
            }
            else
            {
                if (!StickCard(currentArea))
                {
                    ReturnCard();
                }
            }
        }
        else
        {
            OnRelease();
        }
        return true;
    }

    public override void OnTap()
    {
        card.FlipFaceUp();
    }

    public override void OnDoubleTap()
    {
    }

    protected void ReturnCard()
    {
        card.zOrder = cardOrder;
        card.Return();
    }

    /// <summary>
    /// Sticks only if the area is still empty. The card then drops to zOrder 0 and becomes Played,
    /// so it cannot be grabbed again.
    /// </summary>
    protected bool StickCard(DraggableArea area)
    {
        if (area.card == null)
        {
            area.PlayCard(this);
            card.zOrder = 0;
            card.StickToTarget(area.transform);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only empty areas are taken; DragController clears currentArea before each round of these
    /// calls.
    /// </summary>
    public override bool OverlapDraggableObject(DraggableObject other)
    {
        DraggableArea area = other as DraggableArea;
        if (area != null && area.card == null)
        {
            currentArea = area;
            return true;
        }
        return false;
    }

    public override void ResetDraggableObject()
    {
        currentArea = null;
    }

    public void SetLikePanelEnabled(bool enabled)
    {
        card.SetLikePanelEnabled(enabled);
    }

    public void SetLikePanelVisible(bool visible)
    {
        card.SetLikePanelVisible(visible);
    }

}
