/*
 * Runs one tab of the shop. Init loads the tab's JSON, either overrideData or the parsed
 * TextAsset, builds the ShopList from it and waits for the localized tab name. SetSelected
 * switches the tab's look and shows or hides its list. When selected, it also points the shared
 * ScrollRect at the list and refreshes the item texts.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using WyrmTale;

public class ShopTab : MonoBehaviour
{
    public Button tabButton;
    public Image tabImage;
    public Sprite tabNormalSprite;
    public Sprite tabSelectedSprite;

    public Text tabName;
    public Outline tabNameOutline;

    public ShopList list;

    public TextAsset data;
    public JSON overrideData;

    protected bool isSelected;

    public ScrollRect scroll;

    public ShopController controller;

    public Color normalColor = new Color32(109, 76, 65, 255);
    public Color selectedColor = new Color32(160, 114, 72, 255);

    public void SetSelected(bool selected)
    {
        tabImage.sprite = selected ? tabSelectedSprite : tabNormalSprite;

        tabNameOutline.effectColor = selected ? selectedColor : normalColor;

        list.gameObject.SetActive(selected);
        list.ResetPosition();

        if (selected)
        {
            scroll.content = list.transform as RectTransform;

            list.UpdateData();
        }

        this.isSelected = selected;
    }

    public void OnTabPressed()
    {
        controller.OnTabPressed(this);
    }

    public void Init()
    {
        JSON json;

        // overrideData takes priority, and the TextAsset is only parsed when no override is set.
        if (overrideData == null)
        {
            json = new JSON();
            json.serialized = data.text;
        }
        else
        {
            json = overrideData;
        }

        StartCoroutine(WaitForLocalization(json.ToString("tabName")));

        list.Init(json);

        // Set after list.Init because the setter scales the icons of items that Init creates.
        list.imageScale = json.ToFloat("imageScale");
    }

    protected IEnumerator WaitForLocalization(string tabNameKey)
    {
        string tabNameText = LocalizationDatabase.GetLocalizedString(tabNameKey);

        // Polls every half second until localization is loaded. If it never loads, the tab name
        // text is never set.
        while (tabNameText == LocalizationDatabase.NotLoadedText)
        {
            yield return new WaitForSeconds(0.5f);
            tabNameText = LocalizationDatabase.GetLocalizedString(tabNameKey);
        }

        tabName.text = tabNameText;
    }

    protected void HideList()
    {
        list.gameObject.SetActive(false);
    }
}
