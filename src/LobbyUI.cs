using UnityEngine;
using DG.Tweening;

/// <summary>
/// The lobby box. Each side is a BoxUI screen, turned to by rotating the box to the side's
/// boxAngle; a side is asked CanLeave before the box turns away from it and gets OnSideLoaded once
/// the box has turned to it. Starting a game opens the box's back onto the gameplay.
/// </summary>
public class LobbyUI : MonoBehaviour
{
	public GameController gameController;

	public BoxUI main;
	public RandomGameUI game;
	public BoxUI startPhoto;
	public BoxUI shop;
	public BoxUI favorites;
	public BoxUI settings;

	public CurrencyPanel currency;

	/// <summary>
	/// The box angle whose open back faces the camera; opening grows the box by openScale.
	/// </summary>
	public Vector3 backAngle;
	public float openScale = 5f;
	public float rotateTime = 0.5f;
	public float openTime = 0.4f;

	public bool isInLobby { get; protected set; }

	protected BoxUI current;
	protected Tween turn;
	protected bool isShown;
	protected bool forcePhoto;
	protected Vector3 maxScale;

	/// <summary>
	/// Pops the box in on its main side the first time; after ForcePhoto it turns to the photo side.
	/// </summary>
	public void Show()
	{
		isInLobby = true;

		if (!isShown)
		{
			isShown = true;

			BoxUI[] sides = { main, game, startPhoto, shop, favorites, settings };
			for (int i = 0; i < sides.Length; i++)
			{
				sides[i].Init(this);
			}

			current = main;
			transform.localEulerAngles = main.boxAngle;
			maxScale = transform.localScale;
			transform.localScale = Vector3.zero;
			transform.DOScale(maxScale, openTime).SetEase(Ease.OutBack);
			main.OnSideLoaded();
			currency.SetVisible(main.showCurrency);
		}

		if (forcePhoto)
		{
			forcePhoto = false;
			TurnTo(startPhoto);
		}
	}

	/// <summary>
	/// The next Show goes to the photo side, where a new player registers.
	/// </summary>
	public void ForcePhoto()
	{
		forcePhoto = true;
	}

	public void RotateToGame()
	{
		TurnTo(game);
	}

	public void ShowPhoto()
	{
		TurnTo(startPhoto);
	}

	public void OpenShop()
	{
		TurnTo(shop);
	}

	public void OpenFavorites()
	{
		TurnTo(favorites);
	}

	public void OpenSettings()
	{
		TurnTo(settings);
	}

	/// <summary>
	/// Back to the main side.
	/// </summary>
	public void OnBackPressed()
	{
		TurnTo(main);
	}

	protected void TurnTo(BoxUI side)
	{
		if (current != side && !current.CanLeave())
		{
			return;
		}

		current = side;
		currency.SetVisible(side.showCurrency);

		if (turn != null)
		{
			turn.Kill();
		}
		turn = transform.DOLocalRotate(side.boxAngle, rotateTime).SetEase(Ease.InOutQuad).OnComplete(side.OnSideLoaded);
	}

	/// <summary>
	/// Turns the open back to the camera and grows the box past it, then the lobby is hidden.
	/// </summary>
	public void OpenBack()
	{
		isInLobby = false;

		if (turn != null)
		{
			turn.Kill();
		}
		Sequence open = DOTween.Sequence();
		open.Append(transform.DOLocalRotate(backAngle, rotateTime).SetEase(Ease.InOutQuad));
		open.Append(transform.DOScale(maxScale * openScale, openTime).SetEase(Ease.InCubic));
		open.OnComplete(gameController.HideLobby);
		turn = open;
	}

	/// <summary>
	/// Closes the box again on its main side; callback runs when it is done.
	/// </summary>
	public void ReturnFromGame(DelayAction callback)
	{
		isInLobby = true;
		current = main;

		if (turn != null)
		{
			turn.Kill();
		}
		Sequence close = DOTween.Sequence();
		close.Append(transform.DOScale(maxScale, openTime).SetEase(Ease.OutQuad));
		close.Append(transform.DOLocalRotate(main.boxAngle, rotateTime).SetEase(Ease.InOutQuad));
		close.OnComplete(() =>
		{
			main.OnSideLoaded();
			currency.SetVisible(main.showCurrency);
			callback();
		});
		turn = close;
	}
}
