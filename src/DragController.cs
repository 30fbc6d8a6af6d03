/*
 * Turns mouse button 0 into touch events for the DraggableObjects hit by a ray from the pointer.
 * On press, hit objects get TouchStart and those returning true are kept. While the button is
 * held, each kept object clears its overlap, hears about every other hit object, then gets
 * TouchMove. On release, the kept objects get TouchEnd.
 */
using System.Collections.Generic;
using UnityEngine;

public class DragController : MonoBehaviour
{

    public Camera mainCamera;
    public Transform originMarker;
    public DraggableObject defaultPlane;

    /// <summary>
    /// Takes a world point 10 units deep from the camera and steps it back 10 on world Z. The
    /// 12-unit ray starts from there.
    /// </summary>
    protected Vector3 originPoint
    {
        get
        {
            Vector3 point = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 10);
            point = mainCamera.ScreenToWorldPoint(point);
            return point - new Vector3(0, 0, 10);
        }
    }

    protected Vector3 direction
    {
        get
        {
            return mainCamera.transform.forward;
        }
    }

    protected Dictionary<Collider, DraggableObject> draggableCache = new Dictionary<Collider, DraggableObject>();

    /// <summary>
    /// Uses the world X of the screen's bottom-left corner at depth 10. With x at -5, atan(5 / 25)
    /// gives about 11.3 degrees for the Hand.
    /// </summary>
    void Start()
    {
        Vector3 viewportSide = new Vector3(0, 0, 10);
        viewportSide = mainCamera.ScreenToWorldPoint(viewportSide);
        float halfScreenAngle = Mathf.Atan(-viewportSide.x / 25f) * Mathf.Rad2Deg;
        FindObjectOfType<Hand>().halfScreenAngle = Mathf.Abs(halfScreenAngle);
    }

    /// <summary>
    /// The press frame runs only StartDrag. The release frame reaches StopDrag because
    /// GetMouseButton is already false then.
    /// </summary>
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            StartDrag();
        }
        else if (Input.GetMouseButton(0))
        {
            Drag();
        }
        else if (Input.GetMouseButtonUp(0))
        {
            StopDrag();
        }
    }

    /// <summary>
    /// A tagged collider without a DraggableObject is not cached and is looked up again on each
    /// cast. Found objects get their hit point and are sorted by DraggableObject's comparison.
    /// </summary>
    public List<DraggableObject> CastRay()
    {
        originMarker.position = originPoint;
        RaycastHit[] hits = Physics.RaycastAll(originPoint, direction, 12f);
        List<DraggableObject> objects = new List<DraggableObject>();
        for (int i = 0; i < hits.Length; i++)
        {
            if (hits[i].collider.tag == "Draggable")
            {
                //Find by cache
                if (!draggableCache.ContainsKey(hits[i].collider))
                {
                    DraggableObject drag = hits[i].collider.GetComponent<DraggableObject>();
                    if (drag != null)
                    {
                        draggableCache.Add(hits[i].collider, drag);
                    }
                }
                if (draggableCache.ContainsKey(hits[i].collider))
                {
                    DraggableObject obj = draggableCache[hits[i].collider];
                    objects.Add(obj);
                    obj.hitPoint = hits[i].point;
                }
            }
        }
        objects.Sort();
        return objects;
    }

    private List<DraggableObject> draggedObjects = new List<DraggableObject>();

    protected void StartDrag()
    {
        draggedObjects.Clear();
        List<DraggableObject> objects = CastRay();
        for (int i = 0; i < objects.Count; i++)
        {
            // defaultPlane's hit point changes only when the ray hits that plane.
            bool haveDrag = objects[i].OnTouchEvent(TouchEvent.TouchStart, defaultPlane.hitPoint);
            if (haveDrag)
            {
                draggedObjects.Add(objects[i]);
            }
        }
    }

    public void Drag()
    {
        var objects = CastRay();
        // Clearing first drops an area that left the ray before this frame's overlaps are
        // reported.
        for (int i = 0; i < draggedObjects.Count; i++)
        {
            draggedObjects[i].ResetDraggableObject();
        }
        for (int i = 0; i < objects.Count; i++)
        {
            if (!draggedObjects.Contains(objects[i]))
            {
                for (int j = 0; j < draggedObjects.Count; j++)
                {
                    draggedObjects[j].OverlapDraggableObject(objects[i]);
                }
            }
        }
        DraggableObject onlyDrag = null;
        for (int i = 0; i < draggedObjects.Count; i++)
        {
            bool locked = draggedObjects[i].OnTouchEvent(TouchEvent.TouchMove, defaultPlane.hitPoint);
            if (locked)
            {
                onlyDrag = draggedObjects[i];
                break;
            }
        }
        // Once one object reports true, the others stop getting events, TouchEnd included.
        if (onlyDrag != null && draggedObjects.Count > 1)
        {
            draggedObjects.Clear();
            draggedObjects.Add(onlyDrag);
        }
    }

    public void StopDrag()
    {
        for (int i = 0; i < draggedObjects.Count; i++)
        {
            draggedObjects[i].OnTouchEvent(TouchEvent.TouchEnd, defaultPlane.hitPoint);
        }
    }

}
