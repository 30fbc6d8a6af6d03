using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Hands out cards made from the card prefab and keeps despawned ones parked under this object
/// for reuse.
/// </summary>
public class CardPool : MonoBehaviour
{
	/// <summary>
	/// The whole card: the CardTransform root with its Card.
	/// </summary>
	public GameObject cardPrefab;

	protected Stack<Card> freeCards = new Stack<Card>();

	protected static CardPool _instance;

	public static CardPool instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<CardPool>();
			}
			return _instance;
		}
	}

	public static Card SpawnCard()
	{
		Card card;
		if (instance.freeCards.Count > 0)
		{
			card = instance.freeCards.Pop();
			card.transformManager.root.gameObject.SetActive(true);
		}
		else
		{
			card = Instantiate(instance.cardPrefab, instance.transform).GetComponentInChildren<Card>();
		}
		return card;
	}

	public static void DespawnCard(Card card)
	{
		card.Reset();
		card.transformManager.hand = null;
		Transform root = card.transformManager.root;
		root.DOKill();
		root.SetParent(instance.transform);
		root.gameObject.SetActive(false);
		instance.freeCards.Push(card);
	}
}
