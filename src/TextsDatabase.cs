using System.Collections.Generic;
using UnityEngine;
using WyrmTale;

/// <summary>
/// Card texts from the server: the decks with their answer cards, and the questions.
/// </summary>
public class TextsDatabase
{
	/// <summary>
	/// The blank in a question where an answer goes.
	/// </summary>
	public const string gapString = "___";

	protected static Dictionary<long, DeckInfo> decks = new Dictionary<long, DeckInfo>();
	protected static Dictionary<long, string> questions = new Dictionary<long, string>();
	protected static int pendingReplies;

	/// <summary>
	/// True once every reply asked for by Init is in.
	/// </summary>
	public static bool isLoaded
	{
		get { return pendingReplies <= 0; }
	}

	/// <summary>
	/// Loads the deck list, each deck's cards and all questions.
	/// </summary>
	public static void Init()
	{
		pendingReplies = 2;
		Server.instance.GetDeckList(OnDeckListReceived);
		Server.instance.GetQuestions(OnQuestionsReceived);
	}

	protected static JSON[] ReadItems(string jsonArray)
	{
		JSON json = new JSON();
		json.serialized = "{\"items\":" + jsonArray + "}";
		return json.ToArray<JSON>("items");
	}

	protected static void OnDeckListReceived(NetworkEventArgs a)
	{
		StringValueArgs e = a as StringValueArgs;
		if (e == null)
		{
			Logger.LogError("Invalid args : deck list");
			return;
		}

		decks = new Dictionary<long, DeckInfo>();
		JSON[] items = ReadItems(e.val);
		pendingReplies += items.Length;
		foreach (JSON item in items)
		{
			DeckInfo deck = new DeckInfo(item.ToLong("id"), item.ToInt("currency"), item.ToInt("cost"),
				item.ToString("name"), item.ToString("img"));
			decks[deck.id] = deck;
			Server.instance.GetCards(deck.id, (NetworkEventArgs cards) =>
			{
				StringValueArgs c = cards as StringValueArgs;
				if (c != null)
				{
					deck.SetCardsData(c.val);
				}
				OnReplyHandled();
			});
		}
		OnReplyHandled();
	}

	protected static void OnQuestionsReceived(NetworkEventArgs a)
	{
		StringValueArgs e = a as StringValueArgs;
		if (e == null)
		{
			Logger.LogError("Invalid args : questions");
			return;
		}

		questions = new Dictionary<long, string>();
		foreach (JSON item in ReadItems(e.val))
		{
			questions[item.ToLong("id")] = item.ToString("textOfQuestion");
		}
		OnReplyHandled();
	}

	/// <summary>
	/// The favorites pages are built from these texts, so they are built once all are in (the
	/// favorites may have come first and waited).
	/// </summary>
	protected static void OnReplyHandled()
	{
		pendingReplies--;
		if (isLoaded && FavoritesDatabase.onDatabaseLoaded != null)
		{
			FavoritesDatabase.onDatabaseLoaded();
		}
	}

	/// <summary>
	/// Empty when the question is unknown.
	/// </summary>
	public static string GetQuestion(long id)
	{
		string text;
		return questions.TryGetValue(id, out text) ? text : string.Empty;
	}

	/// <summary>
	/// Empty when no loaded deck holds the card.
	/// </summary>
	public static string GetAnswer(long id)
	{
		foreach (DeckInfo deck in decks.Values)
		{
			CardInfo card;
			if (deck.cards != null && deck.cards.TryGetValue(id, out card))
			{
				return card.textEn;
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// The deck holding an answer card, -1 when none does.
	/// </summary>
	public static long GetDeckId(long answerId)
	{
		foreach (DeckInfo deck in decks.Values)
		{
			if (deck.cards != null && deck.cards.ContainsKey(answerId))
			{
				return deck.id;
			}
		}
		return -1;
	}

	/// <summary>
	/// The loaded decks in the server's order.
	/// </summary>
	public static DeckInfo[] GetDecks()
	{
		return new List<DeckInfo>(decks.Values).ToArray();
	}

	/// <summary>
	/// Null while the deck or its image is not loaded.
	/// </summary>
	public static Sprite GetDeckImage(long deckId)
	{
		DeckInfo deck;
		return decks.TryGetValue(deckId, out deck) ? deck.sprite : null;
	}
}
