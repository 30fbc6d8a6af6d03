/*
 * Base component for touch-driven objects. OnTouchEvent moves the touch point into the object's z
 * plane and dispatches start, move and end events to virtual handlers. These handlers track the
 * last two drag points and, on release, choose between tap and double tap, and each returns false
 * at once while isActive is false. Instances sort by descending priority through IComparable, and
 * subclasses override hooks such as OverlapDraggableObject, ShouldStartDrag and the tap handlers.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class DraggableObject : MonoBehaviour, IComparable
{
    /// <summary>
    /// Seconds allowed between lastTapTime and a release for that release to count as a double tap.
    /// </summary>
    protected static float doubleTapInterval = 0.1f;
    
    public Collider dragCollider;
    
    protected Vector3 previousDragPoint;
    protected Vector3 dragPoint;
    protected Vector3 startPoint;

    public int priority = 0;

    protected bool isDragging;
    public bool isActive;
    
    public Vector3 hitPoint;
    /// <summary>
    /// Starts at -1, so a release is at least one second later than it and counts as a tap unless
    /// lastTapTime is changed.
    /// </summary>
    public float lastTapTime = -1;
    public float moveTreshold = 0.5f;
    protected float directionMultiplier = 1.2f;
    
    /// <summary>
    /// Signed speed of the last drag step: the distance between the last two drag points, made
    /// negative when x decreased, divided by this frame's deltaTime. Example: a move from (1,0) to
    /// (0.5,0) in a 0.02 s frame gives -25. It is zero whenever isDragging is false.
    /// </summary>
    public virtual float dragSpeed
    {
        get
        {
            if (!isDragging)
                return 0;
            
            var delta = Vector3.Distance(dragPoint, previousDragPoint) * Mathf.Sign(dragPoint.x - previousDragPoint.x);
            return delta / Time.deltaTime;
        }
    }

    /// <summary>
    /// Keeps x and y and replaces z with this object's z, so later distances are measured in the
    /// object's plane.
    /// </summary>
    protected virtual Vector3 ConvertHitPoint(Vector3 hitPoint)
    {
        hitPoint.z = transform.position.z;
        return hitPoint;
    }
    
    public virtual bool OverlapDraggableObject(DraggableObject other)
    {
        return false;
    }

    public virtual void ResetDraggableObject()
    {
        
    }

    public virtual bool StartDrag(Vector3 position)
    {
        if (!isActive)
            return false;
        
        dragPoint = position;
        previousDragPoint = position;
        startPoint = position;
        return true;
    }

    /// <summary>
    /// Shifts the current point into previousDragPoint so that dragSpeed compares the last two move
    /// events; this base version returns false even when active.
    /// </summary>
    public virtual bool Drag(Vector3 position)
    {
        if (!isActive)
            return false;
        
        previousDragPoint = dragPoint;
        dragPoint = position;
        return false;
    }

    public virtual bool StopDrag(Vector3 position)
    {
        if (!isActive)
            return false;
        
        OnRelease();
        return true;
    }

    /// <summary>
    /// Clears isDragging, then calls OnDoubleTap if the release comes within doubleTapInterval of
    /// lastTapTime, and OnTap otherwise.
    /// </summary>
    protected virtual void OnRelease()
    {
        isDragging = false;
        if (Time.realtimeSinceStartup - lastTapTime <= doubleTapInterval)
        {
            OnDoubleTap();
        }
        else
        {
            OnTap();
        }
    }

    public virtual void OnTap()
    {

    }

    public virtual void OnDoubleTap()
    {

    }

    public bool OnTouchEvent(TouchEvent touchEvent, Vector3 position)
    {
        position = ConvertHitPoint(position);
        return ProcessTouchEvent(touchEvent, position);
    }
    
    /// <summary>
    /// TouchEvent.None returns false; a value outside the four handled cases throws.
    /// </summary>
    protected virtual bool ProcessTouchEvent(TouchEvent touchEvent, Vector3 position)
    {
        bool result = false;
        switch (touchEvent)
        {
            case TouchEvent.None:
                break;
            case TouchEvent.TouchStart:
                result = StartDrag(position);
                break;
            case TouchEvent.TouchMove:
                result = Drag(position);
                break;
            case TouchEvent.TouchEnd:
                result = StopDrag(position);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        return result;
    }

    protected virtual bool ShouldStartDrag(Vector3 currentPosition)
    {
        return false;
    }

    /// <summary>
    /// Counts as vertical when |y| scaled by 1.2 exceeds |x|: (1, 1) is vertical, (1, 0.8) is not.
    /// </summary>
    protected bool IsVertical(Vector3 movement)
    {
        return Mathf.Abs(movement.y) * directionMultiplier > Mathf.Abs(movement.x);
    }
    
    /// <summary>
    /// The result is negated so higher priority sorts first: priority 5 against 2 returns -1. For a
    /// null or non-DraggableObject argument it returns this priority compared with 0.
    /// </summary>
    public int CompareTo(object obj)
    {
        var other = obj as DraggableObject;
        if (other != null)
        {
            return -priority.CompareTo(other.priority);
        }
        return priority.CompareTo(0);
    }
}
