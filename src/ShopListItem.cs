/*
 * Shows one shop entry from its JSON data: a localized name and caption, a price, an icon and a
 * buy button. The button's text, colors and enabled state depend on whether the item is owned and
 * affordable. Init only stores the data; UpdateText reads it and does all the work, asking
 * ShopController for store prices, ownership and affordability, so it must run again whenever
 * those change. Pressing the button hands the id and currency to ShopController.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using WyrmTale;

public class ShopListItem : LocalizableElement
{
    public Text nameLabel;
    public Text caption;
    public Text price;
    public Button buyButton;
    public Text buyButtonText;
    public Image icon;
    public Image costIcon;

    public Sprite cupCostIcon;
    public Sprite coffeeCostIcon;

    public Image background;

    /// <summary>
    /// A value of 0 means the price comes from the store as text, while 1 and 2 select the coffee
    /// and cup cost icons.
    /// </summary>
    protected int _currency;
    protected float _cost;
    protected string _priceString;
    private JSON itemData;

    protected Color buttonNormalColor = new Color32(191, 224, 100, 255);
    protected Color buttonOwnedColor = new Color32(191, 224, 40, 255);
    protected Color buttonDisabledColor = new Color32(191, 224, 220, 255);

    protected Color captionNormalColor = new Color32(109, 76, 65, 255);
    protected Color captionOwnedColor = new Color32(160, 114, 72, 255);
    protected Color captionDisabledColor = new Color32(161, 123, 110, 255);

    public string purchaseId;

    public int currency
    {
        get { return _currency; }
        set
        {
            _currency = value;
            // The icon shows for any nonzero currency. Values other than 1 and 2 leave the
            // previous sprite in place.
            costIcon.enabled = _currency != 0;

            if (currency == 1)
            {
                costIcon.sprite = coffeeCostIcon;
            }

            if (currency == 2)
            {
                costIcon.sprite = cupCostIcon;
            }
        }
    }

    public float cost
    {
        get { return _cost; }
        set
        {
            _cost = value;

            // Writes text only for in-game currencies, so currency must be set before cost, as
            // UpdateText does. For example, a cost of 50 shows "    50".
            if (currency != 0)
            {
                price.text = "    " + _cost.ToString();
            }
        }
    }

    public string priceString
    {
        get { return _priceString; }
        set
        {
            _priceString = value;

            price.text = _priceString;
        }
    }

    public void Init(JSON data)
    {
        itemData = data;
    }

    public override void UpdateText()
    {
        purchaseId = itemData.ToString("id");

        nameLabel.text = LocalizationDatabase.GetLocalizedString(itemData.ToString("nameText"));

        // When localization is not loaded yet, the raw nameText key is shown instead.
        if (nameLabel.text == LocalizationDatabase.NotLoadedText)
        {
            nameLabel.text = itemData.ToString("nameText");
        }

        // The description is used as a format string, with purchaseAmount as its argument.
        caption.text = string.Format(LocalizationDatabase.GetLocalizedString(itemData.ToString("descriptionText")), itemData.ToInt("purchaseAmount"));

        if (caption.text == LocalizationDatabase.NotLoadedText)
        {
            caption.text = itemData.ToString("descriptionText");
        }

        currency = itemData.ToInt("currencyId");

        if (currency == 0)
        {
            // For a real-money item the store's price string is used, or the JSON priceText when
            // ShopController returns an empty string.
            string shopPriceString = ShopController.GetPriceString(purchaseId);

            if (shopPriceString == string.Empty)
            {
                priceString = itemData.ToString("priceText");
            }
            else
            {
                priceString = shopPriceString;
            }
        }
        else
        {
            cost = itemData.ToFloat("price");
        }

        string imagePath = itemData.ToString("imagePath");

        // For example, "DB_42" has every "DB_" removed, parses to 42 and loads deck image 42. A
        // path that does not parse keeps the current sprite, and any other path loads a sprite
        // from Resources.
        if (imagePath.Contains("DB_"))
        {
            long id = -1;

            if (long.TryParse(imagePath.Replace("DB_", string.Empty), out id))
            {
                icon.sprite = TextsDatabase.GetDeckImage(id);
            }
        }
        else
        {
            icon.sprite = Resources.Load<Sprite>(imagePath);
        }

        bool isOwned = ShopController.IsItemOwned(purchaseId);

        // A zero cost in an in-game currency counts as owned, for example currency 1 with cost 0.
        if (cost == 0 && currency != 0)
        {
            isOwned = true;
        }

        // Owned items hide the price and disable the Button component so it ignores clicks.
        if (isOwned)
        {
            buyButtonText.text = LocalizationDatabase.GetLocalizedString("lobby_shop_owned");
            buyButton.targetGraphic.color = buttonOwnedColor;
            buyButtonText.color = captionOwnedColor;
            price.gameObject.SetActive(false);
            buyButton.enabled = false;
        }
        else
        {
            // big_hand_2 stays disabled until big_hand_1 is owned, though its price still shows.
            // After that it follows the same affordability rule as the other items.
            if (purchaseId == "big_hand_2")
            {
                bool ok = ShopController.IsItemOwned("big_hand_1");

                if (!ok)
                {
                    buyButtonText.text = LocalizationDatabase.GetLocalizedString("lobby_shop_buy");
                    buyButton.targetGraphic.color = buttonDisabledColor;
                    buyButtonText.color = captionDisabledColor;
                    price.gameObject.SetActive(true);
                    buyButton.enabled = false;
                }
                else if (ShopController.CanAfford(purchaseId, currency, cost))
                {
                    buyButtonText.text = LocalizationDatabase.GetLocalizedString("lobby_shop_buy");
                    buyButton.targetGraphic.color = buttonNormalColor;
                    buyButtonText.color = captionNormalColor;
                    price.gameObject.SetActive(true);
                    buyButton.enabled = true;
                }
                else
                {
                    buyButtonText.text = LocalizationDatabase.GetLocalizedString("lobby_shop_buy");
                    buyButton.targetGraphic.color = buttonDisabledColor;
                    buyButtonText.color = captionDisabledColor;
                    price.gameObject.SetActive(true);
                    buyButton.enabled = false;
                }
            }
            else
            if (ShopController.CanAfford(purchaseId, currency, cost))
            {
                buyButtonText.text = LocalizationDatabase.GetLocalizedString("lobby_shop_buy");
                buyButton.targetGraphic.color = buttonNormalColor;
                buyButtonText.color = captionNormalColor;
                price.gameObject.SetActive(true);
                buyButton.enabled = true;
            }
            else
            {
                buyButtonText.text = LocalizationDatabase.GetLocalizedString("lobby_shop_buy");
                buyButton.targetGraphic.color = buttonDisabledColor;
                buyButtonText.color = captionDisabledColor;
                price.gameObject.SetActive(true);
                buyButton.enabled = false;
            }
        }
    }

    public void OnButtonPressed()
    {
        ShopController.OnPurchasePressed(purchaseId, currency);
    }
}
