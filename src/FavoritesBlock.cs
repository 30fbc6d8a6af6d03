/*
 * Shows one favorites page across a fixed set of item views and coordinates their shadow and
 * like-panel states. InitWithPage hands page entries to items in order. ShadowItems dims every
 * item but one, and UnshadowItems removes the shadows or hides the like panels.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Favorites block that displayed one of Favorites database pages
/// </summary>
public class FavoritesBlock : MonoBehaviour
{

    public List<FavoritesItem> items;
    public FavoritesManager manager;
    public int pageNumber;

    /// <summary>
    /// Moves the item to the end of both the list and its parent's children, so it is laid out and
    /// drawn last.
    /// </summary>
    public void MoveItemToBottom(FavoritesItem item)
    {
        if (items.Contains(item))
        {
            items.Remove(item);
            items.Add(item);
            item.transform.SetAsLastSibling();
        }
    }

    public void ResetParameters()
    {
        for (int i=0; i<items.Count; i++)
        {
            items[i].block = this;
            items[i].ResetParameters();
        }
    }

    /// <summary>
    /// Entries go in order only to available items: with firstItem 6, lastItem 8 and four available
    /// items, the items get entries 6, 7 and 8, and the fourth is hidden. Unavailable items are
    /// shown while entries remain but take none. Items that were hidden start at zero scale, and a
    /// null page hides every item.
    /// </summary>
    public void InitWithPage(FavoritesPage page, bool animated = false)
    {
        if (page != null)
        {
            int startItem = page.firstItem;
            pageNumber = page.pageNumber;
            for (int i = 0; i < items.Count; i++)
            {
                if (!items[i].gameObject.activeSelf)
                {
                    items[i].transform.localScale = Vector3.zero;
                }
                items[i].gameObject.SetActive(startItem <= page.lastItem);
                if (items[i].isAvailable && startItem <= page.lastItem)
                {
                    items[i].Init(FavoritesDatabase.GetEntry(startItem), animated);
                    startItem++;
                }
            }
        }
        else
        {
            for (int i=0; i<items.Count; i++)
            {
                items[i].gameObject.SetActive(false);
            }
        }
    }

    public void OnShadowItemPressed()
    {
        UnshadowItems();
    }

    public void UnshadowItems()
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].isShadowed)
            {
                items[i].SetShadowActive(false);
            }
            else
            {
                items[i].SetLikePanelVisible(false);
            }
        }
    }

    public void ShadowItems(FavoritesItem exception)
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i] != exception)
            {
                items[i].SetShadowActive(true);
            }
        }
    }
}
