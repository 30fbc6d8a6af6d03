/*
 * Positions and sizes the shop block from two lookup tables keyed by the inherited key value, and
 * passes side loading on to the shop controller.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopBoxUI : BoxUI
{
    public RectTransform shopBlock;
    public ShopController shop;

    protected Dictionary<float, float> shopPositionY = new Dictionary<float, float>()
    {
        { 4f / 3f, -55},
        { 1.5f, -60},
        { 16f / 9f, -60 },
    };

    protected Dictionary<float, float> shopHeight = new Dictionary<float, float>()
    {
        { 4f / 3f, 600},
        { 1.5f, 700},
        { 16f / 9f, 840},
    };

    public override void Init(LobbyUI box)
    {
        base.Init(box);

        float y = -80;

        // The lookup succeeds only on an equal key such as 4f/3f, 1.5f or 16f/9f. For example, key
        // 1.5f gives a y of -60 and a height of 700.
        shopPositionY.TryGetValue(key, out y);

        shopBlock.anchoredPosition = new Vector2(shopBlock.anchoredPosition.x, y);

        float h = 600;

        shopHeight.TryGetValue(key, out h);

        shopBlock.sizeDelta = new Vector2(shopBlock.sizeDelta.x, h);
    }

    public override void OnSideLoaded()
    {
        base.OnSideLoaded();

        shop.OnSideLoaded();
    }
}
