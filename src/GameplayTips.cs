/*
 * Shows a random localized hint by scaling root up with a bounce, and hides it by scaling root to
 * zero. Init zeroes this object's own scale, not root's.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GameplayTips : MonoBehaviour
{
	public Text caption;
	public Transform root;

	public void Show()
	{
		// The integer Range excludes its upper bound, so keys hint_1 through hint_8 are used.
		int index = UnityEngine.Random.Range(1, 9);
		caption.text = LocalizationDatabase.GetLocalizedString("hint_" + index);
		root.DOScale(Vector3.one, 0.35f).SetEase(Ease.OutBack);
	}

	public void Hide()
	{
		root.DOKill();
		root.DOScale(Vector3.zero, 0.25f).SetEase(Ease.InBack);
	}

	public void Init()
	{
		transform.localScale = Vector3.zero;
	}
}
