/*
 * Feeds horizontal drags into the hand. A mostly horizontal move past the threshold starts the
 * drag, and each move then passes the speed and previous drag point to hand.SetLinearSpeed.
 */
using UnityEngine;

public class DraggableHand : DraggableObject
{

    public Hand hand;

    public bool IsDraggingNow()
    {
        return isDragging;
    }

    public override bool Drag(Vector3 position)
    {
        if (!isActive)
        {
            return false;
        }
        base.Drag(position);
        if (!isDragging && ShouldStartDrag(position))
        {
            isDragging = true;
        }

        float currentDragSpeed = dragSpeed;
        if (currentDragSpeed != 0f)
        {
            hand.SetLinearSpeed(currentDragSpeed, previousDragPoint);
        }

        return isDragging;
    }

    protected override bool ShouldStartDrag(Vector3 currentPosition)
    {
        Vector3 delta = currentPosition - startPoint;
        return !IsVertical(delta) && delta.magnitude > moveTreshold;
    }

    /// <summary>
    /// Moving 0.2 units in a 0.02 second frame gives 10. The speed is 0 while not dragging, so
    /// nothing is sent.
    /// </summary>
    public override float dragSpeed
    {
        get
        {
            if (!isDragging)
            {
                return 0f;
            }
            float delta = dragPoint.x - previousDragPoint.x;

            return delta / Time.deltaTime;
        }
    }

}
