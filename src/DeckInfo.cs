/*
 * Holds one deck's shop data: the constructor stores the fields and starts an image download whose
 * callback later fills sprite, SetCardsData builds the card dictionary from a JSON array, and
 * GetShoppingData packs the fields into a JSON object.
 */
using System.Collections.Generic;
using UnityEngine;
using WyrmTale;

public class DeckInfo
{
    public long id;
    public int currency;
    public int cost;
    public string name;
    public string imgPath;
    public Sprite sprite;
    public Dictionary<long, CardInfo> cards;

    public DeckInfo(long id, int currency, int cost, string name, string imgPath)
    {
        this.id = id;
        this.currency = currency;
        this.cost = cost;
        this.name = name;
        this.imgPath = imgPath;
        
        // The download runs as a coroutine, so sprite stays null until the callback assigns it.
        DelayManager.instance.StartCoroutine(ImageManager.DownloadImageCoroutine(imgPath, (Sprite s) => {
            this.sprite = s;
            }));
    }

    public void SetCardsData(string jsonString)
    {
        // Each call replaces the previous dictionary instead of merging into it.
        cards = new Dictionary<long, CardInfo>();
        // Wraps the top-level array under an "items" key so ToArray can read it, e.g. "[{...}]"
        // becomes {"items":[{...}]}.
        jsonString = "{\"items\":" + jsonString + "}";
        JSON json = new JSON();
        json.serialized = jsonString;
        JSON[] items = json.ToArray<JSON>("items");

        for (int i = 0; i < items.Length; ++i)
        {
            CardInfo card = new CardInfo();
            card.id = items[i].ToLong("id");
            card.textEn = items[i].ToString("textOfAnswer");
            // Dictionary.Add throws if two items share an id.
            this.cards.Add(card.id, card);
        }
    }

    public JSON GetShoppingData()
    {
        JSON deck_data = new JSON()
        {
            ["id"] = "deck_" + id,
            ["nameText"] = name,
            ["descriptionText"] = "TBA",
            ["priceText"] = string.Empty,
            ["imagePath"] = "DB_" + id,
            ["purchaseId"] = "_____",
            ["currencyId"] = currency,
            ["price"] = cost
        };
        return deck_data;
    }
}
