/*
 * Scales a box's world-space canvas and places its header to suit the screen shape. Init picks the
 * listed aspect ratio nearest the screen's height-to-width ratio, then reads that ratio's canvas
 * scale and header offset from two tables that share the same keys. Subclasses can override Init,
 * OnSideLoaded and CanLeave.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoxUI : MonoBehaviour
{

    public LobbyUI box;
    public Canvas canvas;
    public Vector3 boxAngle;
    public RectTransform header;
    public bool showCurrency;
    protected float ratio;
    protected float key;
    protected Dictionary<float, float> canvasScale = new Dictionary<float, float>() 
    {
        { 4f / 3f, 0.001f },
        { 3f / 2f, 0.0009f },
        { 16f / 9f, 0.0008f }};
    protected Dictionary<float, float> labelY = new Dictionary<float, float>()
    {
        { 4f / 3f, -100 },
        { 3f / 2f, -60},
        { 16f / 9f, 0 }};

	public virtual void Init(LobbyUI box)
    {
        this.box = box;

        // Height over width: portrait 1080x1920 gives 1.78, the 16/9 key, so scale 0.0008 and
        // header y 0; a 1536x2048 tablet gives 1.33, so scale 0.001 and y -100.
        ratio = Screen.height * 1f / (Screen.width);
        key = GetNearestKey(ratio);
        float headerY = -100;
        labelY.TryGetValue(key, out headerY);
        if (header != null)
        {
            header.anchoredPosition = new Vector3(0, headerY);
        }
        float scale = 0.001f;
        canvasScale.TryGetValue(key, out scale);
        canvas.transform.localScale = Vector3.one * scale;
    }

    protected float GetNearestKey(float val)
    {
        float nearestRatio = val;
        float minDiff = Mathf.Infinity;

        foreach (KeyValuePair<float, float> x in canvasScale)
        {
            float diff = Mathf.Abs(x.Key - val);
            if (diff < minDiff)
            {
                nearestRatio = x.Key;
                minDiff = diff;
            }
        }
         
        return nearestRatio;
    }
	
    public virtual void OnSideLoaded()
    {
        
    }

    public virtual bool CanLeave()
    {
        return true;
    }
}
