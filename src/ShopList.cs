/*
 * Builds and refreshes a scrolling list of ShopListItem objects from the "items" array of a JSON
 * block. Init reuses existing item objects by index, trims or grows the array, instantiates the
 * prefab for empty slots and sizes the content RectTransform to the sum of the items' preferred
 * heights. Item texts are filled only by UpdateData, which ShopTab calls when its tab becomes
 * selected.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WyrmTale;

public class ShopList : MonoBehaviour
{
    public ShopListItem itemPrefab;

    public ScrollRect scrollView;

    public Color oddBackgroundColor;
    public Color evenBackgroundColor;

    protected ShopListItem[] items;

    /// <summary>
    /// Needs Init to have created items first, which is why ShopTab sets this right after calling
    /// Init.
    /// </summary>
    public float imageScale
    {
        set
        {
            for (int i = 0; i < items.Length; i++)
            {
                items[i].icon.transform.localScale = Vector3.one * value;
            }
        }
    }

    public void Init(JSON json)
    {
        Logger.Log("Init shop list " + gameObject.name, LoggingType.Regular);

        var itemsData = json.ToArray<JSON>("items");

        float totalHeight = 0;

        if (items == null)
        {
            items = new ShopListItem[itemsData.Length];
        }

        // With 5 existing items and 3 new entries, the first 3 are copied and reused and items 3
        // and 4 are destroyed. Going from 3 to 5 copies 3 and leaves 2 null slots for the loop
        // below to fill.
        if (items.Length != itemsData.Length)
        {
            ShopListItem[] newItems = new ShopListItem[itemsData.Length];
            Array.Copy(items, newItems, Mathf.Min(items.Length, newItems.Length));
            // Items past the new count are no longer listed.
            for (int i = newItems.Length; i < items.Length; i++)
            {
                Destroy(items[i].gameObject);
            }

            items = newItems;
        }

        for (int i = 0; i < itemsData.Length; i++)
        {
            if (items[i] == null)
            {
                ShopListItem newItem = Instantiate(itemPrefab.gameObject).GetComponent<ShopListItem>();
                newItem.Init(itemsData[i]);
                newItem.transform.SetParent(transform);
                newItem.transform.localScale = Vector3.one;
                newItem.transform.localEulerAngles = Vector3.zero;
                newItem.transform.localPosition = new Vector3(0, 0, 0.1f);

                // Colors alternate by index, with the even color for 0, 2 and 4. Reused items keep
                // the color set when they were created at that same index.
                newItem.background.color = i % 2 == 0 ? evenBackgroundColor : oddBackgroundColor;

                // The content height is the sum of item heights; for example, four items with
                // preferredHeight 150 give 600.
                totalHeight += newItem.GetComponent<LayoutElement>().preferredHeight;

                items[i] = newItem;
            }
            else
            {
                items[i].Init(itemsData[i]);
                totalHeight += items[i].GetComponent<LayoutElement>().preferredHeight;
            }
        }

        Logger.Log("Size " + totalHeight, LoggingType.Regular);

        (transform as RectTransform).sizeDelta = new Vector2((transform as RectTransform).sizeDelta.x, totalHeight);

        ResetPosition();
    }

    public void ResetPosition()
    {
        // A value of 1 is the top of the ScrollRect's vertical range, so each rebuild shows the
        // first item.
        scrollView.verticalNormalizedPosition = 1;
    }

    public void UpdateData()
    {
        for (int i = 0; i < items.Length; i++)
        {
            items[i].UpdateText();
        }
    }
}
