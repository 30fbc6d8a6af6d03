using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// The game side's mode buttons and header. A random game moves the header away while the player
/// waits; a friendly one keeps it while friends are picked.
/// </summary>
public class ModeSelector : MonoBehaviour
{
	public RandomGameUI gameUI;
	public Transform[] buttons;
	public RectTransform header;
	public Vector2 headerHideOffset;
	public float animationTime = 0.35f;

	public bool friendly;

	protected Vector2 headerPosition;

	void Awake()
	{
		headerPosition = header.anchoredPosition;
	}

	public void SetInitialPosition()
	{
		header.DOKill();
		header.anchoredPosition = headerPosition;
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i].DOKill();
			buttons[i].localScale = Vector3.one;
		}
	}

	public void SetHiddenPosition()
	{
		header.DOKill();
		header.anchoredPosition = headerPosition + headerHideOffset;
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i].DOKill();
			buttons[i].localScale = Vector3.zero;
		}
	}

	public void ShowButtons()
	{
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i].DOKill();
			buttons[i].DOScale(Vector3.one, animationTime).SetEase(Ease.OutBack);
		}
	}

	public void ReturnHeader()
	{
		header.DOKill();
		header.DOAnchorPos(headerPosition, animationTime);
	}

	/// <summary>
	/// The mode buttons' handler: mode is a GameMode value (1 Classic, 2 Survival, 3 Reverse).
	/// </summary>
	public void OnModePressed(int mode)
	{
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i].DOKill();
			buttons[i].DOScale(Vector3.zero, animationTime).SetEase(Ease.InBack);
		}

		if (!friendly)
		{
			header.DOKill();
			header.DOAnchorPos(headerPosition + headerHideOffset, animationTime);
		}

		EventManager.OnEvent(GameEvent.ModePressed, new Dictionary<string, object> { { "mode", mode }, { "friendly", friendly } }, ((GameMode)mode).ToString());
		gameUI.OnModeSelected((GameMode)mode, friendly);
	}
}
