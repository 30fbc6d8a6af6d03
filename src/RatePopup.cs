using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Asks the player to rate the game as the remote config says (ConfigLoader.ratePopupData), once
/// the lobby is entered: on iPhone through the native review request, elsewhere with this popup.
/// It shows once until ResetShownFlag, and never again after the player rated.
/// </summary>
public class RatePopup : MonoBehaviour
{
	public Text title;
	public Text message;
	public Button laterButton;
	public string storeUrl;
	public float showTime = 0.3f;

	protected static bool wasShown;
	protected bool didEnterLobby;
	protected Vector3 maxScale;

	public static bool CanShowAppleRate
	{
		get { return Application.platform == RuntimePlatform.IPhonePlayer; }
	}

	public static bool DidRequestAppleReview
	{
		get { return PlayerPrefs.GetInt("rate_review_requested") == 1; }
	}

	public static bool ShouldShow
	{
		get
		{
			return !wasShown && PlayerPrefs.GetInt("rate_done") != 1 &&
				ConfigLoader.ratePopupData != null && ConfigLoader.ratePopupData.shouldShow;
		}
	}

	public static void ResetShownFlag()
	{
		wasShown = false;
	}

	void Awake()
	{
		maxScale = transform.localScale;
		transform.localScale = Vector3.zero;

		EventManager.SubscribeForEvent(GameEvent.EnteredLobby, OnEnteredLobby);
		ConfigLoader.loadCallback += TryShow;
	}

	protected void OnEnteredLobby(Dictionary<string, object> parameters)
	{
		didEnterLobby = true;
		TryShow();
	}

	protected void TryShow()
	{
		if (!didEnterLobby || !ShouldShow)
		{
			return;
		}

		wasShown = true;

		if (CanShowAppleRate)
		{
			PlayerPrefs.SetInt("rate_review_requested", 1);
			NativeReviewRequest.RequestReview();
			return;
		}

		title.text = ConfigLoader.ratePopupData.title;
		message.text = ConfigLoader.ratePopupData.message;
		laterButton.gameObject.SetActive(!ConfigLoader.ratePopupData.isCompulsory);

		transform.DOKill();
		transform.DOScale(maxScale, showTime).SetEase(Ease.OutBack);
	}

	public void OnRatePressed()
	{
		PlayerPrefs.SetInt("rate_done", 1);
		Application.OpenURL(storeUrl);
		Hide();
	}

	public void OnLaterPressed()
	{
		Hide();
	}

	protected void Hide()
	{
		transform.DOKill();
		transform.DOScale(Vector3.zero, showTime).SetEase(Ease.InBack);
	}
}
