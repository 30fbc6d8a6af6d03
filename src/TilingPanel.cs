/*
 * Snaps root's width every frame, in the editor too, down to borders plus whole widthUnit tiles:
 * 230 wide with 20 borders and 60-unit tiles becomes 200.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TilingPanel : MonoBehaviour
{
    public RectTransform root;
    public float bordersSize;
    public float widthUnit = 60;

    private void Update()
    {
        root.sizeDelta = new Vector2(((int)(root.sizeDelta.x - bordersSize) / (int)widthUnit) * widthUnit + bordersSize, root.sizeDelta.y);
    }
}
